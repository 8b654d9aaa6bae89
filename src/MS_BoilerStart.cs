/*
 * Animates a boiler's start marker from the state of its MS_Boiler: when the boiler turns active
 * the mesh plays closing then holds closed and the idle particles stop, and when it turns inactive
 * the mesh opens and the particles resume. Init must set the boiler before the first Update, which
 * reads it every frame.
 */
using UnityEngine;

public class MS_BoilerStart : MonoBehaviour
{
	public GameObject meshPrefab;
	
	private GameObject mesh;
    private ParticleSystem idleEffect;
	private MS_Boiler boiler;
	private bool boilerWasActive;
	
	private void Awake()
	{
		mesh = SharedFunctions.AttachPrefab(transform, meshPrefab);
		mesh.GetComponent<Animation>().Play("opened");
        idleEffect = transform.Find("IdleEffect").GetComponent<ParticleSystem>();
		(GetComponent<Collider>() as SphereCollider).radius = SharedFunctions.IsIPAD() ? 0.2f : 0.4f;
	}
	
	private void Update()
	{
		// Once a one-shot animation finishes, its resting pose is played so the mesh stays shut or
		// open.
		if(mesh.GetComponent<Animation>()["closing"].normalizedTime >= 1.0f && !mesh.GetComponent<Animation>().IsPlaying("closed"))
			mesh.GetComponent<Animation>().Play("closed");
		
		if(mesh.GetComponent<Animation>()["opening"].normalizedTime >= 1.0f && !mesh.GetComponent<Animation>().IsPlaying("opened"))
			mesh.GetComponent<Animation>().Play("opened");
		
		// boilerWasActive starts false, so a boiler already active on the first frame plays
		// closing at once.
		if(boiler.IsActive() && !boilerWasActive)
		{
			mesh.GetComponent<Animation>().Play("closing");
            idleEffect.Stop();
		}
		
		if(!boiler.IsActive() && boilerWasActive)
		{
			mesh.GetComponent<Animation>().Play("opening");
            idleEffect.Play();
		}
		
		boilerWasActive = boiler.IsActive();
	}
	
	public void Init(MS_Boiler iBoiler, Texture2D iIdleEffectTexture, Texture2D iEyeTexture)
	{
		boiler = iBoiler;
        // Each texture goes to this renderer's own material, so markers can differ.
        idleEffect.GetComponent<Renderer>().material.mainTexture = iIdleEffectTexture;
		mesh.transform.Find("Eye").GetComponent<Renderer>().material.mainTexture = iEyeTexture;
	}
}
