/*
 * Deals hitPower damage to any Enemy-tagged collider it enters, then destroys this bullet object.
 */
using UnityEngine;

public class BulletController : MonoBehaviour
{
    internal int hitPower = 1;

    private void OnTriggerEnter(Collider col)
    {
        if(col.gameObject.tag == "Enemy") {
            col.gameObject.GetComponent<EnemyController>().loseHealth(hitPower);
            Destroy(gameObject);
        }
    }
}
