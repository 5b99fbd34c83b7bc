using UnityEngine;

/// <summary>
/// A flag of the online track, taken down when the other player scores.
/// </summary>
public class banderas : MonoBehaviour
{
    public void Kill()
    {
        gameObject.SetActive(false);
    }
}
