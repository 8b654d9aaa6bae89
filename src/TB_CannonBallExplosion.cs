/*
 * Removes this explosion object two seconds after it appears.
 */
using UnityEngine;

public class TB_CannonBallExplosion : MonoBehaviour
{
	void Start ()
    {
        Destroy(gameObject, 2f);
	}
}
