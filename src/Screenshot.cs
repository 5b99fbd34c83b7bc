using System.Collections;
using System.IO;
using UnityEngine;

public class Screenshot : MonoBehaviour
{

    public GameObject logo;
    public string[] Textos;
    /// <summary>
    /// On mobile the relative file name is written under persistentDataPath, which is the path
    /// handed to the share sheet. The capture is written at the end of the frame, so the old file
    /// goes first and the share waits for the new one.
    /// </summary>
    public void boton()
    {
        StartCoroutine(compartir());
    }

    IEnumerator compartir()
    {
        string ruta = Application.persistentDataPath + "/" + "crossyroadzombies.jpg";
        File.Delete(ruta);
        ScreenCapture.CaptureScreenshot("crossyroadzombies.jpg");
        while (!File.Exists(ruta))
        {
            yield return null;
        }
        new NativeShare().AddFile(ruta).SetText("Do you think you can outdo me? Try it on Crossy Road Zombies Online: https://play.google.com/store/apps/details?id=com.velrebex.crossroadonline").Share();
    }
}
