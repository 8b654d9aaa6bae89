/*
 * Runs one game mode as a set of states. When the view is shown, it sets lighting, fog and
 * landscape orientation and starts the flight. Each frame it moves the camera with the player,
 * drives the in-game view, feeds the player's raw score to the world generator and fades in a
 * marker near the level goal. On entering the end game it scores the flight, advances the level on
 * success and hands over to the end-game view; that view's GUI and the shop's GUI are drawn from
 * here. The level is read from player preferences at init.
 */
using UnityEngine;

[System.Serializable]
public class ToyBomberView : GameBaseView
{
	/**
	 * Data
	 */
	[System.Serializable]
	public class ToyBomberUnlockable
	{
		public string name;
		public int price;

		public GameObject endGameBanner;
		public GameObject endGameToy;
	};

	/**
	 * References
	 */
	public GameObject gameCameraRoot;
	public Transform gameCameraLookAt;
	public Transform gameCameraFov;
	public Light directionalLight;
	public ToyBomberUnlockable[] unlockables;
	/// <summary>
	/// Seconds spent flying: reset when the Intro state is entered and accumulated only in InGame.
	/// </summary>
	float time;
	const float kBuildingsRenderDistance = 350;

	/**
	 * Class References
	 */
	public ToyBomberInGameView inGameView;
	public ToyBomberEndGame endGameView;
	public ToyBomberToyShopView toyShopView;
	public WorldGenerator worldGenerator;
	public TB_Player player;

	public Renderer approachingLevelEndFX;
	public AudioSource approachingLevelEndFXAudio;

	/**
	 * Variables
	 */
	Vector3 lastCameraRootPosition;
	/// <summary>
	/// Current level, from 1 up to 99; the score the level requires is this value times 500.
	/// </summary>
	int level;

	public float GetTime() { return time; }
	public int GetLevel() { return level; }

	protected override void internalInit()
	{
		base.internalInit();

		LoadData();

		inGameView.Init(this);
		endGameView.Init(this);
		toyShopView.Init(this);

		worldGenerator = Object.FindObjectOfType(typeof(WorldGenerator)) as WorldGenerator;
	}

	protected override void internalShowView()
	{
		base.internalShowView();

		Color ambientColor = new Color(0.89411765f, 0.89411765f, 0.89411765f);
		RenderSettings.ambientGroundColor = ambientColor;
		RenderSettings.ambientSkyColor = ambientColor;
		RenderSettings.ambientIntensity = 1;
		RenderSettings.fogColor = new Color( 0.76862746f, 0.89411765f, 1);
		RenderSettings.fogDensity = 0.005f;
		RenderSettings.fog = true;
		RenderSettings.fogMode = FogMode.ExponentialSquared;
		Screen.orientation = ScreenOrientation.LandscapeLeft;

		directionalLight.gameObject.SetActive(true);

		EnterState(State.InGame);
	}

	protected override void internalHideView()
	{
		base.internalHideView();

		// Plays the camera's idle clip and samples it at time zero, so the camera pose is reset at
		// once when the view is hidden.
		gameCameraRoot.GetComponent<Animation>().Play("idle");
		SharedFunctions.SampleAnimation(gameCameraRoot.GetComponent<Animation>(), "idle", 0);

		worldGenerator.isSpawning = false;
		worldGenerator.Clear();

		approachingLevelEndFX.gameObject.SetActive(false);

		player.gameObject.SetActive(false);
		directionalLight.gameObject.SetActive(false);

		inGameView.HideView();
		endGameView.HideView();
		toyShopView.HideView();
	}

	protected override void internalUpdate()
	{
		base.internalUpdate();

		// A fresh view leaves None only once the main controller is not in a transition; Intro is
		// then passed straight on to InGame.
		if (state == State.None && !mainController.IsInTransition())
		{
			EnterState(State.Intro);
		}
		
		if (state == State.Intro)
		{
			EnterState(State.InGame);
		}
	}

	protected override void internalLateUpdate()
	{
		if (state != State.EndGame)
		{
			// Outside the end game the camera root follows only the player's z, staying at x and y
			// zero; the last such position is kept so the camera holds still during the end game.
			gameCameraRoot.transform.position = lastCameraRootPosition = new Vector3(0, 0, this.player.transform.position.z);
		}
		else
		{
			gameCameraRoot.transform.position = lastCameraRootPosition;
		}

		// The field of view is read from the local x position of gameCameraFov rather than from a
		// fixed number.
		mainCamera.fieldOfView = gameCameraFov.localPosition.x;
		mainCamera.transform.LookAt(gameCameraLookAt);

		switch (state)
		{
			case State.InGame:
				this.inGameView.LateUpdate();
				break;
				
			case State.Intro:
				break;
				
			case State.EndGame:
				break;
				
			case State.Shop:
				break;
		}
	}

	public override string GetGameName ()
	{
		return "ToyBomber";
	}
	
	public override string GetGameNameShort ()
	{
		return "TB";
	}

	protected override void internalEnterState(State iState)
	{
		switch (iState)
		{
			case State.InGame:
				gameCameraRoot.GetComponent<Animation>().Play ("idle");
				SharedFunctions.SampleAnimation(gameCameraRoot.GetComponent<Animation>(), "idle", 0);

				mainCamera.transform.localPosition = Vector3.zero;
				mainCamera.fieldOfView = gameCameraFov.localPosition.x;
				mainCamera.transform.LookAt(gameCameraLookAt);

				player.gameObject.SetActive(true);

				player.Reset();
				player.Disable();

				// Spawning is switched on and the world generator fills the view at once, starting
				// from score zero.
				worldGenerator.isSpawning = true;
				worldGenerator.WarmUp ();

				gameCameraRoot.GetComponent<Animation>().Play ("idle");

				this.inGameView.ShowView(GetRequiredLevelScore(level));

				SharedFunctions.LogFlurryEvent("TB_Enter_InGame");
				break;
				
			case State.Intro:
				this.time = 0;
				break;
				
			case State.EndGame:
				// The score is rounded to whole meters for the success check and the logged
				// distance: at level 2 the goal is 1000, so a score of 999.6 rounds to 1000 and
				// passes.
				int distanceBeatenInMeters = Mathf.RoundToInt(player.GetScore());

				// This runs before the level is advanced, so the view gets the level just flown,
				// its progress ratio capped at 1 (a score of 750 on level 2 gives 750/1000 = 0.75)
				// and that level's bonus.
				this.endGameView.ShowView(this.level, Mathf.Min(1, this.player.GetScore() / GetRequiredLevelScore(this.level)), GetLevelBonusCoins(this.level));

				this.approachingLevelEndFX.gameObject.SetActive(false);
				this.approachingLevelEndFXAudio.Stop();
				this.inGameView.propelerAudio.Stop();

				if (distanceBeatenInMeters < GetRequiredLevelScore(this.level))
				{
					player.Disable();
				}

				this.inGameView.HideView();
				this.worldGenerator.isSpawning = false;

				if (distanceBeatenInMeters >= GetRequiredLevelScore(this.level))
				{
					// A passed level moves up by one but never above 99; the new value is held in
					// memory and is written to preferences only by SaveData.
					this.level = Mathf.Min(99, this.level + 1);
				}

				gameCameraRoot.GetComponent<Animation>().Play ("endGame");

				SharedFunctions.LogFlurryEvent(
					"TB_Enter_EndGame", 
					"FlightDistance", distanceBeatenInMeters.ToString(),
					"Time", Mathf.RoundToInt(this.time).ToString()
					);

				// Tutorial mode is turned off after any finished flight, whether it passed or
				// failed.
				ToyBomberSettings.SetTutorialEnabled(false);
				break;

			case State.Shop:
				toyShopView.ShowView();
				break;
		}
	}

	protected override void internalOnGUI()
	{
		switch (state)
		{
			case State.InGame:
				break;

			case State.Intro:
				break;

			case State.EndGame:
				this.endGameView.OnGUI();
				return;

			case State.Shop:
				toyShopView.OnGUI();
				return;
		}
	}

	protected override void internalUpdateState()
	{
		// The ray under the pointer is built every frame but is used only by the end-game view.
		Ray cameraRay = mainCamera.ScreenPointToRay(Input.mousePosition);

		switch (state)
		{
			case State.InGame:
				time += Time.deltaTime;
				// The goal marker shows over the last 250 meters before the required score, except
				// in tutorial mode: at level 3 the goal is 1500, so the marker appears from 1250.
				this.approachingLevelEndFX.gameObject.SetActive(player.GetScore() >= GetRequiredLevelScore(level) - 250 && !ToyBomberSettings.IsTutorialEnabled());
				

				if (this.approachingLevelEndFX.gameObject.activeSelf)
				{
					this.approachingLevelEndFX.transform.localPosition = this.player.transform.localPosition;
					approachingLevelEndFX.material.mainTextureOffset -= new Vector2(Time.deltaTime / 8.0f, Time.deltaTime / 4.0f);

					// The fade rises linearly across that span: a score of 1375 at level 3 gives
					// (1375 - 1250) / 250 = 0.5, which is used both as the marker's alpha and as
					// the sound volume.
					float fadeValue = player.GetScore() - (GetRequiredLevelScore(level) - 250);
					fadeValue /= 250;

					SharedFunctions.SetAlpha(this.approachingLevelEndFX, fadeValue);

					if (!this.approachingLevelEndFXAudio.isPlaying)
					{
						this.approachingLevelEndFXAudio.Play();
					}

					this.approachingLevelEndFXAudio.volume = fadeValue;
				}

				inGameView.Update();
				// World generation is driven by the raw score, not by the value used for the level
				// goal.
				worldGenerator.UpdateWorld(Mathf.RoundToInt(player.GetRawScore ()));
				break;
				
			case State.Intro:
				break;
				
			case State.EndGame:
				this.endGameView.Update(cameraRay);
				break;
				
			case State.Shop:
				this.toyShopView.Update();
				break;
		}
	}
	
	public void OnApplicationPause (bool pause)
	{
	}

	public override int GetNumberOfNotifications ()
	{
		return toyShopView.GetNumberOfNotifications();
	}

	void LoadData ()
	{
		// The level is stored under the short game name plus _Level and defaults to 1 when nothing
		// is saved.
		this.level = PlayerPrefs.GetInt (GetGameNameShort () + "_Level", 1);
	}

	public void SaveData()
	{
		PlayerPrefs.SetInt (GetGameNameShort () + "_Level", this.level);
	}

	public static int GetRequiredLevelScore (int iLevel)
	{
		// Level 1 needs 500 and level 99 needs 49500.
		return iLevel * 500;
	}

	static int GetLevelBonusCoins (int iCompletedLevel)
	{
		// One coin for each started block of ten levels: levels 1 to 10 give 1 and level 11 gives
		// 2.
		return Mathf.CeilToInt (iCompletedLevel / 10.0f);
	}

	public override void OnEndGameOutroComplete ()
	{
		endGameView.OnEndGameOutroComplete ();
	}

	public override void OnEndGameIntroComplete ()
	{
		endGameView.OnEndGameIntroComplete ();
	}
}
