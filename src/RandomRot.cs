/*
 * Turns this object about Z by a random angle on wake.
 */
using UnityEngine;

public class RandomRot : MonoBehaviour
{
    void Awake()
    {
        transform.Rotate(0, 0, Random.Range(0f, 360f));
    }
}
