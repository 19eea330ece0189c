/*
 * Controls the optional pet. It trails the player horizontally with smoothing and fires its own
 * bullets while the button or touch is held. For pet type 3 it also swings back and forth. The
 * bullet prefab, fire rate and swing depend on the PlayerController statics for pet type and
 * level.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PetController : MonoBehaviour
{
    public GameObject shootPosition;
    public GameObject[] bullet;
    private float baseShootIntervals;
    private float shootIntervalUpgrade;
    private bool canShoot;
    private float swingAngle;
    private GameObject player;
    private float xVelocity;
    private Vector3 destination;
    private float followSpeedDelay = 0.3f;

    private void Awake()
    {
        canShoot = true;
        baseShootIntervals = 0.4f;
        shootIntervalUpgrade = 0;
        player = GameObject.FindGameObjectWithTag("Player");
        destination = player.transform.position;

        // Level 0 with type 0 hides the pet at start. UpgradeController shows it again on the
        // first pet purchase.
        if(PlayerController.playerPetLevel == 0 && PlayerController.playerPetType == 0) {
            gameObject.SetActive(false);
        }
    }

    private void Update()
    {
        followPlayer();
        
        if (Input.GetMouseButton(0)) {
            StartCoroutine(shootBullets());
        }
        
        calculateUpgradeSystemValues();

        if(PlayerController.playerPetType == 3) {
            swingPet();
        }
    }

    private void swingPet()
    {
        // The angle ping-pongs between 330 and 390 degrees, one second each way, i.e. 30 degrees
        // either side of 360.
        swingAngle = Mathf.PingPong(Time.time, 1f)*60+330;
        transform.rotation = Quaternion.Euler(0, 180, swingAngle);
    }

    private void calculateUpgradeSystemValues()
    {
        // Each pet level cuts 0.04 s from the 0.4 s cooldown, so level 5 fires every 0.2 s.
        shootIntervalUpgrade = PlayerController.playerPetLevel * 0.04f;
    }

    private void followPlayer()
    {
        if(!GameController.gameIsStarted || GameController.gameIsOver) {
            return;
        }

        destination = player.transform.position;
        
        float displacementX = 0;

        // Keeps the pet one unit to the player's right, switching to the left once the player is
        // at x 2 or more.
        if(destination.x >= 2f) {
            displacementX = -1f;
        } else {
            displacementX = 1f;
        }
        
        // xVelocity holds the damping state between frames, so it must stay a field.
        float currentPositionX = Mathf.SmoothDamp(transform.position.x, destination.x + displacementX, ref xVelocity, followSpeedDelay);
        transform.position = new Vector3(currentPositionX, transform.position.y, transform.position.z);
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
            GameObject myBullet = Instantiate(bullet[PlayerController.playerPetType], shootPosition.transform.position, transform.rotation);
            myBullet.name = "Bullet-Pet";
            myBullet.GetComponent<BulletHolder>().ownerID = 1;
            // With swinging, 360 - swingAngle runs from 30 to -30. For other pet types swingAngle
            // stays 0, so this is 360.
            myBullet.GetComponent<BulletHolder>().startingRotationZ = 360 - swingAngle;
            yield return new WaitForSeconds(baseShootIntervals - shootIntervalUpgrade);
            canShoot = true;
        }
    }
}
