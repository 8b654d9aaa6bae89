/*
 * Start marker of a path. It closes when its Boiler becomes active and opens again when the Boiler
 * goes inactive, stopping or restarting its idle effect to match. Once a closing or opening clip
 * passes its end, the resting clip is played. Awake sets up the mesh and effect, so Init can
 * texture them.
 */
using UnityEngine;

public class BoilerStart : MonoBehaviour 
{
	public GameObject meshPrefab;
    private GameObject mesh = null;
	private ParticleSystem idleEffect;
	private Boiler boiler;
	private bool boilerWasActive = false;
	
	void Awake () 
	{
		mesh = SharedFunctions.AttachPrefab(transform, meshPrefab);
        mesh.GetComponent<Animation>().Play("opened");

        idleEffect = transform.Find("IdleEffect").GetComponent<ParticleSystem>();
        ((SphereCollider)GetComponent<Collider>()).radius = SharedFunctions.IsIPAD() ? 0.2f : 0.4f;
	}

	void Update () 
	{ 
		// Transition clips are followed by their resting loop once normalizedTime reaches 1.
		if (mesh.GetComponent<Animation>()["closing"].normalizedTime >= 1 && !mesh.GetComponent<Animation>().IsPlaying("closed"))
		{
			mesh.GetComponent<Animation>().Play("closed");
		}
		if (mesh.GetComponent<Animation>()["opening"].normalizedTime >= 1 && !mesh.GetComponent<Animation>().IsPlaying("opened"))
		{
			mesh.GetComponent<Animation>().Play("opened");
		}
		
		if (boiler.IsActive() && !boilerWasActive)
		{
			mesh.GetComponent<Animation>().Play("closing");
	        idleEffect.Stop();
        }
		if (!boiler.IsActive() && boilerWasActive)
		{
			mesh.GetComponent<Animation>().Play("opening");
	        idleEffect.Play();
        }
		

		// Saved last, so the play calls above run once per change of the active state.
		boilerWasActive = boiler.IsActive();

	}

	public void Init(Boiler iBoiler, Texture2D iIdleEffectTexture, Texture2D iEyeTexture)
	{
		boiler = iBoiler;
		idleEffect.GetComponent<Renderer>().material.mainTexture = iIdleEffectTexture;
		mesh.transform.FindChild("Eye").GetComponent<Renderer>().material.mainTexture = iEyeTexture;
	}
}
