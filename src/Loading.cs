/*
 * Starts loading the scene named Scene_Name asynchronously as soon as this component starts.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Loading : MonoBehaviour
{
    public string Scene_Name = "Infinite";
    void Start()
    {
        SceneManager.LoadSceneAsync(Scene_Name);
    }
}
