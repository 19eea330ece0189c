/*
 * Spawns enemies while a game is running, one at a time with a four-second pause, as long as the
 * count of tagged enemies stays within the cap. A running counter picks the tier for each spawn.
 * Each new enemy gets a bornHealth derived from the player's upgrade statics.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemySpawnerController : MonoBehaviour
{
    public GameObject[] availableEnemyObjects;
    private int spawnCounter;
    private float spawnIntervals = 4f;
    private bool canSpawn;

    public static int maximumNumberOfEnemiesInScene = 5;

    private void Awake()
    {
        canSpawn = true;
        spawnCounter = 0;
    }

    private void Update()
    {
        // A new coroutine starts every frame. canSpawn lets only one through, holding the slot for
        // spawnIntervals, and the others exit at once.
        StartCoroutine(spawnEnemy());
    }

    public IEnumerator spawnEnemy()
    {
        if(!GameController.gameIsStarted || GameController.gameIsOver) {
            yield break;
        }

        if(!canSpawn) {
            yield break;
        }

        GameObject[] enemiesInScene = GameObject.FindGameObjectsWithTag("Enemy");
        // The check is strictly greater, so a spawn still happens with exactly 5 enemies present,
        // bringing the count to 6.
        if(enemiesInScene.Length > maximumNumberOfEnemiesInScene) {
            print("Too many enemies are already inside the scene. Will not create new ones...");
            yield break;
        }

        if(canSpawn) {
            canSpawn = false;
            spawnCounter++;
            print("Spawn counter: " + spawnCounter);
            int enemyIndexToSpawn = 0;
            // Spawns 3, 6, 10, 15 and 20 bring tiers 1, 2, 3, 2 and 2. Every other spawn,
            // including all after the 20th, is tier 0.
            if(spawnCounter == 3) {
                enemyIndexToSpawn = 1;
            } else if(spawnCounter == 6) {
                enemyIndexToSpawn = 2;
            } else if(spawnCounter == 10) {
                enemyIndexToSpawn = 3;
            } else if(spawnCounter == 15) {
                enemyIndexToSpawn = 2;
            } else if(spawnCounter == 20) {
                enemyIndexToSpawn = 2;
            } else {
                enemyIndexToSpawn = 0;
            }

            // x is random in [-2.5, 2), and y is fixed at 7.
            GameObject myEnemy = Instantiate(availableEnemyObjects[enemyIndexToSpawn], new Vector3(Random.Range(-2.5f, 2f), 7, 0), Quaternion.identity);
            myEnemy.name = "Enemy";

            int enemyHealth = (2 + PlayerController.playerBulletLevel) * (1 + PlayerController.playerBulletType) + (1 + PlayerController.playerPetLevel) * (1 + PlayerController.playerPetType);
            // Set before the enemy's Start runs, so EnemyController adds it to its base health.
            myEnemy.GetComponent<EnemyController>().bornHealth = enemyHealth;

            yield return new WaitForSeconds(spawnIntervals);
            canSpawn = true;
        }
    }
}
