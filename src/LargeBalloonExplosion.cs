/*
 * Removes its object once the particle system has finished; the sound option toggles its audio.
 */
using UnityEngine;

public class LargeBalloonExplosion : MonoBehaviour
{
	void Start () 
    {
        GetComponent<AudioSource>().enabled = PlayerPrefs.GetInt("OptionsSound", 1) == 1;
	}
	
	void Update () {
	    if(!GetComponent<ParticleSystem>().IsAlive())
            Destroy(gameObject);
	}
}
