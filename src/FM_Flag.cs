/*
 * Plays every particle system under the flag when ShowParticles is called.
 */
using UnityEngine;

public class FM_Flag : MonoBehaviour
{
	public void ShowParticles()
	{
		var particles = this.gameObject.GetComponentsInChildren<ParticleSystem>();
		foreach (ParticleSystem p in particles)
			p.Play();
	}
}
