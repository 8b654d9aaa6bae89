/*
 * Runs a timed math runner: the runner moves along z over 30-unit track tiles, and the tile
 * nearest it shows an equation answered with a left or right button. internalEnterState sets up
 * each phase and internalUpdateState drives it each frame: None goes to Intro, Intro to InGame
 * when the countdown clip ends, InGame to EndGame on timeout or on reaching the goal distance, and
 * Shop back to EndGame. UpdateTiles recycles tiles, picks the active tile and builds the answer
 * choices. Answers change runnerSpeed, which drives score. Coins buy runners and speed upgrades,
 * kept in PlayerPrefs.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

[System.Serializable]
public class FastMathView : GameBaseView
{
	/// <summary>
	/// Progress toward a score of 500 as a 0 to 1 fraction, set each InGame frame and exposed
	/// through GetDifficulty.
	/// </summary>
	private float difficulty;
	/// <summary>
	/// Seconds left in the run, taken from the selected runner at Intro and counted down each
	/// InGame frame.
	/// </summary>
	float time;
	/// <summary>
	/// Units per second along z; OnAnswer keeps it at 6 or more, and the thresholds 11 and 18
	/// choose which start and run clips play.
	/// </summary>
	private float runnerSpeed = 6.0f;	
	/// <summary>
	/// One selectable character: its in-game model, its shop preview, its unlock price compared
	/// against gold, and the run length in seconds it grants.
	/// </summary>
	[System.Serializable]
	public class Runner
	{
		public GameObject go;
		public GameObject runnerSelectGO;
		public int price;
		public int time;
	}
	public Runner[] runners;
	
	public GameObject highscoreFlag;
	public GameObject distanceMarkers;
	
	/// <summary>
	/// Loaded from PlayerPrefs; turned off once speed reaches 9, and written back by SaveData.
	/// </summary>
	private bool isTutorialEnabled = true;
	
	public Transform root;
	/// <summary>
	/// How far ahead of the camera tiles must exist; UpdateTiles keeps spawning until the next slot
	/// lies beyond it.
	/// </summary>
	private float viewDistance = 60;
			/// <summary>
			/// Distance run divided by 4; it is floored before being compared with
			/// GetRequiredLevelScore.
			/// </summary>
			private float score;
	public Animator answerGUIAnimator;
	public Text[] answerGUIAnimatorLeftAnswer;
	public Text[] answerGUIAnimatorRightAnswer;
	public GameObject shopGO;
	public GameObject shopGUI;
	public Text shopGUIGoldOwnedLabel;
	public Button shopGUIBuySelectButton;
	public Text shopGUIBuySelectButtonLabel;
	public GameObject shopGUIBuySelectButtonCoins;
	public GameObject shopGUIBuySelectButtonCheck;
	public Text shopGUITimeLabel;
	public Image[] shopGUIStartingSpeedUpgrades;
	public Button shopGUIStartingSpeedUpgradeButton;
	public Text shopGUIStartingSpeedUpgradeButtonLabel;
	public GameObject clockGUI;
	public Text clockGUILabel;

	
	public GameObject trackTilePrefab;

	public GameObject tutorial;
	public GameObject tutorialArrowLeft;
	public GameObject tutorialArrowRight;

	public AudioSource missedAudioSource;
	public AudioSource nextTileAudioSource;
	public AudioSource[] stepAudioSource;
	public AudioSource rightAnswerAudioSource;
	public AudioSource wrongAnswerAudioSource;
	public AudioSource introAudioSource;
	public AudioSource highscoreAudioSource;
	public AudioSource countdownEndAudioSource;
	public AudioSource purchaseSound;
	public AudioSource notEnoughCoinsSound;

	public OnePlayerGameInGameView inGame;
	public FM_EndGameView endGameView;

	private float timeTillNextStepSound;
	/// <summary>
	/// Streak of correct answers passed to GiveCoins; a wrong or missed answer resets it to 0.
	/// </summary>
	private int coinTier = 0;
	/// <summary>
	/// Runner shown in the shop, kept apart from selectedRunnerID until it is bought or selected.
	/// </summary>
	private int shopRunnerID = 0;
	private int level = 0;
	private int selectedRunnerID = 0;
	/// <summary>
	/// Number of purchased upgrades; each adds 2 to the intro speed, and the shop hides the upgrade
	/// button at 10.
	/// </summary>
	private int startingSpeed = 0;
	private bool isHighscoreParticlesLaunched = false;
	
	/// <summary>
	/// Local z where CreateTile places the next tile; it advances by 30 per tile.
	/// </summary>
	private Vector3 nextTilePosition = new Vector3(0, 0, -30.0f);

	/// <summary>
	/// Spawned tile GameObjects; CreateTile appends them in increasing z, so the last entry is the
	/// farthest tile.
	/// </summary>
	ArrayList tiles;
	/// <summary>
	/// Tile nearest the runner along z; the answer buttons refer to its equation.
	/// </summary>
	FM_TrackTile activeTile;
	/// <summary>
	/// 0 when the correct result is on the left button, 1 when it is on the right.
	/// </summary>
	int rightAnswer;
	/// <summary>
	/// Set once the active tile has been answered, and cleared when a new tile becomes active.
	/// </summary>
	bool answerGiven = false;

	/// <summary>
	/// Camera position relative to the runner, also used to build the end-of-run camera target.
	/// </summary>
	Vector3 cameraOffset = new Vector3 (0, 65, -28.0f);
	
	public int GetLevel()
	{
		return level;
	}
	
	public float GetDifficulty()
	{
		return difficulty;
	}
	
	/// <summary>
	/// Runner 0 counts as unlocked without any stored flag; every other runner needs a stored value
	/// of 1.
	/// </summary>
	public static bool IsRunnerUnlocked(int iRunnerID)
	{
		if (iRunnerID == 0)
			return true;
		
		return PlayerPrefs.GetInt("FM_IsRunnerUnlocked_" + iRunnerID, 0) == 1;
	}
	
	public static void SetRunnerUnlocked(int iRunnerID, bool iValue)
	{
		PlayerPrefs.SetInt("FM_IsRunnerUnlocked_" + iRunnerID, iValue ? 1 : 0);
	}
	
	private GameObject GetSelectedRunner()
	{
		return runners[selectedRunnerID].go;
	}
	
	/// <summary>
	/// Loads saved progress and creates the tile list that UpdateTiles and EmptyTiles read, so the
	/// list exists before the view is shown.
	/// </summary>
	protected override void internalInit()
	{
		base.internalInit();
		LoadData();
		tiles = new ArrayList();
		inGame.Init(this);
		endGameView.Init(this);
	}
	
	protected override void internalShowView()
	{
		base.internalShowView();
		
		// Fills the track ahead of the camera before EmptyTiles marks the farthest tile as Start.
		UpdateTiles();
		EmptyTiles(true);
		
		Color color = new Color(0.2f, 0.2f, 0.2f);
		RenderSettings.ambientGroundColor = color;
		RenderSettings.ambientSkyColor = color;
		RenderSettings.ambientIntensity = 1;
		RenderSettings.fog = false;
		
		Screen.orientation = ScreenOrientation.Portrait;
		DisableTutorial(GetGameName());
		
		answerGUIAnimator.gameObject.SetActive(true);
		// Resetting to None makes the next internalUpdate enter Intro.
		EnterState(State.None);
	}
	
	protected override void internalHideView()
	{
		base.internalHideView();
		
		foreach(Runner runner in runners)
		{
			runner.go.SetActive(false);
			runner.runnerSelectGO.SetActive(false);
		}
		
		highscoreFlag.SetActive(false);
		distanceMarkers.SetActive(false);
		
		answerGUIAnimator.gameObject.SetActive(false);

		inGame.HideView();
		endGameView.HideView();
		tutorial.SetActive(false);
		clockGUI.SetActive(false);
		
		shopGO.SetActive(false);
		shopGUI.SetActive(false);
	}
	
	protected override void internalUpdate()
	{
		base.internalUpdate();
		
		if (state == State.None)
			EnterState(State.Intro);
	}
	
	public override string GetGameName()
	{
		return "FastMath";
	}
	
	public override string GetGameNameShort()
	{
		return "FM";
	}
	
	private Vector3 endGameCameraStopPosition;
	bool endCountdownStarted = false;
	
	protected override void internalEnterState(State iState)
	{	
		switch(iState)
		{
		case State.InGame:
		{
			endCountdownStarted = false;
			coinTier = 0;
			
			// The start clip matches the speed band: below 11 start1, below 18 start2, otherwise
			// start3; with no upgrades the speed is 6, so start1 plays.
			GetSelectedRunner().GetComponent<Animation>().Play(runnerSpeed < 11 ? "start1" : (runnerSpeed < 18 ? "start2" : "start3"));
			
			SharedFunctions.LogFlurryEvent("FM_Enter_InGame");
			break;
		}
		case State.Intro:
		{
			clockGUI.SetActive(true);
			time = runners[selectedRunnerID].time;
			// Each run restarts at 6 plus 2 per upgrade, so 3 upgrades give a speed of 12.
			runnerSpeed = 6.0f + startingSpeed * 2;
			difficulty = 0.0f;
			score = 0;
			isHighscoreParticlesLaunched = false;
			
			for (int i = 0; i < runners.Length; ++i)
			{
				runners[i].go.SetActive(i == selectedRunnerID);
			}
			
			introAudioSource.Play();
			GetSelectedRunner().GetComponent<Animation>().Play("sit");
			GetSelectedRunner().GetComponent<Animation>().Play("countdown");
			
			// The Intro label has no zero padding, unlike the label written during InGame.
			clockGUILabel.text = "0:" + Mathf.CeilToInt(time).ToString();
			EmptyTiles(true);
			// The runner is placed on the farthest spawned tile, which EmptyTiles just marked
			// Start; UpdateTiles spawns new tiles ahead as the camera follows.
			GetSelectedRunner().transform.position = (tiles[tiles.Count - 1] as GameObject).transform.position;
			
			highscoreFlag.SetActive(true);
			// Score grows by distance divided by 4, so the flag sits at the required score times 4
			// units ahead; at level 1 that is 56 times 4, which is 224.
			highscoreFlag.transform.localPosition = GetSelectedRunner().transform.localPosition + new Vector3(0, 0, GetRequiredLevelScore(level) * 4.0f);
			
			distanceMarkers.transform.localPosition = GetSelectedRunner().transform.localPosition;
			distanceMarkers.SetActive(true);
			
			inGame.ShowView(GetRequiredLevelScore(level));
			inGame.Update(Mathf.Max(0, GetRequiredLevelScore(level) - score), GetRequiredLevelScore(level));
			break;
		}
		case State.EndGame:
		{
			// Called when run ends
			
			endGameView.ShowView(level, Mathf.Min(1, score / GetRequiredLevelScore(level)), GetLevelBonusCoins(level));
			
			// If returned from shop, no need to re-show animations
			if (GetPreviousState() != State.Shop)
			{
				// The finish clip only blends in when the goal was reached, not on timeout.
				if (Mathf.FloorToInt(score) >= GetRequiredLevelScore(level))
					GetSelectedRunner().GetComponent<Animation>().Blend("finish", 1.0f, 0.5f);
				
				distanceMarkers.SetActive(false);
				// The camera will settle above the second-to-last tile, at the same offset used
				// during the run.
				endGameCameraStopPosition = (tiles[tiles.Count - 2] as GameObject).transform.localPosition + cameraOffset;
				
				// Disable tutorial, but save status (so that the tutorial is only shown if the player didn't answer to a wrong tile)
				if (isTutorialEnabled)
					tutorial.SetActive(false);
				
				// Level only rises on success (the score floored, as in game) and is capped at 99.
				if (Mathf.FloorToInt(score) >= GetRequiredLevelScore(level))
					level = Mathf.Min(99, level + 1);
				
				clockGUI.SetActive(false);
				inGame.HideView();

				answerGUIAnimator.Play("Outro");

				// EmptyTiles(false) sets every tile to Active, with no Start tile.
				EmptyTiles(false);
			}
			
			break;
		}
		case State.Shop:
		{
			// Browsing starts on the currently selected runner.
			shopRunnerID = selectedRunnerID;
			shopGUIGoldOwnedLabel.text = MainController.GetGoldCollected(mainController.GetCoinsCollected()).ToString();
						
			endGameView.HideView();
			
			shopGO.SetActive(true);
			shopGUI.SetActive(true);
			
			UpdateShop();
			
			SharedFunctions.LogFlurryEvent("FM_EnterShop");
			
			break;
		}
		}
	}
	
	protected override void internalOnGUI()
	{
		base.internalOnGUI();
		
		switch (state)
		{
		case State.InGame:
			break;
		case State.Intro:
			break;
		case State.EndGame:
			endGameView.OnGUI();
			break;
		}
	}

	protected override void internalUpdateState()
	{
		// The ray is built every frame, but only EndGame passes it on.
		Ray cameraRay = mainCamera.ScreenPointToRay(Input.mousePosition);
		
		// Runs before the state switch in every state, so tiles are recycled in Intro and Shop as
		// well; missed-tile handling inside it only applies in InGame.
		UpdateTiles();
		
		switch(state)
		{
		case State.Intro:
		{
			// During the countdown, each tile ahead of the runner gets a fresh equation and
			// becomes InActive; the type check stops this from repeating on later frames.
			foreach(GameObject go in tiles)
			{
				FM_TrackTile tile = go.GetComponent<FM_TrackTile>();
				
				if (tile.transform.localPosition.z > GetSelectedRunner().transform.localPosition.z + 1.0f)
				{
					if (tile.GetTileType() != FM_TrackTile.Type.InActive)
					{
						tile.UpdateEquation();
						tile.SetTileType(FM_TrackTile.Type.InActive);
					}
				}
			}
			
			// Intro only ends once the countdown clip has played through.
			if (GetSelectedRunner().GetComponent<Animation>().IsPlaying("countdown") && GetSelectedRunner().GetComponent<Animation>()["countdown"].normalizedTime >= 1.0f)
				EnterState(State.InGame);
			
			// The camera eases toward the runner at a rate of deltaTime times 2, which smooths the
			// jump to the start tile.
			mainCamera.transform.localPosition = Vector3.Lerp(mainCamera.transform.localPosition, GetSelectedRunner().transform.localPosition + cameraOffset, Time.deltaTime * 2);
			
			break;
		}
		case State.InGame:
		{
			// Remaining distance to the goal, clamped at 0.
			inGame.Update(Mathf.Max(0, GetRequiredLevelScore(level) - score), GetRequiredLevelScore(level));
			
			// Single digits are padded, so 7.2 seconds shows as 0:08.
			if (Mathf.CeilToInt(time) <= 9)
				clockGUILabel.text = "0:0" + Mathf.CeilToInt(time).ToString();
			else
				clockGUILabel.text = "0:" + Mathf.CeilToInt(time).ToString();
			
			// Distance covered this frame; at speed 10 and a 0.02 s frame that is 0.2 units, which
			// adds 0.05 to score.
			Vector3 deltaR = new Vector3(0, 0, Time.deltaTime * runnerSpeed);
			
			// Each run clip plays at a speed relative to its band base of 6, 11 or 18, so the
			// steps keep pace with movement.
			GetSelectedRunner().GetComponent<Animation>()["run1"].normalizedSpeed = runnerSpeed / 6.0f;
			GetSelectedRunner().GetComponent<Animation>()["run2"].normalizedSpeed = runnerSpeed / 11.0f;
			GetSelectedRunner().GetComponent<Animation>()["run3"].normalizedSpeed = runnerSpeed / 18.0f;
			
			time -= Time.deltaTime;
			score += deltaR.z / 4.0f;
			// Difficulty reaches 1 at a score of 500 and stays there.
			difficulty = Mathf.Clamp(score / 500.0f, 0, 1);
			
			timeTillNextStepSound -= Time.deltaTime;
			if (timeTillNextStepSound <= 0.0f)
			{
				// The step interval is 0.5 s divided by the same band ratio; at speed 12 the band
				// base is 11, giving about 0.46 s.
				timeTillNextStepSound = 0.5f / (runnerSpeed < 11 ? runnerSpeed / 6.0f : (runnerSpeed < 18 ? runnerSpeed / 11.0f : runnerSpeed / 18.0f));
				stepAudioSource[Random.Range(0, stepAudioSource.Length)].Play();
			}

			// With two or more upgrades the intro speed is already 10 or more, so this fires on
			// the first InGame frame.
			if (runnerSpeed >= 9 && isTutorialEnabled)
				isTutorialEnabled = false;
			
			GetSelectedRunner().transform.localPosition += deltaR;
			mainCamera.transform.localPosition = GetSelectedRunner().transform.localPosition + cameraOffset;
			
			// The return keeps the rest of the InGame update from running after EndGame has been
			// entered.
			if (time <= 0.0f)
			{
				EnterState(State.EndGame);
				return;
			}
			
			// endCountdownStarted limits the warning sound to one play per run.
			if (time <= 3.0f && !endCountdownStarted)
			{
				endCountdownStarted = true;
				countdownEndAudioSource.Play();
			}
			
			// Each start clip hands over to its run clip when it finishes; resetting
			// timeTillNextStepSound plays a step on the next frame.
			if (GetSelectedRunner().GetComponent<Animation>().IsPlaying("start1") && GetSelectedRunner().GetComponent<Animation>()["start1"].normalizedTime >= 1.0f)
			{
				GetSelectedRunner().GetComponent<Animation>().Play("run1");
				timeTillNextStepSound = 0;
			}
			
			if (GetSelectedRunner().GetComponent<Animation>().IsPlaying("start2") && GetSelectedRunner().GetComponent<Animation>()["start2"].normalizedTime >= 1.0f)
			{
				GetSelectedRunner().GetComponent<Animation>().Play("run2");
				timeTillNextStepSound = 0;
			}
			
			if (GetSelectedRunner().GetComponent<Animation>().IsPlaying("start3") && GetSelectedRunner().GetComponent<Animation>()["start3"].normalizedTime >= 1.0f)
			{
				GetSelectedRunner().GetComponent<Animation>().Play("run3");
				timeTillNextStepSound = 0;
			}
			
			// The run clip is switched when speed crosses a band: below 11 run2 becomes run1, from
			// 11 to 18 run1 or run3 becomes run2, and from 18 up run2 becomes run3.
			if (runnerSpeed < 11 && GetSelectedRunner().GetComponent<Animation>().IsPlaying("run2"))
			{
				GetSelectedRunner().GetComponent<Animation>().Play("run1");
				timeTillNextStepSound = 0;
			}
			
			if (runnerSpeed >= 11 && runnerSpeed < 18)
			{
				if (GetSelectedRunner().GetComponent<Animation>().IsPlaying("run1") || GetSelectedRunner().GetComponent<Animation>().IsPlaying("run3"))
				{
					GetSelectedRunner().GetComponent<Animation>().Play("run2");
					timeTillNextStepSound = 0;
				}
			}

			if (runnerSpeed >= 18 && GetSelectedRunner().GetComponent<Animation>().IsPlaying("run2"))
			{
				GetSelectedRunner().GetComponent<Animation>().Play("run3");
				timeTillNextStepSound = 0;
			}
			
			// Reaching the goal ends the run before the timer does; both paths lead to EndGame.
			if (Mathf.FloorToInt(score) >= GetRequiredLevelScore(level))
			{
				highscoreFlag.GetComponent<FM_Flag>().ShowParticles();
				highscoreAudioSource.Play();
				EnterState(State.EndGame);
			}
			
			break;
		}
		case State.EndGame:
		{
			// The runner keeps moving at its speed, but no slower than 6, while the camera eases
			// to its stop point.
			Vector3 deltaR = new Vector3(0, 0, Time.deltaTime * Mathf.Max(runnerSpeed, 6));
			GetSelectedRunner().transform.position += deltaR;
			
			mainCamera.transform.localPosition = Vector3.Lerp(mainCamera.transform.localPosition, endGameCameraStopPosition, Time.deltaTime * 0.75f);
			
			// endGameView receives the ray for its own input handling.
			endGameView.Update(cameraRay);
			
			break;
		}
		case State.Shop:
		{
			// Runs every frame so the gold label colour fades back and Escape is checked.
			UpdateShop();
			break;
		}
		}
	}
	
	public void OnApplicationPause(bool pause)
	{
	}
	
	private void UpdateTiles()
	{
		// Removes tiles whose position lies more than 30 units behind the camera.
		for (int i = 0; i < tiles.Count; ++i)
		{
			GameObject tile = tiles[i] as GameObject;
			
			if (tile.transform.localPosition.z + 30 < mainCamera.transform.localPosition.z)
			{
				tiles.Remove(tile);
				Object.Destroy(tile);
			}
		}
		
		// Spawns tiles until the next slot lies beyond camera z plus viewDistance; with the camera
		// at z 0, it spawns until nextTilePosition.z reaches 90.
		while (nextTilePosition.z - 30 < mainCamera.transform.localPosition.z + viewDistance)
		{
			CreateTile(trackTilePrefab);
		}
		
		// Picks the tile whose z is nearest the runner's; the comparison is strict, so a tie keeps
		// the earlier tile in the list.
		float distance = float.MaxValue;
		FM_TrackTile oldActiveTile = activeTile;
		
		for (int i = 0; i < tiles.Count; ++i)
		{
			GameObject tile = tiles[i] as GameObject;
			
			if (Mathf.Abs(tile.transform.localPosition.z - GetSelectedRunner().transform.localPosition.z) < distance)
			{
				activeTile = tile.GetComponent<FM_TrackTile>();
				distance = Mathf.Abs(tile.transform.localPosition.z - GetSelectedRunner().transform.localPosition.z);
			}
		}
		
		// If missed, show correctly
		if (state == State.InGame && oldActiveTile != null && oldActiveTile != activeTile && !answerGiven 
			&& oldActiveTile.GetTileType() != FM_TrackTile.Type.Start)
		{
			// Leaving a tile unanswered counts as a wrong answer, so speed drops and the streak
			// resets before the new tile is set up below.
			OnAnswer(false);
			oldActiveTile.SetTileType(FM_TrackTile.Type.Missed);
			missedAudioSource.Play();
			answerGUIAnimator.SetTrigger("OnNewEquation");
		}
		
		if (state == State.InGame && oldActiveTile != activeTile)
		{
			if (answerGiven)
			{
				nextTileAudioSource.Play();
			}

			// Puts the correct result on the left (0) or on the right (1) at random.
			rightAnswer = Random.Range(0, 2);
			answerGiven = false;
			
			activeTile.SetTileType(FM_TrackTile.Type.Active);

			// Draws a wrong answer between result times factor and result times (1 + factor),
			// capped at 99, and widens the range by 10% on each retry until it differs from the
			// result; for result 20 the first try picks from 5 to 24, and a result of 0 uses 1 for
			// the bounds.
			int wrongAnswer = activeTile.GetResult();
			float factor = 0.25f;
			
			while(wrongAnswer == activeTile.GetResult())
			{
				wrongAnswer = Random.Range(Mathf.Max(0, Mathf.RoundToInt((activeTile.GetResult() > 0 ? activeTile.GetResult() : 1) * factor)), Mathf.Min(99, Mathf.RoundToInt((activeTile.GetResult() > 0 ? activeTile.GetResult() : 1) * (1 + factor))));
				factor *= 1.1f;
			}
			
			int leftAnswerValue = rightAnswer == 0 ? activeTile.GetResult() : wrongAnswer;
			int rightAnswerValue = rightAnswer == 1 ? activeTile.GetResult() : wrongAnswer;
			
			// A hidden panel plays its intro; a panel already shown is told that a new equation
			// has arrived.
			if (answerGUIAnimator.GetCurrentAnimatorStateInfo(0).IsName("Hidden"))
			{
				answerGUIAnimator.Play("Intro");
			}
			else
			{
				answerGUIAnimator.SetTrigger("OnNewEquation");
			}
			
			for (int i = 0; i < answerGUIAnimatorLeftAnswer.Length; ++i)
			{
				answerGUIAnimatorLeftAnswer[i].text = leftAnswerValue.ToString();
			}
			
			for (int i = 0; i < answerGUIAnimatorRightAnswer.Length; ++i)
			{
				answerGUIAnimatorRightAnswer[i].text = rightAnswerValue.ToString();
			}
			
			// The tutorial arrow points at the button that holds the correct result.
			if (isTutorialEnabled)
			{
				tutorial.SetActive(true);
				tutorialArrowLeft.SetActive(rightAnswer == 0);
				tutorialArrowRight.SetActive(rightAnswer == 1);
			}
		}
	}
	
	/// <summary>
	/// Tiles created during a run get an equation at once; outside InGame, the Intro loop gives
	/// equations to tiles ahead of the runner.
	/// </summary>
	private void CreateTile(GameObject iTilePrefab)
	{
		GameObject tile = SharedFunctions.AttachPrefab(root, iTilePrefab);
		tile.transform.localPosition = nextTilePosition;
		tile.transform.localRotation = iTilePrefab.transform.rotation;
		tiles.Add(tile);
		
		nextTilePosition += new Vector3(0, 0, 30);
		
		if (state == State.InGame)
		{
			tile.GetComponent<FM_TrackTile>().UpdateEquation();
			tile.GetComponent<FM_TrackTile>().SetTileType(FM_TrackTile.Type.InActive);
		}
	}
	
	/// <summary>
	/// A correct answer adds 1 to speed and to the streak; a wrong one clears the streak, and the
	/// coins earned are set on the active tile.
	/// </summary>
	void OnAnswer(bool iCorrect)
	{
		if (iCorrect)
		{
			runnerSpeed += 1;
			coinTier += 1;
		}
		else
		{
			// Loses 20% of speed rounded up; 12 drops by 3 to 9, and the clamp below keeps the
			// result at 6 or more.
			runnerSpeed -= Mathf.CeilToInt(runnerSpeed * 0.2f);
			coinTier = 0;
		}
		
		runnerSpeed = Mathf.Max(runnerSpeed, 6.0f);
		
		activeTile.SetCoinNumber(mainController.GiveCoins(coinTier));
	}
	
	/// <summary>
	/// Writes both numbers into digit renderers and resets both buttons to white.
	/// </summary>
	void UpdateAnswerOptions(int iLeftAnswer, int iRightAnswer, Renderer[] iAnswerLeftDigits, Renderer[] iAnswerRightDigits, Renderer iAnswerLeftButton, Renderer iAnswerRightButton)
	{
		SharedFunctions.SplitDigit(iLeftAnswer, iAnswerLeftDigits, true, true);
		SharedFunctions.SplitDigit(iRightAnswer, iAnswerRightDigits, false, true);
		
		Material answerLeftMat = iAnswerLeftButton.GetComponent<Renderer>().material;
		Color normalColor = Color.white;
		
		iAnswerRightButton.GetComponent<Renderer>().material.color = normalColor;
		answerLeftMat.color = normalColor;
	}
	
	/// <summary>
	/// With iSpawnStart, the last tile in the list, which is the farthest one, becomes Start and
	/// the rest become Active; without it, every tile becomes Active.
	/// </summary>
	void EmptyTiles(bool iSpawnStart)
	{
		for (int i = 0; i < tiles.Count; ++i)
		{
			GameObject tile = tiles[i] as GameObject;
			tile.GetComponent<FM_TrackTile>().SetTileType(iSpawnStart ? (i == tiles.Count - 1 ? FM_TrackTile.Type.Start : FM_TrackTile.Type.Active) : FM_TrackTile.Type.Active);
		}
	}
	
	/// <summary>
	/// Ignored after an answer on this tile, after time runs out, or outside InGame, so only one
	/// answer counts per tile.
	/// </summary>
	public void OnAnswerLeft()
	{
		if (!answerGiven && time > 0.0f && state == State.InGame)
		{
			OnAnswer(rightAnswer == 0);
			
			activeTile.SetTileType(rightAnswer == 0 ? FM_TrackTile.Type.Correct : FM_TrackTile.Type.Incorrect);
			answerGiven = true;
			tutorial.SetActive(false);
			
			if (rightAnswer == 0)
			{
				answerGUIAnimator.Play("OnCorrectAnswer");
				rightAnswerAudioSource.Play();
			}
			else
			{
				answerGUIAnimator.Play("OnIncorrectAnswer");
				wrongAnswerAudioSource.Play();
			}
		}
	}
	
	/// <summary>
	/// Mirrors OnAnswerLeft, with the right button correct when rightAnswer is 1.
	/// </summary>
	public void OnAnswerRight()
	{
		if (!answerGiven && time > 0.0f && state == State.InGame)
		{
			OnAnswer(rightAnswer == 1);
			
			activeTile.SetTileType(rightAnswer == 1 ? FM_TrackTile.Type.Correct : FM_TrackTile.Type.Incorrect);
			answerGiven = true;
			tutorial.SetActive(false);

			if (rightAnswer == 1)
			{
				answerGUIAnimator.Play("OnCorrectAnswer");
				rightAnswerAudioSource.Play();
			}
			else
			{
				answerGUIAnimator.Play("OnIncorrectAnswer");
				wrongAnswerAudioSource.Play();
			}
		}
	}

	/// <summary>
	/// Because the previous state is now Shop, EndGame skips its animation and tile reset.
	/// </summary>
	public void OnShop_Close()
	{
		PlayGUIClickSound();
		
		shopGO.SetActive(false);
		shopGUI.SetActive(false);
		EnterState(State.EndGame);
	}
	
	/// <summary>
	/// Wraps around to the first runner after the last one.
	/// </summary>
	public void OnShop_NextRunner()
	{
		PlayGUIClickSound();
		
		shopRunnerID++;
		
		if (shopRunnerID >= runners.Length)
			shopRunnerID = 0;
	}
	
	public void OnShop_PreviousRunner()
	{
		PlayGUIClickSound();
		
		shopRunnerID--;
		
		if (shopRunnerID < 0)
			shopRunnerID = runners.Length - 1;
	}
	
	/// <summary>
	/// An unlocked runner is just selected; a locked one is unlocked and selected when gold covers
	/// its price, charged as price times 100 coins; otherwise the gold label turns red and
	/// UpdateShop fades it back.
	/// </summary>
	public void OnShop_BuySelect()
	{
		if (IsRunnerUnlocked(shopRunnerID))
		{
			PlayGUIClickSound();
			selectedRunnerID = shopRunnerID;
		}
		else if (MainController.GetGoldCollected(mainController.GetCoinsCollected()) >= runners[shopRunnerID].price)
		{
			SetRunnerUnlocked(shopRunnerID, true);
			selectedRunnerID = shopRunnerID;
			mainController.SetCoinsCollected(mainController.GetCoinsCollected() - runners[shopRunnerID].price * 100);
			purchaseSound.Play();
		}
		else
		{
			notEnoughCoinsSound.Play();
			shopGUIGoldOwnedLabel.color = Color.red;
		}
	}

	/// <summary>
	/// Cost comes from GetStartingSpeedCost in gold and is charged as 100 coins per gold;
	/// UpdateShop hides this button once there are 10 upgrades.
	/// </summary>
	public void OnShop_UpgradeStartingSpeed()
	{
		if (MainController.GetGoldCollected(mainController.GetCoinsCollected()) >= GetStartingSpeedCost())
		{
			mainController.SetCoinsCollected(mainController.GetCoinsCollected() - GetStartingSpeedCost() * 100);
			startingSpeed++;
			purchaseSound.Play();
		}
		else
		{
			notEnoughCoinsSound.Play();
			shopGUIGoldOwnedLabel.color = Color.red;
		}
	}
	
	private void UpdateShop()
	{
		for (int i = 0; i < runners.Length; ++i)
		{
			runners[i].runnerSelectGO.SetActive(i == shopRunnerID);
		}
		
		shopGUIGoldOwnedLabel.text = MainController.GetGoldCollected(mainController.GetCoinsCollected()).ToString();
		
		// Fades the red warning colour back toward grey over a few frames.
		shopGUIGoldOwnedLabel.color = Color.Lerp(shopGUIGoldOwnedLabel.color, new Color(0.1882353f, 0.1882353f, 0.1882353f), Time.deltaTime * 1.5f);
		
		// The buy or select button is hidden only when the shown runner is already the selected
		// one; the check mark shows in that case.
		shopGUIBuySelectButton.image.enabled = !(IsRunnerUnlocked(shopRunnerID) && selectedRunnerID == shopRunnerID);
		shopGUIBuySelectButton.transform.parent.GetComponent<Image>().enabled = shopGUIBuySelectButton.image.enabled;
		shopGUIBuySelectButtonLabel.enabled = shopGUIBuySelectButton.image.enabled;
		shopGUIBuySelectButtonLabel.text = !IsRunnerUnlocked(shopRunnerID) ? runners[shopRunnerID].price.ToString() : "SELECT";
		shopGUIBuySelectButtonCoins.SetActive(!IsRunnerUnlocked(shopRunnerID));
		shopGUIBuySelectButtonCheck.SetActive(IsRunnerUnlocked(shopRunnerID) && selectedRunnerID == shopRunnerID);
		
		shopGUITimeLabel.text = runners[shopRunnerID].time.ToString();
		
		// One pip is lit for each purchased upgrade.
		for (int i = 0; i < shopGUIStartingSpeedUpgrades.Length; ++i)
			shopGUIStartingSpeedUpgrades[i].color = (startingSpeed > i ? new Color(0.2627451f, 0.5176471f, 0.5568628f) : new Color(0.19215687f, 0.19215687f, 0.19215687f));
		
		shopGUIStartingSpeedUpgradeButton.gameObject.SetActive(startingSpeed < 10);
		shopGUIStartingSpeedUpgradeButtonLabel.text = GetStartingSpeedCost().ToString();
		
		// Escape closes the shop, and the return skips any remaining work this frame.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			OnShop_Close();
			return;
		}
	}
	
	/// <summary>
	/// The cost grows by 2 per upgrade owned: 2 with none, 20 with 9.
	/// </summary>
	private int GetStartingSpeedCost()
	{
		return Mathf.RoundToInt(((startingSpeed + 1) * 2));
	}
	
	/// <summary>
	/// Counts each locked runner the player can afford, plus one when an upgrade is affordable and
	/// the cap of 10 is not reached.
	/// </summary>
	public override int GetNumberOfNotifications()
	{
		int count = 0;
		
		for (int i = 0; i < runners.Length; ++i)
		{
			if (!IsRunnerUnlocked(i) && MainController.GetGoldCollected(mainController.GetCoinsCollected()) >= runners[i].price)
				count++;
		}
		
		if (MainController.GetGoldCollected(mainController.GetCoinsCollected()) >= GetStartingSpeedCost() && startingSpeed < 10)
			count++;
		
		return count;
	}
	
	/// <summary>
	/// Level defaults to 1 when nothing is stored; the tutorial defaults to on.
	/// </summary>
	void LoadData()
	{
		level = PlayerPrefs.GetInt(GetGameNameShort() + "_Level", 1);
		isTutorialEnabled = PlayerPrefs.GetInt("FM_TutorialEnabled_Arrows", 1) == 1;
		selectedRunnerID = PlayerPrefs.GetInt("FM_SelectedRunner", 0);
		startingSpeed = PlayerPrefs.GetInt("FM_StartingSpeed", 0);
	}
	
	public void SaveData()
	{
		PlayerPrefs.SetInt(GetGameNameShort() + "_Level", level);
		PlayerPrefs.SetInt("FM_TutorialEnabled_Arrows", isTutorialEnabled ? 1 : 0);
		PlayerPrefs.SetInt("FM_SelectedRunner", selectedRunnerID);
		PlayerPrefs.SetInt("FM_StartingSpeed", startingSpeed);
	}
	
	/// <summary>
	/// Goal score for a level: 56 at level 1, 644 at the cap of 99.
	/// </summary>
	private static int GetRequiredLevelScore(int iLevel)
	{
		return 50 + iLevel * 6;
	}
	
	/// <summary>
	/// Bonus is the level divided by 10, rounded up: levels 1 to 10 give 1, level 11 gives 2, level
	/// 0 gives 0.
	/// </summary>
	private static int GetLevelBonusCoins(int iCompletedLevel)
	{
		return Mathf.CeilToInt(iCompletedLevel / 10.0f);
	}
	
	/// <summary>
	/// Both end-game callbacks are forwarded to endGameView unchanged.
	/// </summary>
	public override void OnEndGameOutroComplete()
	{
		endGameView.OnEndGameOutroComplete();
	}
	
	public override void OnEndGameIntroComplete()
	{
		endGameView.OnEndGameIntroComplete();
	}
}
