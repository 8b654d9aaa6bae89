/*
 * Runs the app as a state machine over the main menu and the mini-games, each State backed by the
 * view GetBaseView returns. Awake loads saved data, finds the ad, game-center and store wrappers
 * by tag, initialises every view with them and hides the game views; Start then shows the main
 * menu. Per-frame callbacks go to the current view unless the age gate is open. A switch begins
 * with TransitionToState, which plays an animation; an animator behaviour later calls
 * CompleteStateTransition to swap the views. Coins and per-game data go to PlayerPrefs on pause
 * and quit.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

public class MainController : MonoBehaviour 
{
	[Serializable]
	public enum State
	{
		MainMenu,
		FingerSoccer,
		CastleCrush,
		PritaVan,
		PaintSplash,
		ToyRace,
		MathReactor,
		BabyEgg,
		CrazyWheel,
		EdgeRunner,
		ToyBomber,
		FastMath,
		SmartApples,
		SpiderBounty,
		TwinStrike,
	}

	/// <summary>
	/// Set by EnterState once the new view is shown.
	/// </summary>
	private State state;
	/// <summary>
	/// Target recorded by TransitionToState and entered by CompleteStateTransition.
	/// </summary>
	private State nextState;

	public FingerSoccerView fingerSoccerView;
	public CastleCrushView castleCrushView;
	public MainMenuView mainMenuView;
	public PritaVanView pritaVanView;
	public PaintSplashView paintSplashView;
	public ToyRaceView toyRaceView;
	public MathReactorView mathReactorView;
	public BabyEggView babyEggView;
	public CrazyWheelView crazyWheelView;
	public EdgeRunnerView edgeRunnerView;
	public ToyBomberView toyBomberView;
	public FastMathView fastMathView;
	public SmartApplesView smartApplesView;
	public SpiderBountyView spiderBountyView;
	public TwinStrikeView twinStrikeView;

	public AudioSource guiClickSoundSource;
	public AudioSource purchaseSoundSource;
	public Camera mainCamera;

	public Animator transitionEffectAnimator;
	public Image[] transitionEffectColored;

	public GameObject ageGate;

	/// <summary>
	/// Id counter for scheduled local notifications, reset to zero whenever all of them are
	/// cancelled.
	/// </summary>
	private static int numberOfNotifications = 0;

	private void Awake()
	{
		// Cancels notifications left from an earlier run before anything else starts.
		ClearNotifications();

		gamesInformation.Init ();

		coinsCollected = PlayerPrefs.GetInt ("CoinsCollected", 0);

		// Each wrapper must exist in the scene with its tag; otherwise FindGameObjectWithTag
		// returns null and GetComponent throws.
		adWrapper = GameObject.FindGameObjectWithTag ("AdWrapper").GetComponent<AdWrapper>();
		gameCenterWrapper = GameObject.FindGameObjectWithTag ("GameCenterWrapper").GetComponent<GameCenterWrapper>();
		storeKitWrapper = GameObject.FindGameObjectWithTag ("StoreKitWrapper").GetComponent<StoreKitWrapper>();

		mainMenuView.Init( this, adWrapper, gameCenterWrapper, storeKitWrapper );

		pritaVanView.Init( this, adWrapper, gameCenterWrapper, storeKitWrapper );
		fingerSoccerView.Init( this, adWrapper, gameCenterWrapper, storeKitWrapper );
		castleCrushView.Init( this, adWrapper, gameCenterWrapper, storeKitWrapper );
		paintSplashView.Init( this, adWrapper, gameCenterWrapper, storeKitWrapper );
		toyRaceView.Init( this, adWrapper, gameCenterWrapper, storeKitWrapper );
		mathReactorView.Init( this, adWrapper, gameCenterWrapper, storeKitWrapper );
		babyEggView.Init( this, adWrapper, gameCenterWrapper, storeKitWrapper );
		crazyWheelView.Init( this, adWrapper, gameCenterWrapper, storeKitWrapper );
		edgeRunnerView.Init( this, adWrapper, gameCenterWrapper, storeKitWrapper );
		toyBomberView.Init( this, adWrapper, gameCenterWrapper, storeKitWrapper );
		fastMathView.Init( this, adWrapper, gameCenterWrapper, storeKitWrapper );
		smartApplesView.Init( this, adWrapper, gameCenterWrapper, storeKitWrapper );
		spiderBountyView.Init( this, adWrapper, gameCenterWrapper, storeKitWrapper );
		twinStrikeView.Init( this, adWrapper, gameCenterWrapper, storeKitWrapper );

		// The main menu is not hidden here because Start shows it.
		pritaVanView.HideView();
		fingerSoccerView.HideView();
		castleCrushView.HideView();
		paintSplashView.HideView();
		toyRaceView.HideView();
		mathReactorView.HideView();
		babyEggView.HideView();
		crazyWheelView.HideView();
		edgeRunnerView.HideView();
		toyBomberView.HideView();
		fastMathView.HideView();
		smartApplesView.HideView();
		spiderBountyView.HideView();
		twinStrikeView.HideView();
	}

	private void Start()
	{
		EnterState( State.MainMenu );
	}

	private void Update()
	{
		// A right-click in the editor saves a screenshot at four times screen resolution, named
		// with the time since startup.
		if( Input.GetMouseButtonDown( 1 ) && Application.isEditor ){
			Application.CaptureScreenshot( "2048_" + Time.realtimeSinceStartup + ".png", 4 );
		}
		
		// While the age gate is up, the current view gets no Update and game-center processing is
		// not switched on.
		if( ageGate.activeSelf ){
			return;
		}
		
		GetBaseView( state ).Update();
		
		gameCenterWrapper.isProcessingEnabled = true;
	}
	
	private void LateUpdate()
	{
		if( ageGate.activeSelf ){
			return;
		}
		
		GetBaseView( state ).LateUpdate();
	}

	private void OnGUI()
	{
		// No GUI is drawn while the transition animation is playing.
		if( !IsInTransition() ){
			GetBaseView( state ).OnGUI();
		}
	}

	private void EnterState( State iValue )
	{
		GetBaseView( iValue ).ShowView();
		state = iValue;
	}

	private void HideState( State iValue )
	{
		GetBaseView( iValue ).HideView();
	}

	private void OnApplicationPause(bool pause)
	{
		// Pausing saves everything; resuming cancels pending notifications and resets their ids.
		if( pause ){
			SaveData();
		}else{
			ClearNotifications();
		}

		// These two views are told of both pause and resume.
		babyEggView.OnApplicationPause( pause );
		smartApplesView.OnApplicationPause( pause );
	}

	public bool IsAdsEnabled()
	{
		// Ads are off once any of the three purchase flags is 1; GetInt returns 0 for a missing
		// key.
		return !(PlayerPrefs.GetInt( "StoreKitWrapper_Purchased_FingerFight_NoAds" ) == 1 ||
		         PlayerPrefs.GetInt( "StoreKitWrapper_Purchased_FingerFights_Premium" ) == 1 ||
		         PlayerPrefs.GetInt( "StoreKitWrapper_Purchased_BabyEgg_WoolyHat" ) == 1);
	}

	private void OnEnable()
	{
	}

	private void OnDisable()
	{
	}

	/// <summary>
	/// Starts a switch without changing state: the clip depends on whether the target is the main
	/// menu, and the overlay images take the target view's colour.
	/// </summary>
	public void TransitionToState( State iState )
	{
		nextState = iState;
		transitionEffectAnimator.Play( nextState==State.MainMenu ? "TransitionGameMenu1" : "TransitionMenuGame1" );

		Color color = GetBaseView( nextState ).transitionEffectColor;
		foreach (Image image in transitionEffectColored) {
			// Alpha comes from each image's material, so only the hue changes.
			image.color = new Color( color.r, color.g, color.b, image.material.color.a );
		}
	}

	/// <summary>
	/// Called by the OnCompleteTransition animator behaviour; hides the old view before showing the
	/// recorded next one.
	/// </summary>
	public void CompleteStateTransition()
	{
		HideState( state );
		EnterState( nextState );
	}

	public BaseView GetBaseView( State iValue )
	{
		// Every State member has a case, so null comes back only for a value outside the enum.
		switch( iValue ){
		case State.FingerSoccer:
			return fingerSoccerView;
		case State.CastleCrush:
			return castleCrushView;
		case State.MainMenu:
			return mainMenuView;
		case State.PritaVan:
			return pritaVanView;
		case State.PaintSplash:
			return paintSplashView;
		case State.ToyRace:
			return toyRaceView;
		case State.MathReactor:
			return mathReactorView;
		case State.BabyEgg:
			return babyEggView;
		case State.CrazyWheel:
			return crazyWheelView;
		case State.EdgeRunner:
			return edgeRunnerView;
		case State.ToyBomber:
			return toyBomberView;
		case State.FastMath:
			return fastMathView;
		case State.SmartApples:
			return smartApplesView;
		case State.SpiderBounty:
			return spiderBountyView;
		case State.TwinStrike:
			return twinStrikeView;
		}
		state = iValue;
		return null;
	}

	public bool IsInTransition()
	{
		// Anything other than the Hidden state on layer 0 counts as a running transition.
		return !transitionEffectAnimator.GetCurrentAnimatorStateInfo( 0 ).IsName( "Hidden" );
	}

	/// <summary>
	/// Writes coins, per-game counts and the views that keep their own data; runs on pause and on
	/// quit.
	/// </summary>
	public void SaveData()
	{
		PlayerPrefs.SetInt ("CoinsCollected", coinsCollected);

		gamesInformation.SaveData();
		edgeRunnerView.SaveData();
		smartApplesView.SaveData();
		twinStrikeView.SaveData();
		crazyWheelView.SaveData();
		fastMathView.SaveData();
		toyBomberView.SaveData();
	}

	private void OnApplicationQuit()
	{
		SaveData();
	}

	/// <summary>
	/// This and the following UI handlers forward only when their game is the current state, so a
	/// press meant for another view does nothing.
	/// </summary>
	public void ToyBomberOnRepair()
	{
		if( state == State.ToyBomber ){
			toyBomberView.inGameView.OnRepair();
		}
	}

	public void FastMathOnAnswerLeft()
	{
		if( state == State.FastMath ){
			fastMathView.OnAnswerLeft();
		}
	}

	public void FastMathOnAnswerRight()
	{
		if( state == State.FastMath ){
			fastMathView.OnAnswerRight();
		}
	}

	public void SmartApples_OnLocateNextDroid()
	{
		if( state == State.SmartApples ){
			smartApplesView.OnLocateNextDroid();
		}
	}

	public void SmartApples_OnRechargeStart()
	{
		if( state == State.SmartApples ){
			smartApplesView.OnRechargeStart();
		}
	}

	public void SmartApples_OnRechargeEnd()
	{
		if( state == State.SmartApples ){
			smartApplesView.OnRechargeEnd();
		}
	}

	public void SmartApples_OnBuildDroid()
	{
		if( state == State.SmartApples ){
			smartApplesView.OnBuildDroid();
		}
	}

	public void SmartApples_OnBuyUpgradeWithData()
	{
		if( state == State.SmartApples ){
			smartApplesView.OnBuyUpgradeWithData();
		}
	}

	public void SmartApples_OnNotifyMe()
	{
		if( state == State.SmartApples ){
			smartApplesView.OnNotifyMe();
		}
	}

	/// <summary>
	/// Returns to the main menu through the animated transition.
	/// </summary>
	public void SmartApples_OnQuit()
	{
		if( state == State.SmartApples ){
			TransitionToState( State.MainMenu );
		}
	}

	/// <summary>
	/// True when any raycaster hits a UI element under the mouse position; EventSystem.current must
	/// exist.
	/// </summary>
	public static bool IsPointerOverUIObject() 
	{
		PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
		eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
		var results = new System.Collections.Generic.List<RaycastResult>();
		EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
		return results.Count > 0;
	}

	public void FastMath_Shop_Close()
	{
		if( state == State.FastMath ){
			fastMathView.OnShop_Close();
		}
	}

	public void FastMath_Shop_NextRunner()
	{
		if( state == State.FastMath ){
			fastMathView.OnShop_NextRunner();
		}
	}

	public void FastMath_Shop_PreviousRunner()
	{
		if( state == State.FastMath ){
			fastMathView.OnShop_PreviousRunner();
		}
	}

	public void FastMath_Shop_BuySelect()
	{
		if( state == State.FastMath ){
			fastMathView.OnShop_BuySelect();
		}
	}

	public void FastMath_OnShop_UpgradeStartingSpeed()
	{
		if( state == State.FastMath ){
			fastMathView.OnShop_UpgradeStartingSpeed();
		}
	}

	public void EdgeRunner_Shop_BuySelect( int iID )
	{
		if( state == State.EdgeRunner ){
			edgeRunnerView.OnShop_BuySelect( iID );
		}
	}

	public void EdgeRunner_Shop_Close()
	{
		if( state == State.EdgeRunner ){
			edgeRunnerView.OnShop_Close();
		}
	}

	public void PritaVan_Shop_Buy()
	{
		if( state == State.PritaVan ){
			pritaVanView.OnShop_OnBuy();
		}
	}

	public void PritaVan_Shop_Close()
	{
		if( state == State.PritaVan ){
			pritaVanView.OnShop_Close();
		}
	}

	public void PaintSplash_Shop_BuySelect( int iID )
	{
		if( state == State.PaintSplash ){
			paintSplashView.OnShop_BuySelect( iID );
		}
	}

	public void PaintSplash_Shop_Close()
	{
		if( state == State.PaintSplash ){
			paintSplashView.OnShop_Close();
		}
	}

	public void TwinStrike_Shop_BuySelect( int iID )
	{
		if( state == State.TwinStrike ){
			twinStrikeView.OnShop_Buy( iID );
		}
	}

	public void TwinStrike_Shop_Close()
	{
		if( state == State.TwinStrike ){
			twinStrikeView.OnShop_Close();
		}
	}

	/// <summary>
	/// Non-positive delays are ignored. Ids run 1, 2, 3 after each clear, so each notification
	/// scheduled since the last clear gets its own id.
	/// </summary>
	public static void ScheduleNotification( float iTime, string iTitle )
	{
		if (iTime <= 0) {
			return;
		}
		++numberOfNotifications;
		LocalNotifications.Schedule( DateTime.Now.AddSeconds( iTime ), iTitle, numberOfNotifications );
	}

	private static void ClearNotifications()
	{
		LocalNotifications.CancelAll();
		numberOfNotifications = 0;
	}

	const string kAppleAppID = "APPLE_APP_ID_PLACEHOLDER";

	private AdWrapper adWrapper;
	private GameCenterWrapper gameCenterWrapper;
	private StoreKitWrapper storeKitWrapper;
	/// <summary>
	/// Its all-time counts are loaded in Awake and saved by SaveData.
	/// </summary>
	public GamesInformation gamesInformation;

	/// <summary>
	/// Loaded from CoinsCollected in Awake.
	/// </summary>
	private int coinsCollected;

	public void SetCoinsCollected( int iValue )
	{
		coinsCollected = iValue;
	}

	public int GetCoinsCollected()
	{
		return coinsCollected;
	}

	public static int GetGoldCollected( int iCoinsCollected )
	{
		// 100 coins make one gold and the rest are silver: for 250 coins gold is 2 and silver is
		// 250 - 200 = 50.
		return Mathf.FloorToInt( iCoinsCollected / 100f );
	}

	public static int GetSilverCollected( int iCoinsCollected )
	{
		return iCoinsCollected - GetGoldCollected( iCoinsCollected ) * 100;
	}

	public static bool IsPremium()
	{
		return StoreKitWrapper.IsPurchased( "FingerFights_Premium" );
	}

	public int GiveCoins( int iValue )
	{
		// Premium doubles the reward: GiveCoins(15) credits and returns 30. The new total is only
		// stored by SaveData.
		int valueWithBonus = iValue * (IsPremium()?2:1);
		SetCoinsCollected( GetCoinsCollected() + valueWithBonus );
		return valueWithBonus;
	}

	/// <summary>
	/// Called by the OnEndGameOutroComplete animator behaviour and passed on to the current view.
	/// </summary>
	public void OnEndGameOutroComplete()
	{
		GetBaseView( state ).OnEndGameOutroComplete();
	}

	public void OnEndGameIntroComplete()
	{
		GetBaseView( state ).OnEndGameIntroComplete();
	}
}
