/*
 * Routes mouse releases by object name. Background starts the game through the GameController
 * found by tag, and ReloadButton reloads the active scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class InputReceiver : MonoBehaviour
{
    private GameObject gc;

    private void Awake()
    {
        gc = GameObject.FindGameObjectWithTag("GameController");
    }

    private void OnMouseUp()
    {
        if(gameObject.name == "Background") {
            gc.GetComponent<GameController>().startTheGame();
        }

        if(gameObject.name == "ReloadButton") {
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        }
    }
}
