/*
 * Grows a shockwave model whose animation drives its texture scroll and trigger radius. It
 * splashes every blob and bomb it touches, and destroys itself when its idle animation finishes.
 */
using UnityEngine;

public class PS_BombShockwave : MonoBehaviour
{
	public GameObject modelPrefab;
	
	protected GameObject model;
	private GameObject shockwave;
	private Transform offsetUNode;
	private SphereCollider sCollider;
	
	void Awake()
	{
		model = SharedFunctions.AttachPrefab(transform, modelPrefab);
		shockwave = model.transform.Find("BombShockwave").gameObject;
		offsetUNode = model.transform.Find("BombShockwaveOffsetU");
		sCollider = gameObject.GetComponent<SphereCollider>();
	}
	
	void Start()
	{
	}
	
	void Update()
	{
		shockwave.GetComponent<Renderer>().material.mainTextureOffset = new Vector2(-100.0f * offsetUNode.localPosition.x, 0.0f);
		// The radius tracks the mesh scale: a scale of 8 gives a radius of 1.
		sCollider.radius = 0.125f * shockwave.transform.localScale.x;
		
		if(model.GetComponent<Animation>()["idle"].normalizedTime >= 1.0f)
			Destroy(gameObject);
	}

	void OnTriggerEnter(Collider other)
	{
		if(other.gameObject.tag == "Blob")
			(other.gameObject.GetComponent<PS_Blob>()).Splash();
		
		// Bombs are splashed in shockwave mode, so even spawning ones explode.
		if(other.gameObject.tag == "Bomb")
			(other.gameObject.GetComponent<PS_Bomb>()).Splash(true);
	}
}
