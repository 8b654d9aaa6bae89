using UnityEngine;
using System.Collections;

[System.Serializable]
public class CastleCrushView : GameBaseView
{
	// Castle crush background object.
	public GameObject background;

	// Ball spawner used in game.
	public BallSpawner ballSpawner;

	// Finger manager.
	public FingerManager fingerManager;

	// Background squeek sound source.
	public AudioSource backgroundSoundSource;

	// Wave sound source.
	public AudioSource waveSoundSource;

	// Red castle towers.
	public CC_CastleTower[] redTower;

	// Blue castle tower.
	public CC_CastleTower[] blueTower;

	// Junk root used to append all borken down castle parts.
	public GameObject junkRoot;

	// Junk nodes.
	public Transform[] junkNodes;

	// Junks.
	public GameObject[] junks;

	// Blue castle.
	public GameObject castleBlue;

	// Red castle.
	public GameObject castleRed;

	// End game camera manager object.
	// Used to fix some animation problem.
	public GameObject endGameCamera;

	// Currently spawned junk pile.
	private GameObject spawnedJunk;

	// Wave particle effect.
	public ParticleSystem[] waveParticles;

	// Total red player score.
	private int totalRedScore;

	// Total blue player score.
	private int totalBlueScore;

	// Time accumulation variable used to find game length.
	private float time;

	// Next castle crushing wave time.
	private float timeToNextWave;

	// Game intro view.
	public GameIntroBaseView gameIntroView;

	// Game in-game view.
	public GameInGameBaseView gameInGameView;

	// Game winner view.
	public GameWinnerBaseView gameWinnerView;

	// Game end-game view.
	public CastleCrushEndGameView gameEndGameView;

	// Tutorial game main view.
	public CastleCrushTutorialView gameTutorialView;

	// Maximum ball release force.
	private float kMaxBallReleaseForce = 7.5f;

	// Wave frequency.
	private float kWaveFrequancy = 30;

	protected override void onGameQuit()
	{
		// The time played is rounded to whole seconds for the exit event.
		SharedFunctions.LogFlurryEvent("CC_Exit", "Time", Mathf.RoundToInt(time).ToString());
	}

	// Game internal initialisation.
	protected override void internalInit()
	{
		// Init parent.
		base.internalInit();
		// The spawner and finger input stay off until the game enters InGame.
		ballSpawner.gameObject.SetActive(false);
		fingerManager.gameObject.SetActive(false);

		// Init sub-views.
		gameIntroView.Init(this);
		gameInGameView.Init(this);
		gameWinnerView.Init(this);
		gameEndGameView.Init(this);

		// Tutorial main view.
		gameTutorialView.Init(this);
	}

	// Game internal ShowView code.
	protected override void internalShowView()
	{
		// Show parent.
		base.internalShowView();

		// Init shared functionality.
		Color ambientColor = new Color(0.2f, 0.2f, 0.2f);
		RenderSettings.ambientGroundColor = ambientColor;
		RenderSettings.ambientSkyColor = ambientColor;
		RenderSettings.ambientIntensity = 1;
		RenderSettings.fog = false;

		// Lock portrait orientation.
		Screen.orientation = ScreenOrientation.Portrait;

		// Game play initialisation.
		backgroundSoundSource.volume = 0;
		backgroundSoundSource.Play();
		totalRedScore = 0;
		totalBlueScore = 0;
		background.SetActive(true);
		background.GetComponent<Animation>().Play();
		ResetCastles();
		fingerManager.SetMaxReleaseForce(kMaxBallReleaseForce);
		// The first wave comes one full period (30 s) after the view is shown.
		timeToNextWave = kWaveFrequancy;
		castleBlue.SetActive(true);
		castleRed.SetActive(true);

		// Set state as "None".
		EnterState(GameBaseView.State.None);
	}

	// Game internal HideView code.
	protected override void internalHideView()
	{
		base.internalHideView();
		
		// Game intro view.
		gameIntroView.HideView();
		gameInGameView.HideView();
		gameWinnerView.HideView();
		gameEndGameView.HideView();
		gameTutorialView.HideView();

		// Kill game sound.
		backgroundSoundSource.Stop();
		fingerManager.ReleaseAll();
		fingerManager.gameObject.SetActive(false);

		// Clear balls.
		ballSpawner.ClearBalls();

		// Disable ball spawner.
		ballSpawner.gameObject.SetActive(false);

		// Hide field and castles.
		background.SetActive(false);
		castleRed.SetActive(false);
		castleBlue.SetActive(false);

		// Hide castel towers.
		foreach (var i in redTower){
			i.towerModel.SetActive(false);
		}
		foreach (var i in blueTower){
			i.towerModel.SetActive(false);
		}

		// Destroy all items splashes.
		foreach (var i in GameObject.FindGameObjectsWithTag("CC_ItemSplash")){
			Object.Destroy(i);
		}

		// Disable end game camera.
		endGameCamera.SetActive(false);
	}

	// Game internal Update.
	protected override void internalUpdate()
	{
		// Call parent.
		base.internalUpdate();

		// Zoom in BG sound, from the 0 it is set to when the game or its intro starts.
		backgroundSoundSource.volume = Mathf.Lerp(backgroundSoundSource.volume, 1, Time.deltaTime);
	}

	// Return current game's name.
	// This will return base game name for game variations.
	public override string GetGameName()
	{
		return "CastleCrush";
	}

	// Return current game name abbreviation.
	// This abbreviation is used to report flurry statistics.
	public override string GetGameNameShort()
	{
		return "CC";
	}

	// Internal OnGUI.
	protected override void internalOnGUI()
	{
		switch (state)
		{
		case State.Tutorial:
			{
				gameTutorialView.OnGUI();
				break;
			}
		case State.Intro:
			{
				break;
			}
		case State.Winner:
			{
				break;
			}
		case State.EndGame:
			{
				gameEndGameView.OnGUI();
				break;
			}
		}
	}

	// Internal game state entering procedure.
	protected override void internalEnterState(State iState)
	{
		switch (iState)
		{
		case State.Tutorial:
			{
				gameTutorialView.ShowView();
				SharedFunctions.LogFlurryEvent("CC_Enter_Tutorial");
				break;
			}
		case State.InGame:
			{
				gameInGameView.ShowView();
				time = 0;
				fingerManager.gameObject.SetActive(true);
				ballSpawner.gameObject.SetActive(true);
				endGameCamera.SetActive(false);

				// Repair castels.
				background.GetComponent<Animation>().Play("idle");
				foreach (var i in redTower)
				{
					i.Reset();
				}
				foreach (var i in blueTower)
				{
					i.Reset();
				}

				SharedFunctions.LogFlurryEvent("CC_Enter_InGame");

				// Set app quit button alpha.
				appQuitButton.SetActive(true);
				// The quit button is shown at half alpha while a round is being played.
				SharedFunctions.SetAlpha(appQuitButtonRenderer, 0.5f);
				ResetAppQuitButton();
				break;
			}
		case State.Winner:
			{
				// Show game win view.
				gameWinnerView.ShowView(GetRedCastleHealth() <= 0, GetBlueCastleHealth() <= 0, gameEndGameView.topBackgroundColor, gameEndGameView.bottomBackgroundColor);
				
				// Kill game sound.
				backgroundSoundSource.Stop();
				fingerManager.ReleaseAll();
				fingerManager.gameObject.SetActive(false);

				// Clear balls.
				ballSpawner.ClearBalls();
				ballSpawner.Reset();
				ballSpawner.gameObject.SetActive(false);
				appQuitButton.SetActive(false);
				break;
			}
		case State.Intro:
			{
				// Init castels and display them.
				ResetCastles();
				gameEndGameView.ResetView();
				gameIntroView.ShowView();

				// Init and play background noise.
				backgroundSoundSource.volume = 0;
				backgroundSoundSource.Play();
				break;
			}
		case State.EndGame:
			{
				gameWinnerView.ResetView();
				// Enable end game camera.
				endGameCamera.SetActive(true);

				// The blue-winner argument is given the red-castle-down result, and the red-winner
				// argument the blue-castle-down result.
				gameEndGameView.ShowView(GetRedCastleHealth() <= 0, GetBlueCastleHealth() <= 0);
				SharedFunctions.LogFlurryEvent("CC_Enter_EndGame", "Time", Mathf.RoundToInt(time).ToString());
				break;
			}
		}
	}

	// Internal game state updating procedure.
	protected override void internalUpdateState()
	{
		// Get ray passing through current mouse position on screen.	
		Ray cameraRay = mainCamera.ScreenPointToRay(Input.mousePosition);

		// Handle empty state.
		if (state == State.None && !mainController.IsInTransition())
		{
			if (IsTutorialEnabled(GetGameName()))
			{
				EnterState(State.Tutorial);
			}
			else
			{
				EnterState(State.Intro);
			}
		}

		switch (state)
		{
		case State.Tutorial:
			{
				gameTutorialView.Update();
				break;
			}
		case State.Intro:
			{
				// Update view.
				gameIntroView.Update();

				break;
			}
		case State.InGame:
			{
				// The junk pile is destroyed only after its outro has played to the end.
				if (junkRoot.GetComponent<Animation>().IsPlaying("outro") && junkRoot.GetComponent<Animation>()["outro"].normalizedTime >= 1)
				{
					Object.Destroy(spawnedJunk);
					spawnedJunk = null;
				}

				// Proceed with time.
				time += Time.deltaTime;

				// Check even termination conditions.
				if (GetRedCastleHealth() <= 0 || GetBlueCastleHealth() <= 0)
				{
					// When both castles are down in the same frame, each player gains a point.
					if (GetRedCastleHealth() <= 0)
					{
						++totalBlueScore;
					}
					if (GetBlueCastleHealth() <= 0)
					{
						++totalRedScore;
					}
					EnterState(State.Winner);
					break;
				}

				// Process inputs.
				ProcessFingerTouch();
				UpdateSpawnerLogic();

				// Process wave.
				timeToNextWave -= Time.deltaTime;
				// If waves are disabled, the timer keeps falling below zero, and a wave starts on
				// the first frame in which they are enabled again.
				if (timeToNextWave <= 0 && IsWaveEnabled())
				{
					timeToNextWave = kWaveFrequancy;
					OnWave();
				}
				if (background.GetComponent<Animation>().IsPlaying("wave") && background.GetComponent<Animation>()["wave"].normalizedTime >= 1)
				{
					background.GetComponent<Animation>().Play("idle");
				}
				break;
			}
		case State.Winner:
			{
				gameWinnerView.Update();
				break;
			}
		case State.EndGame:
			{
				gameEndGameView.Update(cameraRay, totalBlueScore, totalRedScore);
				break;
			}
		}
	}

	// Process finger input.
	private void ProcessFingerTouch()
	{
		// Store app quit button state.
		int appQuitButtonTouchID = ProcessAppQuitButton();
		
		// Process touch corresponding finger object.
		foreach (FingerData fingerData in fingerManager.fingersData)
		{
			if (fingerData.hits != null)
			{
				if (fingerData.hits.tag == "LargeBalloon" || fingerData.hits.tag == "Resource")
				{
					// A finger takes a large balloon or resource only when it is free and is not
					// the finger pressing the quit button.
					if (fingerData.attachedGO == null && fingerData.fingerID != appQuitButtonTouchID)
					{
						// If big balloon is still attached to another finger then detach that one and attach new one.
						bool isHeldByAnother = false;
						foreach (FingerData otherFingerData in fingerManager.fingersData)
						{
							if (otherFingerData.attachedGO == fingerData.hits.transform.parent.gameObject)
							{
								// When a second finger touches an object that is already held, the
								// holder lets go with zero force and the new finger does not
								// attach this frame; it can take the object on a later frame.
								otherFingerData.Release(0);
								isHeldByAnother = true;
							}
						}
						
						// Attach object to player current hover object.
						if (!isHeldByAnother)
						{
							fingerData.Attach(fingerData.hits.transform.parent.gameObject);
						}
					}	
				}
				
				if (fingerData.hits != null && fingerData.hits.tag == "Balloon" && fingerData.attachedGO == null && fingerData.fingerID != appQuitButtonTouchID)
				{
					foreach (FingerData otherFingerData in fingerManager.fingersData)
					{
						if (otherFingerData.attachedGO == fingerData.hits.transform.parent.gameObject)
						{
							// When a second finger touches a balloon that is already held, the
							// balloon is released at infinite force and destroyed, and all
							// remaining finger processing for this frame is skipped.
							otherFingerData.Release(float.PositiveInfinity);
							Object.Destroy(fingerData.hits.transform.parent.gameObject);
							return;
						}
					}
					fingerData.Attach(fingerData.hits.transform.parent.gameObject);
	
				}
			}
		}
	}

	// Update spawner resource chance variable.
	private void UpdateSpawnerLogic()
	{
		// Resources spawn only while at least one tower on either side is down; the sum is 2 only
		// when both castles are at full health.
		ballSpawner.SetLocalChance("Resource", (GetRedCastleHealth() + GetBlueCastleHealth()) == 2 ? 0 : 1);
	}

	// Get red casel total health.
	private float GetRedCastleHealth()
	{
		float result = 0;
		foreach (var i in redTower)
		{
			result += i.GetHealth();
		}
		// This returns the mean health of the towers; an empty array would give NaN.
		return result / redTower.Length;
	}

	// Get blue casel total health.
	private float GetBlueCastleHealth()
	{
		float result = 0;
		foreach (var i in blueTower)
		{
			result += i.GetHealth();
		}
		return result / blueTower.Length;
	}

	// Return true if wave is enabled.
	private bool IsWaveEnabled()
	{
		// Get total health for both towers.
		float redHealth = 0;
		float blueHealth = 0;
		foreach (var i in redTower)
		{
			 redHealth += i.GetHealth();
		}
		foreach (var i in blueTower)
		{
			blueHealth += i.GetHealth();
		}

		// At least one castle should have more than one tower standing.
		return redHealth > 1 || blueHealth > 1;
	}

	// Called on each crushing wave.
	private void OnWave()
	{
		// Play background animation.
		background.GetComponent<Animation>().Play("wave");

		// Play wave sound.
		waveSoundSource.Play();

		// Play wave particle effects.
		foreach (var i in waveParticles)
		{
			i.Play();
		}

		// Call damaging castles.
		mainController.StartCoroutine(DamageCastle());

		// Spawn unresting junk.
		if (spawnedJunk != null)
		{
			junkRoot.GetComponent<Animation>().Play("outro");
		}
		else
		{
			// Start intro animation.
			int junkIndex = Random.Range(0, junks.Length);
			int junkPosIndex = Random.Range(0, junkNodes.Length);
			spawnedJunk = (GameObject)GameObject.Instantiate(junks[junkIndex]);
			// Each wave either brings a new junk pile in or plays the outro of the current one, so
			// waves alternate between the two.
			spawnedJunk.transform.parent = junkNodes[junkPosIndex];
			spawnedJunk.transform.localPosition = Vector3.zero;
			spawnedJunk.transform.localRotation = Quaternion.identity;
			junkRoot.GetComponent<Animation>().Play("intro");
		}
	}

	// Do towers damage during wave.
	private IEnumerator DamageCastle()
	{
		// Leave coroutine if game state has changed.
		if (state != State.InGame) yield break;

		// Give one tower yet undamaged some small period to live.
		yield return new WaitForSeconds(0.1f);

		// Damage one of the red tower.
		for (int i = redTower.Length - 1; i >= 0; --i)
		{
			if (redTower[i].GetHealth() > 0)
			{
				redTower[i].OnDamage();
				break;
			}
		}

		// Damage one of the blue tower.
		for (int i = blueTower.Length - 1; i >= 0; --i)
		{
			if (blueTower[i].GetHealth() > 0)
			{
				blueTower[i].OnDamage();
				break;
			}
		}

		// Kill all balls.
		ballSpawner.ClearBalls();
	}

	// Reset castles.
	private void ResetCastles()
	{
		foreach (var i in redTower)
		{
			i.towerModel.SetActive(true);
			i.Reset();
		}
		foreach (var i in blueTower)
		{
			i.towerModel.SetActive(true);
			i.Reset();
		}
	}

	// Called when end game outro animation has been ended.
	public override void OnEndGameOutroComplete()
	{
		gameEndGameView.OnEndGameOutroComplete();
		// The end-game object is hidden only after the view has finished handling the outro.
		gameEndGameView.endGame.SetActive(false);
	}

	// Called when end game intro animation has been ended.
	public override void OnEndGameIntroComplete()
	{
		gameEndGameView.OnEndGameIntroComplete();
	}
}
