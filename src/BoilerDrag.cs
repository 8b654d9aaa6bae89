/*
 * The dragged eye object. It polls its Boiler each frame and reacts to the edges of the active
 * state. On becoming active, unless the end is already reached, it shows the mesh, plays the idle
 * effect and restores the trail length. On becoming inactive it hides them again, and the idle
 * effect stops once the end is reached.
 */
using UnityEngine;

public class BoilerDrag : MonoBehaviour 
{
	public GameObject meshPrefab;
	private GameObject mesh;

	private ParticleSystem idleEffect;
	private TrailRenderer trailEffect;

	private Boiler boiler;
	private bool boilerWasActive = false;
	private float initialTrailTime;

	/// <summary>
	/// Trail time 0 keeps the trail from drawing; the original time is stored so Update can restore
	/// it.
	/// </summary>
	public void Init(Boiler iBoiler, Texture2D iIdleEffectTexture, Texture2D iTrailEffectTexture, Texture2D iEyeTexture)
	{
		boiler = iBoiler;
		idleEffect = transform.FindChild("IdleEffect").GetComponent<ParticleSystem>();
		idleEffect.GetComponent<Renderer>().material.mainTexture = iIdleEffectTexture;
		idleEffect.Stop();

		trailEffect = transform.FindChild("TrailEffect").GetComponent<TrailRenderer>();
		trailEffect.GetComponent<Renderer>().material.mainTexture = iTrailEffectTexture;
		initialTrailTime = trailEffect.time;
		trailEffect.time = 0;

		mesh = SharedFunctions.AttachPrefab(transform, meshPrefab);
		mesh.GetComponent<Renderer>().enabled = false;

		mesh.GetComponent<Renderer>().material.mainTexture = iEyeTexture;

	}

	// Update is called once per frame
	public void Update () 
	{
		if (boiler == null || idleEffect == null)
		{
			return;
		}

		if (boiler.IsActive() && !boilerWasActive  && !boiler.IsEndReached())
		{
			idleEffect.Play();
			mesh.GetComponent<Renderer>().enabled = true;
			trailEffect.time = initialTrailTime;
		}
		if (!boiler.IsActive() && boilerWasActive)
		{
			idleEffect.Stop();
			mesh.GetComponent<Renderer>().enabled = false;
			trailEffect.time = 0;
		}
		if (boiler.IsEndReached() && idleEffect.isPlaying)
		{
			idleEffect.Stop();
		}

		// Stored after the checks, so each branch fires only on the frame the active state
		// changes.
		boilerWasActive = boiler.IsActive();
	}
	
	
	
}
