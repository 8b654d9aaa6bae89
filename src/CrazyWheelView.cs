/*
 * Runs the lane-dodging wheelchair game through the overridden view hooks: showing the view sets
 * up lighting, fog and sounds, then the state moves from None to Intro to InGame to EndGame.
 * During InGame, UpdateHighway scrolls 40-unit road segments past the player at 5 units per second
 * and counts that as playDistance, while car spawning, swipe input and coin payouts share the same
 * update. Swipes move wheelchairPosition between -1 and 1, and both the wheelchair and camera
 * slide toward z = position × 2 to match the car lanes. Reaching 40 + 10 × level distance ends the
 * round, raises the level and clears all spawned cars and segments; the level is read from
 * PlayerPrefs on init and written only by SaveData.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

[System.Serializable]
public class CrazyWheelView : GameBaseView
{
    public Transform mainCameraNode;
    public Transform mainCameraTarget;
    public Animator mainCameraAnimator;
    public GameObject wheelchairGO;
    public Animator wheelchairAnimator;
    public GameObject[] carPrefab;
    public GameObject highwayPrefab;
    public GameObject hospitalGO;
    public GameObject finishLineGO;
    public GameObject silverCoinsCounterGUI;
    public Image silverCoinCounterIcon;
    public Text silverCoinCounterValue;

    private bool mouseTrackingEnabled;
    /// <summary>
    /// Lane index from -1 to 1; doubled to give the z of the car lanes -2, 0 and 2.
    /// </summary>
    private int wheelchairPosition = 0;
    private float lastSpawnTime = 0.0f;
    private ArrayList carList;
    private ArrayList highwayArray;
    private float time = 0.0f;
    /// <summary>
    /// Distance covered this round, in scroll units; it grows only in InGame.
    /// </summary>
    private float playDistance = 0.0f;
    private Vector3 mouseStartPosition = Vector3.zero;
    public GameObject highwayRoot = null;
    /// <summary>
    /// x of the newest segment relative to highwayRoot; starting at -40 puts the first segment at
    /// 0.
    /// </summary>
    private int lastHighwayPosition = -40;
    /// <summary>
    /// playDistance at the last coin payout, used for the next 15-unit threshold and the counter
    /// fill.
    /// </summary>
    private float lastCoinDistance;
    /// <summary>
    /// Coins given at the next payout; it grows by one after each payout.
    /// </summary>
    private int coinBonus = 1;
    
    private int level;

    public AudioSource wheelchairAudioSource;
    public AudioSource wheelchairTurnAudioSource;

    public AudioSource madLaughAudioSource;
    public AudioSource carCrashAudioSource;
    public AudioSource ambulanceAudioSource;
    public AudioSource trafficAudioSource;
    public AudioClip[] madLaughSounds;

    public GameObject directionalLight;

    public OnePlayerGameEndGameView endGameView;
    public OnePlayerGameInGameView inGameView;

    public Renderer background;
    public Transform backgroundOpacityNode;

    public int GetLevel()
    {
        return level;
    }

    public float GetTime()
    {
        return time;
    }

    protected override void internalInit()
    {
        base.internalInit();
        carList = new ArrayList();
        highwayArray = new ArrayList();
        // Loads the level before either child view is initialised.
        LoadData();

        endGameView.Init(this);
        inGameView.Init(this);
    }

    protected override void internalShowView()
    {
        base.internalShowView();
        Screen.orientation = ScreenOrientation.LandscapeLeft;
        Reset();

        // Traffic starts silent and internalUpdateState fades its volume toward 1.
        trafficAudioSource.Play();
        trafficAudioSource.volume = 0.0f;

        lastCoinDistance = 0.0f;

        hospitalGO.SetActive(true);
        finishLineGO.SetActive(true);
        mainCameraNode.gameObject.SetActive(true);
        directionalLight.SetActive(true);

        Color lColor = new Color(191.0f / 255.0f, 229.0f / 255.0f, 233.0f / 255.0f);
        RenderSettings.ambientGroundColor = lColor;
        RenderSettings.ambientSkyColor = lColor;
        RenderSettings.ambientIntensity = 0.75f;

        RenderSettings.fogColor = new Color(198.0f / 255.0f, 237.0f / 255.0f, 249.0f / 255.0f);
        RenderSettings.fogDensity = 0.015f;
        RenderSettings.fog = true;
        RenderSettings.fogMode = FogMode.ExponentialSquared;

        mainCamera.transform.LookAt(mainCameraTarget);

        DisableTutorial(GetGameName());
        Screen.orientation = ScreenOrientation.LandscapeLeft;
        // Entering None makes internalUpdate wait until mainController has finished its transition
        // before moving to Intro.
        EnterState(State.None);
    }

    protected override void internalHideView()
    {
        base.internalHideView();
        wheelchairGO.SetActive(false);
        hospitalGO.SetActive(false);
        highwayRoot.SetActive(false);
        mainCameraNode.gameObject.SetActive(false);
        directionalLight.SetActive(false);
        silverCoinsCounterGUI.SetActive(false);
        finishLineGO.SetActive(false);

        wheelchairAudioSource.Stop();
        wheelchairTurnAudioSource.Stop();
        carCrashAudioSource.Stop();
        ambulanceAudioSource.Stop();
        madLaughAudioSource.Stop();
        trafficAudioSource.Stop();

        endGameView.HideView();
        inGameView.HideView();
    }

    protected override void internalUpdate()
    {
        base.internalUpdate();
        // The node's negated x is used as the background alpha, so animating that node fades the
        // background.
        SharedFunctions.SetAlpha(background, -backgroundOpacityNode.localPosition.x);

        mainCamera.transform.LookAt(mainCameraTarget);
        // The camera follows the lane at the same 9.9 units per second as the wheelchair, keeping
        // the two aligned during a lane change.
        mainCameraNode.transform.position = new Vector3(mainCameraNode.transform.position.x, mainCameraNode.transform.position.y, Mathf.MoveTowards(mainCameraNode.transform.position.z, wheelchairPosition * 2.0f, Time.deltaTime * 9.9f));

        if(state == State.None && !mainController.IsInTransition()) EnterState(State.Intro);
        if(state == State.InGame)
        {
            // The remaining distance is clamped at 0, since playDistance can pass the target
            // within the last frame.
            inGameView.Update(Mathf.Max(0, GetRequiredLevelScore(level) - playDistance), GetRequiredLevelScore(level));
        }
    }

    protected override void internalLateUpdate()
    {
    }

    public override string GetGameName()
    {
        return "CrazyWheel";
    }

    public override string GetGameNameShort()
    {
        return "CW";
    }

    protected override void internalEnterState(State iState)
    {
        switch(iState)
        {
            case State.InGame:
                SharedFunctions.LogFlurryEvent("CW_Enter_InGame");
                lastCoinDistance = 0.0f;
                coinBonus = 1;
                silverCoinsCounterGUI.SetActive(true);
                silverCoinCounterIcon.fillAmount = 0.0f;
                // The counter shows double the bonus for premium players; only the shown value is
                // doubled here.
                silverCoinCounterValue.text = MainController.IsPremium() ? (coinBonus * 2).ToString() : coinBonus.ToString();

                inGameView.ShowView(GetRequiredLevelScore(level));
            break;
            
            case State.Intro:
                Reset();

                hospitalGO.SetActive(true);
                highwayRoot.SetActive(true);
                wheelchairGO.SetActive(true);

                wheelchairAnimator.GetComponent<Animator>().Play("Intro");
                mainCameraAnimator.Play("Intro");
                // Update(0) applies the Intro pose at once instead of on the next animator step.
                wheelchairAnimator.Update(0.0f);
                mainCameraAnimator.Update(0.0f);

                // The finish line stands at the required distance along x; with level 3 that is
                // 70.
                finishLineGO.transform.localPosition = new Vector3(GetRequiredLevelScore(level), 0.0f, 0.0f);

                mainCamera.transform.LookAt(mainCameraTarget);

                wheelchairAudioSource.Play();

                // The coroutine runs on mainController and plays the laugh after half a second.
                mainController.StartCoroutine(PlayMadDelayed(0.5f));

                // Round time counts from the intro, but only InGame frames add to it.
                time = 0.0f;
            break;

            case State.EndGame:
                // The fraction is capped at 1, and the bonus uses the level just played, before
                // the increment below: levels 1 to 10 give 1 coin, 11 to 20 give 2.
                endGameView.ShowView(level, Mathf.Min(1.0f, playDistance / GetRequiredLevelScore(level)), GetLevelBonusCoins(level));

                // Crash and ambulance sounds play only when the round ended short of the target,
                // that is, when a car hit the wheelchair.
                if(playDistance < GetRequiredLevelScore(level))
                {
                    carCrashAudioSource.Play();
                    ambulanceAudioSource.Play();
                }

                wheelchairGO.SetActive(false);
                hospitalGO.SetActive(false);
                highwayRoot.SetActive(false);
                silverCoinsCounterGUI.SetActive(false);

                wheelchairAudioSource.Stop();

                // Rounding means playDistance of at least target minus 0.5 counts as a pass; the
                // level stops at 99.
                if(Mathf.RoundToInt(playDistance) >= GetRequiredLevelScore(level)) level = Mathf.Min(99, level + 1);

                foreach(GameObject lCar in carList)
                {
                    Object.Destroy(lCar);
                }

                foreach(GameObject lHighway in highwayArray)
                {
                    Object.Destroy(lHighway);
                }

                carList.Clear();
                highwayArray.Clear();

                SharedFunctions.LogFlurryEvent("CW_Enter_EndGame", "Time", Mathf.RoundToInt(time).ToString());

                inGameView.HideView();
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
                endGameView.OnGUI();
            break;
        }
    }

    protected override void internalUpdateState()
    {
        Ray lMouseRay = mainCamera.ScreenPointToRay(Input.mousePosition);
        // Traffic volume eases toward 0 in EndGame and toward 1 otherwise, at a rate of twice the
        // frame time.
        trafficAudioSource.volume = Mathf.Lerp(trafficAudioSource.volume, state == State.EndGame ? 0.0f : 1.0f, Time.deltaTime * 2.0f);

        switch(state)
        {
            case State.Intro:
                // Play starts once the camera's intro animation reaches its InGame_Idle state.
                if(mainCameraAnimator.GetCurrentAnimatorStateInfo(0).IsName("InGame_Idle")) EnterState(State.InGame);
                // UpdateHighway runs during the intro to lay out segments, but it scrolls nothing
                // outside InGame.
                UpdateHighway();
            break;
            
            case State.InGame:
                time += Time.deltaTime;  

                // A coin is paid each time playDistance reaches a new multiple of 15: with
                // lastCoinDistance 15.2, floor(30.0 / 15) = 2 ≥ 1 + 1 pays at 30.
                if(Mathf.FloorToInt(playDistance / 15.0f) >= Mathf.FloorToInt(lastCoinDistance / 15.0f) + 1)
                {
                    // Storing the exact distance rather than the multiple keeps the fill below in
                    // the range 0 to 1 until the next payout.
                    lastCoinDistance = playDistance;
                    mainController.GiveCoins(coinBonus);
                    silverCoinsCounterGUI.GetComponent<Animator>().SetTrigger("GetCoin");
                    SharedFunctions.PlayOneShot(inGameView.coinCounterSoundSource, inGameView.coinCounterSounds[Random.Range(0, inGameView.coinCounterSounds.Length)], 1.0f);
                    coinBonus++;
                    silverCoinCounterValue.text = MainController.IsPremium() ? (coinBonus * 2).ToString() : coinBonus.ToString();
                }

                // With lastCoinDistance 15.2 and playDistance 22.7, the icon is half filled.
                silverCoinCounterIcon.fillAmount = (playDistance - lastCoinDistance) / 15.0f;
                
                // The wheelchair slides 9.9 units per second toward z = wheelchairPosition × 2.
                wheelchairGO.transform.position = new Vector3(wheelchairGO.transform.position.x, wheelchairGO.transform.position.y, Mathf.MoveTowards(wheelchairGO.transform.position.z, wheelchairPosition * 2.0f, Time.deltaTime * 9.9f));
                
                if(Input.GetMouseButtonDown(0))
            {
                mouseStartPosition = Input.mousePosition;
                // Tracking allows one lane change per press; the change blocks below turn it off.
                mouseTrackingEnabled = true;
                }
                
                // A drag of at least a tenth of the screen width, for example 192 pixels on a
                // 1920-pixel screen, to the right moves the wheelchair to lower z unless it is
                // already at -1.
                if(mouseTrackingEnabled && Input.GetMouseButton(0)
                   && Input.mousePosition.x > mouseStartPosition.x
                   && Mathf.Abs(Input.mousePosition.x - mouseStartPosition.x) >= Screen.width * 0.1f
                   && wheelchairPosition > -1)
                {
                    wheelchairPosition--;
                mouseTrackingEnabled = false;
                    wheelchairAnimator.SetTrigger("TurnRight");
                    wheelchairTurnAudioSource.Play();
                }

            // The mirror case: a leftward drag moves to higher z, up to lane 1.
            if(mouseTrackingEnabled && Input.GetMouseButton(0)
                   && Input.mousePosition.x < mouseStartPosition.x
               && Mathf.Abs(Input.mousePosition.x - mouseStartPosition.x) >= Screen.width * 0.1f
               && wheelchairPosition < 1)
            {
                wheelchairPosition++;
                mouseTrackingEnabled = false;
                wheelchairAnimator.SetTrigger("TurnLeft");
                wheelchairTurnAudioSource.Play();
            }

                if(Input.GetMouseButtonUp(0))
            {
                    mouseTrackingEnabled = false;
            }

            // Spawn rolls happen every half second, one for each lane (-2, 0 and 2). Each has a
            // 22.5% chance, and the third is skipped if two cars already spawned, so at most two
            // cars spawn per tick and one lane stays free.
            if(Time.time - lastSpawnTime >= 0.5f)
            {
                // Reset sets lastSpawnTime to 0, so the first roll in a round happens on the first
                // InGame frame.
                lastSpawnTime = Time.time;

                int lCount = 0;

                if(Random.value < GetSpawnChance())
                {
                    // Cars are attached to highwayRoot's parent rather than to highwayRoot, so the
                    // scrolling does not move them; they drive on their own.
                    GameObject lCar = SharedFunctions.AttachPrefab(highwayRoot.transform.parent, carPrefab[Random.Range(0, carPrefab.Length)]);
                    // Each roll's car starts in its own lane and dodges to other lanes by itself.
                    lCar.transform.localPosition = new Vector3(150.0f, 0.0f, -2.0f);
                    carList.Add(lCar);
                    lCount++;
                }

                if(Random.value < GetSpawnChance())
                {
                    GameObject lCar = SharedFunctions.AttachPrefab(highwayRoot.transform.parent, carPrefab[Random.Range(0, carPrefab.Length)]);
                    lCar.transform.localPosition = new Vector3(150.0f, 0.0f, 0.0f);
                    carList.Add(lCar);
                    lCount++;
                }

                if(Random.value < GetSpawnChance() && lCount < 2)
                {
                    GameObject lCar = SharedFunctions.AttachPrefab(highwayRoot.transform.parent, carPrefab[Random.Range(0, carPrefab.Length)]);
                    lCar.transform.localPosition = new Vector3(150.0f, 0.0f, 2.0f);
                    carList.Add(lCar);
                    lCount++;
                }
            }

            // The end check comes after spawning, so a finishing frame can still add cars; EndGame
            // destroys them.
            if(Mathf.FloorToInt(playDistance) >= GetRequiredLevelScore(level)) EnterState(State.EndGame);
            UpdateHighway();
            break;

            case State.EndGame:
                endGameView.Update(lMouseRay);
            break;
        }
    }

    public void OnApplicationPause(bool pause)
    {
        if(pause)
        {
        }
    }

    private IEnumerator PlayMadDelayed(float iTime)
    {
        yield return new WaitForSeconds(iTime);
        PlayMadLaughSound();
    }

    public void PlayMadLaughSound() 
    {
        madLaughAudioSource.PlayOneShot(madLaughSounds[Random.Range(0, madLaughSounds.Length)]);
    }

    private void UpdateHighway()
    {
        if(state == State.InGame)
        {
            // The hospital scrolls with the road so it recedes at the same speed.
            highwayRoot.transform.localPosition -= new Vector3(Time.deltaTime * 5.0f, 0.0f, 0.0f);
            hospitalGO.transform.localPosition -= new Vector3(Time.deltaTime * 5.0f, 0.0f, 0.0f);
            playDistance += Time.deltaTime * 5.0f;
        }

        // Segments are added 40 units apart until the newest reaches 90 in parent space: with the
        // root at 0 and last at -40 it places 0, 40, 80 and 120, then stops.
        while(lastHighwayPosition + highwayRoot.transform.localPosition.x < 90)
        {
            lastHighwayPosition += 40;
            GameObject lHighway = Object.Instantiate(highwayPrefab);
            lHighway.transform.parent = highwayRoot.transform;
            lHighway.transform.localPosition = new Vector3(lastHighwayPosition, 0.0f ,0.0f);
            highwayArray.Add(lHighway);
        }

        // Segments are kept in spawn order, so only the front of the list needs checking once it
        // scrolls past -50 (its place under the scrolling root plus the root's own).
        while(highwayArray.Count > 0 && (highwayArray[0] as GameObject).transform.localPosition.x + highwayRoot.transform.localPosition.x < -50.0f)
        {
            GameObject lHighway = highwayArray[0] as GameObject;
            highwayArray.Remove(lHighway);
            Object.Destroy(lHighway.gameObject);
        }
    }

    private float GetSpawnChance()
    {
        return 0.225f;
    }

    /// <summary>
    /// Restores round state and the scroll positions; the level is left unchanged.
    /// </summary>
    private void Reset()
    {
        wheelchairPosition = 0;
        lastSpawnTime = 0.0f;
        playDistance = 0.0f;
        lastHighwayPosition = -40;
        coinBonus = 1;
        lastCoinDistance = 0.0f;

        highwayRoot.transform.localPosition = Vector3.zero;
        hospitalGO.transform.localPosition = Vector3.zero;
        wheelchairGO.transform.localPosition = Vector3.zero;
    }

    private void LoadData()
    {
        // A player with no saved level starts at 1, so the first target is 50.
        level = PlayerPrefs.GetInt(GetGameNameShort() + "_Level", 1);            
    }

    public void SaveData()
    {
        PlayerPrefs.SetInt(GetGameNameShort() + "_Level", level);
    }

    /// <summary>
    /// Target distance grows by 10 per level: level 1 needs 50, level 99 needs 1030.
    /// </summary>
    private static int GetRequiredLevelScore(int iLevel)
    {
        return 40 + iLevel * 10;
    }

    private static int GetLevelBonusCoins(int iCompletedLevel)
    {
        return Mathf.CeilToInt(iCompletedLevel / 10.0f);
    }

    public override void OnEndGameOutroComplete()
    {
        endGameView.OnEndGameOutroComplete();
    }

    public override void OnEndGameIntroComplete()
    {
        endGameView.OnEndGameIntroComplete();
    }

}
