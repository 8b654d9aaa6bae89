/*
 * Drives one paint blob: it takes a random unlocked color when created, wanders by random
 * impulses, is pushed away from the nearest touch, and on Splash leaves a tinted splash, pays one
 * coin and removes itself. Unlock flags are stored in PlayerPrefs per color index, and index 0
 * always counts as unlocked. Start picks a static next color from the still-locked ones for other
 * code to read. A blob counts as alive only once its spawn animation has handed over to idle.
 */
using System;
using System.Collections;
using UnityEngine;

public class PS_Blob : MonoBehaviour
{
	private float nextImpulseTime = 0.0f;
	private MainController mainController;
	public GameObject blobModelPrefab;
	public GameObject splashPrefab;
	public Color[] colors;
	public Texture2D[] splashTextures;
	public AudioSource[] spawnSoundSource;
	
	protected GameObject model;
	private Color selectedColor;
	/// <summary>
	/// Static, so it is shared by all blobs; each blob's Start overwrites it, and the last one to
	/// start wins.
	/// </summary>
	public static Color nextColor;
	public static int nextColorID;
	private float kForce = 1.0f;
	/// <summary>
	/// Zero serves as the "no finger tracked" marker in Update.
	/// </summary>
	private Vector3 closestFingerPosition = Vector3.zero;
	private float closestFingerDistance = float.MaxValue;

	public static bool IsColorUnlocked(int iColorID)
	{
		if(iColorID == 0)
			return true;
		return (PlayerPrefs.GetInt("PS_ColorUnlocked_" + iColorID, 0) == 1);
	}
	
	public static void SetIsColorUnlocked(int iColorID, bool iValue)
	{
		PlayerPrefs.SetInt("PS_ColorUnlocked_" + iColorID, iValue ? 1 : 0);
	}
	
	void Awake()
	{
		if(SharedFunctions.IsIPAD())
			transform.localScale *= 0.75f;
		else
			GetComponent<SphereCollider>().radius *= 1.25f;
		
		model = SharedFunctions.AttachPrefab(transform, blobModelPrefab);
		ArrayList availableColors = GetAvailableColors();
		// Index 0 is always in the list, so the range is never empty; with colors 0 and 2
		// unlocked, the blob gets colors[0] or colors[2] with equal odds.
		selectedColor = colors[(int)availableColors[UnityEngine.Random.Range(0, availableColors.Count)]];
		model.transform.Find("BlobWhiteScale1/BlobWhiteScale2/BlobWhiteBody").GetComponent<Renderer>().material.color = selectedColor;
		
		mainController = GameObject.FindGameObjectWithTag("MainController").GetComponent<MainController>();
	}
	
	void Start()
	{
		model.GetComponent<Animation>().Play("spawn");
		
		spawnSoundSource[UnityEngine.Random.Range(0, spawnSoundSource.Length)].Play();
		
		// Prefers a still-locked index, never 0; for example, with 4 colors and 1 and 3 locked it
		// is 1 or 3, and once all are unlocked any index may be chosen.
		ArrayList notAvailableColors = GetNotAvailableColors();
		if(notAvailableColors.Count > 0)
			nextColorID = (int)notAvailableColors[UnityEngine.Random.Range(0, notAvailableColors.Count)];
		else
			nextColorID = UnityEngine.Random.Range(0, colors.Length);
		nextColor = colors[nextColorID];
	}
	
	void Update()
	{
		if(model.GetComponent<Animation>().IsPlaying("spawn") && model.GetComponent<Animation>()["spawn"].normalizedTime >= 1.0f)
			model.GetComponent<Animation>().Play("idle");
		
		// Tracking is reset only while some finger touches; with no touch, the last finger point
		// is kept and its distance is refreshed below.
		if(InputTouchWrapper.GetTouchCount() >= 1)
		{
			closestFingerDistance = float.MaxValue;
			closestFingerPosition = Vector3.zero;
		}
		for(int i = 0; i < InputTouchWrapper.GetTouchCount(); i++)
		{
			Ray ray = mainController.paintSplashView.mainCamera.ScreenPointToRay(new Vector3(InputTouchWrapper.GetPosition(i).x, InputTouchWrapper.GetPosition(i).y, 0.0f));
			RaycastHit hit;
			if(Physics.Raycast(ray, out hit))
			{
				float distance = Vector3.Distance(hit.point, transform.position);
				if(distance < closestFingerDistance)
				{
					closestFingerPosition = hit.point;
					closestFingerDistance = distance;
				}
			}
		}
		
		nextImpulseTime -= Time.deltaTime;
		
		if(closestFingerPosition != Vector3.zero)
			closestFingerDistance = Vector3.Distance(closestFingerPosition, transform.position);
		
		// While no finger is within 1 unit, the blob gets a random kick every 0.01 to 0.5 seconds.
		if(nextImpulseTime <= 0.0f && closestFingerDistance >= 1.0f)
		{
			GetComponent<Rigidbody>().AddForce(UnityEngine.Random.insideUnitSphere * kForce, ForceMode.Impulse);
			nextImpulseTime = UnityEngine.Random.Range(0.01f, 0.5f);
		}
		
		if(nextImpulseTime <= 0.0f && closestFingerDistance < 1.0f)
		{
			Vector3 fingerDirection = (transform.position - closestFingerPosition).normalized;
			// The push mixes the away-from-finger direction with half the direction toward this
			// fixed point, then renormalizes, so the finger direction dominates.
			Vector3 targetDirection = ((new Vector3(400.0f, 0.14f, 0.0f)) - transform.position).normalized;
			
			GetComponent<Rigidbody>().AddForce((fingerDirection + (targetDirection / 2.0f)).normalized * kForce, ForceMode.Impulse);
			nextImpulseTime = UnityEngine.Random.Range(0.01f, 0.5f);
		}
	}
	
	public void Splash()
	{
		GameObject tempObject = (GameObject)Instantiate(splashPrefab, transform.position + new Vector3(0.0f, -0.5f, 0.0f), Quaternion.identity);
		tempObject.GetComponent<Renderer>().material.mainTexture = splashTextures[UnityEngine.Random.Range(0, splashTextures.Length)];
		tempObject.GetComponent<ParticleSystem>().startColor = selectedColor;
		// Pays one coin per splash, whether the splash comes from a finger or from a shockwave.
		mainController.GiveCoins(1);
		Destroy(gameObject);
	}
	
	public bool IsAlive()
	{
		return model.GetComponent<Animation>().IsPlaying("idle");
	}

	/// <summary>
	/// Any trigger contact drops the finger tracking, so the blob falls back to random wandering
	/// until a finger is seen again.
	/// </summary>
	void OnTriggerEnter(Collider other)
	{
		closestFingerPosition = Vector3.zero;
		closestFingerDistance = float.MaxValue;
	}
	
	private ArrayList GetAvailableColors()
	{
		ArrayList ret = new ArrayList();
		
		ret.Add(0);
		for(int i = 1; i < colors.Length; i++)
			if(IsColorUnlocked(i))
				ret.Add(i);
		
		return ret;
	}
	
	public ArrayList GetNotAvailableColors()
	{
		ArrayList ret = new ArrayList();
		
		for(int i = 1; i < colors.Length; i++)
			if(IsColorUnlocked(i) == false)
				ret.Add(i);
		
		return ret;
	}
}
