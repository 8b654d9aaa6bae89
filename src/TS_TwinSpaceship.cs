/*
 * Player ship that builds its model, glass, health bar and three turbine emitters on Awake. Each
 * frame it scrolls the glass, updates the bar and deactivates itself at zero health. Trigger
 * contacts route bullet and explosion damage to twinStrikeView.OnDamageTwinSpaceship and collect
 * pickups; health then returns through SetHealth, which plays hit or destroy effects and clamps
 * the value. mainController is found in Awake before GetMaxHealth first needs it.
 */
using UnityEngine;

public class TS_TwinSpaceship : MonoBehaviour {

	public GameObject			modelPrefab ;
	public Texture2D			spaceshipBodyTexture ;
	public RuntimeAnimatorController	runtimeAnimatorPrefab ;
	public GameObject			healthBarPrefab ;
	public GameObject			turbineParticlesPrefab ;

	public GameObject[]				damageFXPrefabs ;
	public GameObject[]				destroyFXPrefabs ;
	public AudioSource[]			damageSoundSource	;


	public float				baseHealth	;
	[System.NonSerialized]
	public GameObject			model ;
	Renderer[]					glass ;

	GameObject					healthBar ;
	Transform					healthBarScaled ;
	ParticleSystem[]			turbineParticles ;

	[System.NonSerialized]
	public float				timeSinceLastBullet ;

	public bool					isTop ;


	float 						health	= 250f ;
	MainController				mainController ;

	public float GetHealth( ){ return health ;}
	/// <summary>
	/// Each health upgrade level adds a tenth of baseHealth: base 250 at level 3 gives 250 + 3 × 25
	/// = 325.
	/// </summary>
	float GetMaxHealth( ){ return baseHealth + mainController.twinStrikeView.GetHealthUpgrade()*baseHealth/10f ;}

	void Awake () {

		glass		  = new Renderer[2] ;
		model		  = SharedFunctions.AttachPrefab ( this.transform.Find("ModelNode"), modelPrefab ) ;
		model.transform.localRotation = Quaternion.identity ;
		

		model.GetComponent<Animator>().runtimeAnimatorController = runtimeAnimatorPrefab ;

		//setup variations
		foreach ( Renderer r in model.GetComponentsInChildren<Renderer>() )
		{
			if ( r.material.name == "SpaceshipBody (Instance)" )
				r.material.mainTexture = this.spaceshipBodyTexture ;
		}

		//obtain glass renderer
		glass[0]	  = model.transform.Find ( "CabinFrame/CabinGlass" ).GetComponent<Renderer>() ;
		glass[1]	  = model.transform.Find ( "InnerFrame/FloorGlass" ).GetComponent<Renderer>() ;

		healthBar	  = SharedFunctions.AttachPrefab ( model.transform.Find("HealthBarNode").transform, healthBarPrefab ) ;
		healthBarScaled = healthBar.transform.Find ( "HealthBar" ) ;


		turbineParticles	= new ParticleSystem[3] ;
		turbineParticles[0] = SharedFunctions.AttachPrefab ( model.transform.Find("TurbineCenter").transform, turbineParticlesPrefab ).GetComponent<ParticleSystem>() ;
		turbineParticles[1] = SharedFunctions.AttachPrefab ( model.transform.Find("TurbineLeft").transform, turbineParticlesPrefab ).GetComponent<ParticleSystem>() ;
		turbineParticles[2] = SharedFunctions.AttachPrefab ( model.transform.Find("TurbineRight").transform, turbineParticlesPrefab ).GetComponent<ParticleSystem>() ;

		mainController = GameObject.FindGameObjectWithTag("MainController").GetComponent<MainController>() ;

		health = GetMaxHealth ( ) ;
	}

	void Update () {


		// Offset drops by deltaTime divided by the fire rate, so the texture shifts one full unit
		// every fire-rate-many seconds.
		foreach( Renderer r in glass )
			r.material.mainTextureOffset	+= new Vector2 ( 0f, -Time.deltaTime / mainController.twinStrikeView.GetTwinSpaceshipFireRate ( ) ) ;

		// The bar hides while dead or during the Construction animation state.
		healthBar.SetActive ( health > 0f && !model.GetComponent<Animator>().GetCurrentAnimatorStateInfo( 0 ).IsName ( "Construction" ) ) ;

		float healthRatio	= GetHealth ( ) / GetMaxHealth ( ) ;
		healthBarScaled.localScale	= new Vector3( 1f * healthRatio, 1f, 1f ) ;
		// Same width-from-ratio and three-band colour scheme as the enemy health bars.
		healthBarScaled.gameObject.GetComponent<Renderer>().material.color = healthRatio <= 0.33f ? new Color ( 1f, 0.243137255f, 0.164705882f, 1f ) : healthRatio <= 0.66f ? new Color ( 1f, 0.756862745f, 0.054901961f ) : new Color ( 0.431372549f, 0.682352941f, 0.054901961f ) ;

		model.GetComponent<Animator>().SetBool ( "IsAlive", GetHealth() > 0f ) ;
		// Once inactive the object gets no Update or trigger callbacks until something re-enables
		// it.
		if ( GetHealth () <= 0f )
		{
			this.gameObject.SetActive( false ) ;
		}
	}

	void OnTriggerEnter ( Collider other )
	{
		if ( other.gameObject.tag == "EnemyBullet" )
		{
			foreach( GameObject damageFXPrefab in damageFXPrefabs )
			{
				GameObject.Destroy ( (GameObject.Instantiate ( damageFXPrefab, other.transform.position, other.transform.rotation ) as GameObject ), 3.5f );
			}

			if ( other.gameObject.tag == "EnemyBullet" )
			{
				mainController.twinStrikeView.OnDamageTwinSpaceship ( this.gameObject, other.GetComponent<TS_BaseBullet>().GetDamage() ) ;
			}

			GameObject.Destroy( other.gameObject ) ;
		}

		if ( other.gameObject.tag == "Explosion" )
		{
			foreach( GameObject damageFXPrefab in damageFXPrefabs )
			{
				GameObject.Destroy ( (GameObject.Instantiate ( damageFXPrefab, this.transform.position, this.transform.rotation ) as GameObject ), 3.5f );
			}

			mainController.twinStrikeView.OnDamageTwinSpaceship ( this.gameObject, other.GetComponent<TS_EnemyMineExplosion> ().maxDamage * ( 1f -  Mathf.Min (  Vector3.Distance( other.transform.position, this.transform.position ) / other.GetComponent<TS_EnemyMineExplosion>().endSize, 1f ) ) ) ;
		}

		// Pickups are deactivated before Destroy, which only takes effect at frame end, so the
		// activeSelf check stops a second contact in the same frame from collecting them again.
		if ( other.gameObject.tag == "GoldPickup" && other.gameObject.activeSelf )
		{
			other.gameObject.GetComponent<TS_GoldPickup>().OnTake() ;
			other.gameObject.SetActive ( false ) ;
			GameObject.Destroy( other.gameObject ) ;
		}

		if ( other.gameObject.tag == "TS_HealthPickup" && other.gameObject.activeSelf )
		{
			other.gameObject.GetComponent<TS_HealthPickup>().OnTake() ;
			other.gameObject.SetActive ( false ) ;
			GameObject.Destroy( other.gameObject ) ;
		}
	}

	void LateUpdate ( )
	{
		// Reset after animation each frame so the bar keeps a fixed world facing, turned 180° for
		// the top ship, and the turbine particles stay world-aligned.
		if ( isTop )
			healthBar.transform.rotation = Quaternion.Euler( 0f, 180f, 0f ) ;
		else
			healthBar.transform.rotation = Quaternion.Euler( 0f, 0f, 0f ) ;

		foreach( ParticleSystem ps in turbineParticles )
			ps.transform.rotation = Quaternion.identity ;
	}

	public void Reset( )
	{
		// Goes through SetHealth, so the value is clamped to the current maximum and hit or
		// destroy effects play only if it is below current health.
		SetHealth (GetMaxHealth() ) ;
	}

	void OnDestroySpaceship ( )
	{
		foreach( GameObject destroyFXPrefab in destroyFXPrefabs )
		{
			GameObject.Destroy ( (GameObject.Instantiate ( destroyFXPrefab, this.transform.position, this.transform.rotation ) as GameObject ), 3.5f );
		}
	}
	void OnDamageSpaceship ( )
	{	
		//play damage sound
		damageSoundSource[Random.Range(0, damageSoundSource.Length)].Play () ;
	}

	public bool SetHealth( float iValue )
	{
		// E.g. with health 40, setting 15 plays a hit sound, and setting -10 plays destroy
		// effects, stores 0 and returns false; raising health plays nothing.
		if ( iValue < health && iValue > 0f )
		{
			OnDamageSpaceship ( ) ;
		}
		// Destroy effects fire once health reaches zero or goes below.
		if ( iValue < health && iValue <= 0f )
		{
			OnDestroySpaceship ( ) ;
		}

		// Stored health stays within 0 and the current maximum; the return value tells whether the
		// ship is still alive.
		health = Mathf.Clamp ( iValue, 0f, GetMaxHealth ( ) ) ;

		return health > 0f ;
	}
}
