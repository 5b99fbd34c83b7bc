/*
 * Builds one row of ground. The constructor instantiates the base tile under the
 * GameController-tagged object. SpawnX fills the rest of the row toward negative X with random
 * tiles of the same type. SpawnCar gives the base a CarController holding moving objects that all
 * share one random facing.
 */
using UnityEngine;
public class Suelo
{
    GameObject Base;
    int Numero_Parcelas_X;
    TypeObjects type;
    public Suelo(GameObject Base, Vector3 posicion, int Numero_Parcelas_X, TypeObjects type)
    {
        this.type = type;
        this.Numero_Parcelas_X = Numero_Parcelas_X;
        this.Base = GameObject.Instantiate(Base, posicion, Quaternion.identity);
        this.Base.transform.SetParent((GameObject.FindWithTag("GameController").transform));
    }
    public void SpawnX()
    {
        for (int i = 1; i < Numero_Parcelas_X; i++)
        {
            GameObject clone = GameObject.Instantiate(type.Suelos[Random.Range(0, type.Suelos.Length)], new Vector3(-2.995f * i, 0, Base.transform.position.z), Quaternion.identity);
            clone.transform.SetParent(Base.transform);
            // Outer columns lose the BoxCollider on their default child; i 2 gives x -5.99 and i
            // 22 gives -65.89, both outside -62.9001 to -8.995.
            if (clone.transform.position.x > -8.995f || clone.transform.position.x < -62.9001f)
            {
                Transform Forest = clone.transform.Find("default");
                if (Forest)
                {
                    if (Forest.GetComponent<BoxCollider>())
                    {
                        GameObject.Destroy(Forest.GetComponent<BoxCollider>());

                    }
                }


            }

        }
    }
    public GameObject GetBase()
    {
        return Base;
    }
    public bool der()
    {
        // Int Random.Range excludes the upper bound, so this yields -1 or 0, and -1 maps to true.
        return Random.Range(-1, 1) == 0 ? false : true;
    }
    public Vector3 randomDir(bool b)
    {
        return (b) ? new Vector3(0, 0, 0) : new Vector3(0, 180, 0);
    }

    public void SpawnCar(int Numero, float distancia, TypeObjects cocheTipo, TexturasVehiculo Texturas)
    {
        bool b = der();
        CarController cC = Base.AddComponent<CarController>();
        Vector3 dir = randomDir(b);
        for (int i = 0; i < Numero; i++)
        {
            // Each car starts a random 2 to 20 units left of the base, offset by distancia times
            // its index.
            Vector3 pos = new Vector3(Base.transform.position.x - Random.Range(2f, 20f) + distancia * i, 0.303f, Base.transform.position.z);
            coche c = new coche(cocheTipo, pos);
            c.GetCar().transform.SetParent(Base.transform);
            cC.AddCar(c.GetCar());
            c.SetColor(Texturas);
            c.SetRot(dir);
            cC.SetRot(b);
            cC.distancia = distancia;
            cC.organizar();
        }
        cC.Comenzar();

    }
}
