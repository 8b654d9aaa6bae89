/*
 * End marker of a path. Its sphere radius is smaller on iPad, and its idle effect plays only while
 * Boiler.IsEndReached holds; Init must run before Update reads boiler.
 */
using UnityEngine;

public class BoilerEnd : MonoBehaviour 
{
	public GameObject meshPrefab;
	private ParticleSystem idleEffect;
	private Boiler boiler;
	
	void Awake () 
	{
		SharedFunctions.AttachPrefab(transform, meshPrefab);
		idleEffect = transform.Find("IdleEffect").GetComponent<ParticleSystem>();
		((SphereCollider)GetComponent<Collider>()).radius = SharedFunctions.IsIPAD() ? 0.25f : 0.3f;
	}

	public void Update()
	{
		if (boiler.IsEndReached())
		{
			idleEffect.Play();
		}
		if (!boiler.IsEndReached() && idleEffect.isPlaying)
		{
			idleEffect.Stop();
		}
	}

	public void Init(Boiler iBoiler)
	{
		boiler = iBoiler;
	}
}
