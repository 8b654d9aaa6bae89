/*
 * Drives the visual effects of the dragged eye for one MS_Boiler. Init caches the particle and
 * trail children, applies textures, hides the eye mesh and sets trail time to 0 so no trail shows.
 * Update compares the boiler's IsActive with last frame's value: a new drag that has not reached
 * the end shows the mesh, starts particles and restores the trail, a release hides them again, and
 * particles stop once the end is reached.
 */
using UnityEngine;

public class MS_BoilerDrag : MonoBehaviour
{
	public GameObject meshPrefab;

	GameObject mesh;
	ParticleSystem idleEffect;
	TrailRenderer trailEffect;
	MS_Boiler boiler;

	bool boilerWasActive;
	float initialTrailTime;

	public void Init(MS_Boiler iBoiler, Texture2D iIdleEffectTexture, Texture2D iTrailEffectTexture, Texture2D iEyeTexture)
	{
		boiler = iBoiler;

		idleEffect = transform.Find("IdleEffect").GetComponent<ParticleSystem>();
		idleEffect.GetComponent<Renderer>().material.mainTexture = iIdleEffectTexture;
		idleEffect.Stop();
		
		trailEffect = transform.Find("TrailEffect").GetComponent<TrailRenderer>();
		trailEffect.GetComponent<Renderer>().material.mainTexture = iTrailEffectTexture;
		// Saved so the trail can be hidden with time 0 and restored when a drag starts.
		initialTrailTime = trailEffect.time;
		trailEffect.time = 0;	

		mesh = SharedFunctions.AttachPrefab(transform, meshPrefab);
		mesh.GetComponent<Renderer>().enabled = false;
		mesh.GetComponent<Renderer>().material.mainTexture = iEyeTexture;	
	}

	public void Update()
	{
		if(boiler == null || idleEffect == null)
			return;			

		// Edge detection against boilerWasActive, so these start only on the frame a drag begins.
		if(boiler.IsActive() && !boilerWasActive && !boiler.IsEndReached())
		{
			idleEffect.Play();
			mesh.GetComponent<Renderer>().enabled = true;
			trailEffect.time = initialTrailTime;
		}

		if(!boiler.IsActive() && boilerWasActive)
		{
			idleEffect.Stop();
			mesh.GetComponent<Renderer>().enabled = false;
			trailEffect.time = 0;
		}

		if(boiler.IsEndReached() && idleEffect.isPlaying)		
			idleEffect.Stop();
			
		// Stored last so the next frame can detect the change of state.
		boilerWasActive = boiler.IsActive();
	}
}
