/*
 * Creatable asset listing the tile prefabs that Spawner and Suelo pick from at random.
 */
using UnityEngine;
[CreateAssetMenu(fileName = "Tipo de suelo", menuName = "Spawner/Tipo", order = 1)]
public class TypeObjects : ScriptableObject
{
    public GameObject[] Suelos;
}
