/*
 * Runs the twin-ship arcade mini-game inside the shared view framework. Two ships slide along one
 * horizontal line toward each other while input is held, merge when they meet, fire on timers and
 * face enemies that ride named animated paths, until both ships die or the score reaches the level
 * target. The base class drives everything through the internal* overrides: the view shows in
 * State.None, internalUpdate switches to InGame once the controller's transition ends, and
 * internalUpdateState ticks the current state each frame. usedPaths is shared by DeployEnemy,
 * DestroyEnemy and Reset so that each path holds at most one enemy. Upgrade levels and the current
 * level live in PlayerPrefs; LoadData runs during init.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// Public fields are scene references set in the inspector. The private fields hold per-run state
/// that Reset and the state entry code reinitialise.
/// </summary>
[Serializable]
public class TwinStrikeView : GameBaseView
{
	// Twin Spaceship variables.
	public Light						mainLight					= null;
	public GameObject					guiRoot						= null;
	public TS_TwinSpaceship				twinSpaceshipTop			= null;
	public TS_TwinSpaceship				twinSpaceshipBottom			= null;
	public GameObject					twinSpaceshipMergeFX		= null;
	public GameObject					basicBulletPrefab			= null;
	public GameObject					doubleBulletPrefab			= null;
	/// <summary>
	/// Every bullet instantiated by the firing code is added to this list.
	/// </summary>
	private ArrayList 					twinSpaceshipBullets		= null;
	/// <summary>
	/// Limit on each ship's local x, which is clamped to [-4.3, 4.3]. Reset places Top at +4.3 and
	/// Bottom at -4.3.
	/// </summary>
	private const float 				kMaxTwinSpaceshipMovementDistance = 4.3f;
	/// <summary>
	/// Offset per second used to build the lerp target in UpdateTwinSpaceship; the actual movement
	/// also depends on the lerp factor.
	/// </summary>
	private const float					kTwinSpaceshipMovementSpeed = 6f;
	/// <summary>
	/// Recomputed from input every frame. Holding input moves Top toward -x and Bottom toward +x,
	/// so holding both brings the ships together.
	/// </summary>
	private bool						twinSpaceshipTopIsMoving	= false;
	private bool						twinSpaceshipBottomIsMoving	= false;
	
	// Enemies
	public	string						tutorialPathName			= "Path7";
	/// <summary>
	/// Index 6 serves both as the tutorial enemy and as the fallback in GetEnemyToDeploy, so this
	/// array needs at least seven entries.
	/// </summary>
	public TS_EnemySpawnInfo[]			enemySpawnInfo				= null;
	public Transform					enemiesNode					= null;
	/// <summary>
	/// Names of the paths that currently carry an enemy. Its Count is the number of live enemies
	/// compared against the spawn cap.
	/// </summary>
	private	ArrayList 					usedPaths					= null;
	/// <summary>
	/// Looked up by asset name in GetEnemyPath, so path names in TS_BaseEnemy.availablePaths must
	/// match these names.
	/// </summary>
	public	TS_EnemyPath[]				pathPrefab					= null;
	
	// Background
	public GameObject					backgroundLargeObjects		= null;
	public GameObject					backgroundPlanet			= null;
	public GameObject					backgroundBackground		= null;
	/// <summary>
	/// One texture covers each block of ten levels, and the last one is reused above that range.
	/// </summary>
	public Texture2D[]					backgroundTextures			= null;
	
	// Audio
	public AudioSource					backgroundAudioSource		= null;
	/// <summary>
	/// For each shot, one source is chosen at random from the array.
	/// </summary>
	public AudioSource[]				spaceshipShotAudioSource	= null;
	public AudioSource[]				twinShotAudioSource			= null;
	public AudioSource					spaceshipTurbineAudioSource	= null;
	public AudioSource					twinTurbineAudiosSource		= null;
	public AudioSource					spaceshipDestroyAudioSource	= null;
	public AudioSource					purchaseSound				= null;
	public AudioSource					notEnoughCoinsSound			= null;
	
	// GUI
	public Text							inGameScoreLabel			= null;
	public Image						inGameScoreProgress			= null;
	
	public GameObject					guiTutorial					= null;
	/// <summary>
	/// Shown on entering InGame or Intro and hidden on entering EndGame.
	/// </summary>
	public GameObject[]					inGameGUI					= null;

	public GameObject					guiShop						= null;
	public GameObject					guiShopSpaceship			= null;
	public ParticleSystem				guiShopUpgradeSpaceshipFX	= null;
	public Text							guiShopGoldOwnedLabel		= null;
	/// <summary>
	/// Pip i of each row is lit when that upgrade's level is greater than i.
	/// </summary>
	public Image[]						guiShopHealthUpgrades		= null;
	public Image[]						guiShopRateOfFireUpgrades	= null;
	public Image[]						guiShopBulletSpeedUpgrades	= null;
	public Image[]						guiShopBulletDamageUpgrades	= null;
	public Image[]						guiShopTwinBonusUpgrades	= null;
	public GameObject					guiShopHealthButton			= null;
	public GameObject					guiShopRateOfFireButton		= null;
	public GameObject					guiShopBulletSpeedButton	= null;
	public GameObject					guiShopBulletDamageButton	= null;
	public GameObject					guiShopTwinBonusButton		= null;
	public Text							guiShopHealthButtonLabel	= null;
	public Text							guiShopRateOfFireButtonLabel= null;
	public Text							guiShopBulletSpeedButtonLabel	= null;
	public Text							guiShopBulletDamageButtonLabel	= null;
	public Text							guiShopTwinBonusButtonLabel	= null;
	
	// Effects
	public GameObject					takeHealthFXPrefab			= null;


	// Game variables
	private int							healthUpgrade				= 0;
	private int							rateOfFireUpgrade			= 0;
	private int							bulletSpeedUpgrade			= 0;
	private int							bulletDamageUpgrade			= 0;
	private int							twinBonusUpgrade			= 0;
	/// <summary>
	/// Seconds spent in InGame. It is reset on entering that state and used only for analytics
	/// events.
	/// </summary>
	private float						time						= 0;
	/// <summary>
	/// Grows by 1 per second in InGame, plus whatever GiveScore adds. It is compared with level*100
	/// to end the round.
	/// </summary>
	private float						score						= 0;
	/// <summary>
	/// Lags behind score so that the label and progress bar animate toward the real value.
	/// </summary>
	private float						scoreToDisplay				= 0;
	/// <summary>
	/// Loaded with a default of 1 and capped at 99 when advancing.
	/// </summary>
	private int							level						= 0;
	
	// EndGame variables.
	public TwinStrikeEndGameView		gameEndGameView				= null;
	
	
	public int GetLevel()	{
		return this.level;
	}
	public int GetHealthUpgrade()	{
		return this.healthUpgrade;
	}
	public int GetRateOfFireUpgrade()	{
		return this.rateOfFireUpgrade;
	}
	public int GetBulletSpeedUpgrade()	{
		return this.bulletSpeedUpgrade;
	}
	public int GetBulletDamageUpgrade()	{
		return this.bulletDamageUpgrade;
	}
	public int GetTwinBonusUpgrade()	{
		return this.twinBonusUpgrade;
	}
	
	/// <summary>
	/// Logs the in-game seconds, rounded to an integer, when the player quits the game.
	/// </summary>
	protected override void onGameQuit()	{
		SharedFunctions.LogFlurryEvent("TS_Exit", "Time", Mathf.RoundToInt(this.time).ToString());
	}
	
	/// <summary>
	/// One-time setup that runs before the view is shown.
	/// </summary>
	protected override void internalInit()	{
		base.internalInit();

		// Create objects.
		this.usedPaths			= new ArrayList();
		this.twinSpaceshipBullets= new ArrayList();
		
		// Each background Idle clip plays at 1/60 of its normal speed, which makes the scenery
		// scroll slowly.
		this.backgroundBackground.GetComponent<Animation>()["Idle"].normalizedSpeed = 1f/60f;
		this.backgroundLargeObjects.GetComponent<Animation>()["Idle"].normalizedSpeed = 1f/60f;
		this.backgroundPlanet.GetComponent<Animation>()["Idle"].normalizedSpeed = 1f/60f;
		
		this.gameEndGameView.Init(this);
		
		// Endgame texts are displayed above all the other objects.
		foreach (Renderer renderer in this.gameEndGameView.endGame.GetComponentsInChildren<Renderer>(true))	{
			// Raising renderQueue by 3000 draws these renderers later than the rest of the scene,
			// so the end-game texts appear on top. Reading .material gives each renderer its own
			// material instance.
			renderer.material.renderQueue += 3000;
		}
		this.gameEndGameView.winnerFX.GetComponent<Renderer>().material.renderQueue += 3000;
		
		// Load the game data.
		this.LoadData();
		
		
		// Init all the children components.
		this.guiShopSpaceship.transform.Find("SpaceshipRotate").GetComponent<Animation>()["Idle"].normalizedSpeed = 0.15f;
	}

	/// <summary>
	/// Makes the scene visible, resets the run and then waits in State.None. internalUpdate starts
	/// play only after the controller's transition finishes.
	/// </summary>
	protected override void internalShowView()	{
		base.internalShowView();

		// Activate stuff.
		this.mainLight.gameObject.SetActive(true);
		this.guiRoot.SetActive(true);
		this.twinSpaceshipTop.gameObject.SetActive(true);
		this.twinSpaceshipBottom.gameObject.SetActive(true);
		this.backgroundLargeObjects.SetActive(true);
		this.backgroundPlanet.SetActive(true);
		this.backgroundBackground.SetActive(true);
		
		// Play music.
		this.backgroundAudioSource.Play();

		// Reset game variables.
		this.Reset();
		
		// Check Tutorial
		if (GameBaseView.IsTutorialEnabled(this.GetGameName()))	{
			this.guiTutorial.SetActive(true);
		}
		
		// Lock screen orientation.
		Screen.orientation = ScreenOrientation.Landscape;
		
		if (SharedFunctions.IsIPAD())	{
			// On iPad the camera is moved to a different local position, presumably to suit the
			// screen aspect; the code only sets the position.
			this.mainCamera.transform.localPosition = new Vector3(0, 40, 5.6f);
		}
		
		// Add ambient light
		Color ambientColor = new Color(0.2f, 0.2f, 0.2f);
		RenderSettings.ambientGroundColor = ambientColor;
		RenderSettings.ambientSkyColor = ambientColor;
		RenderSettings.ambientIntensity = 1.0f;
		RenderSettings.fog = false;
		
		this.EnterState(State.None);
	}
	
	/// <summary>
	/// Deactivates everything that internalShowView turned on and stops all looping audio.
	/// </summary>
	protected override void internalHideView()	{
		base.internalHideView();

		// Hide all objects.
		this.mainLight.gameObject.SetActive(false);
		this.guiRoot.SetActive(false);
		this.guiTutorial.SetActive(false);
		this.guiShop.SetActive(false);
		this.guiShopSpaceship.SetActive(false);
		this.twinSpaceshipTop.gameObject.SetActive(false);
		this.twinSpaceshipBottom.gameObject.SetActive(false);
		this.twinSpaceshipMergeFX.SetActive(false);
		// Clearing the flags keeps held input from carrying over into the next showing.
		this.twinSpaceshipTopIsMoving		= false;
		this.twinSpaceshipBottomIsMoving	= false;
		this.backgroundLargeObjects.SetActive(false);
		this.backgroundPlanet.SetActive(false);
		this.backgroundBackground.SetActive(false);
		
		// Stop sounds
		this.backgroundAudioSource.Stop();
		this.twinTurbineAudiosSource.Stop();
		this.spaceshipTurbineAudioSource.Stop();
		
		this.gameEndGameView.HideView();
	}

	protected override void internalUpdate()	{
		base.internalUpdate();

		// Start the game.
		if (this.state == State.None && !this.mainController.IsInTransition())	{
			this.EnterState (GameBaseView.State.InGame);
		}
	}
	
	public override string GetGameName()	{
		return "TwinStrike";
	}
	public override string GetGameNameShort()	{
		return "TS";
	}

	/// <summary>
	/// Runs the one-shot setup for each state. Any state not listed here needs no entry work.
	/// </summary>
	protected override void internalEnterState(State iState)	{
		switch (iState) {
		case State.InGame:	{
				this.time = 0;
				this.spaceshipTurbineAudioSource.Play();
				
				SharedFunctions.LogFlurryEvent("TS_Enter_InGame");
				
				foreach (GameObject go in this.inGameGUI)	{
					go.SetActive(true);
				}

				break;
			}
		case State.Intro:	{
				this.guiRoot.SetActive(true);
				foreach (GameObject go in this.inGameGUI)	{
					go.SetActive(true);
				}

				break;
			}
		case State.EndGame:	{
				// Receives the level just played (it is shown before the increment below), the
				// fraction score / target, for example 150 / 300 = 0.5, and the coin bonus. The
				// fraction can go above 1 when GiveScore pushes the score past the target.
				this.gameEndGameView.ShowView(this.level, this.score / GetRequiredLevelScore(this.level), GetLevelBonusCoins(this.level));
				// The level advances only when the floored score reaches level*100. For example,
				// level 5 needs a score of 500. The level is capped at 99.
				if (Mathf.FloorToInt(this.score) >= GetRequiredLevelScore(this.level))	{
					this.level = Mathf.Min(99, this.level+1);
				}
				
				foreach (GameObject go in this.inGameGUI)	{
					go.SetActive(false);
				}
				
				// Stop sounds
				this.twinTurbineAudiosSource.Stop();
				this.spaceshipTurbineAudioSource.Stop();
				
				// Destroy gold and health pickups
				GameObject[] pickupObjects = GameObject.FindGameObjectsWithTag("GoldPickup");
				for (int i = 0; i < pickupObjects.Length; ++i)	{
					UnityEngine.Object.Destroy(pickupObjects[i]);
				}
				pickupObjects = GameObject.FindGameObjectsWithTag("TS_HealthPickup");
				for (int i = 0; i < pickupObjects.Length; ++i)	{
					UnityEngine.Object.Destroy(pickupObjects[i]);
				}

				SharedFunctions.LogFlurryEvent("TS_Enter_EndGame", "Time", Mathf.RoundToInt(this.time).ToString(), "Score", Mathf.RoundToInt(this.score).ToString());
				break;
			}
		case State.Shop:	{
				this.guiShop.SetActive(true);
				this.guiShopSpaceship.SetActive(true);
				// Hides the end-game view while the shop is open; OnShop_Close returns to EndGame.
				this.gameEndGameView.HideView();

				// Update shop.
				this.UpdateShop();

				break;
			}
		default:	break;
		}
	}
	
	/// <summary>
	/// Only EndGame needs immediate-mode GUI, which is forwarded to the end-game view.
	/// </summary>
	protected override void internalOnGUI()	{
		switch (this.state) {
			case State.Intro:	break;
			case State.Winner:	break;
			case State.EndGame:	this.gameEndGameView.OnGUI();	break;
			default:	break;
		}
	}
	
	protected override void internalUpdateState()	{
		// Get the location the player has tapped, if any.
		Ray tapRay = this.mainCamera.ScreenPointToRay(Input.mousePosition);

		switch (this.state)	{
		case State.InGame:	{
				this.time += Time.deltaTime;
				// Surviving adds 1 point per second, so level 2 (target 200) takes 200 seconds
				// without kills.
				this.score += Time.deltaTime;

				this.UpdateTwinSpaceship();
				this.UpdateEnemySpawn();
				this.UpdateGUI();
				
				// Check for endgame.
				if ((this.twinSpaceshipTop.GetHealth() <= 0 && this.twinSpaceshipBottom.GetHealth() <= 0) || 
					Mathf.FloorToInt(this.score) >= GetRequiredLevelScore(this.level))	{
					this.EnterState(State.EndGame);
					return;
				}
				break;
			}
		case State.Intro:	{
				// Intro goes straight into a freshly reset InGame.
				this.Reset();
				this.EnterState(State.InGame);
				break;
			}
		case State.EndGame:	{
				this.gameEndGameView.Update(tapRay);
				
				if (this.gameEndGameView.IsLevelComplete())	{
					// When the level is complete, the ships and the merge effect fly forward at 20
					// units/s along z, and every remaining enemy is told to explode each frame.
					this.twinSpaceshipTop.transform.localPosition		+= new Vector3(0, 0, Time.deltaTime*20f);
					this.twinSpaceshipBottom.transform.localPosition	+= new Vector3(0, 0, Time.deltaTime*20f);
					this.twinSpaceshipMergeFX.transform.localPosition	+= new Vector3(0, 0, Time.deltaTime*20f);
					TS_BaseEnemy[] enemies = this.enemiesNode.GetComponentsInChildren<TS_BaseEnemy>();
					for (int i = 0; i < enemies.Length; ++i)	{
						enemies[i].Explode();
					}
				}
				else	{
					// When the level is failed, the enemies slide back at 20 units/s. From Reset's
					// z of 11, they reach -3 after (11+3)/20 = 0.7 s of this frame. The children
					// are then destroyed, and the check repeats while any remain.
					this.enemiesNode.transform.localPosition -= new Vector3(0, 0, Time.deltaTime*20f);
					if (this.enemiesNode.transform.localPosition.z <= -3 && this.enemiesNode.transform.childCount > 0)	{
						for (int i = 0; i < this.enemiesNode.childCount; ++i)	{
							GameObject.Destroy(this.enemiesNode.GetChild(i).gameObject);
						}
					}
				}
				break;
			}
		case State.Shop:	{
				// The shop is refreshed every frame so that gold, pips and costs stay current
				// after a purchase.
				this.UpdateShop();
				break;
			}
		}
	}
	
	/// <summary>
	/// Gives each level a fixed background look.
	/// </summary>
	private void RandomizeBackground()	{
		// Randomize large objects.
		Transform movement = this.backgroundLargeObjects.transform.Find("Movement");
		// Seeding with the level makes the same level always show the same set of large objects.
		// Each object is shown with a 50% chance.
		UnityEngine.Random.InitState(this.level);
		for (int i = 0; i < movement.childCount; ++i)	{
			movement.GetChild(i).GetComponent<Renderer>().enabled = (UnityEngine.Random.value < 0.5f) ? true : false;
		}
		
		// Randomize textures.
		Texture2D texture = this.backgroundTextures[Mathf.Min(Mathf.FloorToInt(this.level/10f), this.backgroundTextures.Length-1)];
		foreach (Renderer renderer in this.backgroundBackground.GetComponentsInChildren<Renderer>())	{
			renderer.material.SetTexture("_MainTex2", texture);
		}
		foreach (Renderer renderer in this.backgroundLargeObjects.GetComponentsInChildren<Renderer>())	{
			renderer.material.SetTexture("_MainTex2", texture);
		}
		foreach (Renderer renderer in this.backgroundPlanet.GetComponentsInChildren<Renderer>())	{
			renderer.material.SetTexture("_MainTex2", texture);
		}
		
		// Restore random values.
		UnityEngine.Random.InitState(Mathf.RoundToInt(Time.time*1000));
	}

	// Updates the twin spaceship.
	private void UpdateTwinSpaceship()	{
		// Check for triggers.
		if (Application.isEditor)	{
			// In the editor, A drives Top and S drives Bottom.
			this.twinSpaceshipTopIsMoving	= Input.GetKey(KeyCode.A);
			this.twinSpaceshipBottomIsMoving= Input.GetKey(KeyCode.S);
		}
		else	{
			this.twinSpaceshipTopIsMoving		= false;
			this.twinSpaceshipBottomIsMoving	= false;

			foreach(Touch touch in Input.touches)	{
				if (touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled)	{
					// On a device, any active touch on the left half drives Bottom and any on the
					// right half drives Top, so multi-touch can drive both.
					if (touch.position.x <= Screen.width/2f)	{
						this.twinSpaceshipBottomIsMoving	= true;
					}
					else {
						this.twinSpaceshipTopIsMoving		= true;
					}
				}
			}
		}
		
		// Update twin spaceships.
		if (this.twinSpaceshipBottomIsMoving && this.twinSpaceshipTopIsMoving && this.GetDistanceBetweenTwins() < 0.1f &&
			this.twinSpaceshipBottom.GetHealth() > 0 && this.twinSpaceshipTop.GetHealth() > 0)	{
			this.twinSpaceshipBottom.transform.localPosition = this.twinSpaceshipTop.transform.localPosition;
		}
		else	{
			if (this.twinSpaceshipBottomIsMoving)	{
				// Lerps toward x plus dt*6 with factor dt*25, so each frame moves 150*dt² units.
				// At 60 fps that is about 0.042 per frame, or 2.5 units/s. The target's y and z
				// are 0, which also pulls any offset back to the line.
				this.twinSpaceshipBottom.transform.localPosition = Vector3.Lerp(
					this.twinSpaceshipBottom.transform.localPosition, 
					new Vector3(this.twinSpaceshipBottom.transform.localPosition.x + Time.deltaTime*kTwinSpaceshipMovementSpeed, 0, 0), 
					Time.deltaTime*25f);
			}
			else	{
				// A released ship drifts back the other way, so the ships spread apart when input
				// stops.
				this.twinSpaceshipBottom.transform.localPosition = Vector3.Lerp(
					this.twinSpaceshipBottom.transform.localPosition,
					new Vector3(this.twinSpaceshipBottom.transform.localPosition.x - Time.deltaTime*kTwinSpaceshipMovementSpeed, 0, 0),
					Time.deltaTime*25f);
			}
			if (this.twinSpaceshipTopIsMoving)	{
				this.twinSpaceshipTop.transform.localPosition = Vector3.Lerp(
					this.twinSpaceshipTop.transform.localPosition,
					new Vector3(this.twinSpaceshipTop.transform.localPosition.x - Time.deltaTime*kTwinSpaceshipMovementSpeed, 0, 0),
					Time.deltaTime*25f);
			}
			else	{
				this.twinSpaceshipTop.transform.localPosition = Vector3.Lerp(
					this.twinSpaceshipTop.transform.localPosition, 
					new Vector3(this.twinSpaceshipTop.transform.localPosition.x + Time.deltaTime*kTwinSpaceshipMovementSpeed, 0, 0), 
					Time.deltaTime*25f);
			}
		}

		// While Top is alive, Bottom may not pass it: Bottom's x is clamped to at most min(4.3,
		// Top.x) and at least -4.3. For example, with Top at 1.0, Bottom lerping to 1.04 is held
		// at 1.0. A dead partner leaves only the ±4.3 bounds.
		if (this.twinSpaceshipTop.GetHealth() > 0)	{
			this.twinSpaceshipBottom.transform.localPosition = 
				new Vector3(Mathf.Max(-kMaxTwinSpaceshipMovementDistance, Mathf.Min(Mathf.Min(TwinStrikeView.kMaxTwinSpaceshipMovementDistance, this.twinSpaceshipTop.transform.localPosition.x), this.twinSpaceshipBottom.transform.localPosition.x)), 0, 0);
		}
		else	{
			this.twinSpaceshipBottom.transform.localPosition = new Vector3(Mathf.Max(-kMaxTwinSpaceshipMovementDistance, Mathf.Min(TwinStrikeView.kMaxTwinSpaceshipMovementDistance, this.twinSpaceshipBottom.transform.localPosition.x)), 0, 0);
		}
		// This is the mirror rule: while Bottom is alive, Top's x stays at or above max(-4.3,
		// Bottom.x). Together the two rules keep Bottom.x ≤ Top.x.
		if (this.twinSpaceshipBottom.GetHealth() > 0)	{
			this.twinSpaceshipTop.transform.localPosition	= 
				new Vector3(Mathf.Min(TwinStrikeView.kMaxTwinSpaceshipMovementDistance, Mathf.Max(Mathf.Max(-kMaxTwinSpaceshipMovementDistance, this.twinSpaceshipBottom.transform.localPosition.x), this.twinSpaceshipTop.transform.localPosition.x)), 0, 0);
		}
		else	{
			this.twinSpaceshipTop.transform.localPosition	= new Vector3(Mathf.Min(TwinStrikeView.kMaxTwinSpaceshipMovementDistance, Mathf.Max(-kMaxTwinSpaceshipMovementDistance, this.twinSpaceshipTop.transform.localPosition.x)), 0, 0);
		}
		
		float distance = this.GetDistanceBetweenTwins();
		// With a ship dead, the distance counts as infinite, so both use the far-apart roll below.
		if (this.twinSpaceshipTop.GetHealth() <= 0 || this.twinSpaceshipBottom.GetHealth() <= 0)	{
			distance = float.MaxValue;
		}
		// Over the last unit of approach the ships roll in opposite directions. At distance 1 or
		// more both have z = -180. At 0.5, Top is at -135 and Bottom at -225. At 0, Top is at -90
		// and Bottom at -270.
		twinSpaceshipTop.model.transform.parent.localRotation = Quaternion.Euler(180, 0, -90 + (distance >= 1f ? -90 : distance*-90f));
		twinSpaceshipBottom.model.transform.parent.localRotation = Quaternion.Euler(180, 0, -180 + (distance >= 1f ? 0 : -(1-distance)*90f));
		
		// Turn on and off the merge.
		this.twinSpaceshipTop.model.GetComponent<Animator>().SetBool("IsMerged", this.IsTwinsMerged());
		this.twinSpaceshipBottom.model.GetComponent<Animator>().SetBool("IsMerged", this.IsTwinsMerged());
		this.twinSpaceshipMergeFX.SetActive(this.IsTwinsMerged());
		if (this.twinSpaceshipMergeFX.activeSelf)	{
			this.twinSpaceshipMergeFX.transform.position = this.twinSpaceshipTop.transform.position;
			// The effect follows Top and scrolls its texture by 0.5 per second in v.
			this.twinSpaceshipMergeFX.GetComponent<Renderer>().material.mainTextureOffset += new Vector2(0, Time.deltaTime*0.5f);
		}
		
		// Handle audio.
		bool twinSpaceshipAlive = this.twinSpaceshipTop.GetHealth() > 0 || this.twinSpaceshipBottom.GetHealth() > 0;
		if (this.IsTwinsMerged() || !twinSpaceshipAlive)	{
			if (this.spaceshipTurbineAudioSource.isPlaying)	{
				this.spaceshipTurbineAudioSource.Stop();
			}
		}
		if (!this.IsTwinsMerged() && !this.spaceshipTurbineAudioSource.isPlaying && twinSpaceshipAlive)	{
			this.spaceshipTurbineAudioSource.Play();
		}
		if (this.IsTwinsMerged() && !this.twinTurbineAudiosSource.isPlaying && twinSpaceshipAlive)	{
			this.twinTurbineAudiosSource.Play();
		}
		if (!this.IsTwinsMerged() || !twinSpaceshipAlive)	{
			if (this.twinTurbineAudiosSource.isPlaying)	{
				this.twinTurbineAudiosSource.Stop();
			}
		}
		
		// Update tutorial.
		if (this.IsTwinsMerged() && this.mainController.twinStrikeView.guiTutorial.activeSelf)	{
			if (this.mainController.twinStrikeView.guiTutorial.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Tutorial1"))	{
				this.mainController.twinStrikeView.guiTutorial.GetComponent<Animator>().Play("Tutorial2");
			}
		}
		if (!this.IsTwinsMerged() && this.mainController.twinStrikeView.guiTutorial.activeSelf)	{
			if (this.mainController.twinStrikeView.guiTutorial.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Tutorial2"))	{
				this.mainController.twinStrikeView.guiTutorial.SetActive(false);
				GameBaseView.DisableTutorial(this.GetGameName());
			}
		}
		
		// Update twin spaceship bullets.
		this.UpdateTwinSpaceshipBullets();
	}

	// Handles the spawn of enemies.
	private void UpdateEnemySpawn()	{
		if (this.guiTutorial.activeSelf)	{
			// The tutorial keeps exactly one enemy alive, taken from spawn entry 6, on the fixed
			// tutorial path. It respawns whenever no path is in use.
			if (this.usedPaths.Count == 0)	{
				this.DeployEnemy(this.enemySpawnInfo[6].prefab, this.tutorialPathName);
			}
		}
		else	{
			// The cap rises with score: 1 enemy up to a score of 10, 2 up to 30, and 3 after that.
			int maxNumDeployedEnemys =  this.score <= 10 ? 1 : 
										this.score <= 30 ? 2 : 
														   3;
			if (this.usedPaths.Count < maxNumDeployedEnemys)	{
				GameObject enemyPrefab = this.GetEnemyToDeploy();
				if (enemyPrefab != null)	{
					// DeployEnemy may still place nothing if every path for that prefab is taken.
					this.DeployEnemy(enemyPrefab);
				}
			}
		}
	}

	/// <summary>
	/// Spawns an enemy on a path. A given path name is used as is, without an availability check.
	/// Otherwise a random free path is picked from the prefab's availablePaths, and false is
	/// returned when none is free.
	/// </summary>
	private bool DeployEnemy(GameObject iEnemyPrefab, string iPathName = null)	{
		ArrayList availablePaths = new ArrayList();
		int pathIndex = -1;
		GameObject		enemyPath	= null;
		RuntimeAnimatorController	enemyAnimator	= null;
		
		// Find which path to use.
		string pathToUse = iPathName;
		if (pathToUse == null)	{
			// Find which paths are available
			for (int i = 0; i < iEnemyPrefab.GetComponent<TS_BaseEnemy>().availablePaths.Length; ++i)	{
				if (this.IsPathAvailable(iEnemyPrefab.GetComponent<TS_BaseEnemy>().availablePaths[i]))	{
					// Stores the index into availablePaths; the name is read back after the random
					// pick.
					availablePaths.Add(i);
				}
			}
			
			// No paths available.
			if (availablePaths.Count <= 0)	{
				return false;
			}
			
			// Select a random path from the available ones.
			pathIndex		= (int)availablePaths[UnityEngine.Random.Range(0, availablePaths.Count)];
			pathToUse = iEnemyPrefab.GetComponent<TS_BaseEnemy>().availablePaths[pathIndex];
		}
		
		// The name must match an entry in pathPrefab. An unknown name makes GetEnemyPath return
		// null and this member access throw.
		enemyPath = this.GetEnemyPath(pathToUse).pathPrefab;
		enemyAnimator = this.GetEnemyPath(pathToUse).animatorPrefab;

		// The path object goes under enemiesNode so that the EndGame slide and Reset move or
		// destroy it with the rest.
		GameObject	goPath	= SharedFunctions.AttachPrefab(this.enemiesNode, enemyPath);
		goPath.transform.localRotation = Quaternion.Euler(-90f, 180, 0);
		goPath.GetComponent<Animator>().runtimeAnimatorController = enemyAnimator;
		// The animator's MovementSpeed is the enemy's base speed times the speed multiplier.
		goPath.GetComponent<Animator>().SetFloat("MovementSpeed", iEnemyPrefab.GetComponent<TS_BaseEnemy>().baseMovementSpeed * this.GetEnemySpeedMultiplier());
		GameObject goEnemy = SharedFunctions.AttachPrefab(goPath.transform.GetChild(0), iEnemyPrefab);
		// The path is recorded both here and on the enemy, so DestroyEnemy can free the same name
		// later.
		this.usedPaths.Add(pathToUse);
		goEnemy.GetComponent<TS_BaseEnemy>().selectedPathID = pathToUse;
		goEnemy.transform.localRotation = iEnemyPrefab.transform.localRotation;
		goEnemy.transform.localPosition = Vector3.zero;
		
		return true;
	}
	
	/// <summary>
	/// Frees the enemy's path and then destroys iEnemy with its descendants. GetComponentInChildren
	/// also searches descendants, so an ancestor of the enemy, such as its path object, can be
	/// passed. ArrayList.Remove drops only the first matching name.
	/// </summary>
	public void DestroyEnemy(GameObject iEnemy)	{
		this.usedPaths.Remove(iEnemy.GetComponentInChildren<TS_BaseEnemy>().selectedPathID);
		UnityEngine.Object.Destroy(iEnemy);
	}
	
	/// <summary>
	/// Scans usedPaths linearly with string equality.
	/// </summary>
	private bool IsPathAvailable(string iPathName)	{
		foreach (string path in this.usedPaths)	{
			if (path == iPathName)	{
				return false;
			}
		}
		return true;
	}
	
	/// <summary>
	/// Matches by the asset's name and returns null when nothing matches.
	/// </summary>
	private TS_EnemyPath GetEnemyPath(string iPathID)	{
		for (int i = 0; i < this.pathPrefab.Length; ++i)	{
			if (this.pathPrefab[i].name == iPathID)	{
				return this.pathPrefab[i];
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Both multipliers are the constant 1 here.
	/// </summary>
	private float GetEnemySpeedMultiplier()	{
		return 1.0f;
	}
	
	public float GetEnemyHealthMultiplier()	{
		return 1.0f;
	}
	

	// Calculates the armor bonus when spaceships are merged.
	public float GetMergeArmorBonus()	{
		float armorBonus = 1.0f - 0.5f*this.GetTwinBonusUpgrade() / 10;
		return 0.9f*armorBonus;
	}
	
	
	// Called when the twin spaceship is hit by an enemy attack.
	public void OnDamageTwinSpaceship(GameObject iTwinSpaceship, float iDamage)	{
		if (this.IsTwinsMerged())	{
			// Both ships take their half of the hit: | does not stop at the first one that dies.
			if (!this.twinSpaceshipBottom.SetHealth(this.twinSpaceshipBottom.GetHealth() - iDamage*0.5f*this.GetMergeArmorBonus()) |
				!this.twinSpaceshipTop.SetHealth(this.twinSpaceshipTop.GetHealth() - iDamage*0.5f*this.GetMergeArmorBonus()))	{
				this.spaceshipDestroyAudioSource.Play();
			}
		}
		else	{
			if (!iTwinSpaceship.GetComponent<TS_TwinSpaceship>().SetHealth(iTwinSpaceship.GetComponent<TS_TwinSpaceship>().GetHealth() - iDamage))	{
				this.spaceshipDestroyAudioSource.Play();
			}
		}
	}

	/// <summary>
	/// Measured in world space. It returns float.MaxValue when either ship is dead, so a dead ship
	/// never counts as merged.
	/// </summary>
	public float GetDistanceBetweenTwins()	{
		if (this.twinSpaceshipTop.GetHealth() <= 0 || this.twinSpaceshipBottom.GetHealth() <= 0)	{
			return float.MaxValue;
		}
		return (this.twinSpaceshipBottom.transform.position - this.twinSpaceshipTop.transform.position).magnitude;
	}
	
	/// <summary>
	/// Reachable through the snap in UpdateTwinSpaceship, which makes the distance exactly 0.
	/// </summary>
	public bool IsTwinsMerged()	{
		return this.GetDistanceBetweenTwins() <= 0.01f;
	}
	
	// Calculates the twin spaceship fire rate.
	public float GetTwinSpaceshipFireRate()	{
		float			rateOfFireUpgrade	= 1.0f-0.5f*this.GetRateOfFireUpgrade()/10;
		
		if (this.IsTwinsMerged())	{
			return 1.0f*rateOfFireUpgrade*0.5f;
		}
		
		return 1.0f*rateOfFireUpgrade;
	}
	
	/// <summary>
	/// Merged ships share one timer and fire a double bullet from Top's position. When apart, each
	/// living ship fires a basic bullet on its own timer.
	/// </summary>
	private void UpdateTwinSpaceshipBullets()	{
		if (this.IsTwinsMerged())	{
			// Calculate the generated difference.
			this.twinSpaceshipTop.timeSinceLastBullet = Mathf.Max(this.twinSpaceshipTop.timeSinceLastBullet, this.twinSpaceshipBottom.timeSinceLastBullet);
			this.twinSpaceshipTop.timeSinceLastBullet += Time.deltaTime;
			this.twinSpaceshipBottom.timeSinceLastBullet = this.twinSpaceshipTop.timeSinceLastBullet;
			
			// Generate the bullets.
			if (this.twinSpaceshipTop.timeSinceLastBullet > this.GetTwinSpaceshipFireRate())	{
				this.twinSpaceshipTop.timeSinceLastBullet = this.twinSpaceshipBottom.timeSinceLastBullet = 0;
				GameObject	bullet = (GameObject)UnityEngine.Object.Instantiate(this.doubleBulletPrefab.gameObject);
				bullet.transform.position = this.twinSpaceshipTop.transform.position;
				this.twinSpaceshipBullets.Add(bullet);
				this.twinShotAudioSource[UnityEngine.Random.Range(0, this.twinShotAudioSource.Length)].Play();
			}
		}
		else	{
			bool newBulletGenerated = false;

			// Calculate the generated difference.
			if (this.twinSpaceshipTop.GetHealth() > 0)	{
				newBulletGenerated = this.UpdateTwinSpaceshipBullets(this.twinSpaceshipTop);
			}
			if (this.twinSpaceshipBottom.GetHealth() > 0)	{
				// The call is on the left of ||, so Bottom's timer still advances when Top has
				// just fired. One sound is played even if both ships fire.
				newBulletGenerated = this.UpdateTwinSpaceshipBullets(this.twinSpaceshipBottom) || newBulletGenerated;
			}
			
			// Play the sound effect.
			if (newBulletGenerated)	{
				this.spaceshipShotAudioSource[UnityEngine.Random.Range(0, this.spaceshipShotAudioSource.Length)].Play();
			}
		}
	}

	/// <summary>
	/// Advances one ship's timer and fires once the interval is strictly exceeded. It returns
	/// whether a bullet was made.
	/// </summary>
	private bool UpdateTwinSpaceshipBullets(TS_TwinSpaceship iTwinSpaceship)	{
		// Calculate the generated difference.
		iTwinSpaceship.timeSinceLastBullet += Time.deltaTime;
		if (iTwinSpaceship.timeSinceLastBullet > this.GetTwinSpaceshipFireRate())	{
			iTwinSpaceship.timeSinceLastBullet = 0;
			GameObject	bullet = (GameObject)UnityEngine.Object.Instantiate(this.basicBulletPrefab.gameObject);
			bullet.transform.position = iTwinSpaceship.transform.position;
			this.twinSpaceshipBullets.Add(bullet);
			return true;
		}
		
		return false;
	}
	

	// Resets all the game datas.
	private void Reset()	{
		// Reset enemy nodes.
		this.enemiesNode.transform.localPosition = new Vector3(0, 0, 11);
		
		// Reset twin spaceships.
		this.twinSpaceshipTop.Reset();
		this.twinSpaceshipBottom.Reset();
		this.twinSpaceshipTop.gameObject.SetActive(true);
		this.twinSpaceshipBottom.gameObject.SetActive(true);
		this.twinSpaceshipTop.transform.localPosition = new Vector3(kMaxTwinSpaceshipMovementDistance, 0, 0);
		this.twinSpaceshipBottom.transform.localPosition = new Vector3(-kMaxTwinSpaceshipMovementDistance, 0, 0);
		
		// Reset animations.
		this.backgroundBackground.GetComponent<Animation>().Play("Idle");
		this.backgroundLargeObjects.GetComponent<Animation>().Play("Idle");
		this.backgroundPlanet.GetComponent<Animation>().Play("Idle");
				
		// Destroy all enemies.
		for (int i = 0; i < this.enemiesNode.childCount; ++i)	{
			GameObject.Destroy(this.enemiesNode.GetChild(i).gameObject);
		}
		
		// Reset game data.
		this.score = this.scoreToDisplay = 0;
		// The label starts at the full target, matching UpdateGUI's remaining-points display.
		this.inGameScoreLabel.text = GetRequiredLevelScore(this.level).ToString();

		// Reset path usage.
		this.usedPaths.Clear();

		// Randomize the background 
		this.RandomizeBackground();
	}
	
	/// <summary>
	/// Picks a prefab by inverse weight among enemies whose score window contains the current
	/// score.
	/// </summary>
	private GameObject GetEnemyToDeploy()	{
		float									randomNumber		= 0;
		float[]									choseProbabilities	= null;
		ArrayList								validEnemies		= new ArrayList();

		// Filter enemies by score.
		for (int i = 0; i < this.enemySpawnInfo.Length; ++i)	{
			if (this.score >= this.enemySpawnInfo[i].spawnBeginScore)	{
				// A spawnEndScore of -1 means the window has no upper end.
				if (this.score <= this.enemySpawnInfo[i].spawnEndScore || this.enemySpawnInfo[i].spawnEndScore == -1)	{
					validEnemies.Add(this.enemySpawnInfo[i]);
				}
			}
		}

		// Calculate raw probability for each enemy.
		choseProbabilities = new float[validEnemies.Count];
		for (int i = 0; i < choseProbabilities.Length; ++i)	{
			// Raw weight = (number of objects with the prefab's tag + 1)³ × spawnWeight. Types
			// already on screen get much larger raw weights.
			choseProbabilities[i] = Mathf.Pow(GameObject.FindGameObjectsWithTag((validEnemies[i] as TS_EnemySpawnInfo).prefab.tag).Length+1, 3) * (validEnemies[i] as TS_EnemySpawnInfo).spawnWeight;
		}
		
		// A single valid enemy is the one to deploy (inverting its weight would give 0 of 0).
		if (validEnemies.Count == 1)	{
			return (validEnemies[0] as TS_EnemySpawnInfo).prefab;
		}

		float	weightSum = this.Sum(choseProbabilities);
		for (int i = 0; i < choseProbabilities.Length; ++i)	{
			// Inverting makes a high raw weight unlikely. For example, raw weights of 1 and 8 sum
			// to 9 and invert to 8/9 and 1/9, so the absent type gets about 89%. A higher
			// spawnWeight also lowers the chance.
			choseProbabilities[i] = 1f - choseProbabilities[i]/weightSum;
		}
		
		// Normalize the result.
		weightSum = this.Sum(choseProbabilities);
		for (int i = 0; i < choseProbabilities.Length; ++i)	{
			// The inverted values sum to n−1. With three raw weights of 1, 1 and 2, they invert to
			// 0.75, 0.75 and 0.5 and normalise to 0.375, 0.375 and 0.25.
			choseProbabilities[i] = choseProbabilities[i]/weightSum;
		}
		
		// Now pick one.
		randomNumber = UnityEngine.Random.value;
		weightSum = 0;
		for (int i = 0; i < choseProbabilities.Length; ++i)	{
			weightSum += choseProbabilities[i];
			if (randomNumber <= weightSum)	{
				return (validEnemies[i] as TS_EnemySpawnInfo).prefab;
			}
		}

		// Reached when no enemy is valid, or when float rounding leaves the random number above
		// the final cumulative sum.
		return this.enemySpawnInfo[6].prefab;
	}
	
	private float Sum(float[] iArray)	{
		float	sum = 0;
		
		for (int i = 0; i < iArray.Length; ++i)	{
			sum += iArray[i];
		}
		
		return sum;
	}
	
	
	
	// Updates the in game GUI.
	private void UpdateGUI()	{
		// The display closes 10*dt of the gap each frame. The label shows the points still needed,
		// never below 0: with a target of 300 and a display of 120.4, it shows 180. The bar fill
		// is capped at 1.
		this.scoreToDisplay	= Mathf.Lerp(this.scoreToDisplay, this.score, Time.deltaTime*10f);
		this.inGameScoreLabel.text = Mathf.Max(0, GetRequiredLevelScore(this.level) - Mathf.Round(this.scoreToDisplay)).ToString();
		this.inGameScoreProgress.fillAmount = Mathf.Min(1f, Mathf.Round(scoreToDisplay)/GetRequiredLevelScore(this.level));
	}
	
	// Give score to game.
	public void GiveScore(float iScore)	{
		this.score += iScore;
	}
	
	// Give the player some extra health to the twins.
	public void GiveHealth(float iHealth)	{
		if (this.twinSpaceshipTop.GetHealth() > 0)	{
			this.twinSpaceshipTop.SetHealth(this.twinSpaceshipTop.GetHealth() + iHealth);
			GameObject.Destroy(GameObject.Instantiate(this.takeHealthFXPrefab, this.twinSpaceshipTop.transform.position, this.twinSpaceshipTop.transform.rotation), 3.5f);
		}
		if (this.twinSpaceshipBottom.GetHealth() > 0)	{
			this.twinSpaceshipBottom.SetHealth(this.twinSpaceshipBottom.GetHealth() + iHealth);
			GameObject.Destroy(GameObject.Instantiate(this.takeHealthFXPrefab, this.twinSpaceshipBottom.transform.position, this.twinSpaceshipBottom.transform.rotation), 3.5f);
		}
	}
	
	
	// Update the shop.
	private void UpdateShop()	{
		// The gold label fades back to white at 1.5*dt per frame after OnShop_Buy flashes it red.
		this.guiShopGoldOwnedLabel.text = MainController.GetGoldCollected(this.mainController.GetCoinsCollected()).ToString();
		this.guiShopGoldOwnedLabel.color = Color.Lerp(this.guiShopGoldOwnedLabel.color, Color.white, Time.deltaTime*1.5f);

        TwinStrikeView.UpdateShopUpgrade(this.healthUpgrade, this.guiShopHealthUpgrades, this.guiShopHealthButton, this.guiShopHealthButtonLabel);
        TwinStrikeView.UpdateShopUpgrade(this.rateOfFireUpgrade, this.guiShopRateOfFireUpgrades, this.guiShopRateOfFireButton, this.guiShopRateOfFireButtonLabel);
        TwinStrikeView.UpdateShopUpgrade(this.bulletSpeedUpgrade, this.guiShopBulletSpeedUpgrades, this.guiShopBulletSpeedButton, this.guiShopBulletSpeedButtonLabel);
		TwinStrikeView.UpdateShopUpgrade(this.bulletDamageUpgrade, this.guiShopBulletDamageUpgrades, this.guiShopBulletDamageButton, this.guiShopBulletDamageButtonLabel);
		TwinStrikeView.UpdateShopUpgrade(this.twinBonusUpgrade, this.guiShopTwinBonusUpgrades, this.guiShopTwinBonusButton, this.guiShopTwinBonusButtonLabel);

        // Update the key press events.
        if (Input.GetKeyDown(KeyCode.Escape))	{
            this.OnShop_Close();
        }
	}
	
	/// <summary>
	/// Lights the pips below the level, hides the buy button at level 10 and shows the cost of the
	/// next level.
	/// </summary>
	private static void UpdateShopUpgrade(int iUpgradeLevel, Image[] iUpgrades, GameObject iUpgradeButton, Text iUpgradeLabel)	{
		for (int i = 0; i < iUpgrades.Length; ++i)	{
			iUpgrades[i].color = iUpgradeLevel > i ? new Color(0.2627451f, 0.5176471f, 0.5568628f) : new Color(0.1921569f, 0.1921569f, 0.1921569f);
		}
        iUpgradeButton.SetActive(iUpgradeLevel < 10);
		iUpgradeLabel.text = GetUpgradeCost(iUpgradeLevel).ToString();
	}
	
	/// <summary>
	/// Returns to EndGame, which re-runs that state's entry steps, including the end-game view and
	/// the level-advance check.
	/// </summary>
	public void OnShop_Close()	{
		this.PlayGUIClickSound();
		this.guiShop.SetActive(false);
		this.guiShopSpaceship.SetActive(false);
		this.guiShopUpgradeSpaceshipFX.Clear();
		this.EnterState(State.EndGame);
	}
	/// <summary>
	/// IDs 0–4 map to health, rate of fire, bullet speed, bullet damage and twin bonus. Any other
	/// ID does nothing.
	/// </summary>
	public void OnShop_Buy(int iID)	{
		if		(iID == 0)	OnShop_Buy(ref this.healthUpgrade, this.mainController, this.purchaseSound, this.notEnoughCoinsSound, this.guiShopGoldOwnedLabel, this.guiShopUpgradeSpaceshipFX);
		else if	(iID == 1)	OnShop_Buy(ref this.rateOfFireUpgrade, this.mainController, this.purchaseSound, this.notEnoughCoinsSound, this.guiShopGoldOwnedLabel, this.guiShopUpgradeSpaceshipFX);
		else if	(iID == 2)	OnShop_Buy(ref this.bulletSpeedUpgrade, this.mainController, this.purchaseSound, this.notEnoughCoinsSound, this.guiShopGoldOwnedLabel, this.guiShopUpgradeSpaceshipFX);
		else if	(iID == 3)	OnShop_Buy(ref this.bulletDamageUpgrade, this.mainController, this.purchaseSound, this.notEnoughCoinsSound, this.guiShopGoldOwnedLabel, this.guiShopUpgradeSpaceshipFX);
		else if	(iID == 4)	OnShop_Buy(ref this.twinBonusUpgrade, this.mainController, this.purchaseSound, this.notEnoughCoinsSound, this.guiShopGoldOwnedLabel, this.guiShopUpgradeSpaceshipFX);
	}
	/// <summary>
	/// The upgrade field is passed by ref, so the increment lands on it directly. Affordability is
	/// checked in gold, but 100 × cost is subtracted from the coin count. Purchases are not saved
	/// here; that happens in SaveData.
	/// </summary>
	private static void OnShop_Buy(ref int iUpgradeLevel, MainController iMainController, AudioSource iPurchaseSound, AudioSource iNotEnoughCoinSound, Text iGoldOwnedLabel, ParticleSystem iUpgradeSpaceshipFX)	{
		if (iUpgradeLevel < 10)	{
			if (MainController.GetGoldCollected(iMainController.GetCoinsCollected()) >= GetUpgradeCost(iUpgradeLevel))	{
				iMainController.SetCoinsCollected(iMainController.GetCoinsCollected() - 100*GetUpgradeCost(iUpgradeLevel));
				++iUpgradeLevel;
				iPurchaseSound.Play();
				
				iUpgradeSpaceshipFX.Play();
			}
			else	{
				iNotEnoughCoinSound.Play();
				iGoldOwnedLabel.color = Color.red;
			}
		}
	}
	
	// Save game data on disk.
	public void SaveData()	{
		// The level key written here is the same as GetGameNameShort() + "_Level" in LoadData,
		// because that method returns "TS".
		PlayerPrefs.SetInt("TS_HealthUpgrade", this.healthUpgrade);
		PlayerPrefs.SetInt("TS_RateOfFireUpgrade", this.rateOfFireUpgrade);
		PlayerPrefs.SetInt("TS_BulletSpeedUpgrade", this.bulletSpeedUpgrade);
		PlayerPrefs.SetInt("TS_BulletDamageUpgrade", this.bulletDamageUpgrade);
		PlayerPrefs.SetInt("TS_TwinBonusUpgrade", this.twinBonusUpgrade);
		PlayerPrefs.SetInt("TS_Level", this.level);
	}
	
	// Load the game data from disk.
	private void LoadData()	{
		this.healthUpgrade = PlayerPrefs.GetInt("TS_HealthUpgrade", 0);
		this.rateOfFireUpgrade = PlayerPrefs.GetInt("TS_RateOfFireUpgrade", 0);
		this.bulletSpeedUpgrade = PlayerPrefs.GetInt("TS_BulletSpeedUpgrade", 0);
		this.bulletDamageUpgrade = PlayerPrefs.GetInt("TS_BulletDamageUpgrade", 0);
		this.twinBonusUpgrade = PlayerPrefs.GetInt("TS_TwinBonusUpgrade", 0);
		// The default of 1 keeps the target at 100. Level 0 would give a target of 0 and end
		// InGame on its first frame.
		this.level = PlayerPrefs.GetInt(this.GetGameNameShort() + "_Level", 1);
	}
	
	private static int GetUpgradeCost(int iUpgradeLevel)	{
		// Cost = round((level+1)^2.13) gold. Level 0 costs 1, level 1 costs 4, level 3 costs 19
		// and level 9 costs 135.
		return Mathf.RoundToInt(Mathf.Pow(iUpgradeLevel+1, 2.13f));
	}
	
	/// <summary>
	/// Counts the upgrades that are affordable and below 10, giving a result from 0 to 5.
	/// </summary>
	public override int GetNumberOfNotifications()	{
		int	numberOfNotifications = 0;
		if (MainController.GetGoldCollected(this.mainController.GetCoinsCollected()) >= GetUpgradeCost(this.healthUpgrade) &&
            this.healthUpgrade < 10)	{
			++numberOfNotifications;
		}
			if (MainController.GetGoldCollected(this.mainController.GetCoinsCollected()) >= GetUpgradeCost(this.rateOfFireUpgrade) &&
                this.rateOfFireUpgrade < 10)	{
			++numberOfNotifications;
		}
			if (MainController.GetGoldCollected(this.mainController.GetCoinsCollected()) >= GetUpgradeCost(this.bulletSpeedUpgrade) &&
                this.bulletSpeedUpgrade < 10)	{
			++numberOfNotifications;
		}
			if (MainController.GetGoldCollected(this.mainController.GetCoinsCollected()) >= GetUpgradeCost(this.bulletDamageUpgrade) &&
                this.bulletDamageUpgrade < 10)	{
			++numberOfNotifications;
		}
		if (MainController.GetGoldCollected(this.mainController.GetCoinsCollected()) >= GetUpgradeCost(this.twinBonusUpgrade) &&
            this.twinBonusUpgrade < 10)	{
			++numberOfNotifications;
		}

		
		return numberOfNotifications;
	}

	/// <summary>
	/// Level n needs n*100 points. For example, level 7 needs 700.
	/// </summary>
	private static int GetRequiredLevelScore(int iLevel)	{
		return iLevel*100;
	}
	
	/// <summary>
	/// Coins = ceil(level/10). Levels 1–10 give 1, level 11 gives 2 and level 99 gives 10.
	/// </summary>
	private static int GetLevelBonusCoins(int iCompletedLevel)	{
		return Mathf.CeilToInt(iCompletedLevel/10f);
	}
	
	////////////////////////////////////////////////////////////////////
	#region INTERNAL EVENTS
	////////////////////////////////////////////////////////////////////

	public override void OnEndGameOutroComplete()	{
		// End-game animation events are forwarded to the end-game view.
		this.gameEndGameView.OnEndGameOutroComplete();
	}

	public override void OnEndGameIntroComplete()	{
		this.gameEndGameView.OnEndGameIntroComplete();
	}
	
	#endregion
}
