/*
 * Explosion effect that removes itself after two seconds and plays one of its sounds at random,
 * picking once more if the first pick repeats the previous sound.
 */
using UnityEngine;

public class TB_Explosion : MonoBehaviour
{
    public AudioSource[] explosionSounds;

    /// <summary>
    /// Static, so that consecutive explosions can avoid repeating a sound; the second pick may
    /// still match it.
    /// </summary>
    private static int lastExplosionSoundID = 1;

    // Use this for initialization
    void Start()
    {
        Destroy(gameObject, 2f);
        int soundID = GetRandomExposionSoundID();

        if (soundID == lastExplosionSoundID)
            soundID = GetRandomExposionSoundID();

        explosionSounds[soundID].Play();
        lastExplosionSoundID = soundID;
    }

    int GetRandomExposionSoundID()
    {
        // Gives an index from 0 to Length minus 1.
        return Random.Range(0, explosionSounds.Length);
    }
}
