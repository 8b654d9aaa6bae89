/*
 * Drives one wandering paint blob: it spawns with a random model and sound, drifts by random
 * impulses, and flees the nearest touch point while it is within one unit. Awake picks the model
 * and finds the MainController, whose camera Update uses to raycast every touch. The closest hit
 * is kept across frames until the next touch or any trigger contact clears it. Splash replaces the
 * blob with a splash object and destroys it.
 */
using UnityEngine;

public class Blob : MonoBehaviour {
	private float kForce = 1f;
	/// <summary>
	/// Counts down each frame and an impulse fires at zero or below, so the first impulse fires on
	/// the first Update.
	/// </summary>
	private float nextImpulseTime = 0f;
	private Vector3 closestFingerPosition = Vector3.zero;
	private float closestFingerDistance = float.MaxValue;
	private MainController mainController;

	[System.Serializable]
	public class BlobInfo {
		public GameObject modelPrefab;
		public GameObject splashPrefab;
	}
	
	public BlobInfo[] info;
	public Texture2D[] splashTextures;
	public AudioSource[] spawnSoundSource;
	/// <summary>
	/// Chosen once in Awake; Splash reuses it so the splash prefab matches the model.
	/// </summary>
	private int selectedBlob;

	protected GameObject model;
	
	private void Awake() {
		if (SharedFunctions.IsIPAD()) {
			transform.localScale *= 0.75f;
		}
		else {
			GetComponent<SphereCollider>().radius *= 1.25f;
		}
		selectedBlob = Random.Range(0, info.Length);
		model = SharedFunctions.AttachPrefab(transform, info[selectedBlob].modelPrefab);
		mainController = FindObjectOfType(typeof(MainController)) as MainController;
	}
	
	private void Start() {
		model.GetComponent<Animation>().Play("spawn");
		spawnSoundSource[Random.Range(0, spawnSoundSource.Length)].Play();
	}
	
	private void Update() {
		if (model.GetComponent<Animation>().IsPlaying("spawn") && model.GetComponent<Animation>()["spawn"].normalizedTime >= 1f) {
			model.GetComponent<Animation>().Play("idle");
		}
		// Reset only while fingers are down; with no touches the last hit point stays and the blob
		// keeps reacting to it.
		if (InputTouchWrapper.GetTouchCount() >= 1) {
			closestFingerDistance = float.MaxValue;
			closestFingerPosition = Vector3.zero;
		}
		for (int i=0;i<InputTouchWrapper.GetTouchCount();i++) {
			Ray rayFromTap = mainController.paintSplashView.mainCamera.ScreenPointToRay(new Vector3(InputTouchWrapper.GetPosition(i).x, InputTouchWrapper.GetPosition(i).y, 0.0f));
			RaycastHit rayFromTapHit;
			if (Physics.Raycast(rayFromTap, out rayFromTapHit)) {
				float d = Vector3.Distance(rayFromTapHit.point, transform.position);
				if (d < closestFingerDistance) {
					closestFingerPosition = rayFromTapHit.point;
					closestFingerDistance = d;
				}
			}
		}
		nextImpulseTime -= Time.deltaTime;
		// A zero position marks no finger; the distance is recomputed because the blob moves while
		// the stored point stays put.
		if (closestFingerPosition != Vector3.zero) {
			closestFingerDistance = Vector3.Distance(closestFingerPosition, transform.position);
		}
		if (nextImpulseTime <= 0f && closestFingerDistance >= 1f) {
			GetComponent<Rigidbody>().AddForce(Random.insideUnitSphere*kForce*1, ForceMode.Impulse);
			nextImpulseTime = Random.Range(0.01f, 0.5f);
		}
		// The flee direction adds half the pull toward a fixed point: away-direction (0,0,1) plus
		// target (1,0,0)/2 gives (0.5,0,1), normalized to about (0.45,0,0.89).
		if (nextImpulseTime <= 0f && closestFingerDistance < 1f) {
			// Run away
			Vector3 fingerDirection = (transform.position - closestFingerPosition).normalized;
			Vector3 targetDirection = (new Vector3(400,0.14f,0) - transform.position).normalized;
			GetComponent<Rigidbody>().AddForce(((fingerDirection+targetDirection/2f).normalized)*kForce*1, ForceMode.Impulse);
			nextImpulseTime = Random.Range(0.01f, 0.5f);
		}
	}
	
	public void Splash() {
		GameObject splashObj = (GameObject)Instantiate(info[selectedBlob].splashPrefab, transform.position+new Vector3(0f,-0.5f,0f), Quaternion.identity);
		splashObj.GetComponent<Renderer>().material.mainTexture = splashTextures[Random.Range(0, splashTextures.Length)];
		Destroy(gameObject);
	}
	
	/// <summary>
	/// False during the spawn animation, before Update switches to idle.
	/// </summary>
	public bool IsAlive() {
		return model.GetComponent<Animation>().IsPlaying("idle");
	}
	
	private void OnTriggerEnter(Collider other) {
		closestFingerPosition = Vector3.zero;
		closestFingerDistance = float.MaxValue;
	}
}
