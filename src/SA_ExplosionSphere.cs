/*
 * Expanding, fading sphere: each frame the scale eases toward 2 and the colour toward the same RGB
 * at zero alpha. The object is destroyed once its x scale reaches 1.98.
 */
using UnityEngine;

public class SA_ExplosionSphere : MonoBehaviour
{
	private Color destColor;

	private const float kTargetSize = 2f;

	void Start()
	{
		destColor = new Color(GetComponent<Renderer>().material.color.r, GetComponent<Renderer>().material.color.g, GetComponent<Renderer>().material.color.b, 0);
	}

	void Update()
	{
		transform.localScale = Vector3.Lerp(transform.localScale, Vector3.one*kTargetSize, Time.deltaTime*10f);

		GetComponent<Renderer>().material.color = Color.Lerp(GetComponent<Renderer>().material.color, destColor, Time.deltaTime*5f);

		if (transform.localScale.x >= kTargetSize - 0.02f)
		{
			Destroy(gameObject);
		}
	}
}
