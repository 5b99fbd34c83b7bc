using UnityEngine;
/// <summary>
/// One vehicle or log of a row: a random prefab of its type, placed where the row asks.
/// </summary>
public class coche
{
    GameObject car;
    public coche(TypeObjects tipo, Vector3 pos)
    {
        car = GameObject.Instantiate(tipo.Suelos[Random.Range(0, tipo.Suelos.Length)], pos, Quaternion.identity);
    }
    public GameObject GetCar()
    {
        return car;
    }
    public void SetColor(TexturasVehiculo Texturas)
    {
        car.GetComponent<Renderer>().material = Texturas.Colores[Random.Range(0, Texturas.Colores.Length)];
    }
    public void SetRot(Vector3 rot)
    {
        car.transform.rotation = Quaternion.Euler(rot.x, rot.y, rot.z);
    }
}
