/*
 * Runs the 3D main menu. A single mainMenu object switches between a two-player and a one-player
 * layout through named Animation clips, and each game has a collider that starts a MainController
 * state transition when tapped. Each time the menu appears, internalShowView fills its digit
 * displays, locks, progress bars and notification badges from the other game views, then plays the
 * roll-in clip for the current section. Every frame, internalUpdate chains the roll-in and switch
 * clips into their idle clips and accepts game taps only while the matching idle clip plays and
 * the buy popup is hidden. The isTwoPlayer flag is the state both methods share, and the mode
 * collider toggles it.
 */
using UnityEngine;

[System.Serializable]
public class MainMenuView : BaseView
{
	public GameObject			mainMenu;
	public GameObject			soundButton;
	public GameObject			adFreeButton;
	public Renderer				switchModeButton;
	public Texture2D			soundOnTexture;
	public Texture2D			soundOffTexture;
	public Collider				castleCrushCollider;
	public Collider				pritaVanCollider;
	public Collider				fingerSoccerCollider;
	public Collider				paintSplashCollider;
	public Collider				toyRaceCollider;
	public Collider				mathReactorCollider;
	public Collider				babyEggCollider;
	public Collider				crazyWheelCollider;
	public Collider				edgeRunnerCollider;
	public Collider				toyBomberCollider;
	public Collider				fastMathCollider;
	public Collider				smartApplesCollider;
	public Collider				twinStrikeCollider;
	public Collider				spiderBountyCollider;
	public Collider				gameModeCollider;
	public Renderer[]			pritaVanTimerDigits;
	public GameObject[]			pritaVanStars;
	public Renderer[]			paintSplashColors;
	public PS_Blob				paintSplashBlob;
	public GameObject			babyEggLockEdgeRunner;
	public GameObject			babyEggLockToyBomber;
	public GameObject			babyEggLockSmartApples;
	public GameObject			babyEggLockPaintSplash;
	public GameObject			babyEggLockCrazyWheel;
	public GameObject			babyEggLockMathSprinter;
	public GameObject			babyEggLock;
	public GameObject			babyEggTimer;
	public Renderer[]			babyEggTimerDigits;
	public Renderer				babyEggProgressBar;
	public GameObject			babyEggFrozenNotification;
	public Renderer[]			crazyWheelHighscoreDigits;
	public GameObject			crazyWheelHighscoreRoot;
	public Renderer[]			edgeRunnerHighscoreDigits;
	public GameObject			edgeRunnerHighscoreRoot;
	public Renderer[]			toyBomberHighscoreDigits;
	public GameObject			toyBomberHighscoreRoot;
	public Renderer[]			toyBomberNotificationDigits;
	public GameObject			toyBomberNotificationRoot;
	public Renderer[]			fastMathHighscoreDigits;
	public GameObject			fastMathHighscoreRoot;
	public Renderer[]			fastMathNotificationDigits;
	public GameObject			fastMathNotificationRoot;
	public Renderer[]			edgeRunnerNotificationDigits;
	public GameObject			edgeRunnerNotificationRoot;
	public Renderer[]			paintSplashNotificationDigits;
	public GameObject			paintSplashNotificationRoot;
	public Renderer[]			pritaVanNotificationDigits;
	public GameObject			pritaVanNotificationRoot;
	public Renderer[]			smartApplesNotificationDigits;
	public GameObject			smartApplesNotificationRoot;
	public Renderer[]			smartApplesChangeColorObjects;
	public GameObject[]			smartAppleOutOfEnergyObjects;
	public GameObject			smartApplesCollectiblesRoot;
	public Renderer[]			smartApplesCollectiblesDigits;
	public Renderer[]			twinStrikeHighscoreDigits;
	public GameObject			twinStrikeHighscoreRoot;
	public Renderer[]			twinStrikeNotificationDigits;
	public GameObject			twinStrikeNotificationRoot;
	public Renderer[]			goldDigits;
	public Renderer				goldProgressBar;
	public GameObject			popupBuyGO;
	public LabelViewSkinned		subtitleOne;
	public LabelViewSkinned		subtitleTwo;
	/// <summary>
	/// internalUpdate sets these objects every frame to the opposite of popupBuyGO's active state,
	/// so they disappear while the buy popup is open.
	/// </summary>
	public GameObject[]			hideOnPopupBuy;

	/// <summary>
	/// Selects which menu section is showing. It starts true, so the first show plays the
	/// two-player roll-in. Only the gameModeCollider taps in internalUpdate change it, and hiding
	/// the view doesn't reset it, so the menu reopens in the last section used.
	/// </summary>
	bool						isTwoPlayer = true;
	
	public MainMenuView()
	{
		// keep blank
	}

	public bool IsTwoPlayerSection()
	{
		return isTwoPlayer;
	}
	
	/// <summary>
	/// Matches the sound button icon to the stored sound setting before any click toggles it.
	/// </summary>
	protected override void internalInit()
	{
		UpdateSoundButtonTexture();
		goldProgressBar.material.color = Color.white;
	}
	
	/// <summary>
	/// Rebuilds every display from the other views' current state on each show, so progress made in
	/// a game appears when the player returns to the menu.
	/// </summary>
	protected override void internalShowView()
	{
		mainMenu.SetActive(true);
		// These are global RenderSettings, so the flat grey ambient light and disabled fog stay in
		// force until another view changes them.
		RenderSettings.ambientGroundColor = new Color(0.2f, 0.2f, 0.2f);
		RenderSettings.ambientSkyColor = new Color(0.2f, 0.2f, 0.2f);
		RenderSettings.ambientIntensity = 1;
		RenderSettings.fog = false;
		// The roll-in clip must match isTwoPlayer. internalUpdate hands each roll-in clip only to
		// its own section's idle clip, and taps are accepted only once that idle clip plays.
		if (isTwoPlayer)
		{
			SharedFunctions.SampleAnimation(mainMenu.GetComponent<Animation>(), "rollin", 0);
			mainMenu.GetComponent<Animation>().Play("rollin");
		}
		else
		{
			SharedFunctions.SampleAnimation(mainMenu.GetComponent<Animation>(), "rollinOnePlayer", 0);
			mainMenu.GetComponent<Animation>().Play("rollinOnePlayer");
		}

		// The int cast drops any fractional part of the match time before it is split into digits.
		SharedFunctions.SplitDigit((int)mainController.pritaVanView.GetInitialMatchTime(), pritaVanTimerDigits, true);

		// Coins appear as a gold count plus a silver bar. The bar's texture offset moves half a
		// texture width across 0 to 100 silver, so 50 silver gives 0.5 * 50 / 100 = 0.25.
		SharedFunctions.SplitDigit(MainController.GetGoldCollected(mainController.GetCoinsCollected()), goldDigits);
		goldProgressBar.material.mainTextureOffset = new Vector2(0.5f * MainController.GetSilverCollected(mainController.GetCoinsCollected()) / 100, 0);

		// Star i lights when i is below the best star count, so a best of 2 lights stars 0 and 1.
		for (int i = 0; i < pritaVanStars.Length; i++)
			pritaVanStars[i].SetActive(i < mainController.pritaVanView.GetMaxStarsEarned());

		// Locked colours show as black. Colours are matched to paintSplashBlob.colors by index, so
		// that array must be at least as long as paintSplashColors.
		for (int i = 0; i < paintSplashColors.Length; i++)
			paintSplashColors[i].material.color = PS_Blob.IsColorUnlocked(i) ? paintSplashBlob.colors[i] : Color.black;

		// Each single-player lock shows only on day 1 or earlier, and only while its game is still
		// at level 1 (for Smart Apples and Paint Splash, while its tutorial is still enabled). If
		// any lock shows, babyEggLock is raised. That hides the egg timer and frozen notice here
		// and blocks the egg tap in internalUpdate.
		babyEggLockEdgeRunner.SetActive(mainController.edgeRunnerView.GetLevel() <= 1 && BabyEggView.GetCurrentDay() <= 1);
		babyEggLockToyBomber.SetActive(mainController.toyBomberView.GetLevel() <= 1 && BabyEggView.GetCurrentDay() <= 1);
		babyEggLockSmartApples.SetActive(GameBaseView.IsTutorialEnabled("SA_Recharge") && BabyEggView.GetCurrentDay() <= 1);
		babyEggLockPaintSplash.SetActive(GameBaseView.IsTutorialEnabled("PaintSplash") && BabyEggView.GetCurrentDay() <= 1);
		babyEggLockCrazyWheel.SetActive(mainController.crazyWheelView.GetLevel() <= 1 && BabyEggView.GetCurrentDay() <= 1);
		babyEggLockMathSprinter.SetActive(mainController.fastMathView.GetLevel() <= 1 && BabyEggView.GetCurrentDay() <= 1);
		babyEggLock.SetActive(babyEggLockEdgeRunner.activeSelf || babyEggLockToyBomber.activeSelf || babyEggLockSmartApples.activeSelf || babyEggLockPaintSplash.activeSelf || babyEggLockCrazyWheel.activeSelf || babyEggLockMathSprinter.activeSelf);
		babyEggTimer.SetActive(!babyEggLock.activeSelf && !BabyEggView.IsHatched());
		SharedFunctions.SplitDigit(BabyEggView.GetCurrentDay(), babyEggTimerDigits);
		// The offset is negative, so this bar scrolls the opposite way to the gold bar. A day
		// progress of 0.5 gives an offset of -0.25.
		babyEggProgressBar.material.mainTextureOffset = new Vector2(-.5f * BabyEggView.GetDayProgress(), 0);
		babyEggFrozenNotification.SetActive(BabyEggView.GetHeatDuration() <= 0 && !babyEggLock.activeSelf && !BabyEggView.IsHatched());

		// Highscore badges appear only once a game's level passes 1. The digits are written even
		// while hidden, so they are current when the badge appears.
		crazyWheelHighscoreRoot.SetActive(mainController.crazyWheelView.GetLevel() > 1);
		edgeRunnerHighscoreRoot.SetActive(mainController.edgeRunnerView.GetLevel() > 1);
		toyBomberHighscoreRoot.SetActive(mainController.toyBomberView.GetLevel() > 1);
		fastMathHighscoreRoot.SetActive(mainController.fastMathView.GetLevel() > 1);
		twinStrikeHighscoreRoot.SetActive(mainController.twinStrikeView.GetLevel() > 1);
		SharedFunctions.SplitDigit(mainController.crazyWheelView.GetLevel(), crazyWheelHighscoreDigits, true);
		SharedFunctions.SplitDigit(mainController.edgeRunnerView.GetLevel(), edgeRunnerHighscoreDigits, true);
		SharedFunctions.SplitDigit(mainController.toyBomberView.GetLevel(), toyBomberHighscoreDigits, true);
		SharedFunctions.SplitDigit(mainController.fastMathView.GetLevel(), fastMathHighscoreDigits, true);
		SharedFunctions.SplitDigit(mainController.twinStrikeView.GetLevel(), twinStrikeHighscoreDigits, true);

		// Toy Bomber's count comes from its toy shop subview rather than from the game view
		// itself.
		toyBomberNotificationRoot.SetActive(mainController.toyBomberView.toyShopView.GetNumberOfNotifications() > 0);
		fastMathNotificationRoot.SetActive(mainController.fastMathView.GetNumberOfNotifications() > 0);
		smartApplesNotificationRoot.SetActive(mainController.smartApplesView.GetNumberOfNotifications() > 0);
		edgeRunnerNotificationRoot.SetActive(mainController.edgeRunnerView.GetNumberOfNotifications() > 0);
		paintSplashNotificationRoot.SetActive(mainController.paintSplashView.GetNumberOfNotifications() > 0);
		pritaVanNotificationRoot.SetActive(mainController.pritaVanView.GetNumberOfNotifications() > 0);
		twinStrikeNotificationRoot.SetActive(mainController.twinStrikeView.GetNumberOfNotifications() > 0);
		// Counts are capped at 9, so 12 pending notifications show as 9.
		SharedFunctions.SplitDigit(Mathf.Min(9, mainController.toyBomberView.toyShopView.GetNumberOfNotifications()), toyBomberNotificationDigits, true);
		SharedFunctions.SplitDigit(Mathf.Min(9, mainController.fastMathView.GetNumberOfNotifications()), fastMathNotificationDigits, true);
		SharedFunctions.SplitDigit(Mathf.Min(9, mainController.smartApplesView.GetNumberOfNotifications()), smartApplesNotificationDigits, true);
		SharedFunctions.SplitDigit(Mathf.Min(9, mainController.edgeRunnerView.GetNumberOfNotifications()), edgeRunnerNotificationDigits, true);
		SharedFunctions.SplitDigit(Mathf.Min(9, mainController.paintSplashView.GetNumberOfNotifications()), paintSplashNotificationDigits, true);
		SharedFunctions.SplitDigit(Mathf.Min(9, mainController.pritaVanView.GetNumberOfNotifications()), pritaVanNotificationDigits, true);
		SharedFunctions.SplitDigit(Mathf.Min(9, mainController.twinStrikeView.GetNumberOfNotifications()), twinStrikeNotificationDigits, true);

		// The root hides at zero. The count is capped at 9999, so it never needs more than four
		// digits.
		int lCollectibleCoins = mainController.smartApplesView.GetCollectibleCoins();
		smartApplesCollectiblesRoot.SetActive(lCollectibleCoins > 0);
		SharedFunctions.SplitDigit(Mathf.Min(9999, lCollectibleCoins), smartApplesCollectiblesDigits);

		// The buy popup always starts closed when the menu opens.
		popupBuyGO.SetActive(false);
		
		adFreeButton.SetActive(false);

		// Resets the Smart Apples tint to the base colour that internalUpdate pulses from while
		// energy is at or below zero. This clears any pulse colour left over from the last visit.
		foreach (Renderer lRenderer in smartApplesChangeColorObjects)
			lRenderer.material.color = new Color32(235, 100, 80, 255);

		// These objects show only while Smart Apples energy is at or below zero.
		foreach (GameObject lCube in smartAppleOutOfEnergyObjects)
			lCube.SetActive(mainController.smartApplesView.availableEnergy <= 0);

		// Forces portrait orientation each time the menu shows.
		Screen.orientation = ScreenOrientation.Portrait;
	}
	
	protected override void internalHideView()
	{
		mainMenu.SetActive(false);
		popupBuyGO.SetActive(false);
	}
	
	/// <summary>
	/// The ray is built once from the mouse position and reused by every hit test below.
	/// </summary>
	protected override void internalUpdate()
	{
		Ray ray = mainCamera.ScreenPointToRay(Input.mousePosition);

		// Scrolls the mode button texture left by half a texture width per second. The offset
		// grows for as long as the menu stays open.
		switchModeButton.GetComponent<Renderer>().material.mainTextureOffset += new Vector2(-Time.deltaTime * .5f, 0);

		// While energy is at or below zero, the tint swings between the base colour and a second
		// colour. (sin(5t) + 1) / 2 runs from 0 to 1, completing a cycle about every 2π / 5 ≈ 1.26
		// seconds.
		if (mainController.smartApplesView.availableEnergy <= 0)
			foreach (Renderer lRenderer in smartApplesChangeColorObjects)
				lRenderer.material.color = Color.Lerp(new Color32(235, 100, 80, 255), new Color(0.27450980392156865f, 0, 0.0784313725490196f), (Mathf.Sin(Time.time * 5) + 1) / 2);

		adFreeButton.SetActive(false);

		// On this Escape path, data is saved before the application quits.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			mainController.SaveData();
			Application.Quit();
		}

		foreach (GameObject lGO in hideOnPopupBuy)
			lGO.SetActive(!popupBuyGO.activeSelf);

		// Each of these four checks hands a finished transition clip to its section's idle clip,
		// and normalizedTime >= 1 means the clip has reached its end. Roll-in and
		// SwitchToTwoPlayer lead to idle, and the one-player clips lead to OnePlayerIdle. The tap
		// blocks below test for exactly those idle clips, so taps are ignored while any transition
		// plays.
		if (mainMenu.GetComponent<Animation>().IsPlaying("rollin") && (mainMenu.GetComponent<Animation>()["rollin"].normalizedTime >= 1))
			mainMenu.GetComponent<Animation>().Play("idle");

		if (mainMenu.GetComponent<Animation>().IsPlaying("rollinOnePlayer") && (mainMenu.GetComponent<Animation>()["rollinOnePlayer"].normalizedTime >= 1))
			mainMenu.GetComponent<Animation>().Play("OnePlayerIdle");

		if (mainMenu.GetComponent<Animation>().IsPlaying("SwitchToOnePlayer") && (mainMenu.GetComponent<Animation>()["SwitchToOnePlayer"].normalizedTime >= 1))
			mainMenu.GetComponent<Animation>().Play("OnePlayerIdle");

		if (mainMenu.GetComponent<Animation>().IsPlaying("SwitchToTwoPlayer") && (mainMenu.GetComponent<Animation>()["SwitchToTwoPlayer"].normalizedTime >= 1))
			mainMenu.GetComponent<Animation>().Play("idle");

		// Two-player taps count only while idle plays and the popup is closed. Each hit logs an
		// analytics event, plays the click sound and asks MainController to enter that game's
		// state.
		if (isTwoPlayer && Input.GetMouseButtonDown(0) && !popupBuyGO.activeSelf && mainMenu.GetComponent<Animation>().IsPlaying("idle"))
		{
			RaycastHit hit;
			if (castleCrushCollider.Raycast(ray, out hit, float.MaxValue))
			{
				SharedFunctions.LogFlurryEvent("MainMenu_CastleCrushClick");
				
				PlayGUIClickSound();
				mainController.TransitionToState(MainController.State.CastleCrush);
				return;
			}
			if (pritaVanCollider.Raycast(ray, out hit, float.MaxValue))
			{
				SharedFunctions.LogFlurryEvent("MainMenu_PritaVanClick");
				
				PlayGUIClickSound();
				mainController.TransitionToState(MainController.State.PritaVan);
				return;
			}
			if (fingerSoccerCollider.Raycast(ray, out hit, float.MaxValue))
			{
				SharedFunctions.LogFlurryEvent("MainMenu_FingerSoccerClick");
				
				PlayGUIClickSound();
				mainController.TransitionToState(MainController.State.FingerSoccer);
			}
			if (twinStrikeCollider.Raycast(ray, out hit, float.MaxValue))
			{
				SharedFunctions.LogFlurryEvent("MainMenu_TwinStrikeClick");
				
				PlayGUIClickSound();
				mainController.TransitionToState(MainController.State.TwinStrike);
			}
			if (spiderBountyCollider.Raycast(ray, out hit, float.MaxValue))
			{
				SharedFunctions.LogFlurryEvent("MainMenu_SpiderBountyClick");
				
				PlayGUIClickSound();
				mainController.TransitionToState(MainController.State.SpiderBounty);
			}
			if (toyRaceCollider.Raycast(ray, out hit, float.MaxValue))
			{
				SharedFunctions.LogFlurryEvent("MainMenu_ToyRaceClick");
				
				PlayGUIClickSound();
				mainController.TransitionToState(MainController.State.ToyRace);
			}
			if (mathReactorCollider.Raycast(ray, out hit, float.MaxValue))
			{
				SharedFunctions.LogFlurryEvent("MainMenu_MathReactorClick");
				
				PlayGUIClickSound();
				mainController.TransitionToState(MainController.State.MathReactor);
			}
			
			// Starts the switch clip and flips isTwoPlayer at once. Animation.Play replaces idle,
			// so neither tap block runs again until the switch clip ends and OnePlayerIdle starts.
			if (gameModeCollider.Raycast(ray, out hit, float.MaxValue))
			{
				SharedFunctions.LogFlurryEvent("MainMenu_OnePlayerClick");
				
				PlayGUIClickSound();
				mainMenu.GetComponent<Animation>().Play("SwitchToOnePlayer");
				isTwoPlayer = false;
			}
		}

		// Mirrors the two-player block but requires OnePlayerIdle to be playing.
		if (!isTwoPlayer && Input.GetMouseButtonDown(0) && !popupBuyGO.activeSelf && mainMenu.GetComponent<Animation>().IsPlaying("OnePlayerIdle"))
		{
			RaycastHit hit;
			if (crazyWheelCollider.Raycast(ray, out hit, float.MaxValue))
			{
				SharedFunctions.LogFlurryEvent("MainMenu_CrazyWheelClick");
				
				PlayGUIClickSound();
				mainController.TransitionToState(MainController.State.CrazyWheel);
				return;
			}
			if (edgeRunnerCollider.Raycast(ray, out hit, float.MaxValue))
			{
				SharedFunctions.LogFlurryEvent("MainMenu_EdgeRunnerClick");
				
				PlayGUIClickSound();
				mainController.TransitionToState(MainController.State.EdgeRunner);
				return;
			}
			if (toyBomberCollider.Raycast(ray, out hit, float.MaxValue))
			{
				SharedFunctions.LogFlurryEvent("MainMenu_ToyBomberClick");
				
				PlayGUIClickSound();
				mainController.TransitionToState(MainController.State.ToyBomber);
				return;
			}
			if (fastMathCollider.Raycast(ray, out hit, float.MaxValue))
			{
				SharedFunctions.LogFlurryEvent("MainMenu_FastMathClick");
				
				PlayGUIClickSound();
				mainController.TransitionToState(MainController.State.FastMath);
				return;
			}
			if (smartApplesCollider.Raycast(ray, out hit, float.MaxValue))
			{
				SharedFunctions.LogFlurryEvent("MainMenu_SmartApplesClick");
				
				PlayGUIClickSound();
				mainController.TransitionToState(MainController.State.SmartApples);
				return;
			}
			if (paintSplashCollider.Raycast(ray, out hit, float.MaxValue))
			{
				SharedFunctions.LogFlurryEvent("MainMenu_PaintSplashClick");
				
				PlayGUIClickSound();
				mainController.TransitionToState(MainController.State.PaintSplash);
			}
			// The egg can't be entered while babyEggLock, set in internalShowView from the
			// single-player locks, is showing.
			if (babyEggCollider.Raycast(ray, out hit, float.MaxValue) && !babyEggLock.activeSelf)
			{
				SharedFunctions.LogFlurryEvent("MainMenu_BabyEggClick");
				
				PlayGUIClickSound();
				mainController.TransitionToState(MainController.State.BabyEgg);
			}

			// Plays SwitchToTwoPlayer, which the clip checks above hand back to idle when it ends.
			if (gameModeCollider.Raycast(ray, out hit, float.MaxValue))
			{
				SharedFunctions.LogFlurryEvent("MainMenu_TwoPlayerClick");
				
				PlayGUIClickSound();
				mainMenu.GetComponent<Animation>().Play("SwitchToTwoPlayer");
				isTwoPlayer = true;
			}
		}
		
		// The sound button is hit-tested against its renderer's world bounds rather than a
		// collider. It sits outside the section blocks, so it responds in either mode, during
		// transitions and with the popup open.
		if (Input.GetMouseButtonDown(0) && soundButton.GetComponent<Renderer>().bounds.IntersectRay(ray))
		{
			SharedFunctions.LogFlurryEvent("MainMenu_SoundsClick");
			// Flips the stored setting first, so the icon refresh reads the new value.
			ApplicationSettings.SetSoundsEnabled(!ApplicationSettings.IsSoundsEnabled());
			UpdateSoundButtonTexture();
			PlayGUIClickSound();
			return;
		}

		// activeSelf is checked before the bounds, so a hidden button takes no clicks.
		if (Input.GetMouseButtonDown(0) && adFreeButton.activeSelf && adFreeButton.GetComponent<Renderer>().bounds.IntersectRay(ray))
		{
			SharedFunctions.LogFlurryEvent("MainMenu_AdFreeClick");
			popupBuyGO.SetActive(true);
			PlayGUIClickSound();
			return;
		}

		if (Input.GetKeyDown(KeyCode.Escape))
		{
			Application.Quit();
		}
	}
	
	/// <summary>
	/// Chooses the icon from the current stored setting. It is called after init and after each
	/// toggle.
	/// </summary>
	private void UpdateSoundButtonTexture()
	{
		soundButton.GetComponent<Renderer>().material.mainTexture = ApplicationSettings.IsSoundsEnabled() ? soundOnTexture : soundOffTexture;
	}

	/// <summary>
	/// Draws the subtitles through mainCamera, and skips them while the buy popup is open.
	/// </summary>
	protected override void internalOnGUI()
	{
		base.internalOnGUI();

		if (!popupBuyGO.activeSelf)
		{
			subtitleOne.OnGUI(mainCamera, "1 Player Games");
			subtitleTwo.OnGUI(mainCamera, "2 Player Games");
		}
	}

	/// <summary>
	/// Closes the popup and hides the ad-free button. The product ID isn't read.
	/// </summary>
	public void OnPurchaseSuccessful(string iProductID)
	{
		popupBuyGO.SetActive(false);
		adFreeButton.SetActive(false);
	}
}
