using UnityEngine;

public class CC_Resource : CC_BalloonBase
{		
	// This function is called when the Collider other enters the trigger.
	private void OnTriggerEnter(Collider iOther)
	{
		// Destroy resource when hit by a large balloon explosion.
		if (iOther.gameObject.tag == "LargeBalloonExplosion")
		{
			// An explosion wipes out any resource caught inside its radius.
			Destroy(this.gameObject);
		}
	}
}
