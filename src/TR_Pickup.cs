/*
 * Places a coin model on this object with a random value and shows that value on the coin's
 * single-digit face, hiding the two-digit faces. When a collider tagged Car touches it while this
 * component is enabled, the coin adds its value to the parent car's coin count, plays that car's
 * pickup sound, spawns a colored burst and removes itself.
 */
using UnityEngine;

public sealed class TR_Pickup : MonoBehaviour
{
	/**
	 * References
	 */
	public GameObject modelPrefab;
	public GameObject takeEffectPrefab;
	public Color takeEffectRedColor;
	public Color takeEffectYellowColor;

	/**
	 * Variables
	 */
	int points;
	GameObject model;

	void Start()
	{
		model = 		SharedFunctions.AttachPrefab (transform, modelPrefab);
		// Integer Random.Range excludes its upper bound, so a coin is worth 1 to 9 and always fits
		// the single digit.
		points = 		Random.Range (1, 10);

		Renderer[] renderers = 		{
									model.transform.Find("CoinRotate/CoinSilver/SingleDigit").GetComponent<Renderer>(),
										};

		model.transform.Find("CoinRotate/CoinSilver/Digit1").gameObject.SetActive(false);
		model.transform.Find("CoinRotate/CoinSilver/Digit2").gameObject.SetActive(false);
			
		SharedFunctions.SplitDigit(points, renderers, true, true);
	}
	
	void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.tag == "Car" && enabled)
		{
			other.transform.parent.GetComponent<TR_ToyCar>().SetCoinCollected(other.transform.parent.GetComponent<TR_ToyCar>().GetCoinCollected() + points);
			other.transform.parent.GetComponent<TR_ToyCar>().pickupStarAudioSource.Play();
			GameObject takeEffect = 	(GameObject) Instantiate(takeEffectPrefab, transform.position + new Vector3(0, 0.5f, 0), Quaternion.identity);
			// The burst is tinted red only for a car object named RedCar, and any other car gets
			// the yellow color; it is destroyed after two seconds.
			takeEffect.GetComponent<ParticleSystem>().startColor = 	other.gameObject.transform.parent.gameObject.name == "RedCar"? takeEffectRedColor: takeEffectYellowColor;
			Destroy (takeEffect, 2);
			Destroy (this.gameObject);
		}
	}
}
