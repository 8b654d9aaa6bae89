using UnityEngine;

public class Balloon : BalloonBase
{
	public Texture2D[] colors;

	// Use this for initialization
	protected override void internalInit () 
	{
		//init own parameters
		transform.localRotation = Quaternion.Euler(0, Random.value * 360, 0);
		// Rounding gives the first and last colors half the weight of the others.
		int index = Mathf.RoundToInt(Random.value * (colors.Length - 1));
		mesh.GetComponent<Renderer>().material.mainTexture = colors[index];
	}

	/// <summary>
	/// Popped by a large balloon's explosion trigger.
	/// </summary>
	void OnTriggerEnter(Collider iOther)
	{
		if (iOther.gameObject.tag == "LargeBalloonExplosion")
		{
			Destroy();
		}
	}
	
	void OnCollisionEnter(Collision collision) 
	{
		//destroy only for collisions other than with boundaries
		if (collision.collider.gameObject.tag != "Boundaries")
		{
			Destroy();
		}
	}
}
