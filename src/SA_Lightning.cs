/*
 * Short-lived lightning: Start runs the model's Idle animation at double speed and schedules
 * destruction after the clip's average duration. Each frame, the bolt's alpha follows the negated
 * x of the animated Alpha node, and its texture scrolls along v at 3 per second.
 */
using UnityEngine;

public class SA_Lightning : MonoBehaviour
{
	public GameObject							modelPrefab;

	private GameObject							model;
	private Transform							alphaNode;

	private Renderer							lightning;

	void Start()
	{
		model = SharedFunctions.AttachPrefab(transform, modelPrefab);
		alphaNode = model.transform.Find("Alpha");
		lightning = model.transform.Find("Lightning").GetComponent<Renderer>();
		model.GetComponent<Animation>()["Idle"].speed = 2f;
		Destroy(gameObject, model.GetComponent<Animation>().clip.averageDuration);
	}

	void Update()
	{
		SharedFunctions.SetAlpha(lightning, -alphaNode.localPosition.x);
		lightning.material.mainTextureOffset = new Vector2(0f, Time.time * 3f);
	}
}
