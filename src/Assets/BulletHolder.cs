/*
 * Carries child bullets upward along its rotated local axis each frame, tinting them by ownerID
 * and destroying itself once childless or above y = 10.
 */
using UnityEngine;

public class BulletHolder : MonoBehaviour
{
    internal float startingRotationZ;
    internal int ownerID;
    internal float moveSpeed = 24;
    private int children;
    public Material[] availableBulletTextures;

    void Start()
    {
        transform.rotation = Quaternion.Euler(0, 0, startingRotationZ);
        children = gameObject.transform.childCount;
        for (int x = 0; x < children; x++) {
            transform.GetChild(x).gameObject.GetComponent<Renderer>().material = availableBulletTextures[ownerID];
        }
    }

    void Update()
    {
        if(gameObject.transform.childCount == 0) {
            Destroy(gameObject);
        }
        // The step is per frame and not scaled by time: a moveSpeed of 24 moves 0.24 units each
        // frame.
        transform.Translate(Vector3.up * (moveSpeed/100));
        if(transform.position.y > 10) {
            Destroy(gameObject);
        }
    }
}
