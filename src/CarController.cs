using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Moves the cars or logs of one row along x, all one way, and brings a car that passes one end of
/// the span back in at the other. The span lies beyond the playable strip of PlayerController.
/// Everything a running row needs is a public field, so a copy of the row moves its own cars.
/// </summary>
public class CarController : MonoBehaviour
{
    public List<GameObject> coches = new List<GameObject>();
    public float distancia;
    public float v = 5;
    public bool derecha;
    public bool comenzado;
    public float minX = -75;
    public float maxX = 0;
    public TypeObjects Coche;

    public void AddCar(GameObject car)
    {
        coches.Add(car);
    }
    public void SetRot(bool b)
    {
        derecha = b;
    }
    public void organizar()
    {
        foreach (GameObject car in coches)
        {
            Vector3 pos = car.transform.position;
            if (pos.x > maxX)
            {
                pos.x -= maxX - minX;
            }
            else if (pos.x < minX)
            {
                pos.x += maxX - minX;
            }
            car.transform.position = pos;
        }
    }
    public void Comenzar()
    {
        comenzado = true;
    }
    /// <summary>
    /// Online: adds a car of prefab number kind from Coche, distancia behind the row's last car.
    /// </summary>
    public void SpawnCar(int kind)
    {
        float x = coches.Count == 0 ? (minX + maxX) / 2 : coches[coches.Count - 1].transform.position.x + (derecha ? -distancia : distancia);
        GameObject car = Instantiate(Coche.Suelos[kind], new Vector3(x, 0.303f, transform.position.z), Quaternion.Euler(0, derecha ? 0 : 180, 0));
        car.transform.SetParent(transform);
        coches.Add(car);
        organizar();
    }
    void Update()
    {
        if (comenzado)
        {
            foreach (GameObject car in coches)
            {
                car.transform.position = car.transform.position + new Vector3(derecha ? v : -v, 0, 0) * Time.deltaTime;
            }
            organizar();
        }
    }
}
