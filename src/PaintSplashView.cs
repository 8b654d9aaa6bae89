/*
 * Runs a paint-splash round as a state machine on top of the base game view. After showing, it
 * waits in None until the controller's transition ends, then moves through Intro, InGame, EndGame
 * and optionally Shop. During play it splashes live blobs under fingers, counts them, and ends the
 * round when a live bomb is touched, while the cap on the second spawner entry rises with time.
 * The count is reported to a leaderboard at the end, and the shop spends coins to unlock the blob
 * colors that PS_Blob stores.
 */
using UnityEngine;
using UnityEngine.UI;
using GameCenter;

[System.Serializable]
public class PaintSplashView: GameBaseView 
{
	public BallSpawner ballSpawner;
	public FingerManager fingerManager;
	public GameObject background;
	public AudioSource highscoreSoundSource;
	public AudioSource purchaseSound;
	public AudioSource notEnoughCoinsSound;
	
	public GameObject bombShockwavePrefab;
	
	public GameObject shopGUI;
	public Text shopGUIGoldOwnedLabel;
	public Button[] shopGUIBuySelectButton;
	private GameObject[] shopGUIBuySelectButtonCoinsIcon;
	
	private int blobsDestroyed = 0;
	private float time = 0.0f;
	private bool isFirstSplashReported = false;
	
	public GameIntroBaseView gameIntroView;
	public PaintSplashEndGameView gameEndGameView;
	public OnePlayerGameInGameView gameInGameView;
	
	public float GetTime()
	{
		return time;
	}
	
	/// <summary>
	/// Logs the round time, rounded to whole seconds, when the game is quit.
	/// </summary>
	protected override void onGameQuit()
	{
		SharedFunctions.LogFlurryEvent("PS_Exit", "Time", Mathf.RoundToInt(time).ToString());
	}
	
	protected override void internalInit()
	{
		base.internalInit();
		
		ballSpawner.gameObject.SetActive(false);
		fingerManager.gameObject.SetActive(false);
		
		// ballInfo[0] caps the blobs on screen; ballInfo[1] starts at zero and is raised only
		// during InGame.
		ballSpawner.ballInfo[0].maxBalls = SharedFunctions.IsIPAD() ? 8 : 6;
		
		ballSpawner.ballInfo[1].maxBalls = 0;
		
		gameIntroView.Init(this);
		gameEndGameView.Init(this);
		gameInGameView.Init(this);
		// Persisted, so the first-splash event is logged only once across sessions.
		isFirstSplashReported = PlayerPrefs.GetInt("PS_IsFirstSplashReported", 0) == 1;
		
		shopGUIBuySelectButtonCoinsIcon = new GameObject[shopGUIBuySelectButton.Length];
		for(int i = 0; i < shopGUIBuySelectButton.Length; i++)
			shopGUIBuySelectButtonCoinsIcon[i] = shopGUIBuySelectButton[i].transform.Find("CoinsIcon").gameObject;
	}
	
	protected override void internalShowView()
	{
		base.internalShowView();
		
		Color color = new Color(0.2f, 0.2f, 0.2f);
		RenderSettings.ambientGroundColor = color;
		RenderSettings.ambientSkyColor = color;
		RenderSettings.ambientIntensity = 1.0f;
		RenderSettings.fog = false;
		
		Screen.orientation = ScreenOrientation.Portrait;
		
		background.SetActive(true);
		
		DisableTutorial(GetGameName());
		
		// None is left in internalUpdate, which enters Intro once the main controller's transition
		// has ended.
		EnterState(GameBaseView.State.None);
	}
	
	protected override void internalHideView()
	{
		base.internalHideView();
		
		gameIntroView.HideView();
		gameEndGameView.HideView();
		
		background.SetActive(false);
		
		fingerManager.ReleaseAll();
		fingerManager.gameObject.SetActive(false);
		ballSpawner.ClearBalls();
		ballSpawner.gameObject.SetActive(false);
		
		shopGUI.SetActive(false);
		
		gameInGameView.HideView();
	}
	
	protected override void internalUpdate() 
	{
		base.internalUpdate();
		
		if(state == State.None && !mainController.IsInTransition())
			EnterState(State.Intro);
		
		SharedFunctions.SetAlpha(appQuitButtonRenderer, 1.0f);
	}
	
	protected override void internalLateUpdate() 
	{
	}
	
	public override string GetGameName() { return "PaintSplash"; }
	public override string GetGameNameShort() { return "PS"; }
	
	protected override void internalEnterState(State iState)
	{
		switch(iState)
		{
			case State.InGame:
				fingerManager.gameObject.SetActive(true);
				ballSpawner.gameObject.SetActive(true);
				appQuitButton.SetActive(true);
				SharedFunctions.SetAlpha(appQuitButtonRenderer, 0.5f);
				ResetAppQuitButton();
				gameInGameView.ShowView(0.0f);
				SharedFunctions.LogFlurryEvent("PS_Enter_InGame");
				break;
			
			case State.Intro:
				gameIntroView.ShowView();
				// Intro resets the round: the second entry's cap, the time and the score all go to
				// zero.
				ballSpawner.ballInfo[1].maxBalls = 0;
				time = 0.0f;
				blobsDestroyed = 0;
				break;
			
			case State.EndGame:
				// isNewHighscore is true when a stored leaderboard score exists and ReportScore
				// accepts this round's count; a failed report clears it.
				bool isNewHighscore = ((gameCenterWrapper.GetScore("grp.PaintSplash_Highscore_1") == 0) ? false : true);
				
				if(!gameCenterWrapper.ReportScore(blobsDestroyed, "grp.PaintSplash_Highscore_1"))
					isNewHighscore = false;
				
				fingerManager.ReleaseAll();
				fingerManager.gameObject.SetActive(false);
				ballSpawner.gameObject.SetActive(false);
				appQuitButton.SetActive(false);
				
				gameInGameView.HideView();
				gameEndGameView.ShowView(blobsDestroyed, EndGameStarsEarned(), isNewHighscore);
				SharedFunctions.LogFlurryEvent("PS_Enter_EndGame", "BlobsDestroyed", blobsDestroyed.ToString(), "Time", Mathf.RoundToInt(time).ToString());
				break;
			
			case State.Shop:
				shopGUI.SetActive(true);
				gameEndGameView.HideView();
				
				// Button i stands for blob color i; locked colors show black, and the coin icons
				// start hidden.
				for(int i = 0; i < shopGUIBuySelectButton.Length; i++)
				{
					shopGUIBuySelectButtonCoinsIcon[i].SetActive(false);
					shopGUIBuySelectButton[i].GetComponent<Image>().color = (PS_Blob.IsColorUnlocked(i) ? ballSpawner.ballInfo[0].prefab.GetComponent<PS_Blob>().colors[i] : Color.black);
				}
				UpdateShop();
				
				SharedFunctions.LogFlurryEvent("PS_Enter_Shop");
				break;
		}
	}
	
	protected override void internalOnGUI()
	{
		switch(state)
		{
			case State.InGame:
				break;
			
			case State.Intro:
				break;
			
			case State.EndGame:
				gameEndGameView.OnGUI();
				break;
		}
	}
	
	public void OnScore()
	{
		// Only the first splash in InGame is logged; the counter below still rises in any state.
		if(isFirstSplashReported == false && state == State.InGame)
		{
			SharedFunctions.LogFlurryEvent("PS_InGame_OnSplash");
			PlayerPrefs.SetInt("PS_IsFirstSplashReported", 1);
			isFirstSplashReported = true;
		}
		
		blobsDestroyed++;
	}
	
	protected override void internalUpdateState()
	{
		Ray ray = mainCamera.ScreenPointToRay(Input.mousePosition);
		
		switch(state)
		{
			case State.Intro:
				gameIntroView.Update();
				break;
			
			case State.InGame:
				// Round time advances only in InGame; it feeds the bomb force in PS_Bomb and the
				// cap below.
				time += Time.deltaTime;
				
				int activeAppQuitButtonFingerID = ProcessAppQuitButton();
				
				gameInGameView.Update(blobsDestroyed, gameCenterWrapper.GetScore("grp.PaintSplash_Highscore_1"));
				
				for(int i = 0; i < fingerManager.fingersData.Length; i++)
				{
					FingerData fingerData = fingerManager.fingersData[i];
					// A finger acts only if it hits something, holds nothing, and is not the
					// finger pressing the quit button.
					if(fingerData.hits != null && fingerData.attachedGO == null && fingerData.fingerID != activeAppQuitButtonFingerID)
					{
						if(fingerData.hits.tag == "Blob" && fingerData.hits.GetComponent<PS_Blob>().IsAlive())
						{
							OnScore();
							fingerData.hits.GetComponent<PS_Blob>().Splash();
						}
						
						if(fingerData.hits.tag == "Bomb" && fingerData.hits.GetComponent<PS_Bomb>().IsAlive())
						{
							fingerData.hits.GetComponent<PS_Bomb>().Splash();
							Object.Instantiate(bombShockwavePrefab, fingerData.hits.transform.position + new Vector3(0.0f, -0.5f, 0.0f), Quaternion.identity);
							// Touching a live bomb ends the round at once, and the other fingers
							// count no more; the shockwave spawned above can still splash nearby
							// blobs and bombs.
							EnterState(State.EndGame);
							break;
						}
					}
				}
				
				// The cap grows by one per 10 s, with a minimum of 1 and a maximum of 3 (4 when
				// IsIPAD is true): on a phone, 5 s gives 1, 25 s gives 2 and 45 s gives 3.
				ballSpawner.ballInfo[1].maxBalls = Mathf.Max(1, Mathf.Min(SharedFunctions.IsIPAD() ? 4 : 3, Mathf.FloorToInt(time / 10.0f)));
				break;
			
			case State.EndGame:
				gameEndGameView.Update(ray);
				break;
			
			case State.Shop:
				UpdateShop();
				break;
		}
	}
	
	private int EndGameStarsEarned()
	{
		// For example, 150 blobs give 2 stars, and 500 or more give 5.
		if(blobsDestroyed < 50)
			return 0;
		else
		if(blobsDestroyed < 100)
			return 1;
		else
		if(blobsDestroyed < 200)
			return 2;
		else
		if(blobsDestroyed < 300)
			return 3;
		else
		if(blobsDestroyed < 500)
			return 4;
		else
			return 5;
	}
	
	public void UpdateShop()
	{
		shopGUIGoldOwnedLabel.text = MainController.GetGoldCollected(mainController.GetCoinsCollected()).ToString();
		// The label drifts back to white each frame, so the red set by a failed purchase fades
		// out.
		shopGUIGoldOwnedLabel.color = Color.Lerp(shopGUIGoldOwnedLabel.color, Color.white, Time.deltaTime * 1.5f);
		
		for(int i = 0; i < shopGUIBuySelectButton.Length; i++)
		{
			if(PS_Blob.IsColorUnlocked(i))
				shopGUIBuySelectButtonCoinsIcon[i].SetActive(false);
			
			shopGUIBuySelectButton[i].GetComponent<Image>().color = (PS_Blob.IsColorUnlocked(i) ? ballSpawner.ballInfo[0].prefab.GetComponent<PS_Blob>().colors[i] : Color.black);
		}
		
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			OnShop_Close();
			return;
		}
	}
	
	public void OnShop_Close()
	{
		PlayGUIClickSound();
		shopGUI.SetActive(false);
		// Closing the shop returns to the end-of-round screen rather than starting a new round.
		EnterState(State.EndGame);
	}
	
	/// <summary>
	/// Buying takes two taps: the first tap on a locked color shows its coin icon and hides the
	/// others, and the second tap buys the color if GetGoldCollected reports at least 1, taking 100
	/// coins. Tapping an unlocked color only hides the other icons.
	/// </summary>
	public void OnShop_BuySelect(int iID)
	{
		for(int i = 0; i < shopGUIBuySelectButton.Length; i++)
		{
			if(i != iID)
				shopGUIBuySelectButtonCoinsIcon[i].SetActive(false);
		}
		
		if(PS_Blob.IsColorUnlocked(iID))
			return;
		
		if(shopGUIBuySelectButtonCoinsIcon[iID].activeSelf == false)
		{
			shopGUIBuySelectButtonCoinsIcon[iID].SetActive(true);
			PlayGUIClickSound();
		}
		else
		{
			if(MainController.GetGoldCollected(mainController.GetCoinsCollected()) >= 1)
			{
				PS_Blob.SetIsColorUnlocked(iID, true);
				mainController.SetCoinsCollected(mainController.GetCoinsCollected() - 100);
				purchaseSound.Play();
			}
			else
			{
				notEnoughCoinsSound.Play();
				shopGUIGoldOwnedLabel.color = Color.red;
			}
		}
	}
	
	public override int GetNumberOfNotifications()
	{
		// The badge shows the smaller of the locked-color count and the gold, capped at 9; for
		// example, 3 locked colors and 5 gold give 3.
		return Mathf.Min(9, Mathf.Min(ballSpawner.ballInfo[0].prefab.GetComponent<PS_Blob>().GetNotAvailableColors().Count, MainController.GetGoldCollected(mainController.GetCoinsCollected())));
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
