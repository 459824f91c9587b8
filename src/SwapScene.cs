/*
 * A left click toggles scenes: the scene named TitleCard loads build index 1, and any other scene
 * loads index 0. Releasing Escape quits.
 */
using UnityEngine.SceneManagement;
using UnityEngine;

public class SwapScene : MonoBehaviour
{
    public Scene titleScreen;
    public Scene gameScreen;

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            if (SceneManager.GetActiveScene().name == "TitleCard")
            {
                SceneManager.LoadScene(1);
            }
            else
            {
                SceneManager.LoadScene(0);
            }
        }

        if (Input.GetKeyUp(KeyCode.Escape))
        {
            Application.Quit();
        }
    }
}
