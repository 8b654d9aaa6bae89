/*
 * Runs a timed mini-game in which each path holds a red and a blue boiler that must both be
 * dragged to the finish. State flows from None to Tutorial or Intro, then InGame, then EndGame,
 * with Shop reachable from the end screen. In InGame each frame counts the timer down, refreshes
 * counters, and when both boilers finish scores the path by tier base values times the star
 * multiplier, then spawns the next one. A failure on a path resets the multiplier to 1, and a
 * clean path raises it. Paths come in tiers that advance every three completions; the shop spends
 * coins to lengthen the match time kept in PlayerPrefs.
 */
using UnityEngine;
using System;

[Serializable]
public class PritaVanView : GameBaseView
{	
	public TierData[] tiers;
	public GameObject background;
	public ParticleSystem backgroundParticles;
	public AudioSource backgroundSoundSource;
	public AudioSource timerSoundSource;
	public AudioSource levelCompleteSoundSource;
	public AudioSource purchaseSound;
	public AudioSource notEnoughCoinsSound;
	public GameObject levelTransitionFX;
	public ParticleSystem[] levelTransitionFXParticles;
	public GameObject timer;
	public Renderer[] timerDigits;
	public GameObject moon;
	public GameObject inGameScore;
	public Renderer[] inGameScoreDigits;	
	public Renderer[] multiplierDigits;	
	public GameObject multiplierIcon;
	public GameObject hat;
	public Light hatLight;
	public MS_Boiler redBoiler;
	public MS_Boiler blueBoiler;
	public GameObject tutorialPath1;
	public GameObject tutorialPath2;
	public GameObject shopGUI;
	public UnityEngine.UI.Text shopGUIBuySelectButtonLabel;
	public ParticleSystem[] shopGUIBuyParticles;	

	public FingerManager fingerManager;
	public PritaVanTutorialView gameTutorialView;
	public GameIntroBaseView gameIntroView;
	public GameInGameBaseView gameInGameView;
	public PritaVanEndGameView gameEndGameView;

	/// <summary>
	/// Counts down in UpdateTimer; prievousLeftTime holds last frame's value to detect whole-second
	/// crossings.
	/// </summary>
	float leftTime;
	float prievousLeftTime;
	/// <summary>
	/// Score multiplier: starts at 1, rises by one for each clean path and drops back to 1 on a
	/// path's first failure.
	/// </summary>
	int starsEarned = 1;
	/// <summary>
	/// Per path flag, cleared in InitializePaths, so one path can reset the multiplier at most
	/// once.
	/// </summary>
	bool isStarLost;	
	int currentTier;
	int currentTierLevel;
	/// <summary>
	/// Path index last used in this tier, or -1 when none, so InstantiatePaths can avoid an
	/// immediate repeat.
	/// </summary>
	int lastPathID = -1;	
	float score;	
	int coinsBefore;
	int coinsEarned;
	/// <summary>
	/// Defaults to 20 s; the setter clamps to 20..90, e.g. 95 is stored as 90.
	/// </summary>
	public float GetInitialMatchTime() { return PlayerPrefs.GetFloat("MS_InitialMatchTime", 20); }
	void SetInitialMatchTime(float iValue) { PlayerPrefs.SetFloat("MS_InitialMatchTime", Mathf.Clamp(iValue, 20, 90)); }	
	public int GetMaxStarsEarned() { return PlayerPrefs.GetInt("MS_MaxStarsEarned", 0); }
	void SetMaxStarsEarned(int iValue) { PlayerPrefs.SetInt("MS_MaxStarsEarned", iValue); }	

	const int kNumLevelsPerTier = 3;
	
	GameObject path;
	/// <summary>
	/// Set true after the first InGame path completion so that event is logged only once; the shown
	/// code never clears it.
	/// </summary>
	bool isFirstPathReported;

	//specific to PritaVan
	[Serializable]
	public class TierData
	{
		public GameObject[] paths;
		public float tierBaseScore;
		public int tierBaseCoins;
	}

	protected override void internalInit()
	{
		base.internalInit();	
		// Higher layers take precedence, so score and end override the idle loop while they play.
		hat.GetComponent<Animation>()["idle"].layer = 0;
		hat.GetComponent<Animation>()["score"].layer = 1;
		hat.GetComponent<Animation>()["end"].layer = 2;
		
		gameIntroView.Init(this);
		gameInGameView.Init(this);
		gameEndGameView.Init(this);
		gameTutorialView.Init(this);
	}
	
	

	protected override void internalShowView()
	{
		base.internalShowView();
		
		RenderSettings.ambientGroundColor = new Color(0.2f,0.2f,0.2f);
		RenderSettings.ambientSkyColor = new Color(0.2f,0.2f,0.2f);
		RenderSettings.ambientIntensity = 1;
		RenderSettings.fog = false;		
		
		Screen.orientation = ScreenOrientation.LandscapeLeft;
		
		mainCamera.gameObject.SetActive(true);
		backgroundSoundSource.volume = 0;
		backgroundSoundSource.Play();
		background.SetActive (true);
		// Only the first level's clip is checked; if it is unloaded the first item sound of all
		// six levels is loaded.
		if(gameEndGameView.level0Items[0].sound.loadState == AudioDataLoadState.Unloaded)
		{
			gameEndGameView.level0Items[0].sound.LoadAudioData();
			gameEndGameView.level1Items[0].sound.LoadAudioData();
			gameEndGameView.level2Items[0].sound.LoadAudioData();
			gameEndGameView.level3Items[0].sound.LoadAudioData();
			gameEndGameView.level4Items[0].sound.LoadAudioData();
			gameEndGameView.level5Items[0].sound.LoadAudioData();
		}		

		// With state None, internalUpdate picks Tutorial or Intro once the controller leaves its
		// transition.
		EnterState(State.None);	
	}

	protected override void internalHideView()
	{
		base.internalHideView();
		
		mainCamera.gameObject.SetActive(false);
		backgroundSoundSource.Stop();
		moon.GetComponent<Animation>().Stop();
		hat.GetComponent<Animation>().Stop();
		background.SetActive (false);
		hat.SetActive (false);
		moon.SetActive (false);
		timer.SetActive (false);	
		inGameScore.SetActive(false);	
		redBoiler.gameObject.SetActive(false);
		blueBoiler.gameObject.SetActive(false);
		shopGUI.SetActive(false);
		DestroyPaths();	
		hatLight.gameObject.SetActive(false);
		backgroundParticles.Stop();
		gameIntroView.HideView();
		gameInGameView.HideView();
		gameEndGameView.HideView();
		gameTutorialView.HideView();
	}
	
	protected override void internalUpdate()
	{
		base.internalUpdate();
		
		if(state == State.None && !mainController.IsInTransition())
		{
			if(IsTutorialEnabled(GetGameName ()))
				EnterState(State.Tutorial);
			else
				EnterState(State.Intro);				
		}
	}
	
	
	public override string GetGameName() {return "BoilMe";}
	public override string GetGameNameShort() {return "MS";}

	protected override void internalOnGUI()
	{	
		switch(state)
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
	
	protected override void internalEnterState(State iState)
	{
		switch(iState)
		{
		case State.Tutorial:	
			SharedFunctions.LogFlurryEvent("MS_Enter_Tutorial");
			redBoiler.SetTutorialEnabled(true);
			blueBoiler.SetTutorialEnabled(true);
			redBoiler.gameObject.SetActive(true);
			blueBoiler.gameObject.SetActive(true);
			InitializePaths(tutorialPath1);
			gameTutorialView.ShowView();
			break;
		case State.InGame:			
			// Coin total at match start, passed to the end view to show what was earned.
			coinsBefore = mainController.GetCoinsCollected();			
			gameInGameView.ShowView();
			moon.GetComponent<Animation>().Play();
			redBoiler.gameObject.SetActive(true);
			blueBoiler.gameObject.SetActive(true);
			InstantiatePaths();
			backgroundParticles.Play();
			SharedFunctions.LogFlurryEvent("MS_Enter_InGame");	
		
			appQuitButton.SetActive(true);
			SharedFunctions.SetAlpha(appQuitButtonRenderer, .5f);
			ResetAppQuitButton();
			break;
		case State.Intro:
			DestroyPaths();
			redBoiler.SetTutorialEnabled(false);
			blueBoiler.SetTutorialEnabled(false);
			gameIntroView.ShowView();			
			backgroundSoundSource.volume = 0;
			backgroundSoundSource.Play();	
			// Both are set so the first UpdateTimer call sees no second crossing.
			prievousLeftTime = leftTime = GetInitialMatchTime();
			// Scales the moon clip so one full pass lasts the whole match, which the shop may have
			// lengthened, e.g. a 10 s clip with 20 s match time plays at speed 0.5.
			moon.GetComponent<Animation>()[moon.GetComponent<Animation>().clip.name].speed = moon.GetComponent<Animation>()[moon.GetComponent<Animation>().clip.name].length/GetInitialMatchTime();
			score = 0;
			coinsEarned = 0;		
			starsEarned = 1;
			currentTier = 0;
			currentTierLevel = 0;
			lastPathID = -1;	
			UpdateStars();
			timer.SetActive (true);
			UpdateTimer();
			hat.SetActive (true);

			hat.GetComponent<Animation>().Stop();
			SharedFunctions.SampleAnimation(hat.GetComponent<Animation>(), "idle", 0);
			hat.GetComponent<Animation>().Play("idle");
			hatLight.gameObject.SetActive(true);
			moon.SetActive (true);			
			SharedFunctions.SampleAnimation(moon.GetComponent<Animation>(), moon.GetComponent<Animation>().clip.name, 0.0f);
			inGameScore.SetActive (true);
			UpdateScoreCounter();		
			break;
		case State.EndGame:	
			gameCenterWrapper.ReportScore(score, "grp.PritaVan_Highscore_1");	
			// The stored best only rises, e.g. 100 coins earned gives 2 stars and replaces a
			// stored 1 but not a 3.
			SetMaxStarsEarned(Mathf.Max(EndGameStarsEarned(), GetMaxStarsEarned()));
			gameInGameView.HideView();
			gameEndGameView.ShowView(coinsBefore, 1);
			redBoiler.gameObject.SetActive(false);
			blueBoiler.gameObject.SetActive(false);
			DestroyPaths();
			hat.GetComponent<Animation>().CrossFade("end");
			moon.SetActive (false);	
			timer.SetActive (false);	
			inGameScore.SetActive (false);				
			backgroundParticles.Stop();			
			SharedFunctions.LogFlurryEvent("MS_Enter_EndGame", "Time", (GetInitialMatchTime() - 1.0f).ToString());
			appQuitButton.SetActive(false);
			break;
		case State.Shop:
			shopGUI.SetActive(true);
			UpdateShop();
			SharedFunctions.LogFlurryEvent("MS_Enter_Shop");			
			break;
		}
	}
	
	
	
	protected override void internalUpdateState()
	{
		// Background music eases toward full volume only in InGame and fades elsewhere; EndGame
		// stops it below 0.05.
		if(state != State.InGame)
			backgroundSoundSource.volume = Mathf.Lerp(backgroundSoundSource.volume, 0.0f, Time.deltaTime);	
		else
			backgroundSoundSource.volume = Mathf.Lerp(backgroundSoundSource.volume, 1.0f, Time.deltaTime);			
		
		switch(state)
		{
		case State.Tutorial:
			gameTutorialView.Update();			
			if(path != null && redBoiler != null && blueBoiler != null && redBoiler.IsFinished() && blueBoiler.IsFinished())
				OnLevelComplete();
			break;
		case State.Intro:
			gameIntroView.Update();
			break;
		case State.InGame:	
			ProcessAppQuitButton();
			SortObjects();			
			UpdateTimer();		
			UpdateScoreCounter();
			UpdateStars();			
			// Completion counts only while time remains; once the timer reaches 0 the match ends
			// instead.
			if(path != null && redBoiler != null && blueBoiler != null && redBoiler.IsFinished() && blueBoiler.IsFinished() && leftTime > 0.0f)
				OnLevelComplete();	
			if(leftTime <= 0.0f)			
				EnterState(State.EndGame);		
			break;
		case State.Winner:
			break;
		case State.EndGame:
			if(backgroundSoundSource.volume <= 0.05f)
				backgroundSoundSource.Stop();
			gameEndGameView.Update();
			break;
		case State.Shop:		
			// Escape closes the shop back to EndGame, and the return skips this frame's shop
			// updates.
			if(Input.GetKeyDown(KeyCode.Escape))
			{
				OnShop_Close();
				return;
			}
			UpdateShop();
			gameEndGameView.Update();
			break;
		}
	}	
	
	void SortObjects()
	{
		RenderQueue.SortByY(moon, mainCamera.transform.position.y - mainCamera.farClipPlane, mainCamera.transform.position.y - mainCamera.nearClipPlane);
	}

	void UpdateScoreCounter()
	{
		// Premium doubles the shown count only, e.g. 30 coins earned display as 60; coinsEarned is
		// unchanged.
		SharedFunctions.SplitDigit(Mathf.FloorToInt(coinsEarned * (MainController.IsPremium() ? 2 : 1)), inGameScoreDigits, false, true);
	}

	void UpdateTimer()
	{
		// Clamped at 0 so later frames and the end check see exactly 0.
		leftTime -= Time.deltaTime;
		if(leftTime <= 0.0f)
		{
			leftTime = 0.0f;
			return;
		}

		// Under 4 s the timer ticks each time the whole-second part changes, e.g. 3.02 to 2.98
		// crosses from 3 to 2.
		if(leftTime < 4.0f && Mathf.FloorToInt(leftTime) != Mathf.FloorToInt(prievousLeftTime))
		{
			timer.GetComponent<Animation>().Play();
			timerSoundSource.Play();
		}

		// Folds the clip's normalized time into a tent, 0 gives 0, 0.5 gives 1 and 0.75 gives 0.5,
		// so digits are reddest mid-tick.
		float animEffect = Mathf.Abs(timer.GetComponent<Animation>()[timer.GetComponent<Animation>().clip.name].normalizedTime*2.0f);
		if(animEffect > 1.0f)
		{
			animEffect = 1.0f - Mathf.Abs(animEffect - 1.0f);			
		}

		Color c = Color.Lerp(Color.white, Color.red, animEffect);

		// Ceiling so 2.3 s left shows 3.
		SharedFunctions.SplitDigit(Mathf.CeilToInt(leftTime > 0.0f ? leftTime : 0.0f), timerDigits, true, true);
		foreach(Renderer r in timerDigits)		
			r.material.color = c;		
	
		prievousLeftTime = leftTime;
	}

	void UpdateStars()
	{
		// The multiplier digits and icon hide once time runs out.
		bool visible = leftTime > 0.0f;
		SharedFunctions.SplitDigit(starsEarned, multiplierDigits, false, true);
		SharedFunctions.SetRenderingEnabled(multiplierDigits, visible);
		multiplierIcon.GetComponent<Renderer>().enabled = visible;
	}

	void InstantiatePaths()
	{
		// One reroll when the pick repeats the last path; the reroll itself may still repeat it,
		// and a tier with one path always does.
		int newID = GetNewPathID ();
		if(newID == lastPathID)
			newID = GetNewPathID ();
		lastPathID = newID;
		InitializePaths(tiers[currentTier].paths[newID]);
	}

	void InitializePaths(GameObject iSrc)
	{
		// Only in InGame, half of the paths are turned 180° and moved 0.2 along local z.
		path = SharedFunctions.AttachPrefab(background.transform.parent, iSrc);
		if(UnityEngine.Random.value >= 0.5f  && state == State.InGame)
		{
			path.transform.Rotate(0, 180, 0);	
			path.transform.localPosition += new Vector3(0, 0, 0.2f);	
		}

		// Both boilers bind to the same path object, choosing their children by the Red and Blue
		// prefixes.
		redBoiler.Init(path, "Red");
		blueBoiler.Init(path, "Blue");	
	
		isStarLost = false;
	}

	void DestroyPaths()
	{
		if(path != null)
		{
			UnityEngine.Object.Destroy(path);
			path = null;
			redBoiler.Destroy();
			blueBoiler.Destroy();
		}
	}


	bool IsLastTier()
	{
		// True when no tier follows the current one, e.g. with 3 tiers at index 2.
		return currentTier + 1 >= tiers.Length;
	}


	int GetNewPathID()
	{
		// Rounds random × (count − 1), so the first and last index get half the chance of inner
		// ones; with 4 paths 0.5 gives 1.5, rounded to 2.
		return Mathf.RoundToInt((tiers[currentTier].paths.Length - 1) * UnityEngine.Random.value);
	}

	int EndGameStarsEarned()
	{
		// Star thresholds by coins earned: under 25 gives 0, 25 to 74 gives 1, up to 500 or more
		// giving 5.
		if(coinsEarned < 25) return 0;
		if(coinsEarned < 75) return 1;
		if(coinsEarned < 150) return 2;
		if(coinsEarned < 300) return 3;
		if(coinsEarned < 500) return 4;		
		return 5;
	}

	public void OnFailure()
	{
		// Only the first failure on a path resets the multiplier and plays the loss animation.
		if(!isStarLost)
		{
			starsEarned = 1;
			inGameScore.GetComponent<Animation>().Blend("multiplierLoss", 1.0f, 0.0f);
		}
		isStarLost = true;
	}

	void OnLevelComplete()
	{
		// The finished path is removed first; the next one is created at the end of this method.
		DestroyPaths();

		if(!isFirstPathReported && state == State.InGame)
		{
			SharedFunctions.LogFlurryEvent("MS_InGame_OnPathComplete");
			isFirstPathReported = true;			
		}

		// The multiplier rises before scoring, e.g. base score 10 with stars going from 2 to 3
		// adds 30, and the same multiplier scales the coins granted.
		if(!isStarLost)
		{
			starsEarned ++;
			inGameScore.GetComponent<Animation>().Blend("multiplierGet", 1.0f, 0.0f);
		}
		score += tiers[currentTier].tierBaseScore * starsEarned;
		
		coinsEarned += tiers[currentTier].tierBaseCoins * starsEarned;
		mainController.GiveCoins(tiers[currentTier].tierBaseCoins * starsEarned);


		// After three paths the tier advances, unless it is the last tier, which keeps counting
		// levels; lastPathID is reset because indices refer to the new tier's list.
		currentTierLevel ++;
		if(currentTierLevel >= kNumLevelsPerTier && currentTier + 1 < tiers.Length)
		{
			currentTier ++;
			currentTierLevel = 0;
			lastPathID = -1;
		}

		hat.GetComponent<Animation>().Blend("score");
		levelTransitionFX.GetComponent<Animation>().Play();
		foreach(var pf in levelTransitionFXParticles)
			pf.Play();
		levelCompleteSoundSource.Play();
		inGameScore.GetComponent<Animation>().Blend("score", 1.0f, 0.0f);

		if(state == State.Tutorial)
			InitializePaths(tutorialPath2);
		else
			InstantiatePaths();		
	}


	public override int GetNumberOfNotifications()
	{
		// One notification when an upgrade is affordable and the match is still below 90 s.
		if(MainController.GetGoldCollected(mainController.GetCoinsCollected()) >= GetUpgradeCost() && GetInitialMatchTime() < 90)
			return 1;		
		
		return 0;
	}



	public void UpdateShop()
	{
		shopGUIBuySelectButtonLabel.text = GetUpgradeCost().ToString();
	}
	
	public void OnShop_Close()
	{
        PlayGUIClickSound();
		shopGUI.SetActive(false);
		EnterState(State.EndGame);		
	}
	
	public void OnShop_OnBuy()
	{
		if(MainController.GetGoldCollected(mainController.GetCoinsCollected()) >= GetUpgradeCost() && GetInitialMatchTime() < 90)
		{
			// Affordability is checked against the gold value from GetGoldCollected, but the
			// deduction is cost × 100 coins.
			mainController.SetCoinsCollected(mainController.GetCoinsCollected() - GetUpgradeCost() * 100);
			SetInitialMatchTime(GetInitialMatchTime() + 1);			
			purchaseSound.Play();			

			// Reaching the 90 s cap closes the shop and returns to EndGame.
			if(GetInitialMatchTime() >= 90)
			{
				shopGUI.SetActive(false);
				EnterState(State.EndGame);				
			}
			else
				foreach(var pf in shopGUIBuyParticles)
					pf.Play();			
		}
		else
		{
			notEnoughCoinsSound.Play();
		}
	}
	
	public int GetUpgradeCost()
	{
		// Cost is whole match seconds minus 19: 20 s costs 1 and 45 s costs 26, so each extra
		// second costs one more.
		return (int)(GetInitialMatchTime()) - 19;
	}
	
	
	public override void OnEndGameOutroComplete()
	{
		gameEndGameView.OnEndGameOutroComplete();
		gameEndGameView.HideView();
	}
	
	public override void OnEndGameIntroComplete()
	{
		gameEndGameView.OnEndGameIntroComplete();
	}
	
	
}
