using UnityEngine;

public class Screenshot : MonoBehaviour
{

    public GameObject logo;
    public string[] Textos;
    /// <summary>
    /// On mobile the relative file name is written under persistentDataPath, which is the path
    /// handed to the share sheet.
    /// </summary>
    public void boton()
    {
        ScreenCapture.CaptureScreenshot("crossyroadzombies.jpg");
        new NativeShare().AddFile(Application.persistentDataPath + "/" + "crossyroadzombies.jpg").SetText("Do you think you can outdo me? Try it on Crossy Road Zombies Online: https://play.google.com/store/apps/details?id=com.velrebex.crossroadonline").Share();
    }
}
