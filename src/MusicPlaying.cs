using UnityEngine;

/// <summary>
/// Plays the looping music of its AudioSource while PlayerPrefs "music" is 1. OptionButon sends
/// UpdateMusic to the object named MusicPlaying when the setting changes.
/// </summary>
public class MusicPlaying : MonoBehaviour
{
    void Start()
    {
        UpdateMusic();
    }
    void UpdateMusic()
    {
        AudioSource source = GetComponent<AudioSource>();
        if (PlayerPrefs.GetInt("music") == 1)
        {
            source.Play();
        }
        else
        {
            source.Stop();
        }
    }
}
