/*
 * Loads the scene named start_scene as soon as any key or mouse button goes down.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MattTestSceneController : MonoBehaviour
{
    private void Update()
    {
        if(Input.anyKeyDown)
        {
            SceneManager.LoadScene("start_scene");
        }
    }
}
