/*
 * Removed by a large explosion through Object.Destroy, so the inherited Destroy, and with it any
 * explosion prefab, is not used.
 */
using UnityEngine;

public class Resource : BalloonBase
{
	void OnTriggerEnter(Collider iOther)
	{
		if (iOther.gameObject.tag == "LargeBalloonExplosion")
		{
			Destroy(gameObject);
		}
	}
}
