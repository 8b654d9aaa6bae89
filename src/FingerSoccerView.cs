/*
 * Runs a two-player Finger Soccer match. Showing the view sets up lighting, audio and the stadium,
 * then enters State.None, from which internalUpdate moves to Tutorial or Intro once no transition
 * is running. During InGame, fingers that touch a ball grab it, and the public score callbacks
 * count goals per side on lamp rows. The first side to reach 9 goals triggers Winner. State
 * changes pass through EnterState into internalEnterState, per-frame work is split between
 * internalUpdate and internalUpdateState, and GUI drawing goes through internalOnGUI.
 */
using UnityEngine;

[System.Serializable]
public class FingerSoccerView : GameBaseView
{
	public GameObject stadium;
	public GameObject crowd;
	public BallSpawner ballSpawner;
	public FingerManager fingerManager;
	public AudioSource backgroundSoundSource;
	public AudioSource cheerSoundSource;
	public AudioSource goalSoundSource;
	
	public Texture2D redLightTexture;
	public Texture2D blueLightTexture;
	public Texture2D blankLightTexture;
	
	public Renderer[] redlights;
	public Renderer[] bluelights;
	
	public GameObject lampEffectPrefab;
	
	/// <summary>
	/// Passed to fingerManager on every show, before play starts.
	/// </summary>
	float kMaxBallReleaseForce = 7.5f;
	
	/// <summary>
	/// Goals in the current round. They are reset on show and on each entry to InGame, and 9 ends
	/// the round.
	/// </summary>
	private int redScore;
	private int blueScore;
	
	/// <summary>
	/// Rounds won per side. They are reset only when the view is shown, so they add up across
	/// rounds and are passed to the end-game view.
	/// </summary>
	private int totalRedScore;
	private int totalBlueScore;
	
	/// <summary>
	/// Seconds spent in InGame, added up in internalUpdateState and logged when quitting and when
	/// entering EndGame.
	/// </summary>
	float time;
	
	/// <summary>
	/// Loaded from PlayerPrefs, so the first-goal event is logged once across sessions, not once
	/// per match.
	/// </summary>
	bool isFirstScoreReported;

	// Different game states
	public GameIntroBaseView gameIntroView;
	public GameInGameBaseView gameInGameView;
	public GameWinnerBaseView gameWinnerView;
	public FingerSoccerTutorialView gameTutorialView;			
	public TwoPlayerGameEndGameView gameEndGameView;
		
	protected override void onGameQuit()
	{
		SharedFunctions.LogFlurryEvent("FS_Exit", "Time", Mathf.RoundToInt(time).ToString());
	}
	
	protected override void internalInit()
	{
		base.internalInit();
      	// The spawner and the finger input stay off until InGame turns them on, so no balls or
      	// grabs exist during the intro or tutorial.
      	ballSpawner.gameObject.SetActive(false);
      	fingerManager.gameObject.SetActive(false);
		
		gameIntroView.Init( this );
		gameInGameView.Init( this );
		gameWinnerView.Init( this );
		gameTutorialView.Init( this );
		gameEndGameView.Init( this );
		
		isFirstScoreReported = PlayerPrefs.GetInt("FS_IsFirstScoreReported", 0) == 1;
	}
	
	protected override void internalShowView()
	{
		base.internalShowView();
		
	    // The ambient colour and intensity are overwritten on every show, so any scene lighting
	    // left by other views does not carry over.
	    Color color = new Color(0.2f, 0.2f, 0.2f);
	    RenderSettings.ambientGroundColor = color;
	    RenderSettings.ambientSkyColor = color;
	    RenderSettings.ambientIntensity =10.0f;
		RenderSettings.fog = false;

		Screen.orientation = ScreenOrientation.AutoRotation;

		// The volume starts silent and is faded up by internalUpdate.
		backgroundSoundSource.volume = 0;
		backgroundSoundSource.Play();
		
		stadium.SetActive(true);
		// The crowd is only active when IsIphone5 returns false, which is why its animation is
		// started conditionally below.
		crowd.SetActive(!SharedFunctions.IsIphone5());
		
		// Stopping first and then sampling "intro" at time 0 leaves the stadium posed on the
		// intro's first frame until a state plays the clip.
		stadium.GetComponent<Animation>().Stop();
        SharedFunctions.SampleAnimation(stadium.GetComponent<Animation>(), "intro", 0);
	
		if( crowd.activeSelf )
		{
			crowd.GetComponent<Animation>().Play();
		}
		                
        redScore = 0;
        blueScore = 0;
        
        totalRedScore = 0;
        totalBlueScore = 0;
		
        UpdateLights(redlights, redLightTexture, blankLightTexture, redScore);
        UpdateLights(bluelights, blueLightTexture, blankLightTexture, blueScore);
		
		fingerManager.SetMaxReleaseForce( kMaxBallReleaseForce );
		
		// Entering None hands the choice between tutorial and intro to internalUpdate, which waits
		// for the controller's transition to finish.
		EnterState( GameBaseView.State.None );		
	}
	
	protected override void internalHideView()
	{
		base.internalHideView();
		
		// Every sub-view is hidden whatever the current state, so hiding is safe from any point in
		// the flow.
		gameIntroView.HideView();
		gameInGameView.HideView();
		gameWinnerView.HideView();
		gameTutorialView.HideView();
		gameEndGameView.HideView();
		
		crowd.GetComponent<Animation>().Stop();
		crowd.SetActive(false);
		stadium.SetActive(false);
		
		cheerSoundSource.Stop();
		backgroundSoundSource.Stop();
		
		fingerManager.ReleaseAll();
		fingerManager.gameObject.SetActive(false);
		
		ballSpawner.ClearBalls();
		ballSpawner.gameObject.SetActive(false);
		
		// Leftover objects tagged CC_ItemSplash are searched for globally and destroyed, because
		// nothing else in this view keeps references to them.
		GameObject[] itemSplashes = GameObject.FindGameObjectsWithTag("CC_ItemSplash");
	
		foreach( GameObject itemSplash in itemSplashes )
		{
			Object.Destroy( itemSplash );	
		}
	}
	
	protected override void internalUpdate()
	{
		base.internalUpdate();
				
		switch( state )
		{
		case State.None:
			if( !mainController.IsInTransition() )
			{
				if( IsTutorialEnabled( GetGameName() ) )
				{
					EnterState(State.Tutorial);				  
				}
				else
				{
					EnterState(State.Intro);
				}
			}	
			break;
		}
		
		// The volume fades in from the 0 it is set to when the game or its intro starts.
		backgroundSoundSource.volume = Mathf.Lerp(backgroundSoundSource.volume, 1, Time.deltaTime);
	}
	
	public override string GetGameName()
	{
		return "FingerSoccer";
	}
	
	public override string GetGameNameShort()
	{
		return "FS";
	}
	
	protected override void internalEnterState( GameBaseView.State  iState )
	{
		switch( iState )
		{
		case State.Tutorial:
			{
				gameTutorialView.ShowView();
				
				stadium.GetComponent<Animation>().Play("intro");
				
				SharedFunctions.LogFlurryEvent("FS_Enter_Tutorial");
				}
			break;
		case State.InGame:
			{
				gameInGameView.ShowView();
				
				// Time and goal counts restart here so each round starts from zero, while the
				// round-win totals are kept.
				time = 0;
				
				redScore = 0;
        		blueScore = 0;
        	
        		UpdateLights(redlights, redLightTexture, blankLightTexture, redScore);
        		UpdateLights(bluelights, blueLightTexture, blankLightTexture, blueScore);
				
				fingerManager.gameObject.SetActive( true );
				ballSpawner.gameObject.SetActive( true );
			
				stadium.GetComponent<Animation>().Play("intro");
				
				appQuitButton.SetActive( true );
				// The quit button is shown at half alpha and reset, and ProcessAppQuitButton reads
				// it during play.
				SharedFunctions.SetAlpha( appQuitButtonRenderer, 0.5f );
				ResetAppQuitButton();
				
				SharedFunctions.LogFlurryEvent("FS_Enter_InGame");
				}
			break;
		case State.Winner:
			{
				// Each flag is true for a side that reached 9, and the end-game view receives the
				// same flags. The first argument is for blue and the second for red.
				gameWinnerView.ShowView(blueScore >= 9, redScore >= 9, gameEndGameView.topBackgroundColor, gameEndGameView.bottomBackgroundColor );
								
				backgroundSoundSource.Stop();
				
				fingerManager.ReleaseAll();
				fingerManager.gameObject.SetActive(false);
	            
				ballSpawner.ClearBalls();
				// The spawner is cleared and reset before being disabled, so the next InGame
				// starts with no balls.
				ballSpawner.Reset();
				ballSpawner.gameObject.SetActive(false);
				
				stadium.GetComponent<Animation>().Play("outro");
							
				appQuitButton.SetActive( false );
				}
			break;
		case State.Intro:
			{
				gameIntroView.ShowView();				
				
				// The background volume is reset to 0 so the intro fades it in again.
				backgroundSoundSource.volume = 0;
				backgroundSoundSource.Play();
				}
			break;
		case State.EndGame:
			{								
				gameEndGameView.ShowView(blueScore >= 9, redScore >= 9);				
				SharedFunctions.LogFlurryEvent("FS_Enter_EndGame", "Time", Mathf.RoundToInt(time).ToString());				
				}
			break;
		}
	}
	
	protected override void internalOnGUI()
	{
		// Intro and Winner draw nothing here, and InGame has no case, so only the tutorial and
		// end-game views draw GUI.
		switch( state )
		{
		case State.Tutorial:
			gameTutorialView.OnGUI();
			break;
		case State.Intro:
			break;
		case State.Winner:
			break;
		case State.EndGame:
			gameEndGameView.OnGUI();
			break;			
		}
	}
	
	void UpdateLights(Renderer[] iLights, Texture2D iLightOnTexture, Texture2D iLightOffTexture, int iScore)
	{
        // Lamp i is lit when iScore is greater than i. With 9 lamps and a score of 3, lamps 0 to 2
        // show the on texture and lamps 3 to 8 show the off texture.
        for(int i=0;i<iLights.Length;++i)
        {
            iLights[i].material.mainTexture = (iScore <= i)?(iLightOffTexture):(iLightOnTexture);
        }
    }
	
	public void OnRedScore()
	{
		if( !isFirstScoreReported && state == State.InGame )
		{
			SharedFunctions.LogFlurryEvent("FS_InGame_OnScore");
			PlayerPrefs.SetInt("FS_IsFirstScoreReported", 1);
			isFirstScoreReported = true;
		}
		
		// A coin is given for every goal, whatever the state.
		mainController.GiveCoins(1);
		
		++redScore;
		UpdateLights( redlights, redLightTexture, blankLightTexture, redScore);
		
		OnScore();
		
		// The cheer plays only for goals that do not end the round.
		if( redScore < 9 )
		{
			cheerSoundSource.Play();
		}

        // At 9, the round win is counted before EnterState(Winner), which disables the spawner and
        // fingers.
        if( redScore >= 9 )
        {
			totalRedScore++;
            EnterState(State.Winner);
        }
		else
		{
			// The lamp effect spawns 0.1 above the lamp just lit, at index redScore-1. For goals 1
			// to 8 this needs redlights to hold at least 8 entries.
			GameObject.Instantiate( lampEffectPrefab, redlights[redScore-1].transform.position + new Vector3(0,0.1f, 0), Quaternion.identity );			
		}
	}
        
	/// <summary>
	/// Mirrors OnRedScore for the blue side: it shares the first-goal flag and uses bluelights,
	/// blueScore and totalBlueScore.
	/// </summary>
	public void OnBlueScore()
	{
		if( !isFirstScoreReported && state == State.InGame )
		{
			SharedFunctions.LogFlurryEvent("FS_InGame_OnScore");
			PlayerPrefs.SetInt("FS_IsFirstScoreReported", 1);
			isFirstScoreReported = true;
		}
		
		mainController.GiveCoins(1);
		
		++blueScore;
		UpdateLights( bluelights, blueLightTexture, blankLightTexture, blueScore);
		
		OnScore();
		
		if( blueScore < 9 )
		{
			cheerSoundSource.Play();
		}
			
        if( blueScore >= 9 )
        {
			totalBlueScore++;
            EnterState(State.Winner);
        }
		else
		{
			GameObject.Instantiate( lampEffectPrefab, bluelights[blueScore-1].transform.position + new Vector3(0,0.1f, 0), Quaternion.identity );			
		}
	}
	
	void OnScore()
	{
		goalSoundSource.PlayOneShot( goalSoundSource.clip );		
	}
	
	protected override void internalUpdateState()
	{
		// The ray is built every frame but only the EndGame branch uses it.
		Ray ray = mainCamera.ScreenPointToRay(Input.mousePosition);
			
		switch( state )
		{
		case State.Tutorial:
			gameTutorialView.Update();
			break;
		case State.Intro:
			gameIntroView.Update();
			break;
		case State.InGame:
			time += Time.deltaTime;
		
			{
				// A finger whose ID matches the one returned by ProcessAppQuitButton is skipped
				// below, so it cannot grab a ball.
				int quitFingerID = ProcessAppQuitButton();
		
				for( int i = 0; i < fingerManager.fingersData.Length; ++i )
				{
					FingerData fingerData = fingerManager.fingersData[ i ];
					
					// A finger attaches only when it is hitting an object tagged SoccerBall and is
					// not already holding one, so each finger holds at most one ball.
					if( fingerData.hits != null && fingerData.attachedGO == null && fingerData.hits.tag == "SoccerBall" && fingerData.fingerID != quitFingerID )
					{
						fingerData.Attach( fingerData.hits );
					}
				}
			}			
			break;
		case State.Winner:
			gameWinnerView.Update();
			break;
		case State.EndGame:
			gameEndGameView.Update( ray, totalBlueScore, totalRedScore );
			break;			
		}
	}
	
	public override void OnEndGameOutroComplete()
	{
		gameEndGameView.OnEndGameOutroComplete();
	}
	
	public override void OnEndGameIntroComplete()
	{
		gameEndGameView.OnEndGameIntroComplete();
	}
}
