/*
 * Plays one random clip from sounds at full volume through this object's AudioSource when it
 * starts.
 */
using UnityEngine;

public class TB_PyroRocketFireworks : MonoBehaviour
{
    public AudioClip[] sounds;

    // Use this for initialization
    void Start ()
    {
        SharedFunctions.PlayOneShot(GetComponent<AudioSource>(), sounds[Random.Range(0, sounds.Length)], 1f);
	}
}
