/*
 * A toggle button backed by a PlayerPrefs int stored under the key ID. A nonzero value shows
 * spritesButon[1], and zero, including an unset key, shows spritesButon[0].
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


public class OptionButon : MonoBehaviour
{
    public Sprite[] spritesButon;
    public string ID;
    void Awake()
    {
        GetComponent<Image>().sprite = PlayerPrefs.GetInt(ID) != 0 ? spritesButon[1] : spritesButon[0];
    }
    public void Change()
    {
        // Flips the stored value between 0 and 1, then reads it back to pick the sprite. For the
        // music key, MusicPlaying is asked to run UpdateMusic.
        PlayerPrefs.SetInt(ID,PlayerPrefs.GetInt(ID) != 0 ? 0 : 1);
        GetComponent<Image>().sprite = PlayerPrefs.GetInt(ID) != 0 ? spritesButon[1] : spritesButon[0];
        if(ID == "music")
        {
            GameObject.Find("MusicPlaying").SendMessage("UpdateMusic", SendMessageOptions.DontRequireReceiver);
        }
    }

}
