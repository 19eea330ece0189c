/*
 * Plays the explosion clip once on spawn and destroys the object after two seconds.
 */
using UnityEngine;

public class ExplosionManager : MonoBehaviour
{
    public AudioClip explosionSfx;
    private float lifetime = 2f;

    private void Start()
    {
        playOneshotSfx(explosionSfx);
        Destroy(gameObject, lifetime);
    }

    private void playOneshotSfx(AudioClip ac)
    {
        GetComponent<AudioSource>().PlayOneShot(ac);
    }
}
