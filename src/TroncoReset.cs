/*
 * Records the object's position on wake; ResetPos moves it back there.
 */
using UnityEngine;

public class TroncoReset : MonoBehaviour
{
    Vector3 startpos;
    void Awake()
    {
        startpos = transform.position;
    }
    public void ResetPos()
    {
        transform.position = startpos;
    }
}
