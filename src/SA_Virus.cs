/*
 * Virus agent: friendly only to other "Virus" agents, with 150 base health, and slower while
 * boosted (0.75). On death it drops 20 coins and 10 rubble on its tile. Its digging finishes at
 * once, and it cannot move while burrowing in or out.
 */
using UnityEngine;
using System;

public class SA_Virus : SA_AI
{
	public GameObject                       burrowInEffect;
    public GameObject                       burrowOutEffect;
	public AudioSource                      burrowInSoundSource;
    public AudioSource                      burrowOutSoundSource;

	private GameObject                      pulse;
	private Transform                       pulseOffset;

	private Renderer						deathRay;
	private Transform						deathRayOffset;

	private Renderer						head;

	public override void FindNewDigsite(bool iIsFastForward, bool iEnableAdjacent)
	{
		SetDigsiteLocation(mainController.smartApplesView.tiles[UnityEngine.Random.Range(0, mainController.smartApplesView.tiles.Count)] as SA_Tile);
	}

	/// <summary>
	/// Every call sets BurrowIn on the model animator, which also zeroes speed through
	/// GetTileSpeedMultiplier. It is called from Update during Dig and from FastForwardTime.
	/// </summary>
	public override bool IsFinishedDiging()
	{
		GetAnimationAnimator().SetBool("BurrowIn", true);

		return true;
	}

	/// <summary>
	/// Every tile counts as friendly, so the base Update never diverts a virus to a tile it walks
	/// over.
	/// </summary>
	protected override bool IsFriendlyChip(SA_Tile iChip)
	{
		return true;
	}

	protected override bool IsFriendlyAI(string iAIType)
	{
		return iAIType == "Virus";
	}

	/// <summary>
	/// Live frames only. The pulse shows in Dig and the death ray in Attack, each with its texture
	/// offset following its animated offset node. The head eases toward black while boosted.
	/// </summary>
	protected override void internalUpdate(bool iIsFastForward, float iMineHealth, float iTime)
	{
		if(iIsFastForward)
		{
			return;
		}

		pulse.SetActive(aiAnimator.GetCurrentAnimatorStateInfo(0).IsName("Dig"));
		deathRay.gameObject.SetActive(aiAnimator.GetCurrentAnimatorStateInfo(0).IsName("Attack"));

		head.material.color = Color.Lerp(head.material.color, GetBoost() > 0 ? Color.black : Color.white, Time.deltaTime);

		if (pulse.activeSelf)
		{
			pulse.GetComponent<Renderer>().material.mainTextureOffset = new Vector2(-pulseOffset.localPosition.x, 1f);
		}

		if (deathRay.gameObject.activeSelf)
		{
			deathRay.material.mainTextureOffset = new Vector2(-deathRayOffset.localPosition.x, 1f);
		}
	}

	/// <summary>
	/// Runs from Awake, so the burrow-out effect and sound play as soon as a virus is created.
	/// </summary>
	protected override void internalAwake()
	{
		pulse = model.transform.Find("VirusPulse").gameObject;
		pulseOffset = model.transform.Find("VIrusPulseOffset");
		deathRayOffset = model.transform.Find("VIrusDeathRayOffset");

		deathRay = model.transform.Find("VIrusNode/Virus/DeathRay").GetComponent<Renderer>();
		deathRay.gameObject.SetActive(false);

		head = model.transform.Find("VIrusNode/Virus").GetComponent<Renderer>();

        Destroy(Instantiate(burrowOutEffect, 
					new Vector3(transform.position.x, 0.1f, transform.position.z), 
					burrowOutEffect.transform.rotation), 2f);

        burrowOutSoundSource.Play();
    }

	protected override float GetBaseHealth()
	{
		return 150f;
	}

	protected override float GetBoostMultiplier()
	{
		return 0.75f;
	}

	protected override void OnKilled()
	{
		SA_Tile tile = mainController.smartApplesView.GetChip(Mathf.RoundToInt(transform.position.x), Mathf.RoundToInt(transform.position.z));
		if (tile != null)
		{
			tile.SetCoins(tile.GetCoins() + 20f);
			tile.SetRubble(tile.GetRubble() + 10f, false);
		}
	}

	protected override float GetTileSpeedMultiplier()
	{
		float multiplier = 1f;
		if (GetAnimationAnimator().GetBool("BurrowIn") || GetAnimationAnimator().GetCurrentAnimatorStateInfo(0).IsName("BurrowOut"))
		{
			multiplier = 0f;
		}
		return multiplier;
	}
}
