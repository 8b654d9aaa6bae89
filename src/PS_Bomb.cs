/*
 * Drives one bomb: it spawns with a kinematic body and shows a material fade and scroll driven by
 * animated helper nodes. Once idle, it is kicked at random with a force that grows with round
 * time. Splash plays the explode animation and leaves a splash, and Update destroys the object
 * once that animation ends.
 */
using System;
using UnityEngine;

public class PS_Bomb : MonoBehaviour
{
	private float nextImpulseTime = 0.0f;
	public GameObject modelPrefab;
	public GameObject eyeEffectPrefab;
	public GameObject splashPrefab;
	public Texture2D[] splashTextures;
	private float initialForce = 3.3f;
	private float finalForce = 10.0f;

	protected GameObject model;
	private Transform alphaNode;
	private Transform uNode;
	private Transform vNode;
	private Transform bombBody;
	private MainController mainController;
	
	void Awake()
	{
		if(SharedFunctions.IsIPAD())
			transform.localScale *= 0.75f;
		
		model = SharedFunctions.AttachPrefab(transform, modelPrefab);
		alphaNode = model.transform.Find("BombSpawnAlpha");
		uNode = model.transform.Find("BombSpawnOffsetU");
		vNode = model.transform.Find("BombSpawnOffsetV");
		bombBody = model.transform.Find("BombBody");
		
		SharedFunctions.AttachPrefab(model.transform.Find("BombBody/EyeFlashNode1"), eyeEffectPrefab);
		SharedFunctions.AttachPrefab(model.transform.Find("BombBody/EyeFlashNode2"), eyeEffectPrefab);
		
		// Stays kinematic until idle; Update then keeps the body kinematic whenever the bomb is
		// not alive, so spawn and explode play in place.
		GetComponent<Rigidbody>().isKinematic = true;
		
		mainController = GameObject.FindGameObjectWithTag("MainController").GetComponent<MainController>();
	}
	
	void Start()
	{
		model.GetComponent<Animation>().Play("spawn");
	}
	
	void Update()
	{
		if(model.GetComponent<Animation>().IsPlaying("spawn") && model.GetComponent<Animation>()["spawn"].normalizedTime >= 1.0f)
			model.GetComponent<Animation>().Play("idle");
		
		if(model.GetComponent<Animation>().IsPlaying("explode") && model.GetComponent<Animation>()["explode"].normalizedTime >= 1.0f)
			Destroy(gameObject);
		
		GetComponent<Rigidbody>().isKinematic = !IsAlive();
		
		// The animation moves helper nodes along x, and -100 times that x becomes the alpha and
		// the UV offset; a node at x = -0.01 gives alpha 1.
		SharedFunctions.SetAlpha(bombBody.GetComponent<Renderer>(), -100.0f * alphaNode.localPosition.x);
		bombBody.GetComponent<Renderer>().material.mainTextureOffset = new Vector2(-100.0f * uNode.localPosition.x, -100.0f * vNode.localPosition.x);
		for(int i = 0; i < bombBody.childCount; i++)
		{
			// Only children whose material instance has this name follow the same fade and scroll.
			if(bombBody.GetChild(i).GetComponent(typeof(Renderer)) != null && bombBody.GetChild(i).GetComponent<Renderer>().material.name == "BombSpawn (Instance)")
			{
				SharedFunctions.SetAlpha(bombBody.GetChild(i).GetComponent<Renderer>(), -100.0f * alphaNode.localPosition.x);
				bombBody.GetChild(i).GetComponent<Renderer>().material.mainTextureOffset = new Vector2(-100.0f * uNode.localPosition.x, -100.0f * vNode.localPosition.x);
			}
		}
		
		nextImpulseTime -= Time.deltaTime;
		
		if(IsAlive() && nextImpulseTime <= 0.0f)
		{
			// Force stays at 3.3 for the first 60 seconds, then ramps over the next 120; at 120 s
			// the factor is 0.5, giving 6.65, and from 180 s on Lerp clamps it at 10.
			float force = Mathf.Lerp(initialForce, finalForce, (mainController.paintSplashView.GetTime() < 60.0f) ? 0.0f : ((mainController.paintSplashView.GetTime() - 60.0f) / 120.0f));
			GetComponent<Rigidbody>().AddForce(UnityEngine.Random.insideUnitSphere * force, ForceMode.Impulse);
			nextImpulseTime = UnityEngine.Random.Range(0.1f, 0.5f);
		}
	}
	
	public void Splash(bool iShockwave = false)
	{
		// A finger splash needs an idle bomb; a shockwave may also catch one that is still
		// spawning, but never one that is already exploding.
		if(IsAlive() || (iShockwave == true && !model.GetComponent<Animation>().IsPlaying("explode")))
		{
			model.GetComponent<Animation>().Play("explode");
			GameObject tempObject = (GameObject)Instantiate(splashPrefab, transform.position + new Vector3(0.0f, -0.5f, 0.0f), Quaternion.identity);
			tempObject.GetComponent<Renderer>().material.mainTexture = splashTextures[UnityEngine.Random.Range(0, splashTextures.Length)];
		}
	}
	
	public bool IsAlive()
	{
		return model.GetComponent<Animation>().IsPlaying("idle");
	}
}
