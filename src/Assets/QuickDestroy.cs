/*
 * Destroys its object destroyDelay seconds after it starts, which is 1.25 seconds by default.
 */
using UnityEngine;

public class QuickDestroy : MonoBehaviour
{
    public float destroyDelay = 1.25f;
    
    private void Start()
    {
        Destroy(gameObject, destroyDelay);
    }
}
