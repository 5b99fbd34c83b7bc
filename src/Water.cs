/*
 * On wake, sets direccion to 10 or -10 at random; Random.Range(0, 2) returns 0 or 1, and 0 gives
 * -10.
 */
using UnityEngine;

public class Water : MonoBehaviour
{
    public float direccion;
    void Awake()
    {
        int x = Random.Range(0, 2);
        if (randomDir(x))
        {
            direccion = 10;
        }
        else
        {
            direccion = -10;
        }
    }
    bool randomDir(int x)
    {
        if (x == 0)
        {
            return false;
        }

        return true;
    }
}
