/*
 * Gives each balloon a random yaw and a random tint once the base class has attached its mesh, and
 * pops it on touching anything except boundaries or on entering a large explosion trigger.
 */
using UnityEngine;

public class CC_Balloon : CC_BalloonBase
{
	public Color[] colors;
	
	protected override void internalInit()
	{
		transform.localRotation = Quaternion.Euler(0, Random.value * 360, 0);

		int colorIndex = Mathf.RoundToInt(Random.value * (colors.Length - 1));
		mesh.GetComponent<Renderer>().material.color = colors[colorIndex];
	}
	
	void OnTriggerEnter(Collider iOther)
	{
		if (iOther.gameObject.tag == "LargeBalloonExplosion")
			Destroy();
	}

	void OnCollisionEnter(UnityEngine.Collision collision)
	{
		if (collision.collider.gameObject.tag != "Boundaries")
			Destroy();
	}
}
