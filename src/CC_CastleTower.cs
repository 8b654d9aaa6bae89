using UnityEngine;

/// <summary>
/// A single castle tower that is either standing or knocked down; balloons knock it down, shovel
/// resources stand it back up, and each change pays one coin.
/// </summary>
public class CC_CastleTower : MonoBehaviour
{
	// Castel model.
	public GameObject towerModel;

	// Damage effect particle system.
	public ParticleSystem damageEffect;

	// Repair particle system.
	public ParticleSystem repairEffect;

	// Sound source used in tower reapair.
	public AudioSource repairSoundSource;

	// Adjacent friendly towers.
	public CC_CastleTower[] adjacentFriendlyTowers;

	// Castle crush main controller.
	private MainController mainController;

	// Is castle alive.
	private bool isAlive = true;

	// Is first player damage reported to flurry.
	// This variable is shared by all tower objects and persisted using PlayerPrefs.
	private static bool isFirstDamageReported = false;

	// Use this for initialization
	private void Start()
	{
		// Find MainController in the scene.
		mainController = GameObject.FindGameObjectWithTag("MainController").GetComponent<MainController>();
		// The flag is static, so whichever tower starts last sets it for all towers; once stored
		// as 1 the first-damage event is never logged again on this device.
		isFirstDamageReported = PlayerPrefs.GetInt("CC_IsFirstDamageReported", 0) == 1;
	}

	// Update is called once per frame
	private void Update()
	{
		// Align castel animation state with alive flag.
		towerModel.GetComponent<Animator>().SetBool("IsAlive", isAlive);
	}

	// This event is sent by the PhysX when a collider attached to this object is hit.
	private void OnCollisionEnter(Collision collision)
	{
		// Damage on balloon hit, repair on resource hit.
		if (collision.collider.tag == "Balloon" && collision.collider.gameObject.activeSelf)
		{
			// A hit on a tower that is already down passes the damage to the first adjacent tower
			// that is still standing, so a balloon is never wasted while a neighbour can take it.
			bool damageGiven = OnDamage();
			if (!damageGiven)
			{
				for (int i = 0; i < adjacentFriendlyTowers.Length; i++)
				{
					if (adjacentFriendlyTowers[i].OnDamage())
					{
						damageGiven = true;
						break;
					}
				}
			}
			// Deactivating the balloon stops it from hitting a second tower; the activeSelf check
			// above skips collisions from a balloon that is already spent.
			collision.collider.gameObject.SetActive(false);
		}
		else if (collision.collider.gameObject.tag == "Resource" && collision.collider.gameObject.activeSelf)
		{
			bool repairGiven = RepairTower();
			if (!repairGiven)
			{
				for (int i = 0; i < adjacentFriendlyTowers.Length; i++)
				{
					if (adjacentFriendlyTowers[i].RepairTower())
					{
						repairGiven = true;
						break;
					}
				}
			}
			// The resource is destroyed through its parent, which holds the collider as a child,
			// and is also deactivated so that later contacts in this frame fail the activeSelf
			// check.
			Destroy(collision.collider.transform.parent.gameObject);
			collision.collider.gameObject.SetActive(false);
			// This plays only when no tower was repaired; a successful RepairTower already plays
			// the same sound and effect itself.
			if (!repairGiven)
			{
				repairSoundSource.PlayOneShot(repairSoundSource.clip);
				repairEffect.Play();
			}
		}
	}

	// This function is called when the Collider other enters the trigger.
	private void OnTriggerEnter(Collider iCollider)
	{
		// Repair on resource in playground.
		if (iCollider.gameObject.tag == "Resource" && iCollider.gameObject.layer == LayerMask.NameToLayer("CastleCrushPlayground") && iCollider.gameObject.activeSelf){
			// A resource dropped onto the playground layer repairs this tower or a neighbour, with
			// the same fallback order as a direct hit, and gives no feedback when nothing is down.
			Destroy(iCollider.transform.parent.gameObject);
			iCollider.gameObject.SetActive(false);
			if (!RepairTower()){
				for (int i = 0; i < adjacentFriendlyTowers.Length; i++){
					if (adjacentFriendlyTowers[i].RepairTower()){
						break;
					}
				}
			}
		}
		// A large balloon explosion damages only the tower whose trigger it touches and does not
		// pass the damage to neighbours.
		if (

			iCollider.gameObject != null &&
			iCollider.gameObject.tag == "LargeBalloonExplosion"

		)
		{
			OnDamage();
		}
	}

	// Perform enemy castle damage if possible.
	// Return "True" if damage has been given otherwise "False".
	public bool OnDamage()
	{
		// If this is first damage then report it.
		if (!isFirstDamageReported && mainController.castleCrushView.GetState() == GameBaseView.State.InGame)
		{
			SharedFunctions.LogFlurryEvent("CC_InGame_OnTowerDamage");
			isFirstDamageReported = true;
			PlayerPrefs.SetInt("CC_IsFirstDamageReported", 1);
		}
	
		// Damage to a tower that is already down returns false and gives no coins; callers rely on
		// this to try a neighbour.
		if (isAlive)
		{
			isAlive = false;
			damageEffect.Play();
			mainController.GiveCoins(1);
			return true;
		}
		return false;
	}

	// Repair tower if possible.
	// Return "True" if repair has been given otherwise "False".
	public bool RepairTower()
	{
		if (!isAlive){
			repairSoundSource.PlayOneShot(repairSoundSource.clip);
			isAlive = true;
			repairEffect.Play();
			// The collider is made solid again so that balloons collide with the tower instead of
			// passing through its trigger.
			GetComponent<Collider>().isTrigger = false;
			mainController.GiveCoins(1);
			return true;
		}
		return false;
	}

	// Return translated tower health.
	public float GetHealth()
	{
		// The value is 1 when standing and 0 when down, so the average over a castle runs from 0
		// to 1.
		return isAlive ? 1 : 0;
	}

	// Reset tower game play variables.
	public void Reset()
	{
		isAlive = true;
		towerModel.GetComponent<Animator>().Play("healthy");
		GetComponent<Collider>().isTrigger = false;
	}
}
