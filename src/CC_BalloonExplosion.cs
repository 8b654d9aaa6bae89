/*
 * Removes the explosion object once its particle system has finished.
 */
using UnityEngine;

public class CC_BalloonExplosion : MonoBehaviour
{
	void Update ()
	{
		if (!GetComponent<ParticleSystem>().IsAlive())
  			Destroy(this.gameObject);
	}
}
