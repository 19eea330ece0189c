/*
 * Drives one enemy from spawn to death. It gets a random sideways push, computes its health once
 * in Start from its type and the player's upgrade statics, spins its body and shows its health
 * each frame, and bounces off the borders. Damage comes in from outside through loseHealth. Update
 * checks for health of zero or less, drops a coin and an explosion, splits any non-zero type into
 * two enemies of the next lower type, and destroys itself.
 */
using UnityEngine;

public class EnemyController : MonoBehaviour
{
    /// <summary>
    /// Tier of this enemy, 0 to 3. It picks the health formula, the depth offset and the spin
    /// speed, and enemyType - 1 is the prefab index of its minions in allAvailableEnemies.
    /// </summary>
    public int enemyType;
    public GameObject lifeCounterGo;
    public GameObject bodyGo;
    public GameObject coin;
    public GameObject explosion;
    public GameObject[] allAvailableEnemies;
    /// <summary>
    /// Spawners set this after Instantiate but before Start runs, so the sum in Start uses the
    /// assigned value. The default 5 is used only when nothing sets it.
    /// </summary>
    internal int bornHealth = 5;
    internal int baseHealth;
    internal int mainHealth;
    private int deathForceX = 3;
    private int deathForceY = 6;
    private int floorBounceForce = 3;
    private Vector3 initialForce;
    private float bodyRotationSpeed = -90f;

    private void Awake()
    {
        // Random.Range with int arguments excludes the upper bound, so the push is 1 or 2 units to
        // the right.
        initialForce = new Vector3(Random.Range(1, 3), 0, 0);
        // Moves higher tiers back in depth, e.g. type 3 is offset by 0.36 on z.
        transform.position = transform.position + new Vector3(0, 0, 0.12f * enemyType);
    }


    private void Start()
    {
        GetComponent<Rigidbody>().AddForce(initialForce, ForceMode.Impulse);
        resolveBaseHealthPerType();
        mainHealth = baseHealth+bornHealth;
    }

    private void resolveBaseHealthPerType()
    {
        // Types outside 0 to 3 leave baseHealth at 0. Example with bullet type 1 and pet type 0:
        // type 0 gets 2, type 1 gets 16, type 2 gets 60, type 3 gets 150.
        switch(enemyType)
        {
            case 0:
                baseHealth = 1 + PlayerController.playerBulletType + PlayerController.playerPetType;
                break;
            case 1:
                baseHealth = 8 * (1 + PlayerController.playerBulletType + PlayerController.playerPetType);
                break;
            case 2:
                baseHealth = 20 * (2 + PlayerController.playerBulletType + PlayerController.playerPetType);
                break;
            case 3:
                baseHealth = 50 * (2 + PlayerController.playerBulletType + PlayerController.playerPetType);
                break;
        }
    }

    // Update is called once per frame
    void Update()
    {
        rotateBody();
        lifeCounterGo.GetComponent<TextMesh>().text = mainHealth.ToString();
        // Death is detected here once per frame rather than inside loseHealth, so several hits in
        // one frame still give only one coin and one split.
        if (mainHealth <= 0) {
            GameObject myCoin = Instantiate(coin, transform.position, Quaternion.identity);
            myCoin.name = "Coin";

            GameObject myExplosion = Instantiate(explosion, transform.position, Quaternion.Euler(90, 90, 0));
            myExplosion.name = "Explosion";

            if (enemyType != 0) {
                createTwoMinions();
            }

            Destroy(gameObject);
        }
    }


    private void createTwoMinions()
    {
        // Minions use the prefab one tier below, so allAvailableEnemies must be ordered by type.
        // They appear at this enemy's position, and their own Start computes their health.
        GameObject minionOne = Instantiate(allAvailableEnemies[enemyType-1], transform.position, Quaternion.identity);
        GameObject minionTwo = Instantiate(allAvailableEnemies[enemyType-1], transform.position, Quaternion.identity);
        minionOne.name = minionTwo.name = "Enemy";

        // Same formula as the spawner: bullet level 2, bullet type 1, pet level 0 and pet type 0
        // give (2+2)*(1+1)+(1+0)*(1+0) = 9.
        int minionHealth = (2 + PlayerController.playerBulletLevel) * (1 + PlayerController.playerBulletType) + (1 + PlayerController.playerPetLevel) * (1 + PlayerController.playerPetType);
        
        minionOne.GetComponent<EnemyController>().bornHealth = minionHealth;
        minionTwo.GetComponent<EnemyController>().bornHealth = minionHealth;



        // Opposite horizontal impulses of 3 with an upward 6 throw the two minions apart.
        Vector3 minionForce = new Vector3(deathForceX, deathForceY, 0);
        Vector3 minionForceReversed = new Vector3(-deathForceX, deathForceY, 0);
        
        minionOne.GetComponent<Rigidbody>().AddForce(minionForce, ForceMode.Impulse);
        minionTwo.GetComponent<Rigidbody>().AddForce(minionForceReversed, ForceMode.Impulse);
    }

    public void loseHealth(int amount)
    {
        mainHealth = mainHealth - amount;
    }

    
    private void rotateBody()
    {
        // Degrees per second, negative. Type 0 spins at -90 and each tier adds -20, so type 3
        // spins at -150.
        bodyGo.transform.Rotate(new Vector3(0, 0, Time.deltaTime * (bodyRotationSpeed + (-20) * enemyType)));
    }

    private void OnCollisionEnter(Collision col)
    {
        if(col.gameObject.tag == "Border-Right")
        {
            // A unit impulse pushes the enemy back from the side wall.
            GetComponent<Rigidbody>().AddForce(Vector3.left, ForceMode.Impulse);
        }
        if(col.gameObject.tag == "Border-Left")
        {
            GetComponent<Rigidbody>().AddForce(Vector3.right, ForceMode.Impulse);
        }
        if(col.gameObject.tag == "Border-Bottom")
        {
            Vector3 lastVelocity = GetComponent<Rigidbody>().velocity;
            // The extra floor bounce is added only while speed is at most 10, which keeps repeated
            // floor hits from building up speed.
            if(lastVelocity.magnitude <= 10){
                Vector3 addForceVec = new Vector3(0, floorBounceForce, 0);
                // Any horizontal speed below 1, negative values included, gets a 1.5 kick in its
                // own direction. Mathf.Sign returns 1 for zero, so a stalled enemy is sent right.
                if(lastVelocity.x < 1) {
                    addForceVec = addForceVec + new Vector3(1.5f*Mathf.Sign(lastVelocity.x), 0, 0);
                }
                GetComponent<Rigidbody>().AddForce(addForceVec, ForceMode.Impulse);
            }
        }
    }

    private void playOneshotSfx(AudioClip ac)
    {
        GetComponent<AudioSource>().PlayOneShot(ac);
    }
}
