/*
 * Droid agent: it targets random tiles and clears their rubble, treats any type but "Virus" as
 * friendly, and stops when the shared available energy reaches zero. It moves at base speed 0.5,
 * with a 3.5 boost.
 */
using UnityEngine;
using System;

public class SA_Droid : SA_AI
{
	private Renderer								overcharge;

	public override void FindNewDigsite(bool iIsFastForward, bool iEnableAdjacent)
	{
		SetDigsiteLocation(mainController.smartApplesView.tiles[UnityEngine.Random.Range(0, mainController.smartApplesView.tiles.Count)] as SA_Tile);
	}


	public override void TravelToHeal()
	{
		navAgent.SetDestination(new Vector3(20000f, 0, 0));
		aiAnimator.SetFloat("DistanceToDestination", 100f);
	}

	/// <summary>
	/// Removes 0.2 rubble per second of iTime, 15% less in fast-forward; 10 seconds fast-forwarded
	/// removes 10 × 0.2 × 0.85 = 1.7.
	/// </summary>
	public override void Dig(bool iIsFastForward, float iTime)
	{
		digsiteLocation.SetRubble(digsiteLocation.GetRubble() - iTime* 0.2f * (iIsFastForward ? 0.85f : 1f), false);
	}

	public override bool IsFinishedDiging()
	{
		return digsiteLocation.GetRubble() <= 0f;
	}

	protected override bool IsFriendlyChip(SA_Tile iChip)
	{
		return iChip.GetRubble() <= 0f;
	}

	/// <summary>
	/// Damaged at or below 95% of base health, which FastForwardTime answers with a full heal.
	/// </summary>
	public override bool IsDamaged(float iMineHealth)
	{
		return iMineHealth <= GetBaseHealth()*0.95f;
	}

	protected override bool IsFriendlyAI(string iAIType)
	{
		return iAIType != "Virus";
	}

	/// <summary>
	/// Live frames only. Overcharge shows while boosted and alive, and smoke changes across health
	/// bands below 25%, below 50% and at or below 75%. Above 75%, the last band's settings stay.
	/// </summary>
	protected override void internalUpdate(bool iIsFastForward, float iMineHealth, float iTime)
	{
		if(iIsFastForward)
		{
			return;
		}

		overcharge.gameObject.SetActive(GetBoost() > 0 && GetHealth() > 0);

		if (overcharge.gameObject.activeSelf)
		{
			overcharge.material.mainTextureOffset = new Vector2(Time.time*2f, Time.time);
		}

		if (iMineHealth < GetBaseHealth()*0.25f)
		{
			smokingEffect.startLifetime = 2f;
			smokingEffect.startColor = new Color(0f, 0f, 0f);
		}
		else if (iMineHealth < GetBaseHealth()*0.5f)
		{
			smokingEffect.startLifetime = 1.5f;
			smokingEffect.startColor = new Color(0.294117659f, 0.294117659f, 0.294117659f);
		}
		else if (iMineHealth <= GetBaseHealth()*0.75f)
		{
			smokingEffect.startLifetime = 1f;
			smokingEffect.startColor = new Color(0.6117647f, 0.6117647f, 0.6117647f);
		}
	}

	protected override bool IsInactive()
	{
		return mainController.smartApplesView.availableEnergy <= 0f;
	}

	protected override float GetBaseHealth()
	{
		return 100f;
	}

	protected override float GetBaseSanity()
	{
		return 100f;
	}

	protected override float GetBaseSpeed()
	{
		return 0.5f;
	}

	protected override float GetBoostMultiplier()
	{
		return 3.5f;
	}

	protected override void internalAwake()
	{
		overcharge = model.transform.Find("DroidBodyNode/Overcharge").GetComponent<Renderer>();
		overcharge.gameObject.SetActive(false);
	}

	protected override void OnKilled()
	{
		SA_Tile tile = mainController.smartApplesView.GetChip(Mathf.RoundToInt(transform.position.x), Mathf.RoundToInt(transform.position.z));
		if (tile != null)
		{
			tile.SetRubble(tile.GetRubble() + 10f, false);
		}
	}

	/// <summary>
	/// Rubble slows the droid linearly, down to 10% speed at 50 rubble or more; 25 rubble gives 0.1
	/// + 0.9 × 0.5 = 0.55.
	/// </summary>
	protected override float GetTileSpeedMultiplier()
	{
		float multiplier = 1.0f;
		if (groundTile != null && groundTile.GetRubble() > 0f)
		{
			multiplier = 0.1f + 0.9f*(1f - Mathf.Min(1f, groundTile.GetRubble() / 50f));
		}
		return multiplier;
	}
}
