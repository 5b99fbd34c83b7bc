/*
 * Builds the level once. Awake keeps the first instance as the singleton and starts SpawnZ, which
 * lays one Suelo row per step along Z, 2.7258 units apart. Rows before Numero_Parcelas_Neutral use
 * types[8], the row at it uses types[7] with logs, and later rows take a random entry of types,
 * adding cars for carretera and logs for agua. Three seconds after the loop, children of this
 * object are cloned ahead of and behind the generated rows.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Spawner : MonoBehaviour
{
    public static Spawner singleton;
    public TypeObjects[] types;
    public TypeObjects carretera;
    public TypeObjects agua;
    public TypeObjects Coche;
    public TypeObjects Troncos;
    [Space(20)]
    public int Numero_Parcelas_X;
    public int Numero_Parcelas_Z;
    /// <summary>
    /// Rows with z below this use types[8], the row equal to it uses types[7] plus logs, and later
    /// rows are random.
    /// </summary>
    public int Numero_Parcelas_Neutral = 5;
    [Space(20)]
    public int Min_Coches;
    public int Max_Coches;
    [Space(20)]
    public int Min_Distancia_Coches;
    public int Max_Distancia_Coches;
    [Space(20)]
    public int Min_Troncos;
    public int Max_Troncos;
    [Space(20)]
    public int Min_Distancia_Troncos;
    public int Max_Distancia_Troncos;
    [Space(20)]
    public List<GameObject> Parcelas = new List<GameObject>();
    [Space(20)]
    public int NumeroDeCopiasRespawn = 13;
    /// <summary>
    /// Last z generated, equal to Numero_Parcelas_Z - 1 after the loop.
    /// </summary>
    private float lastIndex;
    public TexturasVehiculo texturasVehiculo;

    private void Awake()
    {
        if (singleton == null)
        {
            singleton = this;
        }
        else if (singleton != this)
        {
            // A duplicate destroys itself and returns before starting its own SpawnZ.
            Destroy(gameObject);
            return;
        }
        StartCoroutine(SpawnZ());
    }

    IEnumerator SpawnZ()
    {


        // Starting at -1 makes Numero_Parcelas_Z + 1 rows, each at z times 2.7258. With
        // Numero_Parcelas_Neutral 5, rows -1 to 4 use types[8], row 5 uses types[7] and rows from
        // 6 on pick a random type.
        for (int z = -1; z < Numero_Parcelas_Z; z++)
        {
            if (z > Numero_Parcelas_Neutral)
            {
                int index = Random.Range(0, types.Length);
                // Compared by reference against the carretera asset.
                if (types[index] == carretera)
                {
                    Suelo Parcela = new Suelo(types[index].Suelos[Random.Range(0, types[index].Suelos.Length)], new Vector3(0, 0, 2.7258f) * z, Numero_Parcelas_X, types[index]);
                    Parcela.SpawnX();
                    Parcela.SpawnCar(Random.Range(Min_Coches, Max_Coches), Random.Range(Min_Distancia_Coches, Max_Distancia_Coches), Coche, texturasVehiculo);
                    Parcelas.Add(Parcela.GetBase());
                }
                else if (types[index] == agua)
                {
                    Suelo Parcela = new Suelo(types[index].Suelos[Random.Range(0, types[index].Suelos.Length)], new Vector3(0, 0, 2.7258f) * z, Numero_Parcelas_X, types[index]);
                    Parcela.SpawnX();
                    Parcela.SpawnCar(Random.Range(Min_Troncos, Max_Troncos), Random.Range(Min_Distancia_Troncos, Max_Distancia_Troncos), Troncos, texturasVehiculo);
                    Parcelas.Add(Parcela.GetBase());
                }
                else
                {
                    Suelo Parcela = new Suelo(types[index].Suelos[Random.Range(0, types[index].Suelos.Length)], new Vector3(0, 0, 2.7258f) * z, Numero_Parcelas_X, types[index]);
                    Parcela.SpawnX();
                    Parcelas.Add(Parcela.GetBase());
                }


            }
            else if (z < Numero_Parcelas_Neutral)
            {
                Suelo Parcela = new Suelo(types[8].Suelos[Random.Range(0, types[8].Suelos.Length)], new Vector3(0, 0, 2.7258f) * z, Numero_Parcelas_X, types[8]);
                Parcela.SpawnX();
                Parcelas.Add(Parcela.GetBase());
            }
            else
            {
                Suelo Parcela = new Suelo(types[7].Suelos[Random.Range(0, types[7].Suelos.Length)], new Vector3(0, 0, 2.7258f) * z, Numero_Parcelas_X, types[7]);
                Parcela.SpawnX();
                Parcela.SpawnCar(Random.Range(Min_Troncos, Max_Troncos), Random.Range(Min_Distancia_Troncos, Max_Distancia_Troncos), Troncos, texturasVehiculo);
                Parcelas.Add(Parcela.GetBase());
            }
            lastIndex = z;
        }
        yield return new WaitForSeconds(3);
        for (int i = 0; i < NumeroDeCopiasRespawn; i++)
        {
            // Child i is copied to row lastIndex + i + 1, continuing right after the last
            // generated row; this needs at least NumeroDeCopiasRespawn children.
            Instantiate(transform.GetChild(i).gameObject, new Vector3(0, 0, 2.7258f) * (lastIndex + i + 1f), Quaternion.identity);
        }
        for (int i = 0; i < 5; i++)
        {
            // Copies children Numero_Parcelas_Z down to Numero_Parcelas_Z - 4 onto rows -2 through
            // -6, so i 0 lands at z -5.4516. It needs at least Numero_Parcelas_Z + 1 children.
            Instantiate(transform.GetChild(Numero_Parcelas_Z - i).gameObject, new Vector3(0, 0, 2.7258f) * (((i + 2) * -1)), Quaternion.identity);
        }
        StopAllCoroutines();
    }
}
