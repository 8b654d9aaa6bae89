/*
 * Runs the EdgeRunner endless-runner mode through the GameBaseView states Intro, InGame, EndGame
 * and Shop. internalEnterState sets up each state, and internalUpdateState runs the current one
 * every frame. During InGame it pays rising coin bonuses every 75 units, spawns tiles ahead of the
 * player and drops them behind, and enters EndGame at level * 200 units. Level, selected
 * environment and unlocks persist through LoadData and SaveData. The shop spends coins on
 * environments, and ER_Tile and EdgeRunnerEndGame read the chosen one through
 * selectedEnvironmentID.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Audio;

[Serializable]
public class EdgeRunnerView : GameBaseView
{
	// Time managment
	private float time = 0.0f;
	/// <summary>
	/// Returns the seconds of InGame play in this run; the count is reset in Intro and logged on
	/// EndGame.
	/// </summary>
	public float GetTime()
	{
		return time;
	}
	
	public GameObject root; // Used to hold all the different parts prefabs
	/// <summary>
	/// Current level, read from PlayerPrefs with a default of 1 and capped at 99; the target
	/// distance is level * 200.
	/// </summary>
	private int level;

	public int GetLevel()
	{
		return level;
	}

	// Player
	public ER_Player player;
	public Animator playerAnimator;

	// Cameras
	public Transform cameraPosition;
	public Transform cameraLookAt;
	
	// Enviroment
	public GameObject[] background;
	public GameObject clouds;
	public Renderer cloudsAlpha;
	public GameObject startingTilePrefab;
	public GameObject[] tilePrefabs;
	public GameObject destination;
	/// <summary>
	/// Tiles in spawn order, so index 0 is the oldest; UpdateTiles appends new tiles at the end and
	/// removes old ones from the front.
	/// </summary>
	private ArrayList spawnedTiles;
	/// <summary>
	/// The furthest tile spawned so far, which new tiles attach to. Null means no run is set up,
	/// and CreateStartingTile then spawns one.
	/// </summary>
	private ER_Tile lastSpawnedTile;
	
	// Sound
	public AudioSource windAudioSource;
	public AudioSource introAudioSource;
	public AudioSource achievmentAudioSource;
	public AudioSource purchaseSound;
	public AudioSource notEnoughCoinsSound;
	public AudioMixerGroup[] windAudioMixers;
	
	// -------------------------------

	public GameObject silverCoinsCounterGUI;
	public Image silverCoinCounterIcon;
	public Text silverCoinCounterValue;
	/// <summary>
	/// While the last tile is under 250 units ahead of the player, new tiles keep spawning; the
	/// destination marker also appears and fades in within this range.
	/// </summary>
	const float tilesSpawnDistanse = 250;
	/// <summary>
	/// A tile spawned while the previous last tile is under 100 units ahead gets WarmUp at once.
	/// </summary>
	const float tilesPrewarmDistance = 100;
	/// <summary>
	/// The z at which the last coin was paid; the next payout comes at the next multiple of 75
	/// above it.
	/// </summary>
	private float lastCoinDistance = 0;
	/// <summary>
	/// The number of coins paid at the next 75-unit mark; it starts at 1 each run and rises by one
	/// per payout.
	/// </summary>
	private int coinBonus = 1;
	/// <summary>
	/// Limits the finish sound and the EndGame switch to once per run.
	/// </summary>
	private bool achievmentNotified = false;

	// Environments
	public int selectedEnvironmentID = 0;
	/// <summary>
	/// Three environments are stored: index 0 is unlocked from the start, and 1 and 2 are loaded
	/// from PlayerPrefs.
	/// </summary>
	private bool[] isEnvironmentUnlocked;
	/// <summary>
	/// Prices in gold, compared against MainController.GetGoldCollected.
	/// </summary>
	public int[] environmentPrice;

	// GUI
	public GameObject shopGUI;
	public GameObject shopRoot;
	public Text shopGUIGoldOwnedLabel;
	public Button[] shopGUIBuySelectButton;
	public Text[] shopGUIBuySelectButtonLabel;
	public GameObject[] shopGUIBuySelectButtonCoins;
	public GameObject[] shopGUIBuySelectButtonCheck;

	public EdgeRunnerEndGame endGame;
	public OnePlayerGameInGameView inGameView;
	
	/////////////////////////////////////////////////////////////////////
	// Init
	/////////////////////////////////////////////////////////////////////

	protected override void internalInit()
	{
		base.internalInit();

		LoadData();
		spawnedTiles = new ArrayList();
		
		// Init background (cloud animation speed)
		clouds.GetComponent<Animation>()[clouds.GetComponent<Animation>().clip.name].normalizedSpeed = 0.04f;
		
		// Init camera
		mainCamera.transform.localPosition = new Vector3(1.58f, 15.6f, -36.72f);
		mainCamera.transform.rotation = Quaternion.identity;

		// Init sub-views
		endGame.Init(this);
		inGameView.Init(this);
	}

	/////////////////////////////////////////////////////////////////////
	// Show / Hide
	/////////////////////////////////////////////////////////////////////

	protected override void internalShowView()
	{
		base.internalShowView();

		destination.SetActive(true);

		// Force screen rotation
		Screen.orientation = ScreenOrientation.Portrait;

		//init tiles graphics
		for (int i = 0; i < background.Length; i++)
		{
			background[i].SetActive(i == selectedEnvironmentID);
		}
		
		lastCoinDistance = 0;
		
		// Intro resets the player, the tiles, the camera and the timer before play begins.
		EnterState(State.Intro);
	}

	protected override void internalHideView()
	{
		base.internalHideView();

		// GUI
		player.gameObject.SetActive(false);
		shopGUI.SetActive(false);
		shopRoot.SetActive(false);

		destination.SetActive(false);
		
		silverCoinsCounterGUI.SetActive(false);
		
		windAudioSource.Stop();

		endGame.HideView();
		inGameView.HideView();
	}

	/////////////////////////////////////////////////////////////////////
	// Update
	/////////////////////////////////////////////////////////////////////

	protected override void internalUpdate()
	{
		base.internalUpdate();
	}

	protected override void internalLateUpdate()
	{
		// The camera follows cameraPosition, shifted by its parent's position with the parent's z
		// negated.
		mainCamera.transform.localPosition = cameraPosition.localPosition + new Vector3(cameraPosition.parent.localPosition.x, cameraPosition.parent.localPosition.y, -cameraPosition.parent.localPosition.z);
	}

	/////////////////////////////////////////////////////////////////////
	// State
	/////////////////////////////////////////////////////////////////////

	public override string GetGameName()
	{
		return "EdgeRunner";
	}

	public override string GetGameNameShort()
	{
		return "ER";
	}

	protected override void internalEnterState(State iState)
	{
		switch (iState)
		{
		case State.InGame:
			SharedFunctions.LogFlurryEvent("ER_Enter_InGame");
			player.Reset();
			lastCoinDistance = 0;
			coinBonus = 1;
			silverCoinsCounterGUI.SetActive(true);
			silverCoinCounterIcon.fillAmount = 0;
			// Premium players are shown double the bonus, e.g. 2 instead of 1.
			silverCoinCounterValue.text = MainController.IsPremium() ? (coinBonus * 2).ToString() : coinBonus.ToString();

			inGameView.ShowView(GetRequiredLevelScore(level));
			break;
		case State.Intro:
			Time.timeScale = 1;
			windAudioSource.outputAudioMixerGroup = windAudioMixers[selectedEnvironmentID];
			player.transform.localPosition = Vector3.zero;

			//init tiles graphics
			for (int i = 0; i < background.Length; i++)
			{
				background[i].SetActive(i == selectedEnvironmentID);
			}
			
			//starting tile
			CreateStartingTile();
			
			playerAnimator.gameObject.SetActive(true);
			player.gameObject.SetActive(true);
			playerAnimator.gameObject.SetActive(true);
			playerAnimator.Update(0); //handle model swap
			
			// The finish marker sits 3 units past the target: level 2 gives z = 403.
			destination.transform.localPosition = new Vector3(0, 0, GetRequiredLevelScore(level) + 3);
			destination.gameObject.SetActive(false);
			
			//init camera
			mainCamera.transform.localPosition = new Vector3(1.58f, 15.6f, -36.72f);
			mainCamera.transform.rotation = Quaternion.identity;
			
			windAudioSource.Play();
			introAudioSource.Play();

			time = 0;
			achievmentNotified = false;
			break;
		case State.EndGame:
			int roundDistance = Mathf.RoundToInt(player.transform.localPosition.z);
			
			// The completion share is capped at 1: reaching 300 of a 400 target gives 0.75.
			endGame.ShowView(level, Mathf.Min(1, ((float)roundDistance / GetRequiredLevelScore(level))), GetLevelBonusCoins(level));
			
			inGameView.HideView();
			silverCoinsCounterGUI.SetActive(false);

			// When returning from the shop, the results are shown again but progress and cleanup
			// are skipped, since they already ran when the run ended; only the wind, stopped by
			// Shop, is restarted.
			if (GetPreviousState() != State.Shop)
			{
				if (Mathf.RoundToInt(roundDistance) >= GetRequiredLevelScore(level))
				{
					// Reaching the target raises the level by one, up to 99.
					level = Mathf.Min(99, level + 1);
				}

				// A run longer than 150 units turns the tutorial off for later runs.
				if (roundDistance > 150)
				{
					GameBaseView.DisableTutorial(GetGameName());
				}

				SharedFunctions.LogFlurryEvent("ER_Enter_EndGame", "RunDistance", roundDistance.ToString(), "Time", Mathf.RoundToInt(time).ToString());
				// Destroying all tiles and clearing lastSpawnedTile lets the next Intro build a
				// fresh starting tile.
				foreach (ER_Tile t in spawnedTiles)
				{
					UnityEngine.Object.Destroy(t.gameObject);
				}
				spawnedTiles.Clear();
				lastSpawnedTile = null;
				playerAnimator.gameObject.SetActive(false);
				player.GetComponent<Rigidbody>().isKinematic = true;
				player.runAudioSource.volume = 0;
				
				destination.gameObject.SetActive(false);
				
				Time.timeScale = 1;
			} else {
				windAudioSource.Play();
			}
			
			break;
		case State.Shop:
			windAudioSource.Stop();
			shopGUI.SetActive(true);
			shopRoot.SetActive(true);
			endGame.HideView();
			// Calling UpdateShop here fills the shop labels before the first Shop frame.
			UpdateShop();
			SharedFunctions.LogFlurryEvent("ER_EnterShop");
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
			endGame.OnGUI();
			break;
		}
	}
	
	protected override void internalUpdateState()
	{
		// Input
		Ray cameraRay = mainCamera.ScreenPointToRay(Input.mousePosition);
		
		// The environment background scrolls only outside Intro, at normalizedSpeed 0.02.
		background[selectedEnvironmentID].GetComponent<Animation>()[background[selectedEnvironmentID].GetComponent<Animation>().clip.name].normalizedSpeed = state != State.Intro ? 0.02f : 0.0f;
		
		switch (state)
		{
		case State.Intro:
			// Intro ends as soon as the animator leaves "MainMenu_Intro".
			if (!playerAnimator.GetCurrentAnimatorStateInfo(0).IsName("MainMenu_Intro"))
				EnterState(State.InGame);
			break;
		case State.InGame:
			time += Time.deltaTime;

			// Silver coins
			if (Mathf.FloorToInt(player.transform.localPosition.z / 75.0f) >= Mathf.FloorToInt(lastCoinDistance / 75.0f) + 1)
			{
				lastCoinDistance = player.transform.localPosition.z;
				mainController.GiveCoins(coinBonus);
				silverCoinsCounterGUI.GetComponent<Animator>().SetTrigger("GetCoin");
				SharedFunctions.PlayOneShot(inGameView.coinCounterSoundSource, inGameView.coinCounterSounds[UnityEngine.Random.Range(0, inGameView.coinCounterSounds.Length)], 1);
				coinBonus ++;
				silverCoinCounterValue.text = MainController.IsPremium() ? (coinBonus * 2).ToString() : coinBonus.ToString();
			}
			
			// The icon fills with progress toward the next coin: 37.5 units past the last payout
			// gives 0.5.
			silverCoinCounterIcon.fillAmount = (player.transform.localPosition.z - lastCoinDistance) / 75.0f;
			
			// Did we reach the end of level?

			if (!achievmentNotified)
				if (player.transform.localPosition.z >= GetRequiredLevelScore(level))
				{
					achievmentAudioSource.Play();
					achievmentNotified = true;
					EnterState(State.EndGame);
					// Returning here skips the marker and tile updates for the frame in which the
					// state changes.
					return;
				}
			
			// Passes the remaining distance and the target to the in-game view.
			inGameView.Update(Mathf.Max(new float[] { (GetRequiredLevelScore(level) - player.transform.localPosition.z) }), GetRequiredLevelScore(level));


			// Destination marker
			destination.GetComponent<Renderer>().material.mainTextureOffset += new Vector2(Time.deltaTime, 0);
			destination.transform.localPosition = new Vector3(0, player.transform.localPosition.y, destination.transform.localPosition.z);
			// The marker shows only within 250 units of the player.
			destination.gameObject.SetActive(destination.transform.localPosition.z - player.transform.localPosition.z <= tilesSpawnDistanse);
			
			if (destination.gameObject.activeSelf)
				destination.GetComponent<Renderer>().material.color = new Color(endGame.petalColors[selectedEnvironmentID].r,
				                                                                endGame.petalColors[selectedEnvironmentID].g,
				                                                                endGame.petalColors[selectedEnvironmentID].b,
				                                                                Mathf.Clamp(1 - (destination.transform.localPosition.z - player.transform.localPosition.z) / tilesSpawnDistanse, 0, 1));
			
			// Tiles are spawned and removed only in InGame.
			UpdateTiles();
			
			break;
		case State.EndGame:
			endGame.Update(cameraRay);
			break;
		case State.Shop:
			UpdateShop();
			break;
		}
	}

	/////////////////////////////////////////////////////////////////////
	// Events
	/////////////////////////////////////////////////////////////////////

	public void OnApplicationPause(bool pause)
	{
		if (pause)
		{
		}
	}

	/////////////////////////////////////////////////////////////////////
	// Endless runner methods
	/////////////////////////////////////////////////////////////////////

	private void CreateStartingTile()
	{
		//check if has already a starting tile
		if (lastSpawnedTile == null)
		{
			GameObject starting = GameObject.Instantiate(startingTilePrefab, Vector3.zero, startingTilePrefab.transform.rotation) as GameObject;
			lastSpawnedTile = starting.GetComponent<ER_Tile>();
			starting.transform.parent = root.transform;
			starting.transform.localPosition = Vector3.zero;
			spawnedTiles.Add(lastSpawnedTile);
		}
	}

	public void UpdateTiles()
	{
		if (lastSpawnedTile != null)
		{
			if (lastSpawnedTile.transform.localPosition.z - player.transform.localPosition.z < tilesSpawnDistanse)
			{
				// Progress fractions from the last tile's z: the first ramps from 0 to 1 over 0 to
				// 500, and the second from 500 to 1000.
				float first25Percent = Mathf.Clamp(lastSpawnedTile.transform.localPosition.z / 500.0f, 0, 1);
				float next75Percent = Mathf.Clamp((lastSpawnedTile.transform.localPosition.z - 500.0f) / 500.0f, 0, 1);
				
				//random select a tile that the actual one can connect with
				GameObject prefab = tilePrefabs[UnityEngine.Random.Range(0, 3 + (Mathf.RoundToInt(next75Percent * (tilePrefabs.Length - 4))))];
				GameObject element = SharedFunctions.AttachPrefab(root.transform, prefab);
				
				//random select a node in the actual tile that will connect to the new one
				element.transform.localPosition = lastSpawnedTile.GetNextTileNodePosition(UnityEngine.Random.Range(1, 4 + (Mathf.RoundToInt(20 * first25Percent)) - 4));
				element.transform.localRotation = prefab.transform.localRotation;
				element.transform.localPosition = new Vector3(element.transform.localPosition.x, element.transform.localPosition.y, element.transform.localPosition.z);
				
				// Tiles created close to the player are warmed at once, so they start in "Idle".
				if (lastSpawnedTile.transform.localPosition.z - player.transform.localPosition.z < tilesPrewarmDistance)
				{
					lastSpawnedTile = element.GetComponent<ER_Tile>();
					lastSpawnedTile.WarmUp();
				}
				else lastSpawnedTile = element.GetComponent<ER_Tile>();
				
				spawnedTiles.Add(lastSpawnedTile);
			}
		}
		
		//remove tiles
		if (spawnedTiles.Count > 0)
		{
			// At most one tile is removed per frame, once the oldest tile is more than 50 units
			// behind the player.
			if ((spawnedTiles[0] as ER_Tile).transform.localPosition.z + 50.0f < player.transform.localPosition.z)
			{
				ER_Tile oldTile = spawnedTiles[0] as ER_Tile;
				spawnedTiles.Remove(oldTile);
				UnityEngine.Object.Destroy(oldTile.gameObject);
			}
		}
	}

	/////////////////////////////////////////////////////////////////////
	// Data
	/////////////////////////////////////////////////////////////////////

	private void LoadData()
	{
		// The level key is "ER_Level", built from GetGameNameShort().
		level = PlayerPrefs.GetInt(GetGameNameShort() + "_Level", 1);
		selectedEnvironmentID = PlayerPrefs.GetInt("ER_SelectedEnvironmentID", 0);
		isEnvironmentUnlocked = new bool[3];
		isEnvironmentUnlocked[0] = true;
		isEnvironmentUnlocked[1] = PlayerPrefs.GetInt("ER_IsEnvironmentUnlocked_1", 0) == 1;
		isEnvironmentUnlocked[2] = PlayerPrefs.GetInt("ER_IsEnvironmentUnlocked_2", 0) == 1;
	}

	public void SaveData()
	{
		PlayerPrefs.SetInt(GetGameNameShort() + "_Level", level);
		PlayerPrefs.SetInt("ER_SelectedEnvironmentID", selectedEnvironmentID);
		PlayerPrefs.SetInt("ER_IsEnvironmentUnlocked_1", isEnvironmentUnlocked[1] ? 1 : 0);
		PlayerPrefs.SetInt("ER_IsEnvironmentUnlocked_2", isEnvironmentUnlocked[2] ? 1 : 0);
	}

	/////////////////////////////////////////////////////////////////////
	// Shop
	/////////////////////////////////////////////////////////////////////

	public void UpdateShop()
	{
		// Shows gold converted from the coin count.
		shopGUIGoldOwnedLabel.text = MainController.GetGoldCollected(mainController.GetCoinsCollected()).ToString();
		// Fades the label back to dark grey after the red flash set by a failed purchase.
		shopGUIGoldOwnedLabel.color = Color.Lerp(shopGUIGoldOwnedLabel.color, new Color(48.0f / 255.0f, 48.0f / 255.0f, 48.0f / 255.0f), Time.deltaTime * 1.5f);

		for (int i = 0; i < shopGUIBuySelectButton.Length; i++)
		{
			// The buy/select button is hidden for the environment that is both unlocked and
			// selected; a check mark shows there instead.
			shopGUIBuySelectButton[i].image.enabled = !(isEnvironmentUnlocked[i] && selectedEnvironmentID == i);
			shopGUIBuySelectButton[i].transform.parent.GetComponent<Image>().enabled = shopGUIBuySelectButton[i].image.enabled;
			shopGUIBuySelectButtonLabel[i].enabled = shopGUIBuySelectButton[i].image.enabled;
			shopGUIBuySelectButtonLabel[i].text = isEnvironmentUnlocked[i] == false ? environmentPrice[i].ToString() : "SELECT";
			// Some buttons have no coin icon, hence the null check.
			if (shopGUIBuySelectButtonCoins[i] != null)
				shopGUIBuySelectButtonCoins[i].SetActive(isEnvironmentUnlocked[i] == false);
			shopGUIBuySelectButtonCheck[i].SetActive(isEnvironmentUnlocked[i] && selectedEnvironmentID == i);
		}

		if (Input.GetKeyDown(KeyCode.Escape))
		{
			OnShop_Close();
			return;
		}
	}

	public void OnShop_Close()
	{
		PlayGUIClickSound();
		shopRoot.SetActive(false);
		shopGUI.SetActive(false);
		EnterState(State.EndGame);
	}

	/// <summary>
	/// An unlocked environment is simply selected. Otherwise it is bought and selected if enough
	/// gold is owned, or a failure sound plays and the gold label flashes red.
	/// </summary>
	public void OnShop_BuySelect(int iID)
	{
		if (isEnvironmentUnlocked[iID])
		{
			PlayGUIClickSound();
			selectedEnvironmentID = iID;
		}
		else if (MainController.GetGoldCollected(mainController.GetCoinsCollected()) >= environmentPrice[iID])
		{
			isEnvironmentUnlocked[iID] = true;
			selectedEnvironmentID = iID;
			// The check uses gold, but the deduction is taken from the coin count at price * 100.
			mainController.SetCoinsCollected(mainController.GetCoinsCollected() - environmentPrice[iID] * 100);
			purchaseSound.Play();
		}
		else
		{
			notEnoughCoinsSound.Play();
			shopGUIGoldOwnedLabel.color = Color.red;
		}
	}

	/// <summary>
	/// Counts locked environments that the player can already afford; EdgeRunnerEndGame shows this
	/// as its shop item count.
	/// </summary>
	public override int GetNumberOfNotifications()
	{
		int notifications = 0;

		for (int i = 0; i < environmentPrice.Length; i++)
		{
			if (!isEnvironmentUnlocked[i] && MainController.GetGoldCollected(mainController.GetCoinsCollected()) >= environmentPrice[i])
				notifications++;
		}

		return notifications;
	}

	/////////////////////////////////////////////////////////////////////
	// Buttons
	/////////////////////////////////////////////////////////////////////
	
	private static int GetRequiredLevelScore(int iLevel)
	{
		// For example, level 3 needs 600 units.
		return iLevel * 200;
	}
	
	private static int GetLevelBonusCoins(int iCompletedLevel)
	{
		// One bonus coin per started ten levels: levels 1 to 10 give 1, and level 11 gives 2.
		return Mathf.CeilToInt(iCompletedLevel / 10.0f);
	}

	/////////////////////////////////////////////////////////////////////
	// Epilogue
	/////////////////////////////////////////////////////////////////////
	public override void OnEndGameOutroComplete()
	{
		endGame.OnEndGameOutroComplete();
	}

	public override void OnEndGameIntroComplete()
	{
		endGame.OnEndGameIntroComplete();
	}

}
