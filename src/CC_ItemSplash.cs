using UnityEngine;

public class CC_ItemSplash : MonoBehaviour
{
	// Update is called once per frame
	private void Update()
	{
		// This removes the splash once its particle system has finished playing.
		if (!GetComponent<ParticleSystem>().IsAlive())
		{
			Destroy(this.gameObject);
		}
	}
}
