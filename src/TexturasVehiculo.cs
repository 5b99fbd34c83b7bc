/*
 * Creatable asset holding the Colores materials that Suelo passes to each vehicle.
 */
using UnityEngine;
[CreateAssetMenu(fileName = "Materiales para vehiculo", menuName = "Spawner/Materiales", order = 1)]
public class TexturasVehiculo : ScriptableObject
{
    public Material[] Colores;
}
