/*
 * Finish marker for an MS_Boiler: attaches its mesh, sizes the sphere collider by device, and runs
 * particles while the boiler reports end reached.
 */
using UnityEngine;

public class MS_BoilerEnd : MonoBehaviour
{
	public GameObject meshPrefab;

	ParticleSystem idleEffect;
	MS_Boiler boiler;

	void Awake()
	{		
		SharedFunctions.AttachPrefab(transform, meshPrefab);
		idleEffect = transform.Find("IdleEffect").GetComponent<ParticleSystem>();	
		((SphereCollider)GetComponent<Collider>()).radius = SharedFunctions.IsIPAD() ? 0.25f : 0.3f;
	}
	
	/// <summary>
	/// Reads boiler without a null check, so Init must run before the first Update.
	/// </summary>
	public void Update()
	{
		if(boiler.IsEndReached())
			idleEffect.Play();

		if(boiler.IsEndReached() == false && idleEffect.isPlaying == true)
			idleEffect.Stop();
	}

	public void Init(MS_Boiler iBoiler)
	{
		boiler = iBoiler;
	}
}
