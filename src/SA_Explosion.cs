/*
 * Removes its object two seconds after it starts, so spawned explosions clean themselves up.
 */
using UnityEngine;

public class SA_Explosion : MonoBehaviour
{
	void Start()
	{
		Destroy(gameObject, 2f);
	}
}
