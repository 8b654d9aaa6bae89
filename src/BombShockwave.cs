/*
 * Expands a shockwave whose trigger splashes each blob and bomb it touches, destroying itself when
 * its idle animation ends.
 */
using UnityEngine;

public class BombShockwave : MonoBehaviour {
	public GameObject modelPrefab;
	
	protected GameObject model;
	private GameObject shockwave;
	private Transform offsetUNode;
	private SphereCollider sCollider;

	private void Awake() {
		model = SharedFunctions.AttachPrefab(transform, modelPrefab);
		shockwave = model.transform.FindChild("BombShockwave").gameObject;
		offsetUNode = model.transform.FindChild("BombShockwaveOffsetU");
		sCollider = gameObject.GetComponent<SphereCollider>();
	}

	private void Start() {
	}
	
	private void Update() {
		shockwave.GetComponent<Renderer>().material.mainTextureOffset = new Vector2((-100f * offsetUNode.localPosition.x), 0f);
		// The collider follows the animated visual scale: scale 8 gives radius 1.
		sCollider.radius = 0.125f*shockwave.transform.localScale.x;
		if (model.GetComponent<Animation>()["idle"].normalizedTime >= 1f) {
			Destroy(gameObject);
		}
	}
	
	private void OnTriggerEnter(Collider other) {
		if (other.gameObject.tag == "Blob") {
			other.gameObject.GetComponent<Blob>().Splash();
		}
		if (other.gameObject.tag == "Bomb") {
			// Passing true lets a spawning bomb explode too, while one already exploding is
			// skipped.
			other.gameObject.GetComponent<Bomb>().Splash(true);
		}
	}
}
