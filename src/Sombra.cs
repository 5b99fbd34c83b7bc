/*
 * Destroys this object on wake when the shadows preference is 0.
 */
using UnityEngine;

public class Sombra : MonoBehaviour
{
    void Awake()
    {
        if (PlayerPrefs.GetInt("shadows") == 0)
        {
            Destroy(gameObject);
        }
    }
}
