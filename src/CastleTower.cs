/*
 * One castle tower with three states: Healthy, Damaged and Dead. Balloon hits and large explosions
 * step it down. Resources step this tower or one neighbour up. Update walks the tower animation
 * through transition clips until it matches the state. A dead tower's collider becomes a trigger,
 * so later resources reach it through OnTriggerEnter.
 */
using UnityEngine;

public class CastleTower : MonoBehaviour 
{
	public GameObject towerModel;
	public ParticleSystem damageEffect;
	public ParticleSystem repairEffect;
	public AudioSource repairSoundSource;

	/// <summary>
	/// Steps between states are always by one: damage moves toward Dead, repair toward Healthy.
	/// </summary>
	private State state = State.Healthy;

	public CastleTower[] adjacentFriendlyTowers;

	/// <summary>
	/// Static, so the damage event is logged once across all towers.
	/// </summary>
	static bool isFirstDamageReported = false;

	void Start () 
	{
		
	}

    /// <summary>
    /// Each check moves a resting clip into its transition when the state differs, and moves a
    /// finished transition (normalizedTime ≥ 1) into the next resting clip. Healthy to Dead
    /// therefore passes through damaged over several frames.
    /// </summary>
    void Update()
    {
	    //play all animations to the end
	    if (towerModel.GetComponent<Animation>().IsPlaying("healthy") && state != State.Healthy)
	    {
	        towerModel.GetComponent<Animation>().Play("healthy_damaged");
	    }
	    if (towerModel.GetComponent<Animation>().IsPlaying("healthy_damaged") && towerModel.GetComponent<Animation>()["healthy_damaged"].normalizedTime >= 1.0f)
	    {
	        towerModel.GetComponent<Animation>().Play("damaged");
	    }

	    if (towerModel.GetComponent<Animation>().IsPlaying("damaged") && state == State.Dead)
	    {
	        towerModel.GetComponent<Animation>().Play("damaged_dead");
	    }
	    if (towerModel.GetComponent<Animation>().IsPlaying("damaged_dead") && towerModel.GetComponent<Animation>()["damaged_dead"].normalizedTime >= 1.0f)
	    {
	        towerModel.GetComponent<Animation>().Play("dead");
	    }

	    if (towerModel.GetComponent<Animation>().IsPlaying("damaged") && state == State.Healthy)
	    {
	        towerModel.GetComponent<Animation>().Play("damaged_healthy");
	    }
	    if (towerModel.GetComponent<Animation>().IsPlaying("damaged_healthy") && towerModel.GetComponent<Animation>()["damaged_healthy"].normalizedTime >= 1.0f)
	    {
	        towerModel.GetComponent<Animation>().Play("healthy");
	    }

	    if (towerModel.GetComponent<Animation>().IsPlaying("dead") && state != State.Dead)
	    {
	        towerModel.GetComponent<Animation>().Play("dead_damaged");
	    }
	    if (towerModel.GetComponent<Animation>().IsPlaying("dead_damaged") && towerModel.GetComponent<Animation>()["dead_damaged"].normalizedTime >= 1.0f)
	    {
	        towerModel.GetComponent<Animation>().Play("damaged");
	    }
    }

	void OnCollisionEnter(Collision collision) 
	{
		if(collision.collider.tag  == "Balloon")
		{
            OnDamage();
		}
        else if (collision.collider.gameObject.tag == "Resource" && collision.collider.gameObject.activeSelf)
		{
			// Repairs this tower first, otherwise the first neighbor that can be repaired; one
			// resource fixes one step.
			//try to repair tower itself
			bool wasRepaired = RepairTower();

			//if tower was already healthy, try to repair its neighbours
			if (!wasRepaired)
			{
				// Only the first neighbour in array order that needs repair is fixed, so one
				// resource repairs at most one step.
				for (int i=0; i<adjacentFriendlyTowers.Length; i++)
				{
					if (adjacentFriendlyTowers[i].RepairTower())
					{
						wasRepaired = true;
						break;
					}
				}
			}

			//if there was repaired tower, destroy Resource that has hit it
			if (wasRepaired)
			{
				// The resource is consumed only if something was repaired. Deactivating its
				// collider keeps the same resource from counting again this frame.
				Destroy(collision.collider.transform.parent.gameObject);
				collision.collider.gameObject.SetActive(false);
			}
		}
	}

    void OnTriggerEnter(Collider iCollider)
    {
	    //for large explosions
	    if (iCollider.gameObject.tag == "Resource" && 
		    iCollider.gameObject.layer == LayerMask.NameToLayer("CastleCrushPlayground") &&
		    iCollider.gameObject.activeSelf)
	    {
	        // In this trigger path the resource is consumed before any repair, even if no tower
	        // needs one.
	        Destroy(iCollider.transform.parent.gameObject);
	        iCollider.gameObject.SetActive(false);
	        
		    if (!RepairTower())
		    {
			    for (int i=0; i<adjacentFriendlyTowers.Length; i++)
			    {
				    if (adjacentFriendlyTowers[i].RepairTower())
				    {
					    break;
				    }
			    }
		    }
	    }

	    if (iCollider.gameObject != null && iCollider.gameObject.tag == "LargeBalloonExplosion")
	    {
		    OnDamage();
	    }
    }

    /// <summary>
    /// Damage on a Dead tower still logs and vibrates but leaves the state unchanged. Vibration is
    /// on unless the option is stored as something other than 1.
    /// </summary>
    public void OnDamage()
    {
		////log flurry event
		if (isFirstDamageReported == false && ((GameObject.FindObjectOfType(typeof(MainController)) as MainController).castleCrushView.GetState() == GameBaseView.State.InGame))
		{
			SharedFunctions.LogFlurryEvent("CC_InGame_OnTowerDamage");
			isFirstDamageReported = true;
		}

		//do a vibration if it's switched on
		if (PlayerPrefs.GetInt("OptionsVibration", 1) == 1)
		{
			Handheld.Vibrate();
		}

	    if (state == State.Healthy)
	    {
		    state = State.Damaged;
		    damageEffect.Play();
	    }
	    else if (state == State.Damaged)
	    {
		    state = State.Dead;
		    // As a trigger, the dead tower stops blocking bodies, and later contacts arrive in
		    // OnTriggerEnter.
		    GetComponent<Collider>().isTrigger = true;
		    damageEffect.Play();
		}
	}

	/// <summary>
	/// Returns false only for a Healthy tower, which lets callers pass the resource on to a
	/// neighbour.
	/// </summary>
	public bool RepairTower()
	{
		//do nothing if tower is healthy
		if (state == State.Healthy)
			return false;

		//repair
		repairSoundSource.PlayOneShot(repairSoundSource.clip);
		if (state == State.Damaged)
		{
			state = State.Healthy;
			repairEffect.Play();
		}
		else if (state == State.Dead)
		{
			state = State.Damaged;
			// Restores solid collisions when leaving Dead.
			GetComponent<Collider>().isTrigger = false;
			repairEffect.Play();
		}
		return true;
	}

	/// <summary>
	/// Maps Healthy to 1, Damaged to 0.5 and Dead to 0.
	/// </summary>
	public float GetHealth()
	{
		return state == State.Healthy ? 1 : state == State.Damaged ? 0.5f : 0;
	}

	/// <summary>
	/// Samples the healthy clip at time 0 so the model snaps back at once, instead of waiting on
	/// transition clips.
	/// </summary>
	public void Reset()
	{
		state = State.Healthy;
		SharedFunctions.SampleAnimation(towerModel.GetComponent<Animation>(), "healthy", 0);
		towerModel.GetComponent<Animation>().Play("healthy");

		GetComponent<Collider>().isTrigger = false;
	}


	private enum State
	{
		Healthy,
		Damaged,
		Dead
	}

}
