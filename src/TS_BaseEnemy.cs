/*
 * Enemy that builds its model, recolours chosen materials and hangs health bars off named model
 * nodes. Each frame it drives its animator and bars from its health and from the animator on the
 * path object two levels up. Friendly bullets and mine explosions call OnDamage, which pays score
 * and coins for damage actually dealt and may swap the coins for a health pickup. On death
 * OnDamage pays the destruction reward and spawns destroy effects; Explode kills without any
 * reward.
 */
using UnityEngine;

public class TS_BaseEnemy : MonoBehaviour {

	public GameObject					modelPrefab ;
	public RuntimeAnimatorController	modelAnimator ;
	public GameObject					coinPickupPrefab ;
	public GameObject					healthPickupPrefab ;
	public string[]						availablePaths ;
	public float						baseMovementSpeed ;
	public float						baseHealth ;
	public float						destructionScore ;
	public int							destructionCoins ;
	public GameObject					healthBarPrefab ;
	public GameObject					turbineParticlesPrefab ;

	public GameObject[]					damageFXPrefabs ;
	public GameObject[]					destroyFXPrefabs ;

	public AudioSource[]				damageSoundSource	;


	public Texture2D					colorTexture ;
	public string[]						colorMaterialList ;
	public string[]						healthBarPath ;
	public string[]						destroyFXPath ;


	protected GameObject	model ;
	private GameObject		path ;

	private GameObject[]	healthBar ;
	private Transform[]		healthBarScaled ;

	protected MainController	mainController ;
	protected float 			health ;
	protected ParticleSystem[]  turbineParticles ;
	[System.NonSerialized]
	public string				selectedPathID ;

	/// <summary>
	/// Chance that a hit which earns coins drops a health pickup in their place.
	/// </summary>
	private const float			kHealthSpawnChance	= 0.33f ;
	
	protected virtual void internalInit () {}
	protected virtual void internalUpdate () {}

	public float GetHealth( ){ return health ;}
	public void SetHealth( float iValue ){ health = iValue ;}
	float GetMaxHealth( ){ return baseHealth ;
	}

	void Awake () {

		mainController = GameObject.FindGameObjectWithTag("MainController").GetComponent<MainController>() ;

		model = SharedFunctions.AttachPrefab (this.transform, modelPrefab ) ;
		model.GetComponent<Animator>().runtimeAnimatorController = modelAnimator ;

		//setup variations
		foreach ( Renderer r in model.GetComponentsInChildren<Renderer>() )
		{
			foreach ( string materialName in colorMaterialList )
			{
				// Reading Renderer.material yields a per-renderer instance whose name carries the
				// " (Instance)" suffix, so colorMaterialList entries have to be written in that
				// form to match.
				if ( r.material.name == materialName ){ 
					r.material.mainTexture = colorTexture ;
				}
			}
		}
			

		healthBar		= new GameObject[ healthBarPath.Length ];
		healthBarScaled	= new Transform[ healthBarPath.Length ];
		// One bar per healthBarPath entry, attached under the model node found at that path; its
		// child named HealthBar is the part that gets scaled and tinted.
		for( int i = 0 ; i < healthBarPath.Length ; i++ ){ 
			healthBar[i]		= SharedFunctions.AttachPrefab( model.transform.Find(healthBarPath[i]), healthBarPrefab );
			healthBarScaled[i] 	= healthBar[i].transform.Find ( "HealthBar" ) ;
		}

		health = GetMaxHealth ( ) ;

		internalInit ( ) ;
	}

	void Update () {

		// The path object is looked up on first Update as this object's grandparent and cached;
		// its animator being in the Movement state marks the fly-in as complete.
		if ( path == null )
			path = transform.parent.parent.gameObject ;

		// Colliders switch off once health is zero or less, so a dead enemy takes no more hits.
		foreach ( Collider c in GetComponents<Collider>( ) )
			c.enabled = ( GetHealth () > 0f ) ;

		model.GetComponent<Animator>().SetBool ( "IsFlyInComplete", path.GetComponent<Animator>().GetCurrentAnimatorStateInfo( 0 ).IsName ( "Movement" ) ) ;
		model.GetComponent<Animator>().SetBool ( "IsAlive", ( health > 0f ) ) ;

		foreach( GameObject g in healthBar ) 
			g.SetActive ( GetHealth() > 0f && !model.GetComponent<Animator>().GetCurrentAnimatorStateInfo( 0 ).IsName ( "FlyIn" ) ) ;

		float healthRatio	= GetHealth ( ) / GetMaxHealth ( ) ;

		// Bar width equals the health ratio, e.g. 90 of 200 health gives 0.45 and the middle of
		// three colours; 0.33 or less and above 0.66 pick the other two.
		for( int j = 0 ; j < healthBarScaled.Length ; j++ ){
			healthBarScaled[j].localScale	= new Vector3( 1f * healthRatio, 1f, 1f ) ;
			healthBarScaled[j].gameObject.GetComponent<Renderer>().material.color = healthRatio <= 0.33f ? new Color ( 1f, 0.243137255f, 0.164705882f, 1f ) : healthRatio <= 0.66f ? new Color ( 1f, 0.756862745f, 0.054901961f ) : new Color ( 0.431372549f, 0.682352941f, 0.054901961f ) ;

		}

		internalUpdate ( ) ;
	}

	void OnTriggerEnter ( Collider other )
	{
		//invulnerable during Fly In
		if ( model.GetComponent<Animator>().GetCurrentAnimatorStateInfo( 0 ).IsName("FlyIn") )
			return ;

		if ( other.gameObject.tag == "FriendlyBullet" )
		{
			OnDamage ( other.transform.position, other.GetComponent<TS_BaseBullet>().GetDamage(), true );

			GameObject.Destroy ( other.gameObject );
		}

		if ( other.gameObject.tag == "Explosion" )
		{
			// Explosion damage falls off linearly with distance: with maxDamage 100 and endSize 4,
			// an enemy 1 unit away takes 100 × (1 − 0.25) = 75, and one 4 or more units away takes
			// 0.
			OnDamage (  this.transform.position, other.GetComponent<TS_EnemyMineExplosion> ().maxDamage * ( 1f -  Mathf.Min (  Vector3.Distance( other.transform.position, this.transform.position ) / other.GetComponent<TS_EnemyMineExplosion>().endSize, 1f ) ), true ) ;
		}
	}

	/// <summary>
	/// Rewards count only damage up to remaining health, so overkill pays no extra; hits on a dead
	/// enemy, before its colliders are switched off, do nothing.
	/// </summary>
	protected virtual void OnDamage ( Vector3 iDamagePosition, float iDamage, bool iEmitDamageFX = true )
	{ 
		if ( health <= 0f )
			return ;

		//emit VFX
		if ( iEmitDamageFX  )
		{
			foreach( GameObject damageFXPrefab in damageFXPrefabs )
			{
				GameObject.Destroy ( (GameObject.Instantiate ( damageFXPrefab, iDamagePosition, Quaternion.identity ) as GameObject ), 3.5f );
			}
		}

		//contribution to mission reward
		int coinContribution = Mathf.RoundToInt (Mathf.Min ( iDamage, health ) / 50f) ;


		mainController.twinStrikeView.GiveScore ( Mathf.Min ( iDamage, health ) / 100f ) ;


		health -= iDamage ;

		// The sound is picked at random from damageSoundSource and plays only on hits the enemy
		// survives.
		if ( iEmitDamageFX && health > 0 )
		{
			//play damage sound
			damageSoundSource[Random.Range(0, damageSoundSource.Length)].Play () ;
		}

		//destruction reward
		if ( health <= 0f )
		{
			coinContribution = destructionCoins ;
			mainController.twinStrikeView.GiveScore ( destructionScore ) ;
		}
		else
		{
			//spawn health
			if ( healthPickupPrefab != null && Random.value <= kHealthSpawnChance && coinContribution > 0 )
			{
				coinContribution = 0;
				GameObject.Instantiate ( healthPickupPrefab, this.transform.position, healthPickupPrefab.transform.rotation ) ;
			}
		}

		if ( coinContribution > 0 )
		{
			GameObject coinPickup = GameObject.Instantiate( coinPickupPrefab, this.transform.position, Quaternion.identity ) as GameObject ;
			coinPickup.GetComponent<TS_GoldPickup>().Init ( coinContribution );
		}

		if ( health <= 0f )
		{
			foreach( GameObject destroyFXPrefab in destroyFXPrefabs )
			{
				// With no destroyFXPath entries each effect spawns at the root; otherwise it
				// spawns once per path that resolves on the model, skipping the rest. Every
				// instance is destroyed after 3.5 seconds.
				if ( destroyFXPath.Length <= 0  )
				{
					//emit at root transform
					GameObject.Destroy ( (GameObject.Instantiate ( destroyFXPrefab, this.transform.position, this.transform.rotation  ) as GameObject ), 3.5f );
				}
				else
				{
					//emit at specific point
					for ( int i = 0 ; i < destroyFXPath.Length ; i++ )
					{
						Transform fxTransform = model.transform.Find( destroyFXPath[i] ) ;
						if ( fxTransform != null )
						GameObject.Destroy ( (GameObject.Instantiate ( destroyFXPrefab, fxTransform.position, fxTransform.rotation  ) as GameObject ), 3.5f );
					}
				}
			}
		}
		
	}
	
	public void Explode ( )
	{
		if ( health <= 0f )
			return ;	//don't give rewards for destroying instantly

		// Setting health to zero here bypasses OnDamage, so no score, coins or pickups are given,
		// while the same destroy effects play and IsAlive goes false.
		health = 0f ;

		foreach( GameObject destroyFXPrefab in destroyFXPrefabs )
		{
			if ( destroyFXPath.Length <= 0  )
			{
				//emit at root transform
				GameObject.Destroy ( (GameObject.Instantiate ( destroyFXPrefab, this.transform.position, this.transform.rotation  ) as GameObject ), 3.5f );
			}
			else
			{
				//emit at specific point
				for ( int i = 0 ; i < destroyFXPath.Length ; i++ )
				{
					Transform fxTransform = model.transform.Find( destroyFXPath[i] ) ;
					if ( fxTransform != null )
						GameObject.Destroy ( (GameObject.Instantiate ( destroyFXPrefab, fxTransform.position, fxTransform.rotation  ) as GameObject ), 3.5f );
				}
			}
		}

		model.GetComponent<Animator>().SetBool ( "IsAlive", false ) ;
	}
}
