/*
 * Drives a bomb that spawns, hops around by random impulses that grow stronger as play time
 * passes, and explodes when splashed. Animated nodes of the model carry fade and texture-scroll
 * values in their local x positions, which Update copies onto the body material and matching child
 * materials each frame. The rigidbody stays kinematic except while the idle animation plays, and
 * the object destroys itself once the explode animation finishes.
 */
using UnityEngine;

public class Bomb : MonoBehaviour {
	private float initialForce = 3.3f;
	private float finalForce = 10f;
	private float nextImpulseTime = 0f;
	public GameObject modelPrefab;
	public GameObject eyeEffectPrefab;
	public GameObject splashPrefab;
	public Texture2D[] splashTextures;

	protected GameObject model;
	private Transform alphaNode;
	private Transform uNode;
	private Transform vNode;
	private Transform bombBody;
	private MainController mainController;
	
	private void Awake() {
		if (SharedFunctions.IsIPAD()) {
			transform.localScale *= 0.75f;
		}
		model = SharedFunctions.AttachPrefab(transform, modelPrefab);
		// These nodes' animated local x positions are read in Update as alpha and UV offset
		// values.
		alphaNode = model.transform.FindChild("BombSpawnAlpha");
		uNode = model.transform.FindChild("BombSpawnOffsetU");
		vNode = model.transform.FindChild("BombSpawnOffsetV");
		bombBody = model.transform.FindChild("BombBody");
		SharedFunctions.AttachPrefab(model.transform.FindChild("BombBody/EyeFlashNode1"), eyeEffectPrefab);
		SharedFunctions.AttachPrefab(model.transform.FindChild("BombBody/EyeFlashNode2"), eyeEffectPrefab);
		// Kinematic during the spawn animation; Update releases it once idle plays.
		GetComponent<Rigidbody>().isKinematic = true;
		mainController = FindObjectOfType(typeof(MainController)) as MainController;
	}
	
	private void Start() {
		model.GetComponent<Animation>().Play("spawn");
	}
	
	private void Update() {
		if (model.GetComponent<Animation>().IsPlaying("spawn") && model.GetComponent<Animation>()["spawn"].normalizedTime >= 1f) {
			model.GetComponent<Animation>().Play("idle");
		}
		if (model.GetComponent<Animation>().IsPlaying("explode") && model.GetComponent<Animation>()["explode"].normalizedTime >= 1f) {
			Destroy(gameObject);
		}
		GetComponent<Rigidbody>().isKinematic = !IsAlive();
		// Each channel is scaled by -100, so a local x of -0.005 gives alpha 0.5.
		SharedFunctions.SetAlpha(bombBody.GetComponent<Renderer>(), -100f * alphaNode.localPosition.x);
		bombBody.GetComponent<Renderer>().material.mainTextureOffset = new Vector2((-100f * uNode.localPosition.x), (-100f * vNode.localPosition.x));
		for (int i=0;i<bombBody.childCount;i++) {		
			// Only children whose material instance is named BombSpawn (Instance) receive the same
			// fade and scroll.
			if (bombBody.GetChild(i).GetComponent(typeof(Renderer)) != null && bombBody.GetChild(i).GetComponent<Renderer>().material.name == "BombSpawn (Instance)") {
				SharedFunctions.SetAlpha(bombBody.GetChild(i).GetComponent<Renderer>(), -100f * alphaNode.localPosition.x);
				bombBody.GetChild(i).GetComponent<Renderer>().material.mainTextureOffset = new Vector2((-100f * uNode.localPosition.x), (-100f * vNode.localPosition.x));
			}
		}
		nextImpulseTime -= Time.deltaTime;
		if (IsAlive() && nextImpulseTime <= 0f) {
			// The blend weight is 0 before 60 seconds and grows by 1 per 120 seconds after: at 120
			// it is 0.5, giving force 6.65, and Lerp clamps it so force stays 10 from 180 on.
			float force = Mathf.Lerp(initialForce, finalForce, (mainController.paintSplashView.GetTime() < 60f ? 0f : (mainController.paintSplashView.GetTime()-60f)/120f));
			GetComponent<Rigidbody>().AddForce(Random.insideUnitSphere*force*1, ForceMode.Impulse);
			nextImpulseTime = Random.Range(0.1f, 0.5f);
		}
	}
	
	public void Splash(bool iShockwave = false) {
		// A shockwave may also explode a bomb still spawning; once explode is playing, further
		// calls do nothing.
		if (IsAlive() || (iShockwave && !model.GetComponent<Animation>().IsPlaying("explode"))) {
			model.GetComponent<Animation>().Play("explode");
			GameObject splashObj = (GameObject)Instantiate(splashPrefab, transform.position+new Vector3(0f,-0.5f,0f), Quaternion.identity);
			splashObj.GetComponent<Renderer>().material.mainTexture = splashTextures[Random.Range(0, splashTextures.Length)];
			SharedFunctions.Vibrate();
		}
	}
	
	public bool IsAlive() {
		return model.GetComponent<Animation>().IsPlaying("idle");
	}
}
