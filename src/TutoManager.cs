using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The tutorial scene. A tap ends it: hasBeenSeen survives the reload of scene 0, which saves it.
/// </summary>
public class TutoManager : MonoBehaviour
{
    public static bool hasBeenSeen;

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            EndTuto();
        }
    }

    public void EndTuto()
    {
        hasBeenSeen = true;
        SceneManager.LoadScene(0);
    }
}
