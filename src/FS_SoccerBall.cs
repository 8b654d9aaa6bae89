using UnityEngine;

public class FS_SoccerBall : MonoBehaviour
{	
	// Soccer ball mesh prefab.
	public GameObject meshPrefab;

	// Item splash prefab.
	public GameObject itemAppearPrefab;

	// Ball collision sound source.
	public AudioSource ballCollisionSoundSource;

	// Use this for initialization
	private void Start()
	{
		// Initialise object mesh.
		SharedFunctions.AttachPrefab(this.transform, meshPrefab);

		// Instantiate item splash.
		GameObject splash = (GameObject)GameObject.Instantiate(itemAppearPrefab);
		// The splash is raised 0.01 so that it does not sit at the same depth as the ground.
		splash.transform.position = this.transform.position + new Vector3(0, 0.01f, 0);
	}

	// This event is sent by the PhysX when a collider attached to this object is hit.
	private void OnCollisionEnter(Collision collision)
	{
		// Volume rises with impact speed and reaches full volume at a relative speed of 4. For
		// example, a hit at speed 2 plays at 0.5.
		ballCollisionSoundSource.PlayOneShot(ballCollisionSoundSource.clip, Mathf.Min(collision.relativeVelocity.magnitude / 4, 1));
	}
}
