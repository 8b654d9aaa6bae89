/*
 * Drives a tile-grid game view in which droids clear rubble while viruses add it, all powered by
 * an energy reserve counted in seconds. internalInit seeds first-run save keys, restores energy,
 * builds tiles from the children of tileNodesRoot into a coordinate-indexed grid, loads saved
 * droids and then catches up on elapsed time. Showing the view, resuming the app and coin queries
 * repeat that catch-up through FastForward, which stamps a fresh tick time afterwards.
 * internalUpdate drains and recharges energy, refreshes lighting, sound and HUD, handles pinch,
 * drag and tap input, and keeps the virus count in line with the droid count. Persistent state
 * lives in PlayerPrefs under SA_ keys, written by SaveData when the view hides.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class SmartApplesView : GameBaseView
{
    /// <summary>
    /// Static flag set true by FastForward for the duration of a catch-up and false after it; it
    /// starts true, so it stays true until the first catch-up completes.
    /// </summary>
    public static bool isFastForward = true;

    public GameObject virusPrefab;
    public GameObject droidPrefab;

    /// <summary>
    /// tiles holds every SA_Tile made by CreateMap; viruses and droids hold the spawned
    /// GameObjects, and their counts drive pricing, caps and virus spawning.
    /// </summary>
    public ArrayList tiles;
    public ArrayList viruses;
    public ArrayList droids;

    public GameObject root;
    public GameObject guiRoot;
    public GameObject mapRoot;
    public Transform tileNodesRoot;
    public GameObject groudCollider;

    /// <summary>
    /// Grid of 200 by 200 tiles indexed by [x + 100 - 20000][z + 100], so it covers x from 19900 to
    /// 20099 and z from -100 to 99; empty cells stay null.
    /// </summary>
    private SA_Tile[][] tileMap;

    public AudioSource backgroundSoundSource;
    public AudioSource backgroundAlarmSoundSource;
    public AudioSource collectDataSoundSource;
    public AudioSource gainGoldSoundSource;
    public AudioSource botSpawnSoundSource;
    public AudioSource upgradeSoundSource;
    public AudioSource rechargeSoundSource;
    public AudioSource energyFullSoundSource;
    public AudioSource overchargeSoundSource;
    public AudioSource slowDownSoundSource;

    public Text droidsLabel;

    public Text availableDataLabel;
    public Text availableEnergyLabel;
    public RectTransform energyBar;
    public Image availableDataProgress;
    public Animator gainGoldAnimator;

    public Text buildDroidButtonPrice;
    public GameObject buildDroidButtonCoin;
    public GameObject buildDroidButtonPremium;
    public Button buildDroidButton;
    public Image buildDroidButtonBackground;

    public GameObject tutorialRecharge;
    public GameObject tutorialBuild;
    public GameObject tutorialNotifications;

    public Text upgradeTimePriceLabel;
    public Button upgradeTimeButton;

    public GameObject notificationsButton;

    public GameObject lightningPrefab;
    public GameObject takeCoinPrefab;

    public Light mainLight;

    public SA_Motherbase motherbase;

    public GameObject[] rubbleModelSmallPrefab;
    public GameObject[] rubbleModelMediumPrefab;
    public GameObject[] rubbleModelLargePrefab;
    public GameObject coinPickupPrefab;

    /// <summary>
    /// Drag state: ignoreDrag blocks a drag for presses that began over UI, startMousePosition
    /// measures the drag threshold and lastMousePosition gives the per-frame pan delta.
    /// </summary>
    private bool isDragStarted;
    private bool ignoreDrag = true;
    private Vector3 lastMousePosition;
    private Vector3 startMousePosition;

    private bool isRecharging;
    /// <summary>
    /// Remaining energy in seconds, drained by one per real second and capped by
    /// GetMaxEnergyCapacity.
    /// </summary>
    public float availableEnergy;
    private float orthoZoomSpeed = 0.01f;
    /// <summary>
    /// Index into droids of the droid last framed by OnLocateNextDroid; locateObjectTransform is
    /// the camera's follow target, cleared by any new press off the UI or pinch.
    /// </summary>
    private int locateObjectID;
    private Transform locateObjectTransform;

    private bool isTilesInited;

    /// <summary>
    /// Energy capacity in seconds; 14400 is four hours. It rises by 60 per upgrade and is saved
    /// under SA_BaseEnergyTime.
    /// </summary>
    private int baseEnergyTime = 14400;

    /// <summary>
    /// Order matters: the lists and grid must exist before CreateMap fills them, and tiles plus
    /// loaded droids must exist before FastForward simulates the elapsed time.
    /// </summary>
    protected override void internalInit()
    {
        root.SetActive(false);
        // On first launch, seeds droid 0 with health 100 and a digsite at 19998, 0, which LoadAI
        // below picks up through its SA_Droid_0_Health key, and saves 10 under
        // SA_WorldTile_Rubble_19998_0.
        if (PlayerPrefs.GetInt("SA_IsFirstLounch", 1) == 1)
        {
            PlayerPrefs.SetFloat("SA_Droid_0_Health", 100);
            PlayerPrefs.SetFloat("SA_Droid_0_DigsiteLocationX", 19998);
            PlayerPrefs.SetFloat("SA_Droid_0_DigsiteLocationZ", 0);
            PlayerPrefs.SetInt("SA_IsFirstLounch", 0);
            PlayerPrefs.SetFloat("SA_WorldTile_Rubble_19998_0", 10);
        }

        tiles = new ArrayList();
        viruses = new ArrayList();
        droids = new ArrayList();

        tileMap = new SA_Tile[200][];
        for (int i = 0; i < 200; i += 1)
        {
            tileMap[i] = new SA_Tile[200];
        }

        LoadData();
        CreateMap();

        LoadAI("Droid", droidPrefab, droids);

        FastForward();
    }

    protected override void internalShowView()
    {
        // Tiles are initialised on the first show only; isTilesInited keeps later shows from
        // repeating it.
        if (!isTilesInited)
        {
            foreach (SA_Tile c in tiles)
            {
                c.Init();
            }
            isTilesInited = true;
        }

        // All three tutorial overlays are cleared first, then the recharge one is shown again only
        // if its tutorial is still enabled.
        tutorialRecharge.SetActive(false);
        tutorialBuild.SetActive(false);
        tutorialNotifications.SetActive(false);
        tutorialRecharge.SetActive(IsTutorialEnabled("SA_Recharge"));

        notificationsButton.SetActive(false);

        root.SetActive(true);

        Color ambientColor = new Color(51.0f / 255.0f, 54.0f / 255.0f, 64.0f / 255.0f);
        RenderSettings.ambientGroundColor = ambientColor;
        RenderSettings.ambientSkyColor = ambientColor;
        RenderSettings.ambientIntensity = 1.0f;
        RenderSettings.fog = false;

        Screen.orientation = ScreenOrientation.LandscapeLeft;

        guiRoot.SetActive(true);

        SharedFunctions.LogFlurryEvent("SA_Enter_InGame");

        // Catches up on the time passed since the last saved tick, for example while the view was
        // hidden.
        FastForward();
    }

    protected override void internalHideView()
    {
        tutorialRecharge.SetActive(false);
        tutorialBuild.SetActive(false);
        tutorialNotifications.SetActive(false);
        tutorialRecharge.SetActive(false);

        root.SetActive(false);
        guiRoot.SetActive(false);
        backgroundSoundSource.Stop();
        backgroundAlarmSoundSource.Stop();

        // Saving here stamps the tick time that the next FastForward measures from.
        SaveData();
    }

    protected override void internalUpdate()
    {
        // In the editor only, a right click saves a screenshot at four times the screen
        // resolution, named by screen width and time since startup.
        if (Input.GetMouseButtonDown(1) && Application.isEditor)
        {
            Application.CaptureScreenshot(Screen.width + "_" + Time.realtimeSinceStartup + ".png", 4);
        }

        // Escape hands control to the main controller and skips the rest of the frame, including
        // input handling and virus spawning.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            mainController.SmartApples_OnQuit();
            return;
        }

        // Energy drains one unit per real second and never goes below zero.
        availableEnergy = Mathf.Max(0, availableEnergy - Time.deltaTime);

        // The build tutorial shows only after the recharge tutorial is done, while the
        // notifications overlay is hidden, and once more than one gold is held.
        tutorialBuild.SetActive(IsTutorialEnabled("SA_Build")
                                && !IsTutorialEnabled("SA_Recharge")
                                && !tutorialNotifications.activeSelf
                                && MainController.GetGoldCollected(mainController.GetCoinsCollected()) > 1);

        // With energy left the light settles toward 0.9; when empty it pulses between 0.4 and 1.2,
        // since (sin + 1) / 2 runs from 0 to 1 and is scaled by 0.8. The factor deltaTime * 4
        // eases toward the target instead of jumping.
        mainLight.intensity = Mathf.Lerp(mainLight.intensity,
                                         availableEnergy > 0
                                             ? 0.9f
                                             : (0.4f + (Mathf.Sin(Time.time*2.0f) + 1)/2.0f*0.8f),
                                         Time.deltaTime * 4);

        // While energy is empty the light eases toward a red tint and the ambient toward black,
        // returning to white and blue-grey once energy is back.
        mainLight.color = Color.Lerp(mainLight.color,
                                     availableEnergy > 0 ? Color.white : new Color(255.0f / 255.0f, 9.0f / 255.0f, 35.0f / 255.0f),
                                     Time.deltaTime * 4);

        RenderSettings.ambientLight = Color.Lerp(RenderSettings.ambientLight,
                                                 availableEnergy > 0 ? new Color(46.0f / 255.0f, 49.0f / 255.0f, 58.0f / 255.0f) : Color.black,
                                                 Time.deltaTime * 4);

        if (isRecharging)
        {
            // Recharging adds a fifth of capacity per second, so an empty reserve fills in five
            // seconds: with 14400 capacity that is 2880 per second, capped at capacity. It runs
            // after the drain, so the net gain is one less per second.
            availableEnergy = Mathf.Min(GetMaxEnergyCapacity(), availableEnergy + Time.deltaTime * GetMaxEnergyCapacity() / 5.0f);
        }

        // The build button is hidden only at 9 droids, the premium cap. From 3 droids on, a player
        // without premium sees the premium badge in place of the price, leading to the purchase.
        buildDroidButton.gameObject.SetActive((droids.Count < 9));

        // The price and coin icon show while under the cap for the player's tier, 9 for premium
        // and 3 otherwise; the premium icon shows in their place.
        buildDroidButtonPrice.gameObject.SetActive((droids.Count < (MainController.IsPremium() ? 9 : 3)));
        buildDroidButtonCoin.SetActive(buildDroidButtonPrice.gameObject.activeSelf);
        buildDroidButtonPremium.SetActive(!buildDroidButtonPrice.gameObject.activeSelf);
        buildDroidButtonPrice.text = GetDroidPrice().ToString();

        // Clickable when gold covers the price and the tier cap is not reached, or, for a
        // non-premium player with 3 or more droids, when storeKitWrapper reports ready; in that
        // case OnBuildDroid fails its check and opens the buy popup.
        buildDroidButton.interactable = (MainController.GetGoldCollected(mainController.GetCoinsCollected()) >= GetDroidPrice()
                                         && droids.Count < (MainController.IsPremium() ? 9 : 3)) || (droids.Count >= 3 && !MainController.IsPremium() && storeKitWrapper.IsReady());

        buildDroidButtonBackground.enabled = buildDroidButton.gameObject.activeSelf;

        upgradeTimePriceLabel.text = GetTimeUpgradePrice().ToString();
        // The upgrade button needs gold at least equal to GetTimeUpgradePrice; no capacity limit
        // is checked.
        upgradeTimeButton.interactable = MainController.GetGoldCollected(mainController.GetCoinsCollected()) >= GetTimeUpgradePrice();

        // Update the labels

        int hours = GetAvailableEnergy_Hours();
        int minutes = GetAvailableEnergy_Minutes();
        int seconds = GetAvailableEnergy_Seconds();

        bool isPointerOverUIObject = MainController.IsPointerOverUIObject();

        droidsLabel.text = droids.Count + "/" + (MainController.IsPremium() ? "9" : "3");
        availableDataLabel.text = Mathf.FloorToInt(MainController.GetGoldCollected(mainController.GetCoinsCollected())).ToString();
        // The progress fill is the silver amount over 100, capped at full.
        availableDataProgress.fillAmount = Mathf.Min(1, MainController.GetSilverCollected(mainController.GetCoinsCollected()) / 100f);
        // Minutes and seconds are padded to two digits: 3725 seconds of energy gives 1, 2 and 5,
        // shown as 1:02:05.
        availableEnergyLabel.text = hours + ":" + (minutes > 9 ? minutes.ToString() : ("0" + minutes.ToString())) + ":" + (seconds > 9 ? seconds.ToString() : ("0" + seconds.ToString()));
        // Bar width is the fraction of capacity left, e.g. 7200 of 14400 gives half width.
        energyBar.localScale = new Vector3(availableEnergy/GetMaxEnergyCapacity(), 1, 1);

        // Background loop and alarm swap on the frame energy crosses zero; the isPlaying checks
        // keep each Play from restarting every frame.
        if (availableEnergy <= 0 && backgroundSoundSource.isPlaying)
        {
            backgroundSoundSource.Stop();
            backgroundAlarmSoundSource.Play();
        }
        if (availableEnergy > 0 && !backgroundSoundSource.isPlaying)
        {
            backgroundSoundSource.Play();
            backgroundAlarmSoundSource.Stop();
        }

        // Drag
        if (Input.touchCount == 2)
        {
            // Store both touches.
            Touch touchZero = Input.GetTouch(0);
            Touch touchOne = Input.GetTouch(1);

            // Find the position in the previous frame of each touch.
            Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
            Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

            // Find the magnitude of the vector (the distance) between the touches in each frame.
            float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
            float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

            // Find the difference in the distances between each frame.
            float deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;

            // ... change the orthographic size based on the change in distance between the touches.
            mainCamera.orthographicSize += deltaMagnitudeDiff * orthoZoomSpeed;

            // ... and keep the camera's orthographic size between 2 and 6.
            mainCamera.orthographicSize = Mathf.Clamp(mainCamera.orthographicSize, 2f, 6f);

            // A pinch cancels camera following and any drag in progress, and rebases both pointer
            // positions on the current mouse position.
            locateObjectTransform = null;

            lastMousePosition = Input.mousePosition;
            startMousePosition = Input.mousePosition;
            isDragStarted = false;
            ignoreDrag = false;
        }
        else
        {
            // A press off the UI clears the follow target and starts measuring a possible drag; a
            // press over the UI sets ignoreDrag so that touch cannot become a drag.
            if (Input.GetMouseButtonDown(0) && !isPointerOverUIObject)
            {
                locateObjectTransform = null;

                lastMousePosition = Input.mousePosition;
                startMousePosition = Input.mousePosition;
                ignoreDrag = false;
            }
            if (Input.GetMouseButtonDown(0) && isPointerOverUIObject)
            {
                ignoreDrag = true;
            }
            if (isDragStarted)
            {
                // Pan: the pointer delta since last frame, as fractions of screen width and
                // height, times 10 world units and turned -45 degrees about the vertical axis;
                // dragging one full screen width moves the camera 10 units.
                Transform objectTransform = mainCamera.transform;
                Vector3 position = objectTransform.position;
                Quaternion rotation = Quaternion.AngleAxis(-45.0f, Vector3.up);
                objectTransform.position = position + rotation*new Vector3(
                    (Input.mousePosition.x - lastMousePosition.x)/Screen.width, 0,
                    (Input.mousePosition.y - lastMousePosition.y)/Screen.height)*10;

                lastMousePosition = Input.mousePosition;

                // After each pan the camera's local position is clamped to x from -19 to 5 and z
                // from -5 to 19.
                mainCamera.transform.localPosition = new Vector3(
                    Mathf.Clamp(mainCamera.transform.localPosition.x, -19, 5),
                    mainCamera.transform.localPosition.y,
                    Mathf.Clamp(mainCamera.transform.localPosition.z, -5, 19));
            }
            if (Input.GetMouseButton(0))
            {
                // A drag begins once the pointer is 5% of screen height away from where it was
                // pressed, e.g. 54 pixels on a 1080 pixel screen, unless ignoreDrag is set.
                if ((startMousePosition - Input.mousePosition).magnitude/Screen.height >= 0.05f)
                {
                    if (!ignoreDrag)
                    {
                        isDragStarted = true;
                    }
                }
            }
            // A release without a drag counts as a tap; taps are ignored over UI and while
            // recharging.
            if (!isPointerOverUIObject && Input.GetMouseButtonUp(0))
            {
                if (!isDragStarted)
                {
                    if (!isRecharging)
                    {
                        RaycastHit hit;
                        Ray ray = mainCamera.ScreenPointToRay(Input.mousePosition);
                        bool usedInput = false;

                        // Only the Default layer is hit; the hit point is rounded to the nearest
                        // grid cell.
                        if (Physics.Raycast(ray, out hit, float.MaxValue, LayerMask.GetMask("Default")))
                        {
                            if (hit.collider != null)
                            {
                                int touchPositionX = Mathf.RoundToInt(hit.point.x);
                                int touchPositionZ = Mathf.RoundToInt(hit.point.z);

                                // Scans the 3 by 3 cells around the tap in x-then-z order and
                                // collects from the first tile holding at least one whole coin,
                                // then stops; a tap spent on coins boosts no AI.
                                IEnumerator e = GetAdjacentChips(touchPositionX, touchPositionZ, 1).GetEnumerator();
                                while (e.MoveNext())
                                {
                                    SA_Tile currentChip = e.Current as SA_Tile;
                                    if (currentChip != null)
                                    {
                                        if (Mathf.FloorToInt(currentChip.GetCoins()) >= 1)
                                        {
                                            // Gold before and after the payout decides the sound:
                                            // a gold increase plays the gold sound and animation,
                                            // otherwise the data sound plays. The payout rounds
                                            // up, so 1.2 coins pays 2.
                                            int oldGoldCollected =
                                                MainController.GetGoldCollected(mainController.GetCoinsCollected());

                                            mainController.GiveCoins(Mathf.CeilToInt(currentChip.GetCoins()));

                                            if (MainController.GetGoldCollected(
                                                    mainController.GetCoinsCollected()) > oldGoldCollected)
                                            {
                                                gainGoldSoundSource.Play();
                                                gainGoldAnimator.Play("BombRechargePlay");
                                            }
                                            else
                                            {
                                                collectDataSoundSource.Play();
                                            }
                                            currentChip.SetCoins(0);

                                            usedInput = true;
                                            // The pickup effect spawns one unit up, offset by -0.5
                                            // on x and +0.5 on z from the tile, and is destroyed
                                            // after 2 seconds.
                                            GameObject tmp =
                                                Object.Instantiate(takeCoinPrefab,
                                                            new Vector3(currentChip.GetPositionX() - 0.5f, 1.0f,
                                                                        currentChip.GetPositionZ() + 0.5f),
                                                            Quaternion.identity) as GameObject;
                                            Object.Destroy(tmp, 2.0f);

                                            break;
                                        }
                                    }
                                }

                                if (!usedInput)
                                {
                                    // Check if we touch a virus or a droid
                                    if (availableEnergy > 0)
                                    {
                                        // With energy left, a tap that took no coins finds the
                                        // closest virus or droid to the hit point; only one within
                                        // 1.5 units is boosted by 30 with a lightning effect. With
                                        // no AI at all the distance stays at float.MaxValue and
                                        // nothing happens.
                                        ArrayList allAI = new ArrayList();
                                        allAI.AddRange(viruses);
                                        allAI.AddRange(droids);

                                        GameObject closestAIObject = null;
                                        float closestAIDistance = float.MaxValue;
                                        for (int i = 0; i < allAI.Count; i += 1)
                                        {
                                            GameObject currentAIGO = allAI[i] as GameObject;
                                            if ((hit.point - currentAIGO.transform.position).magnitude <
                                                closestAIDistance)
                                            {
                                                closestAIObject = currentAIGO;
                                                closestAIDistance = (hit.point - currentAIGO.transform.position).magnitude;
                                            }
                                        }

                                        if (closestAIDistance <= 1.5f)
                                        {
                                            usedInput = true;
                                            closestAIObject.GetComponent<SA_AI>().SetBoost(30f);
                                            Object.Instantiate(lightningPrefab, closestAIObject.transform.position,
                                                        Quaternion.identity);

                                            // Boosting a virus also sends the nearest qualifying
                                            // droid after it, if there is one.
                                            if (closestAIObject.GetComponent<SA_Virus>() != null)
                                            {
                                                slowDownSoundSource.Play();

                                                SA_Droid closestDroid = GetClosestIdleDroid(closestAIObject.transform.position);
                                                if (closestDroid != null)
                                                {
                                                    closestDroid.SetEnemy(closestAIObject.GetComponent<SA_AI>());
                                                }
                                            }
                                            else
                                            {
                                                overchargeSoundSource.Play();
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Any release ends the drag and clears ignoreDrag, whether or not it was over UI.
            if (Input.GetMouseButtonUp(0))
            {
                isDragStarted = false;
                ignoreDrag = false;
            }
        }

        // While a follow target is set, the camera eases toward a point offset by (-7, 10, 7) from
        // it.
        if (locateObjectTransform != null)
        {
            mainCamera.transform.position = Vector3.Lerp(
                mainCamera.transform.position,
                locateObjectTransform.transform.position + new Vector3(-7, 10, 7), Time.deltaTime * 4);
        }

        SpawnViruses();
    }

    protected override void internalLateUpdate()
    {
    }

    public override string GetGameName()
    {
        return ("SmartApples");
    }

    public override string GetGameNameShort()
    {
        return ("SA");
    }

    /// <summary>
    /// One SA_Tile per child of tileNodesRoot, each given the rubble and coin prefabs and
    /// registered in the grid by its position; a tile outside the grid range throws.
    /// </summary>
    private void CreateMap()
    {
        for (int i = 0; i < tileNodesRoot.childCount; i += 1)
        {
            SA_Tile tmp = new SA_Tile(tileNodesRoot.GetChild(i).transform,
                                      rubbleModelSmallPrefab, rubbleModelMediumPrefab, rubbleModelLargePrefab, coinPickupPrefab);
            tiles.Add(tmp);

            SaveChipToMap(tmp);
        }
    }

    /// <summary>
    /// Simulates iTime seconds at once: cleaning uses only the part covered by energy, while the
    /// part beyond it counts against droids.
    /// </summary>
    private void FastForwardTime(float iTime)
    {
        float availableTime = iTime >= availableEnergy ? availableEnergy : iTime;
        float subzeroEnergyTime = iTime - availableTime;

        // The corrupted share is measured once, before any cleaning, and sets the cleaning rate
        // for every droid.
        int corruptedTiles = 0;
        foreach (SA_Tile currentTile in tiles)
        {
            if (currentTile.GetRubble() > 0)
            {
                corruptedTiles += 1;
            }
        }

        // Power
        float powerRemaining = 0.05f * corruptedTiles / tiles.Count;
        // Each droid gets availableTime times 0.05 times the corrupted share: 3600 seconds with 10
        // of 100 tiles corrupted gives 3600 * 0.005 = 18. It takes rubble from its ground tile, or
        // from a random tile when that is missing or clean, and each pass costs the rubble taken
        // plus 1, so the loop ends even when the pick has no rubble.
        for (int i = 0; i < droids.Count; i += 1)
        {
            float powerRemainingForDroid = availableTime * powerRemaining;
            while (powerRemainingForDroid > 0)
            {
                SA_Tile tileToClean = (droids[i] as GameObject).GetComponent<SA_Droid>().GetGroundTile();
                if (tileToClean == null || tileToClean.GetRubble() <= 0)
                {
                    tileToClean = tiles[Random.Range(0, tiles.Count)] as SA_Tile;
                }
                float powerUsedToClean = Mathf.Min(tileToClean.GetRubble(), powerRemainingForDroid);
                tileToClean.SetRubble(tileToClean.GetRubble() - powerUsedToClean, false);
                powerRemainingForDroid -= powerUsedToClean + 1;
            }
        }

        // One droid is lost per full 14400 seconds spent without energy beyond a grace of one
        // capacity: 50000 seconds past empty with 14400 capacity gives floor(35600 / 14400) = 2.
        // Victims are picked at random from a copy of the list.
        int droidsToDelete = Mathf.FloorToInt(Mathf.Max(0, subzeroEnergyTime - GetMaxEnergyCapacity()) / 14400.0f);
        ArrayList tmpDroids = new ArrayList(droids);
        for (int i = 0; i < droidsToDelete; i += 1)
        {
            if (tmpDroids.Count > 0)
            {
                SA_AI tmpD = (tmpDroids[Random.Range(0, tmpDroids.Count)] as GameObject).GetComponent<SA_AI>();

                tmpD.SetHealth(0);
                droids.Remove(tmpD.gameObject);
                Object.Destroy(tmpD.gameObject);
            }
            else
            {
                break;
            }
        }

        // Energy then drops by the whole span, never below zero.
        availableEnergy = Mathf.Max(0, availableEnergy - iTime);
    }

    /// <summary>
    /// Stores the current UTC time as a string; GetTimeSinceLastTick parses it back.
    /// </summary>
    private static void UpdateLastTickTime()
    {
        PlayerPrefs.SetString("SA_LastTickTime", System.DateTime.UtcNow.ToString());
    }

    /// <summary>
    /// Seconds since the saved tick; with no saved tick the default is now, giving about zero.
    /// </summary>
    private static float GetTimeSinceLastTick()
    {
        System.TimeSpan diff = System.DateTime.UtcNow.Subtract(System.DateTime.Parse(PlayerPrefs.GetString("SA_LastTickTime", System.DateTime.UtcNow.ToString())));
        return (float)diff.TotalSeconds;
    }

    public float GetMaxEnergyCapacity()
    {
        return baseEnergyTime;
    }

    /// <summary>
    /// World x 20000, z 0 maps to cell [100][100]; coordinates outside the grid throw.
    /// </summary>
    private void SaveChipToMap(SA_Tile iChip)
    {
        tileMap[iChip.GetPositionX() + 100 - 20000][iChip.GetPositionZ() + 100] = iChip;
    }

    /// <summary>
    /// Uses the same indexing as SaveChipToMap and returns null for an empty cell; callers must
    /// stay within x 19900 to 20099 and z -100 to 99.
    /// </summary>
    public SA_Tile GetChip(int iPositionX, int iPositionZ)
    {
        return tileMap[iPositionX + 100 - 20000][iPositionZ + 100];
    }

    /// <summary>
    /// Spawns a virus at the grid point, parents it under root so it hides with the view, adds it
    /// to viruses and gives it a fresh Virus ID.
    /// </summary>
    public void DeployVirus(int iPositionX, int iPositionZ)
    {
        Vector3 spawnPoint = new Vector3(iPositionX, 0, iPositionZ);
        GameObject tmp = Object.Instantiate(virusPrefab, spawnPoint, Quaternion.identity) as GameObject;
        tmp.GetComponent<SA_AI>().SetPosition(spawnPoint);
        viruses.Add(tmp);
        tmp.transform.parent = root.transform;

        tmp.GetComponent<SA_Virus>().CreateWithID(SA_AI.GetNewAIID("Virus"), "Virus");
    }

    /// <summary>
    /// Works as DeployVirus does but for a droid, and also turns off the build tutorial.
    /// </summary>
    public void DeployDroid(int iPositionX, int iPositionZ)
    {
        Vector3 spawnPoint = new Vector3(iPositionX, 0, iPositionZ);
        GameObject tmp = Object.Instantiate(droidPrefab, spawnPoint, Quaternion.identity) as GameObject;
        tmp.GetComponent<SA_AI>().SetPosition(spawnPoint);
        droids.Add(tmp);
        tmp.transform.parent = root.transform;

        tmp.GetComponent<SA_Droid>().CreateWithID(SA_AI.GetNewAIID("Droid"), "Droid");

        DisableTutorial("SA_Build");
    }

    /// <summary>
    /// Tries each ID from 0 up to below SA_AI.kMaxAI and spawns one object per ID whose saved
    /// health is above zero, leaving SA_AI.LoadWithID to restore the rest; no position is set here.
    /// </summary>
    public void LoadAI(string iAIType, GameObject iPrefab, ArrayList iList)
    {
        for (int i = 0; i < SA_AI.kMaxAI; i += 1)
        {
            if (PlayerPrefs.GetFloat("SA_" + iAIType + "_" + i + "_Health", 0) > 0)
            {
                GameObject tmp = Object.Instantiate(iPrefab) as GameObject;
                iList.Add(tmp);

                tmp.transform.parent = root.transform;

                tmp.GetComponent<SA_AI>().LoadWithID(i, iAIType);
            }
        }
    }

    /// <summary>
    /// Fixed 3 by 3 neighbourhood keeping tiles with no rubble; the centre tile counts too.
    /// </summary>
    public ArrayList GetAdjacentNonCorruptedChips(int iPositionX, int iPositionZ)
    {
        ArrayList finalList = new ArrayList();

        for (int i = iPositionX - 1; i <= iPositionX + 1; i += 1)
        {
            for (int j = iPositionZ - 1; j <= iPositionZ + 1; j += 1)
            {
                SA_Tile tmp = GetChip(i, j);
                if (tmp != null && tmp.GetRubble() <= 0)
                {
                    finalList.Add(tmp);
                }
            }
        }

        return (finalList);
    }

    /// <summary>
    /// Square of side 2 * iRadius + 1 keeping tiles with rubble; a radius of 2 checks 25 cells.
    /// </summary>
    public ArrayList GetAdjacentCorruptedChips(int iPositionX, int iPositionZ, int iRadius)
    {
        ArrayList finalList = new ArrayList();

        for (int i = iPositionX - iRadius; i <= iPositionX + iRadius; i += 1)
        {
            for (int j = iPositionZ - iRadius; j <= iPositionZ + iRadius; j += 1)
            {
                SA_Tile tmp = GetChip(i, j);
                if (tmp != null && tmp.GetRubble() > 0)
                {
                    finalList.Add(tmp);
                }
            }
        }

        return (finalList);
    }

    /// <summary>
    /// Same square with no rubble filter; the tap handler relies on its x-then-z order to pick the
    /// first coin tile.
    /// </summary>
    public ArrayList GetAdjacentChips(int iPositionX, int iPositionZ, int iRadius)
    {
        ArrayList finalList = new ArrayList();

        for (int i = iPositionX - iRadius; i <= iPositionX + iRadius; i += 1)
        {
            for (int j = iPositionZ - iRadius; j <= iPositionZ + iRadius; j += 1)
            {
                SA_Tile tmp = GetChip(i, j);
                if (tmp != null)
                {
                    finalList.Add(tmp);
                }
            }
        }

        return (finalList);
    }

    /// <summary>
    /// Going to the background schedules reminders once the recharge tutorial is done; coming back
    /// at least 15 seconds after the last tick catches up on the gap.
    /// </summary>
    public void OnApplicationPause(bool iValue)
    {
        if (iValue)
        {
            if (!IsTutorialEnabled("SA_Recharge"))
            {
                ScheduleNotification();
            }
        }
        else
        {
            if (GetTimeSinceLastTick() >= 15)
            {
                FastForward();
            }
        }
    }

    /// <summary>
    /// Writes the tick time, energy, capacity and each tile's own data.
    /// </summary>
    public void SaveData()
    {
        UpdateLastTickTime();

        PlayerPrefs.SetFloat("SA_AvailableEnergy", availableEnergy);
        PlayerPrefs.SetInt("SA_BaseEnergyTime", baseEnergyTime);

        foreach (SA_Tile chip in tiles)
        {
            chip.SaveData();
        }
    }

    private void LoadData()
    {
        // Loaded energy is clamped to the loaded capacity, so baseEnergyTime must be read first;
        // missing keys give 14400 capacity and empty energy.
        baseEnergyTime = PlayerPrefs.GetInt("SA_BaseEnergyTime", 14400);

        availableEnergy = Mathf.Min(PlayerPrefs.GetFloat("SA_AvailableEnergy", 0), GetMaxEnergyCapacity());
    }

    private void FastForward()
    {
        isFastForward = true;
        // Catch-up is capped at 260000 seconds, about three days, so a longer absence costs no
        // more than that.
        float timeToFastForward = Mathf.Min(GetTimeSinceLastTick(), 260000.0f);
        FastForwardTime(timeToFastForward);
        // The time caught up on is not caught up on again.
        UpdateLastTickTime();
        isFastForward = false;
    }

    /// <summary>
    /// Repeat calls during a recharge do nothing. Starting from empty also plays the full-energy
    /// sound, and the camera follows the motherbase.
    /// </summary>
    public void OnRechargeStart()
    {
        if (isRecharging)
        {
            return;
        }
        if (!rechargeSoundSource.isPlaying)
        {
            rechargeSoundSource.Play();
        }
        if (availableEnergy <= 0 && !energyFullSoundSource.isPlaying)
        {
            energyFullSoundSource.Play();
        }
        isRecharging = true;
        locateObjectTransform = motherbase.transform;
    }

    public void OnRechargeEnd()
    {
        rechargeSoundSource.Stop();

        isRecharging = false;
        isDragStarted = false;
        ignoreDrag = false;

        // The recharge tutorial completes only if energy reached half capacity while its overlay
        // was showing; 7200 of 14400 counts.
        if (availableEnergy >= (GetMaxEnergyCapacity() * 0.5f) && tutorialRecharge.activeSelf)
        {
            DisableTutorial("SA_Recharge");
            tutorialRecharge.SetActive(false);
        }

        // The notifications tutorial appears after any recharge while it is still enabled.
        if (IsTutorialEnabled("SA_Notifications"))
        {
            tutorialNotifications.SetActive(true);
        }

        // A banner is requested only with ads on, no droids, at least half energy and all three
        // tutorials finished.
        if (mainController.IsAdsEnabled())
        {
            if (droids.Count <= 0
                && (availableEnergy >= (GetMaxEnergyCapacity() * 0.5f))
                && !IsTutorialEnabled("SA_Notifications")
                && !IsTutorialEnabled("SA_Recharge")
                && !IsTutorialEnabled("SA_Build"))
            {
                adWrapper.ShowBanner();
            }
        }
    }

    /// <summary>
    /// Buys a droid when gold covers the price and the tier cap allows: the coin total drops by
    /// price * 100 and the droid spawns at 20000, 0, grid cell [100][100]. Otherwise, including the
    /// non-premium case at 3 droids, the buy popup opens.
    /// </summary>
    public void OnBuildDroid()
    {
        if (MainController.GetGoldCollected(mainController.GetCoinsCollected()) >= GetDroidPrice() && droids.Count < (MainController.IsPremium() ? 9 : 3))
        {
            mainController.SetCoinsCollected(mainController.GetCoinsCollected() - GetDroidPrice()*100);
            DeployDroid(20000, 0);
            botSpawnSoundSource.Play();

            SharedFunctions.LogFlurryEvent("SA_OnBuildDroid");
        }
        else
        {
            mainController.mainMenuView.popupBuyGO.SetActive(true);
        }
    }

    /// <summary>
    /// Cycles the follow target through droids; the index advances before use, so with 3 droids and
    /// an ID of 0 the order is 1, 2, 0. An empty list only resets the drag state.
    /// </summary>
    public void OnLocateNextDroid()
    {
        isDragStarted = false;
        ignoreDrag = false;
        if (droids.Count <= 0)
        {
            return;
        }

        PlayGUIClickSound();

        locateObjectID += 1;
        if (locateObjectID >= droids.Count)
        {
            locateObjectID = 0;
        }

        locateObjectTransform = (droids[locateObjectID] as GameObject).transform;
    }

    /// <summary>
    /// Charges price * 100 coins, adds 60 seconds of capacity and refills energy to the new
    /// capacity.
    /// </summary>
    public void OnBuyUpgradeWithData()
    {
        if (MainController.GetGoldCollected(mainController.GetCoinsCollected()) < GetTimeUpgradePrice())
        {
            return;
        }

        mainController.SetCoinsCollected(mainController.GetCoinsCollected() - GetTimeUpgradePrice()*100);
        baseEnergyTime += 60;
        availableEnergy = GetMaxEnergyCapacity();

        SharedFunctions.LogFlurryEvent("SA_OnBuyUpgradeWithData");

        upgradeSoundSource.Play();
    }

    public void OnPurchaseSuccessful(string iProductID)
    {
    }

    /// <summary>
    /// Hides the notifications overlay and button and disables that tutorial.
    /// </summary>
    public void OnNotifyMe()
    {
        SharedFunctions.LogFlurryEvent("SA_OnNotifyMe");

        tutorialNotifications.SetActive(false);
        DisableTutorial("SA_Notifications");

        notificationsButton.SetActive(false);
    }

    /// <summary>
    /// Schedules one reminder at the whole seconds of energy left, then one per droid spaced 13200
    /// apart: 600 seconds of energy and 2 droids give 600, 13800 and 27000.
    /// </summary>
    private void ScheduleNotification()
    {
        MainController.ScheduleNotification(Mathf.FloorToInt(availableEnergy), "Tiny Bots are running out of energy! Recharge Now?");
        for (int i = 0; i < droids.Count; i += 1)
        {
            MainController.ScheduleNotification(Mathf.FloorToInt(availableEnergy) + 13200 * (1 + i) /*(14400-1200)*/, "Tiny Bots are being attacked! Save them?");
        }
    }

    /// <summary>
    /// The price is 1 plus the whole hours bought above 14400, capped at 25: 60 upgrades reach
    /// 18000 and price 2, and price 25 needs 100800 or more.
    /// </summary>
    private int GetTimeUpgradePrice()
    {
        int currentMaxEnergyInHours = Mathf.FloorToInt((baseEnergyTime - 14400) / 3600.0f);
        return Mathf.Min(25, 1 + currentMaxEnergyInHours);
    }

    /// <summary>
    /// Each droid owned raises the price by one; with no droids the price is 1.
    /// </summary>
    private int GetDroidPrice()
    {
        return 1 + droids.Count;
    }

    /// <summary>
    /// Counts affordable actions, 0 to 2: the time upgrade, and a droid while under the tier cap.
    /// </summary>
    public override int GetNumberOfNotifications()
    {
        int returnValue = 0;

        if (MainController.GetGoldCollected(mainController.GetCoinsCollected()) >= GetTimeUpgradePrice())
        {
            returnValue += 1;
        }

        if (MainController.GetGoldCollected(mainController.GetCoinsCollected()) >= GetDroidPrice())
        {
            if (droids.Count < (MainController.IsPremium() ? 9 : 3))
            {
                returnValue += 1;
            }
        }

        return (returnValue);
    }

    /// <summary>
    /// Whole hours of energy; minutes and seconds subtract the larger units before flooring.
    /// </summary>
    public int GetAvailableEnergy_Hours()
    {
        return (Mathf.FloorToInt(availableEnergy / (60.0f * 60.0f)));
    }

    public int GetAvailableEnergy_Minutes()
    {
        return (Mathf.FloorToInt((availableEnergy - (GetAvailableEnergy_Hours() * 60.0f * 60.0f)) / (60.0f)));
    }

    public int GetAvailableEnergy_Seconds()
    {
        return (Mathf.FloorToInt(availableEnergy - (GetAvailableEnergy_Hours() * 60.0f * 60.0f) - (GetAvailableEnergy_Minutes() * 60.0f)));
    }

    /// <summary>
    /// At least one virus is wanted, or one per droid. A shortfall adds 2 rubble to a random tile
    /// and spawns a virus there, one per call; a surplus sets BurrowIn on the first virus in the
    /// list.
    /// </summary>
    private void SpawnViruses()
    {
        int virusesToSpawn = Mathf.Max(1, droids.Count);
        if (viruses.Count < virusesToSpawn)
        {
            SA_Tile tileToInfect = tiles[Random.Range(0, tiles.Count)] as SA_Tile;
            tileToInfect.SetRubble(tileToInfect.GetRubble() + 2, false);
            DeployVirus(tileToInfect.GetPositionX(), tileToInfect.GetPositionZ());
        }
        if (viruses.Count > virusesToSpawn && viruses.Count > 0)
        {
            (viruses[0] as GameObject).GetComponent<SA_Virus>().GetAnimationAnimator().SetBool("BurrowIn", true);
        }
    }

    /// <summary>
    /// Catches up first so the count reflects elapsed time, then sums whole coins over every grid
    /// cell; tileMap.Length serves both dimensions because the grid is square.
    /// </summary>
    public int GetCollectibleCoins()
    {
        FastForward();

        int finalValue = 0;
        for (int i = 0; i < tileMap.Length; i += 1)
        {
            for (int j = 0; j < tileMap.Length; j += 1)
            {
                if (tileMap[i][j] != null)
                {
                    finalValue += Mathf.FloorToInt(tileMap[i][j].GetCoins());
                }
            }
        }

        return (finalValue);
    }

    /// <summary>
    /// Returns the nearest qualifying droid, or null when none qualifies; strict less-than keeps
    /// the earlier of two equal distances.
    /// </summary>
    private SA_Droid GetClosestIdleDroid(Vector3 iPosition)
    {
        int closestDroidIndex = -1;
        float closestDistance = float.MaxValue;
        for (int i = 0; i < droids.Count; i += 1)
        {
            SA_Droid currentDroid = (droids[i] as GameObject).GetComponent<SA_Droid>();
            // Idle, travelling and digging droids qualify, the nearest one being chosen; dead
            // droids are skipped unless in one of those states.
            if (currentDroid.GetHealth() <= 0 || currentDroid.GetAIAnimator().GetCurrentAnimatorStateInfo(0).IsName("Idle") == false)
            {
                if (!currentDroid.GetAIAnimator().GetCurrentAnimatorStateInfo(0).IsName("TravelToDigsite"))
                {
                    if (!currentDroid.GetAIAnimator().GetCurrentAnimatorStateInfo(0).IsName("Dig"))
                    {
                        continue;
                    }
                }
            }
            if (Vector3.Distance(iPosition, currentDroid.transform.position) >= closestDistance)
            {
                continue;
            }

            closestDroidIndex = i;
            closestDistance = Vector3.Distance(iPosition, currentDroid.transform.position);
        }

        if (closestDroidIndex >= 0)
        {
            return (droids[closestDroidIndex] as GameObject).GetComponent<SA_Droid>();
        }

        return (null);
    }
}
