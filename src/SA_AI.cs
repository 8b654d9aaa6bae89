/*
 * Base behaviour for the mining agents. Awake attaches the visual model and caches the two
 * animators, the nav agent and the scene controller. Update then writes health, enemy and
 * inactivity flags into the AI animator each frame, and reads its current state name back to
 * steer, attack, dig and play sounds. State-entry behaviours on that animator call back into this
 * class. Health, sanity and the digsite position are stored in PlayerPrefs under keys built from
 * aiType and aiID, which CreateWithID or LoadWithID set.
 */
using UnityEngine;
using System;

public class SA_AI : MonoBehaviour
{
    protected string						aiType = string.Empty;

    public GameObject						modelPrefab;
    public RuntimeAnimatorController		modelAnimationControllerPrefab;

    public AudioSource[] 					explodeSounds;
    public AudioSource                      insaneSound;
    public AudioSource[] 					dataSpawnSounds;
    public AudioSource 						attackSound;
    public AudioSource 						repairSound;

    public GameObject						smokingEffectPrefab;

    protected UnityEngine.AI.NavMeshAgent 	navAgent;

    protected GameObject 					model;
    protected Animator 						aiAnimator;
    protected Animator						animationAnimator;

    protected SA_Tile 						digsiteLocation;
    protected float							startDigCorruptionLevel;

    protected MainController				mainController;

    protected ParticleSystem				smokingEffect;

    protected int							aiID = -1;

    public GameObject						explosionPrefab;

    private float							health = 100f;
    private float							sanity = 100f;

    public static int						kMaxAI = 20;

    private SA_AI							enemy;

    /// <summary>
    /// Seconds of boost left. Update subtracts frame time from it, so any positive value means the
    /// agent is boosted.
    /// </summary>
    private float							boost;

    protected SA_Tile						groundTile;

    void Awake()
    {
        model = SharedFunctions.AttachPrefab(transform, modelPrefab);
		model.GetComponent<Animator>().runtimeAnimatorController = modelAnimationControllerPrefab;

		animationAnimator = model.GetComponent<Animator>();
		aiAnimator = GetComponent<Animator>();
        navAgent = GetComponent<UnityEngine.AI.NavMeshAgent>();

		mainController = GameObject.FindGameObjectWithTag("MainController").GetComponent<MainController>();

		animationAnimator.cullingMode = AnimatorCullingMode.CullUpdateTransforms;

		smokingEffect = SharedFunctions.AttachPrefab(transform, smokingEffectPrefab).GetComponent<ParticleSystem>();

        internalAwake();
    }

    void Update()
    {
		float mineHealth = GetHealth();
        groundTile = mainController.smartApplesView.GetChip(Mathf.RoundToInt(transform.position.x), Mathf.RoundToInt(transform.position.z));

        boost -= Time.deltaTime;

		// Shared factor for movement, animation, attack pitch and damage: the boost multiplier
		// while boost remains, times the health fraction floored at 0.15. For example, a boosted
		// Droid (3.5) at 50 of 100 health gives 1.75, and an unboosted one at 10 gives 0.15.
		float speedMultiplier = (boost > 0f ? GetBoostMultiplier() : 1f) * Mathf.Max(0.15f, mineHealth/GetBaseHealth());
		internalUpdate(false, mineHealth, Time.deltaTime);

		// Smoke plays while the agent is alive and its health is at or below 85% of base. With
		// base 150 it starts at 127.5, and it stops on recovery above that or on death.
		if (mineHealth > GetBaseHealth()*0.85f && smokingEffect.isPlaying || mineHealth <= 0f)
		{
			smokingEffect.Stop();
		}
	
		if (mineHealth <= GetBaseHealth()*0.85f && !smokingEffect.isPlaying && mineHealth > 0)
		{
			smokingEffect.Play();
		}

		navAgent.speed = speedMultiplier * GetBaseSpeed() * GetTileSpeedMultiplier();
		animationAnimator.SetFloat("AnimationSpeed", speedMultiplier);

		attackSound.pitch = speedMultiplier;

		bool isDigging = aiAnimator.GetCurrentAnimatorStateInfo(0).IsName("Dig");
        bool travelingToDigsite = aiAnimator.GetCurrentAnimatorStateInfo(0).IsName("TravelToDigsite");
        bool travelingToEnemy = aiAnimator.GetCurrentAnimatorStateInfo(0).IsName("TravelToEnemy");
		bool travelingToHeal = aiAnimator.GetCurrentAnimatorStateInfo(0).IsName("TravelToHeal");
        bool attackingEnemy = aiAnimator.GetCurrentAnimatorStateInfo(0).IsName("Attack");
		// True whenever an enemy is assigned and still alive; no distance check is made here.
		bool enemyInRange = enemy != null && enemy.GetHealth() > 0f;
		bool isInactive = IsInactive();

		bool isInsane = aiAnimator.GetCurrentAnimatorStateInfo(0).IsName("Insane");

		if (mineHealth > 0 && isInsane && !isInactive && insaneSound != null && !insaneSound.isPlaying)
		{
			insaneSound.Play();
		}

		if (mineHealth <= 0 || !isInsane || isInactive)
		{
			if (insaneSound != null && insaneSound.isPlaying)
			{
				insaneSound.Stop();
			}
		}

		if (mineHealth > 0 && GetSanity() > 0 && !isInactive && attackingEnemy && !attackSound.isPlaying)
		{
			attackSound.Play();
		}

		if (!attackingEnemy || mineHealth <= 0 || GetSanity() <= 0 || isInactive)
		{
			if (attackSound.isPlaying)
			{
				attackSound.Stop();
			}
		}

		if (animationAnimator != null)
		{
			animationAnimator.SetBool("IsAlive", mineHealth > 0);
			animationAnimator.SetBool("IsInactive", isInactive);

		}

		aiAnimator.SetBool("IsAlive", mineHealth > 0);

		aiAnimator.SetBool("EnemyDetected", enemyInRange);

		aiAnimator.SetBool("IsInactive", isInactive);

		aiAnimator.SetBool("Damaged", IsDamaged(mineHealth));

		// Reaching zero sanity fires the Insane trigger and refills sanity at once, so the trigger
		// fires once per depletion.
		if (GetSanity() <= 0)
		{
			aiAnimator.SetTrigger("Insane");
			SetSanity(GetBaseSanity());
		}

		// Dead or inactive agents stop here, so chasing, digging and the model's
		// Dig/Walk/Insane/Attack flags below keep their last values.
		if (mineHealth <= 0 || IsInactive())
		{
			navAgent.Stop();
			return;
		}

		if (travelingToEnemy || travelingToDigsite || travelingToHeal)
		{
			navAgent.Resume();
		}

		if (!travelingToEnemy && !travelingToDigsite && !travelingToHeal)
		{
			navAgent.Stop();
		}

		// A live enemy replaces the destination each frame unless the agent is heading to heal. In
		// Attack the agent halts, faces the enemy and drains 10 health per second times
		// speedMultiplier.
		if (enemyInRange && !travelingToHeal)
		{
			float distanceToEnemy = Vector3.Distance(enemy.transform.position, transform.position);
			aiAnimator.SetFloat("DistanceToDestination", distanceToEnemy);
			navAgent.SetDestination(enemy.transform.position);

            if (attackingEnemy)
            {
                navAgent.Stop();
                transform.LookAt(enemy.transform);
				enemy.SetHealth(enemy.GetHealth() - Time.deltaTime*10f*speedMultiplier);
            }
        }

        if (travelingToHeal)
		{
			aiAnimator.SetFloat("DistanceToDestination", Vector3.Distance(new Vector3(20000f, 0, 0), transform.position));
		}

		animationAnimator.SetBool("Dig", isDigging);
		
		animationAnimator.SetBool("Walk", travelingToDigsite || travelingToEnemy || travelingToHeal);

		animationAnimator.SetBool("Insane", isInsane);

		animationAnimator.SetBool("Attack", attackingEnemy);

		// While walking to a digsite, crossing a tile that IsFriendlyChip rejects makes that tile
		// the new target, unless the agent is within 1 unit of the current one. Droid counts
		// rubble-covered tiles as unfriendly.
		if (digsiteLocation != null && travelingToDigsite)
		{
			float distanceToDigsite = Vector3.Distance(transform.position, digsiteLocation.GetPosition());

			aiAnimator.SetFloat("DistanceToDestination", distanceToDigsite);
			
			if(distanceToDigsite > 1f && groundTile != null && !IsFriendlyChip(groundTile))
			{
				SetDigsiteLocation(groundTile);
			}
		} 

		if(isDigging)
		{
			Dig(false, Time.deltaTime * speedMultiplier);
			aiAnimator.SetBool("FinishedDiging", IsFinishedDiging());

			if (IsFinishedDiging() && dataSpawnSounds != null && dataSpawnSounds.Length > 0)
			{
				dataSpawnSounds[UnityEngine.Random.Range(0, dataSpawnSounds.Length)].Play();
			}
		}
    }

	public virtual void FindNewDigsite(bool iIsFastForward, bool iEnableAdjacent)
	{
	
	}

	public virtual void Dig(bool iIsFastForward, float iTime)
	{
	
	}

	public virtual bool IsFinishedDiging()
	{
		return true;
	}

	public virtual bool IsDamaged(float iMineHealth)
	{
		return false;
	}

	public virtual void TravelToHeal()
	{

	}

	protected virtual bool IsFriendlyChip(SA_Tile iChip)
	{
		return true;
	}

	protected virtual bool IsFriendlyAI(string iAIType)
	{
		return true;
	}

	protected virtual bool IsInactive()
	{
		return false;
	}

	protected virtual void internalUpdate(bool iIsFastForward, float iMineHealth, float iTime)
	{

	}

	protected virtual void internalAwake()
	{

	}

	public Animator GetAIAnimator()
	{
		return aiAnimator;
	}

	public Animator GetAnimationAnimator()
	{
		return animationAnimator;
	}

    /// <summary>
    /// Routes the nav agent to the tile, records its rubble, clears FinishedDiging and saves the
    /// tile's X and Z for LoadWithID. The distance is set to 100 so the state machine does not act
    /// on a short distance left from the previous target.
    /// </summary>
    public void SetDigsiteLocation(SA_Tile iDigsiteLocation)
    {
        digsiteLocation = iDigsiteLocation;
        navAgent.SetDestination(iDigsiteLocation.GetPosition());
		startDigCorruptionLevel = iDigsiteLocation.GetRubble();

		aiAnimator.SetBool("FinishedDiging", false);
		aiAnimator.SetFloat("DistanceToDestination", 100f);

        PlayerPrefs.SetFloat("SA_" + aiType + "_" + aiID + "_DigsiteLocationX", iDigsiteLocation.GetPositionX());
		PlayerPrefs.SetFloat("SA_" + aiType + "_" + aiID + "_DigsiteLocationZ", iDigsiteLocation.GetPositionZ());
    }

    /// <summary>
    /// Warps to the saved digsite coordinates (0 when none are stored) and takes the tile under
    /// that point as the digsite. It restores health and sanity, defaulting to 100, and when a tile
    /// is found it resumes directly in Dig.
    /// </summary>
    public void LoadWithID(int iID, string iAIType)
    {
        aiID = iID;

        aiType = iAIType;

        navAgent.Warp(new Vector3(PlayerPrefs.GetFloat("SA_" + aiType + "_" + aiID + "_DigsiteLocationX"), 0f, PlayerPrefs.GetFloat("SA_" + aiType + "_" + aiID + "_DigsiteLocationZ")));

        digsiteLocation = mainController.smartApplesView.GetChip(Mathf.RoundToInt(transform.position.x), Mathf.RoundToInt(transform.position.z));

        health = PlayerPrefs.GetFloat("SA_" + aiType + "_" + aiID + "_Health", 100f);
        sanity = PlayerPrefs.GetFloat("SA_" + aiType + "_" + aiID + "_Sanity", 100f);

        if (digsiteLocation != null)
        {
			aiAnimator.SetBool("FinishedDiging", false);
			aiAnimator.SetFloat("DistanceToDestination", 0f);
			startDigCorruptionLevel = digsiteLocation.GetRubble();
			aiAnimator.Play("Dig");
        }
    }

	protected virtual float GetBaseHealth()
	{
		return 100f;
	}

	protected virtual float GetBaseSanity()
	{
		return 100f;
	}

	protected virtual float GetBaseSpeed()
	{
		return 1f;
	}

	protected virtual float GetBoostMultiplier()
	{
		return 1f;
	}

	protected virtual void OnKilled()
	{

	}

	protected virtual float GetTileSpeedMultiplier()
	{
		return 1f;
	}

	public void CreateWithID(int iID, string iAIType)
    {
        aiID = iID;
        aiType = iAIType;

		SetHealth(GetBaseHealth());
		SetSanity(GetBaseSanity());

        FindNewDigsite(true, true);
    }

	public void SetPosition(Vector3 iPosition)
	{
		navAgent.Warp(iPosition);
	}

	/// <summary>
	/// Returns the first slot whose saved health is zero, negative or absent (read as 0). It
	/// returns -1 when all kMaxAI slots are alive. For example, if slots 0 and 1 are saved alive
	/// and slot 2 was never written, it returns 2.
	/// </summary>
	public static int GetNewAIID(string iAIType)
    {
        for (int i = 0; i < kMaxAI; i++)
        {
            float health = PlayerPrefs.GetFloat("SA_" + iAIType + "_" + i + "_Health", 0);
            if (health <= 0)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Offline catch-up. Dead or inactive agents are skipped, and a damaged agent is healed instead
    /// of digging. Otherwise the whole interval is dug in one call, and at most one new digsite is
    /// chosen.
    /// </summary>
    public void FastForwardTime(float iTime)
    {
		float mineHealth = GetHealth();

		if (mineHealth <= 0 || IsInactive())
		{
			return;
		}

		if (IsDamaged(mineHealth))
		{
			OnHeal();
			return;
		}
	
		Dig(true, iTime);

		if(IsFinishedDiging())
		{
			FindNewDigsite(true, true);	
		}
	}

	public float GetHealth()
	{
		return health;
	}

	public float GetSanity()
	{
		return sanity;
	}

	public float GetBoost()
	{
		return boost;
	}

	public SA_Tile GetGroundTile()
	{
		return groundTile;
	}

	/// <summary>
	/// Death effects fire only when health crosses from above zero to zero or below: 5 to -3
	/// triggers OnKilled and a random explosion sound, but -3 to -5 does not. The value is stored
	/// either way.
	/// </summary>
	public void SetHealth(float iValue)
	{
		if (health > 0f && iValue <= 0f)
		{
			bool hasExplodeSounds = explodeSounds != null && explodeSounds.Length > 0;
			int explosionType = hasExplodeSounds ? UnityEngine.Random.Range(0, explodeSounds.Length) : 0;
			OnKilled();

			if (hasExplodeSounds && explodeSounds[explosionType] != null)
			{
				explodeSounds[explosionType].Play();
			}
		}

		health = iValue;
		PlayerPrefs.SetFloat("SA_" + aiType + "_" + aiID + "_Health", iValue);
	}

	public void SetSanity(float iValue)
	{
		sanity = iValue;
		PlayerPrefs.SetFloat("SA_" + aiType + "_" + aiID + "_Sanity", iValue);
	}

	public void SetBoost(float iValue)
	{
		boost = iValue;
	}

	public void SetEnemy(SA_AI iEnemy)
	{
		enemy = iEnemy;
	}

	/// <summary>
	/// A friendly agent bound for or digging the same tile makes this one switch its model to
	/// walking and pick another digsite without adjacency. An unfriendly agent becomes the enemy.
	/// </summary>
	void OnTriggerStay(Collider other)
    {
		if (GetHealth() <= 0 || IsInactive())
		{
			return;
		}

        SA_AI mine = other.GetComponent<SA_AI>();

		if (mine != null && IsFriendlyAI(mine.aiType))
		{
			if (aiAnimator.GetCurrentAnimatorStateInfo(0).IsName("TravelToDigsite") || 
				aiAnimator.GetCurrentAnimatorStateInfo(0).IsName("Dig"))
			{
				if (digsiteLocation == mine.digsiteLocation)
				{
					animationAnimator.SetBool("Dig", false);
                    animationAnimator.SetBool("Walk", true);
					FindNewDigsite(false, false);
				}

			}
		}

        if (mine != null && !IsFriendlyAI(mine.aiType))
        {
            enemy = mine;
        }
    }
	public virtual void OnHeal()
	{
		SetHealth(GetBaseHealth());

		repairSound.Play();
	}

	/// <summary>
	/// On resume from a pause, the agent is snapped onto its digsite and restarted in Dig, as
	/// LoadWithID does.
	/// </summary>
	void OnApplicationPause(bool iValue)
	{
		if (!iValue)
		{
			if (digsiteLocation != null)
			{
				transform.position = digsiteLocation.GetPosition();
				aiAnimator.SetBool("FinishedDiging", false);
				aiAnimator.SetFloat("DistanceToDestination", 0f);
				aiAnimator.Play("Dig");
			}
		}
	}
}
