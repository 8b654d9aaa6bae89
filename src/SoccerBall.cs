/*
 * Attaches the ball mesh and an appear effect on start.
 */
using UnityEngine;

public class SoccerBall : MonoBehaviour {
	public GameObject meshPrefab;
	public GameObject itemAppearPrefab;
	public AudioSource ballCollisionSoundSource;

	// Use this for initialization
	void Start () {
		SharedFunctions.AttachPrefab(transform, meshPrefab);

		//appear spell items
		GameObject obj = Instantiate(itemAppearPrefab) as GameObject;
		obj.transform.position = transform.position + new Vector3(0, 0.01f, 0);
	}
	
	void OnCollisionEnter(Collision collision) {
		// Collision volume scales with impact speed and is capped at 1; for example, a relative
		// speed of 2 plays at 0.5, and 4 or more at full volume.
		ballCollisionSoundSource.PlayOneShot(ballCollisionSoundSource.clip, Mathf.Min(collision.relativeVelocity.magnitude / 4.0f, 1.0f));
	}
}
