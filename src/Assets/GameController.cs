/*
 * Keeps game-wide state in static fields that other scripts can read, and starts play on Space or
 * a call to startTheGame. It shows the reload button while gameIsOver is true. Each frame it also
 * polls debug keys that upgrade or reset the player, and writes PlayerController's static values
 * into the text labels.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameController : MonoBehaviour
{
    public GameObject startGameLabel;
    public GameObject debugPlayerBulletLevel;
    public GameObject debugPlayerBulletType;
    public GameObject debugPetBulletLevel;
    public GameObject debugPetBulletType;
    public GameObject debugGameTimer;
    public GameObject playerCoinsUI;
    public GameObject reloadButton;
    public GameObject gameLogo;

    public static bool gameIsStarted;
    public static bool gameIsOver;
    public static float gameStartTime;

    private GameObject player;

    /// <summary>
    /// Static fields outlive a scene reload, so they are reset here. Otherwise a reload after game
    /// over would begin with gameIsOver still true.
    /// </summary>
    private void Awake()
    {
        gameIsStarted = false;
        gameIsOver = false;
        gameStartTime = 0;
        startGameLabel.SetActive(true);
        player = GameObject.FindGameObjectWithTag("Player");
    }

    private void Update()
    {
        if(Input.GetKeyUp(KeyCode.Space)) {
            startTheGame();
        }

        if(gameIsOver) {
            reloadButton.SetActive(true);
        }

        debugOnUI();
    }

    public void startTheGame()
    {
        // This guard makes repeated Space presses or background clicks harmless once play has
        // begun.
        if(gameIsStarted) {
            return;
        }
        gameIsStarted = true;
        // Time.timeSinceLevelLoad restarts at zero on each scene load, so this start time stays
        // consistent after a reload.
        gameStartTime = Time.timeSinceLevelLoad;
        startGameLabel.SetActive(false);
        gameLogo.SetActive(false);
        reloadButton.SetActive(false);
    }

    private void debugOnUI()
    {
        if(Input.GetKeyUp(KeyCode.U)) {
            player.GetComponent<PlayerController>().upgradeBulletLevel();
        }
        
        if(Input.GetKeyUp(KeyCode.P)) {
            player.GetComponent<PlayerController>().upgradePetLevel();        
        }

        if(Input.GetKeyUp(KeyCode.L)) {
            player.GetComponent<PlayerController>().resetAllUpgrades();
        }

        // Reloading the active scene runs Awake again, which clears the static state.
        if(Input.GetKeyUp(KeyCode.R)) {
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        }

        

        debugPlayerBulletLevel.GetComponent<TextMesh>().text = "Player Bullet Level: " + PlayerController.playerBulletLevel;
        debugPlayerBulletType.GetComponent<TextMesh>().text = "Player Bullet Type: " + PlayerController.playerBulletType;
        
        debugPetBulletLevel.GetComponent<TextMesh>().text = "Pet Bullet Level: " + PlayerController.playerPetLevel;
        debugPetBulletType.GetComponent<TextMesh>().text = "Pet Bullet Type: " + PlayerController.playerPetType;

        // The cast truncates, so 12.9 seconds shows as 12.
        debugGameTimer.GetComponent<TextMesh>().text = "Timer: " + (int)Time.timeSinceLevelLoad;

        playerCoinsUI.GetComponent<TextMesh>().text = "" + PlayerController.totalCoins;

    }
}
