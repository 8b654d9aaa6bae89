/// <summary>
/// Runs the front-end menu as a state machine driven once per frame by Update. Each frame it casts
/// a ray from the GUI camera through the mouse position, tests it against button bounds, and moves
/// between states when clicks land or when menu animations reach set normalized times. Choosing a
/// game plays its "Unfold" animation, Play plays "LoadingUnfold" and then "LoadingIdle" before the
/// level loads, and closing plays "Collapse" before returning to MainMenu. EnterState sets what
/// each state shows, and each menu icon press is stored in PlayerPrefs and reported as achievement
/// progress.
/// </summary>
public class ApplicationMainController : UnityEngine.MonoBehaviour
{
	/// <summary>
	/// Seconds the loading countdown starts from; on non-Android platforms with ads on, the level
	/// loads only once it runs out.
	/// </summary>
	const float kLoadingIdle = 7;
		
	enum State
	{
		MainMenu,
		GameMenu,
		LoadingMenu,
		Purchasing,
		Purchased,
		OptionsMenu
	};
	
	[System.Serializable()]
	public class GameInfo
	{
		public string name;
		public string animationName;
		public string levelName;
		public UnityEngine.Renderer selectionButton;
		public UnityEngine.GameObject tutorial;
	}

	public UnityEngine.GameObject mainMenu;
	public UnityEngine.GameObject processing;
	public UnityEngine.GameObject adsRemoved;
	public UnityEngine.Renderer soundButton;
	public UnityEngine.Texture2D soundOnTexture;
	public UnityEngine.Texture2D soundOffTexture;
	public UnityEngine.Renderer vibrateButton;
	public UnityEngine.Texture2D vibrateOnTexture;
	public UnityEngine.Texture2D vibrateOffTexture;
	public UnityEngine.Renderer facebookButton;
	public UnityEngine.Renderer moreGamesButton;
	public UnityEngine.Renderer optionsButton;
	public UnityEngine.Renderer restorePurchasesButton;
	public UnityEngine.Collider playGameMenuButtonCollider;
	public UnityEngine.Renderer playGameMenuButton;
	public UnityEngine.Renderer getProGameMenuButton;
	public UnityEngine.Renderer closeGameMenuButton;
	public UnityEngine.Renderer loadingMenuButton;
	public UnityEngine.Renderer[] loadingMenuDots;
	public GameInfo[] gamesInfo;
	public UnityEngine.AudioClip uiClickSound;
	public UnityEngine.Camera guiCamera;
	
	State state;
	/// <summary>
	/// Stays -1 until a game is clicked. GameMenu, LoadingMenu and CloseGameMenu index gamesInfo
	/// with it, so those paths need a valid selection.
	/// </summary>
	int selectedGame = -1;
	/// <summary>
	/// Countdown in seconds; EnterState(LoadingMenu) resets it and Update subtracts the frame time
	/// while loading.
	/// </summary>
	float loadingIdle = 0;
	AdWrapper adWrapper;
	StoreKitWrapper storeWrapper;
	GameCenterWrapper gameCenterWrapper;
	
	/// <summary>
	/// Sets only visibility and animation for the state being entered, then records it. Game menu
	/// buttons are not shown here; Update enables them once the game's Unfold animation is partly
	/// played.
	/// </summary>
	void EnterState(State iNewState)
	{
		switch (iNewState)
		{
		case State.MainMenu:
			HideGameMenu();
			HideLoadingMenu();
			SharedFunctions.SetRenderingEnabled(processing, false);
			SharedFunctions.SetRenderingEnabled(adsRemoved, false);
			processing.active = false;
			adsRemoved.active = false;
			break;
		case State.GameMenu:
			HideLoadingMenu();
			break;
		case State.Purchasing:
			SharedFunctions.SetRenderingEnabled(processing, true);
			processing.active = true;
			break;
		case State.Purchased:
			SharedFunctions.SetRenderingEnabled(processing, false);
			SharedFunctions.SetRenderingEnabled(adsRemoved, true);
			processing.active = false;
			adsRemoved.active = true;
			adsRemoved.animation.Play();	
			break;
		case State.LoadingMenu:
			playGameMenuButton.enabled = false;
			getProGameMenuButton.enabled = false;
			closeGameMenuButton.enabled = false;
			loadingMenuButton.enabled = true;

			foreach(UnityEngine.Renderer dot in loadingMenuDots)
			{
				dot.enabled = true;
			}

			// The countdown restarts on every entry into loading, so the full 7 seconds includes
			// the LoadingUnfold time.
			loadingIdle = kLoadingIdle;
			
			break;
		case State.OptionsMenu:

			// Opening options hides the restore-purchases button and clears the game menu, loading
			// and purchase overlays, then plays the opening animation.
			restorePurchasesButton.enabled = false;
			
			HideGameMenu();
			HideLoadingMenu();
			SharedFunctions.SetRenderingEnabled(processing, false);
			SharedFunctions.SetRenderingEnabled(adsRemoved, false);
			processing.active = false;
			adsRemoved.active = false;
			mainMenu.animation.Play("OptionsOpen");
			break;

		}
		
		state = iNewState;
	}
	
	void OnEnable()
	{
		EtceteraAndroidManager.alertButtonClickedEvent += alertButtonClickedEvent;
	}
	
	void OnDisable()
	{
		EtceteraAndroidManager.alertButtonClickedEvent -= alertButtonClickedEvent;
	}
	
	/// <summary>
	/// The wrappers are found by type anywhere in the scene. The store wrapper's object is active
	/// only when ads are on, and MainMenu is entered last so every overlay starts hidden.
	/// </summary>
	void Start ()
	{
		adWrapper = (AdWrapper)UnityEngine.Object.FindObjectOfType(typeof(AdWrapper));
		storeWrapper = (StoreKitWrapper)UnityEngine.Object.FindObjectOfType(typeof(StoreKitWrapper));
		gameCenterWrapper = (GameCenterWrapper)UnityEngine.Object.FindObjectOfType(typeof(GameCenterWrapper));
		
		if (IsAdsEnabled())
			StartCoroutine(adWrapper.InitBanners());
		
		storeWrapper.gameObject.active = IsAdsEnabled();

		EnterState(State.MainMenu);
	}

	void Update()
	{
		// One ray per frame, reused by every button hit test below.
		UnityEngine.Ray ray = guiCamera.ScreenPointToRay(UnityEngine.Input.mousePosition);

		// Each UI root is re-sorted every frame against the y span between the camera's far and
		// near clip planes; a camera at y 10 with near 0.3 and far 20 gives -10 to 9.7.
		RenderQueue.SortByY(mainMenu,
		                    guiCamera.transform.position.y - guiCamera.farClipPlane,
		                    guiCamera.transform.position.y - guiCamera.nearClipPlane);
		RenderQueue.SortByY(processing,
		                    guiCamera.transform.position.y - guiCamera.farClipPlane,
		                    guiCamera.transform.position.y - guiCamera.nearClipPlane);
		RenderQueue.SortByY(adsRemoved,
		                    guiCamera.transform.position.y - guiCamera.farClipPlane,
		                    guiCamera.transform.position.y - guiCamera.nearClipPlane);

		
		foreach(GameInfo gameInfo in gamesInfo)
		{
			if (gameInfo.tutorial != null)
			{
				RenderQueue.SortByY(gameInfo.tutorial,
									guiCamera.transform.position.y - guiCamera.farClipPlane,
									guiCamera.transform.position.y - guiCamera.nearClipPlane);
			}
		}
		
		// CloseGameMenu only starts the Collapse animation and leaves state as GameMenu, so the
		// same Escape press never also reaches the MainMenu check below. The quit alert's answer
		// arrives in alertButtonClickedEvent.
		if (state == State.GameMenu && UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.Escape))
		{
			CloseGameMenu();
		}

		if (state == State.MainMenu && UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.Escape))
		{
			EtceteraAndroid.showAlert("Leave the game", "Are you sure?", "Leave", "Stay");
		}
		
		soundButton.material.mainTexture = ApplicationSettings.IsSoundsEnabled() ? soundOnTexture : soundOffTexture;
		vibrateButton.material.mainTexture = ApplicationSettings.IsVibrationEnabled() ? vibrateOnTexture : vibrateOffTexture;
		if (state == State.GameMenu || state == State.MainMenu)
		{
			// Cosine of four times the elapsed time, clamped to 0..1, pulses the blend. It rests
			// at 0 for half of each cycle of about 1.57 seconds.
			moreGamesButton.material.SetFloat("_BlendValue", UnityEngine.Mathf.Clamp(UnityEngine.Mathf.Cos(UnityEngine.Time.realtimeSinceStartup * 4), 0, 1));
		}
		
		// The purchased overlay is forced visible every frame until its clip has played through
		// once; then the options menu opens.
		if (state == State.Purchased)
		{
			SharedFunctions.SetRenderingEnabled(adsRemoved, true);
			adsRemoved.active = true;
			if (adsRemoved.animation[adsRemoved.animation.clip.name].normalizedTime >= 1)
			{
				EnterState(State.OptionsMenu);
			}
		}

		if (state == State.GameMenu)
		{
			// Once Unfold is past 40%, the close button appears. The play button appears only if
			// the game has a level name, and a tutorial that is not already animating starts its
			// "start" clip.
			if (mainMenu.animation[gamesInfo[selectedGame].animationName+"Unfold"].normalizedTime > 0.4)
			{
				playGameMenuButton.enabled = gamesInfo[selectedGame].levelName.Length > 0;
				closeGameMenuButton.enabled = true;

				if (gamesInfo[selectedGame].tutorial != null &&
					 !gamesInfo[selectedGame].tutorial.animation.IsPlaying("start") &&
					 !gamesInfo[selectedGame].tutorial.animation.IsPlaying("idle"))
				{
					SharedFunctions.SetRenderingEnabled(gamesInfo[selectedGame].tutorial, true);
					gamesInfo[selectedGame].tutorial.animation.Play("start");
				}
			}

			// When "start" has finished, the tutorial switches to its looping "idle" clip, which
			// the Play click check below waits for.
			if (gamesInfo[selectedGame].tutorial != null && gamesInfo[selectedGame].tutorial.animation["start"].normalizedTime >= 1 && !gamesInfo[selectedGame].tutorial.animation.IsPlaying("idle"))
			{
				gamesInfo[selectedGame].tutorial.animation.Play("idle");
			}

			// A finished Collapse returns to the main menu, and the early return stops this
			// frame's click from being handled under the old state.
			if (mainMenu.animation[gamesInfo[selectedGame].animationName+"Collapse"].normalizedTime >= 1)
			{
				EnterState(State.MainMenu);
				return;
			}
		}

		if (state == State.LoadingMenu)
		{
			loadingIdle -= UnityEngine.Time.deltaTime;
			
			if (mainMenu.animation.IsPlaying(gamesInfo[selectedGame].animationName + "LoadingIdle"))
			{
				// Loading waits for LoadingIdle to be playing, then loads at once on Android, when
				// ads are off, or when the countdown is spent. IsAdsEnabled returns true, so on
				// other platforms the level loads 7 seconds after Play was pressed.
				if (IsAdsEnabled() == false || loadingIdle <= 0 || UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android)
				{
					UnityEngine.Application.LoadLevel(gamesInfo[selectedGame].levelName);
					if (adWrapper != null)
						adWrapper.HideBanner(AdWrapper.AdType.Bottom);
				}
			}
			
			// LoadingIdle is started only after LoadingUnfold has fully played, which in turn lets
			// the load check above pass.
			if (mainMenu.animation[gamesInfo[selectedGame].animationName+"LoadingUnfold"].normalizedTime >= 1)
			{
				if (mainMenu.animation.IsPlaying(gamesInfo[selectedGame].animationName + "LoadingIdle") == false)
				{
					mainMenu.animation.Play(gamesInfo[selectedGame].animationName + "LoadingIdle");
				}
			}
		}

		// Each handled click returns so that later hit tests in this frame cannot act on the same
		// click.
		if ((state == State.GameMenu || state == State.MainMenu) && facebookButton.bounds.IntersectRay(ray) && UnityEngine.Input.GetMouseButtonDown(0))
		{
			SetMainMenuIconPressed("Facebook", true);
			SharedFunctions.PlayOneShot(base.audio, uiClickSound);
			SharedFunctions.LogFlurryEvent("Facebook_Click");
			UnityEngine.Application.OpenURL("http://www.facebook.com/examplegamesapp");
			return;
		}

		if (state == State.MainMenu && optionsButton.bounds.IntersectRay(ray) && UnityEngine.Input.GetMouseButtonDown(0))
		{
			SetMainMenuIconPressed("Options", true);
			SharedFunctions.PlayOneShot(base.audio, uiClickSound);
			EnterState(State.OptionsMenu);
			return;
		}

		if (state == State.GameMenu && optionsButton.bounds.IntersectRay(ray) && UnityEngine.Input.GetMouseButtonDown(0))
		{
			SharedFunctions.PlayOneShot(base.audio, uiClickSound);
			CloseGameMenu();
			return;
		}

		// This handler does not return, so the same click is still tested below, for example
		// against the game selection buttons.
		if ((state == State.GameMenu || state == State.MainMenu) && moreGamesButton.bounds.IntersectRay(ray) && UnityEngine.Input.GetMouseButtonDown(0))
		{
			SetMainMenuIconPressed("MoreGames", true);
			SharedFunctions.PlayOneShot(base.audio, uiClickSound);
			SharedFunctions.LogFlurryEvent("MoreGames_Click");
			adWrapper.ShowMoreGames();
		}

		// When the closing animation has finished, all menu animations are stopped and the main
		// menu state is restored.
		if (state == State.OptionsMenu && mainMenu.animation["OptionsClose"].normalizedTime >= 1)
		{
			mainMenu.animation.Stop();
			EnterState(State.MainMenu);
		}
		
		// While options are open, a click on sound or vibration toggles that setting, and any
		// other click plays the closing animation. Clicks during the close are ignored.
		if (state == State.OptionsMenu && UnityEngine.Input.GetMouseButtonDown(0) && mainMenu.animation.IsPlaying("OptionsClose") == false)
		{
			if (soundButton.bounds.IntersectRay(ray))
			{
				SetMainMenuIconPressed("Sounds", true);
				ApplicationSettings.SetSoundsEnabled(!ApplicationSettings.IsSoundsEnabled());
				SharedFunctions.PlayOneShot(base.audio, uiClickSound);
				return;
			}
			else if (vibrateButton.bounds.IntersectRay(ray))
			{
				SetMainMenuIconPressed("Vibration", true);
				ApplicationSettings.SetVibrationEnabled(!ApplicationSettings.IsVibrationEnabled());
				// Called right after the setting is flipped, as immediate feedback for the new
				// value.
				SharedFunctions.Vibrate();
				SharedFunctions.PlayOneShot(base.audio, uiClickSound);
				return;
			}
			else
			{
				mainMenu.animation.Play("OptionsClose");	
			}
		}

		if (state == State.MainMenu && UnityEngine.Input.GetMouseButtonDown(0))
		{
			// The first game whose selection button the ray hits is chosen. Its index becomes the
			// "Game_i" icon name used for achievement progress.
			for(int i = 0; i < gamesInfo.Length; ++i)
			{
				if (gamesInfo[i].selectionButton.bounds.IntersectRay(ray))
				{
					SetMainMenuIconPressed("Game_" + i, true);
					SharedFunctions.PlayOneShot(base.audio, uiClickSound);
					EnterState(State.GameMenu);
					mainMenu.animation.Play(gamesInfo[i].animationName+"Unfold");
					// Assigned after EnterState but before any read, because the return below ends
					// this frame's Update.
					selectedGame = i;
					
					if (adWrapper != null && IsAdsEnabled())
						adWrapper.ShowBanner(AdWrapper.AdType.Bottom);
					return;
				}	
			}
		}

		if (state == State.GameMenu && UnityEngine.Input.GetMouseButtonDown(0))
		{
			// This hit test uses the close button's collider bounds, not its renderer bounds.
			if (closeGameMenuButton.collider.bounds.IntersectRay(ray))
			{
				SharedFunctions.PlayOneShot(base.audio, uiClickSound);
				CloseGameMenu();
				return;
			}
			// Play only responds once the tutorial, where the game has one, is idling. Both scores
			// are reset before the new match loads.
			if ((playGameMenuButton.bounds.IntersectRay(ray) ||
			     playGameMenuButtonCollider.bounds.IntersectRay(ray)) &&
				(gamesInfo[selectedGame].tutorial == null || gamesInfo[selectedGame].tutorial.animation.IsPlaying("idle")))
			{
				SharedFunctions.PlayOneShot(base.audio, uiClickSound);
				// Loading starts only if the play button is shown and the game has a level name.
				// The store link is checked separately and depends only on the get-pro button
				// being enabled.
				if(playGameMenuButton.enabled && gamesInfo[selectedGame].levelName.Length > 0)
				{
					UnityEngine.PlayerPrefs.SetInt("RedPlayerScore", 0);
					UnityEngine.PlayerPrefs.SetInt("BluePlayerScore", 0);

					EnterState(State.LoadingMenu);
					mainMenu.animation.Play(gamesInfo[selectedGame].animationName+"LoadingUnfold");
				}
				if(getProGameMenuButton.enabled)
				{
					UnityEngine.Application.OpenURL("https://itunes.apple.com/app/idYOUR_APP_ID");
				}
				return;
			}
		}
	}

	/// <summary>
	/// Ignores repeat calls while Collapse is already playing, so the animation is not restarted.
	/// State stays GameMenu until Update sees Collapse finish.
	/// </summary>
	void CloseGameMenu()
	{
		if (mainMenu.animation.IsPlaying(gamesInfo[selectedGame].animationName+"Collapse"))
		{
			return;
		}
		
		mainMenu.animation.Play(gamesInfo[selectedGame].animationName+"Collapse");
		HideGameMenu();
		
		if (adWrapper != null)
			adWrapper.HideBanner(AdWrapper.AdType.Bottom);
	}

	/// <summary>
	/// Stops and hides the tutorial of every game, not only the selected one, so no tutorial stays
	/// visible after any state change that calls this.
	/// </summary>
	void HideGameMenu()
	{
		playGameMenuButton.enabled = false;
		getProGameMenuButton.enabled = false;
		closeGameMenuButton.enabled = false;

		foreach(GameInfo gameInfo in gamesInfo)
		{
			if (gameInfo.tutorial != null)
			{
				gameInfo.tutorial.animation.Stop();
				SharedFunctions.SetRenderingEnabled(gameInfo.tutorial, false);
			}
		}
	}

	void HideLoadingMenu()
	{
		loadingMenuButton.enabled = false;

		foreach(UnityEngine.Renderer dot in loadingMenuDots)
		{
			dot.enabled = false;	
		}	
	}

	/// <summary>
	/// Returns true, so every ad branch in this class runs.
	/// </summary>
	public static bool IsAdsEnabled()
	{
		return true;
	}

	static int GetCoins()
	{
		// A player with no stored value starts with 20 coins.
		return UnityEngine.PlayerPrefs.GetInt("Coins", 20);
	}

	static void SetCoins(int iCoins)
	{
		UnityEngine.PlayerPrefs.SetInt("Coins", iCoins);
	}

	static int GetMainMenuIconPressed(string iIconName)
	{
		return UnityEngine.PlayerPrefs.GetInt("MainMenuIconPressed_" + iIconName, 0);
	}

	/// <summary>
	/// Stores the pressed flag, then, unless the achievement is already complete, sums the 0/1
	/// flags of the listed icons and reports them as a percentage.
	/// </summary>
	void SetMainMenuIconPressed(string iIconName, bool iValue)
	{
		UnityEngine.PlayerPrefs.SetInt("MainMenuIconPressed_" + iIconName, iValue ? 1 : 0);

		if (gameCenterWrapper.IsAchievmentCompleted("grp.Curiosity"))
			return;

		float progress = GetMainMenuIconPressed("Game_0") +
						GetMainMenuIconPressed("Game_1") +
						GetMainMenuIconPressed("Game_2") +
						GetMainMenuIconPressed("Vibration") +
						GetMainMenuIconPressed("Sounds") +
						GetMainMenuIconPressed("MoreGames") +
						GetMainMenuIconPressed("Facebook") +
						GetMainMenuIconPressed("Options");
		
		// progress is a float, so the division keeps fractions; three pressed icons give 3 / 7 *
		// 100, about 42.86.
		progress = progress / 7 * 100;
		
		gameCenterWrapper.ReportAchievmentProgress("grp.Curiosity", progress);
	}
	
	/// <summary>
	/// Answers the quit alert raised on Escape in the main menu; every other button title,
	/// including those of other alerts, is ignored.
	/// </summary>
	void alertButtonClickedEvent (string positiveButton)
	{
		UnityEngine.Debug.Log("alertButtonClickedEvent: " + positiveButton);
		if (positiveButton == "Leave")
		{
			UnityEngine.Application.Quit();
		}
	}
}
