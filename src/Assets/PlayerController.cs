/*
 * Runs the player ship and owns the shared progress state: the static bullet and pet types and
 * levels and the coin total. Awake loads these from PlayerPrefs, and the enemy, spawner, pet and
 * upgrade scripts read them. Each frame the ship follows the pointer horizontally within x -3 to 3
 * and, while the button is held, fires on a cooldown that bullet level shortens. The upgrade
 * methods raise level from 0 to 5, then roll over to the next type, saving the result to
 * PlayerPrefs. Touching a coin banks it, and touching an enemy ends the game.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerController : MonoBehaviour
{
    /// <summary>
    /// These statics are shared by every other script and outlive scene loads, which is why Awake
    /// reloads them from PlayerPrefs.
    /// </summary>
    public static int playerBulletType;
    public static int playerBulletLevel;
    public static int playerPetType;
    public static int playerPetLevel;

    public GameObject shootPosition;
    public GameObject[] bullet;
    private GameObject myPet;
    private float baseShootIntervals;
    private float shootIntervalUpgrade;
    private bool canShoot;
    
    public static int totalCoins;

    private float xVelocity;
    private float fingerOffset = 0;
    private float followSpeedDelay = 0;
    private Vector3 screenToWorldVector = Vector3.zero;

    public AudioClip coinSfx;
    public AudioClip shootSfx;
    public AudioClip deathSfx;

    public GameObject explosion;

    private void Awake()
    {
        // Restores normal speed, since a game over leaves timeScale at 0.3.
        Time.timeScale = 1f;
        screenToWorldVector = Vector3.zero;
        canShoot = true;
        baseShootIntervals = 0.3f;
        shootIntervalUpgrade = 0;
        // GetInt returns 0 when the key is absent, so a fresh install starts with no coins.
        totalCoins = PlayerPrefs.GetInt("TotalCoins");

        myPet = GameObject.FindGameObjectWithTag("Pet");

        resolvePlayerBulletSystem();
    }

    private void resolvePlayerBulletSystem()
    {
        // Missing keys default to 0, so a new player has bullet type 0, level 0, and no pet.
        if(PlayerPrefs.HasKey("PlayerBulletType")) {
            playerBulletType = PlayerPrefs.GetInt("PlayerBulletType");
        } else {
            playerBulletType = 0;
        }

        if(PlayerPrefs.HasKey("PlayerBulletLevel")) {
            playerBulletLevel = PlayerPrefs.GetInt("PlayerBulletLevel");
        } else {
            playerBulletLevel = 0;
        }

        if(PlayerPrefs.HasKey("PlayerPetType")) {
            playerPetType = PlayerPrefs.GetInt("PlayerPetType");
        } else {
            playerPetType = 0;
        }

        if(PlayerPrefs.HasKey("PlayerPetLevel")) {
            playerPetLevel = PlayerPrefs.GetInt("PlayerPetLevel");
        } else {
            playerPetLevel = 0;
        }
    }

    // Update is called once per frame
    void Update()
    {
        followPlayerFinger();
        
        if (Input.GetMouseButton(0)) {
            StartCoroutine(shootBullets());
        }
        
        calculateUpgradeSystemValues();
    }

    private void calculateUpgradeSystemValues()
    {
        shootIntervalUpgrade = playerBulletLevel * 0.04f;
    }

    private void followPlayerFinger()
    {
        if(!GameController.gameIsStarted || GameController.gameIsOver) {
            return;
        }

        if (Input.touchCount > 0 || Input.GetMouseButton(0)) {
            // Depth 10 is the distance from the camera at which the screen point is converted to
            // world space.
            screenToWorldVector = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y + fingerOffset, 10f));
            // With followSpeedDelay at 0 the smoothing adds almost no lag, so the ship nearly
            // snaps to the pointer's x before the clamp.
            float currentPositionX = Mathf.SmoothDamp(transform.position.x, screenToWorldVector.x, ref xVelocity, followSpeedDelay);

            if(currentPositionX > 3) 
                { currentPositionX = 3; }
            if(currentPositionX < -3)
                {currentPositionX = -3;}

            transform.position = (new Vector3(currentPositionX, transform.position.y, transform.position.z));
        }
    } 

    public IEnumerator shootBullets()
    {
        if(!GameController.gameIsStarted || GameController.gameIsOver) {
            yield break;
        }

        if(!canShoot) {
            yield break;
        }
        
        if(canShoot) {
            canShoot = false;
            GameObject myBullet = Instantiate(bullet[playerBulletType], shootPosition.transform.position, Quaternion.identity);
            myBullet.name = "Bullet-Player";
            myBullet.GetComponent<BulletHolder>().ownerID = 0;
            playOneshotSfx(shootSfx);

            // The cooldown is 0.3 s minus 0.04 s per bullet level: level 0 fires every 0.3 s and
            // level 5 every 0.1 s.
            yield return new WaitForSeconds(baseShootIntervals - shootIntervalUpgrade);
            canShoot = true;
        }
    }

    public void upgradeBulletLevel()
    {
        // Level runs 0 to 5 within a type, and from level 5 it wraps to level 0 of the next type,
        // e.g. type 0 level 5 becomes type 1 level 0. Type 3 level 5 is the cap.
        if(playerBulletType == 3 && playerBulletLevel == 5) {
            print("Maximum bullet upgrade in use. No more upgrade is possible.");
            return;
        }
        if(playerBulletLevel < 5) {
            playerBulletLevel++;
        } else{
            playerBulletLevel = 0;
            playerBulletType++;
        }
        // Saved at once, so the upgrade persists even if the game closes before a run.
        PlayerPrefs.SetInt("PlayerBulletLevel", playerBulletLevel);
        PlayerPrefs.SetInt("PlayerBulletType", playerBulletType);
    }


    public void upgradePetLevel()
    {
        // Same progression as bullets, applied to the pet.
        if(playerPetType == 3 && playerPetLevel == 5) {
            print("Maximum pet upgrade in use. No more upgrade is possible.");
            return;
        }
        if(playerPetLevel < 5) {
            playerPetLevel++;
        } else{
            playerPetLevel = 0;
            playerPetType++;
        }
        PlayerPrefs.SetInt("PlayerPetLevel", playerPetLevel);
        PlayerPrefs.SetInt("PlayerPetType", playerPetType);
    }

    /// <summary>
    /// Zeros all four statics and their saved keys, leaving the coin total as it is.
    /// </summary>
    public void resetAllUpgrades()
    {
        playerBulletLevel = 0;
        playerBulletType = 0;
        playerPetLevel = 0;
        playerPetType = 0;

        PlayerPrefs.SetInt("PlayerBulletLevel", playerBulletLevel);
        PlayerPrefs.SetInt("PlayerBulletType", playerBulletType);
        PlayerPrefs.SetInt("PlayerPetLevel", playerPetLevel);
        PlayerPrefs.SetInt("PlayerPetType", playerPetType);
    }

    private void OnTriggerEnter(Collider col)
    {
        if(col.gameObject.tag == "Coin"){
            playOneshotSfx(coinSfx);
            totalCoins++;
            // Saved on every pickup, so the total is kept however the run ends.
            PlayerPrefs.SetInt("TotalCoins", totalCoins);
            Destroy(col.gameObject);
        }

        if(col.gameObject.tag == "Enemy") {
            print("Game Over");
            playOneshotSfx(deathSfx);
            
            GameObject myExplosion = Instantiate(explosion, transform.position, Quaternion.Euler(90, 90, 0));
            myExplosion.name = "Explosion";

            // The shared flag stops spawning, following and shooting in every script that checks
            // it.
            GameController.gameIsOver = true;

            if(myPet) {
                myPet.SetActive(false);
            }

            // The ship is hidden and its collider switched off rather than destroyed, so its
            // AudioSource can finish the death sound and no further triggers fire.
            GetComponent<Renderer>().enabled = false;
            GetComponent<BoxCollider>().enabled = false;

            // Slows the world to 30% after death. Awake sets it back to 1.
            Time.timeScale = 0.3f;
        }
    }

    private void playOneshotSfx(AudioClip ac)
    {
        GetComponent<AudioSource>().PlayOneShot(ac);
    }
}
