using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ZombieAudioController : MonoBehaviour
{
    public GameObject[] zombieParcelaSpawners;
    // Start is called before the first frame update
    IEnumerator Start()
    {
        // Waits 10 seconds so Spawner's delayed copies exist. The array stays empty until then and
        // only holds objects active at that moment.
        yield return new WaitForSeconds(10);
        zombieParcelaSpawners = GameObject.FindGameObjectsWithTag("Parcelazombie");
    }


}
