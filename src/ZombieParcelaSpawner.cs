using UnityEngine;

public class ZombieParcelaSpawner : MonoBehaviour
{
    public GameObject[] Zombies;
    // Start is called before the first frame update
    void Start()
    {
        // Activates exactly one randomly chosen zombie. An empty array throws.
        Zombies[Random.Range(0, Zombies.Length)].SetActive(true);
    }
}
