/*
 * Runs a virtual egg that grows only while it has stored heat, and hatches into a dragon after 270
 * days of total warm time. Age, remaining heat, unlocks, tutorial flags and the last heating time
 * are all kept in PlayerPrefs, so growth is caught up from the saved timestamp on show and on
 * resume. Rubbing the egg adds heat, capped by hat and scarf purchases. Each frame in game,
 * internalUpdateState calls UpdateView, which converts heat into age and drives the thermometer,
 * fetus, sounds and sunrays. It then handles clicks, rubbing, banner ads and tutorial visibility.
 */
using System;
using UnityEngine;

[System.Serializable]
public class BabyEggView : GameBaseView
{
    //UI
    public GameObject gui;
    public GameObject popupsGUI;
    public GameObject tutorialsGUI;
    public GameObject buyPopup;
    public GameObject birthdayPopup;
    //GUI
    public GameObject dragon;
    public GameObject egg;
    public GameObject timerBar;
    public GameObject bottomGUI;
    //shared objects
    public Renderer[] sunray;
    /// <summary>
    /// Read by index alongside sunray, so it needs at least as many entries; the negated local x of
    /// each transform, times 100, sets the target alpha of the matching sunray.
    /// </summary>
    public Transform[] sunrayOpacity;
    public GameObject eggCaped;
    public Transform[] backgroundIdleAnimated;
    public Renderer[] colorChangingObjects;
    //mobile
    public Transform[] thermometerAnimated;
    public GameObject buttonHat;
    public Renderer eggCollider;
    public Renderer eggShell;
    public Transform fetus;
    public Renderer fetusCircle;
    public Renderer currentDayProgressBar;
    public Transform thermometerProgressBar;
    public LabelViewSkinned currentDayLabel;
    public LabelViewSkinned thermometerLabel;
    public Texture2D thermometerHotTexture;
    public Texture2D thermometerColdTexture;
    public Renderer eggInsigeVeins;
    public Transform eggInsigeVeinsTransform;
    public AudioSource introSoundSource;
    public AudioSource musicSoundSource;
    public AudioSource heartbeatSoundSource;
    //tutorials
    public LabelViewSkinned tutorial1Label;
    public LabelViewSkinned tutorial2Label;
    public LabelViewSkinned tutorial2LaterButtonLabel;
    public LabelViewSkinned tutorial2NotifyButtonLabel;
    public LabelViewSkinned tutorial3Label;
    public GameObject[] tutorial1;
    public GameObject tutorial2;
    public GameObject tutorial3;
    public Renderer tutorial2LaterButton;
    public Renderer tutorial2NotifyButton;
    //birthday
    public Renderer[] birthdayDigits;
    //
    private Vector2 lastMousePosition;
    /// <summary>
    /// Smoothed copy of the heat duration shown on the thermometer label; UpdateView eases it
    /// toward the stored value at a rate of 10 times the frame delta.
    /// </summary>
    private float displayHeatDuration;
    /// <summary>
    /// Set only when rubbing pushes heat past the maximum; UpdateView clears it once heat drops
    /// below 95% of the maximum.
    /// </summary>
    private bool sunrayEnabled;
    /// <summary>
    /// Runs from 0 to 1; rises by 0.5 per second while rubbing and falls by 1 per second once the
    /// button is released, fading the shell, the caped egg and the heartbeat volume.
    /// </summary>
    private float eggTransparency;
    /// <summary>
    /// Latched once rubbing takes the transparency above 0.6; a banner ad can then show after the
    /// egg fades back out, and the latch is cleared again.
    /// </summary>
    private bool eggFullyWarmed;
    private bool displayTutorial2 = true;

    //---------------------------------------------------------------------------
    // Tutorials
    //---------------------------------------------------------------------------
    private static bool IsTutorial1Enabled()
    {
        // Tutorial flags default to enabled, so a fresh install starts with every tutorial
        // pending.
        return PlayerPrefs.GetInt("BE_Tutorial1Enabled", 1) == 1 ? true : false;
    }

    private static bool IsTutorial2Enabled()
    {
        return PlayerPrefs.GetInt("BE_Tutorial2Enabled", 1) == 1 ? true : false;
    }

    private static bool IsTutorial3Enabled()
    {
        return PlayerPrefs.GetInt("BE_Tutorial3Enabled", 1) == 1 ? true : false;
    }

    //---------------------------------------------------------------------------
    // Shared functions
    //---------------------------------------------------------------------------
    public static bool IsHatched()
    {
        // Hatched once the stored age reaches the birth age; every age figure here is in seconds.
        return GetAge() >= GetBirthAge();
    }

    private static float GetAge()
    {
        return PlayerPrefs.GetFloat("BE_EggAge", 0f);
    }

    private static float GetBirthAge()
    {
        // 270 days in seconds, which is 23,328,000.
        return 24f*60f*60f*270f;
    }

    public static int GetCurrentDay()
    {
        // Days are counted from 1, so age 0 is day 1 and an age of 25 hours (90,000 s) is day 2.
        return Mathf.FloorToInt(1f+GetAge()/60f/60f/24f);
    }

    public static float GetHeatDuration()
    {
        return PlayerPrefs.GetFloat("BE_EggHeatDuration", 0f);
    }

    private bool IsScarfUnlocked()
    {
        return PlayerPrefs.GetInt("BE_ScarfUnlocked", 0) == 1;
    }

    private bool IsHatUnlocked()
    {
        return PlayerPrefs.GetInt("BE_HatUnlocked", 0) == 1 || PlayerPrefs.GetInt("StoreKitWrapper_Purchased_FingerFight_NoAds", 0) == 1 || PlayerPrefs.GetInt("StoreKitWrapper_Purchased_FingerFights_Premium", 0) == 1;
    }

    private float GetMaxHeatDuration()
    {
        // Four hours of heat to start, plus 10 with the scarf and 20 with the hat, so the cap
        // ranges from 14,400 s up to 122,400 s.
        return 60f*60f*(4f + (IsScarfUnlocked() ? 10f : 0f) + (IsHatUnlocked() ? 20f : 0f));
    }

    private static void SetAge(float iAge)
    {
        PlayerPrefs.SetFloat("BE_EggAge", iAge);
    }

    private static void SetHeatDuration(float iHeatDuration)
    {
        PlayerPrefs.SetFloat("BE_EggHeatDuration", iHeatDuration);
    }

    public static void SetScarfUnlocked(bool iValue)
    {
        PlayerPrefs.SetInt("BE_ScarfUnlocked", iValue ? 1 : 0);
    }

    public static void SetHatUnlocked(bool iValue)
    {
        PlayerPrefs.SetInt("BE_HatUnlocked", iValue ? 1 : 0);
    }

    private void UpdateLastHeatingTime()
    {
        PlayerPrefs.SetString("BE_LastHeatTime", DateTime.UtcNow.ToString());
    }

    private float GetTimeSinceLastHeating()
    {
        // With no saved timestamp the default is the current time, so the elapsed time comes out
        // close to zero.
        TimeSpan timeElapsedSinceLastHeating = DateTime.UtcNow.Subtract(DateTime.Parse(PlayerPrefs.GetString("BE_LastHeatTime", DateTime.UtcNow.ToString())));
        return (float)timeElapsedSinceLastHeating.TotalSeconds;
    }

    private void UpdateGrow()
    {
        // Age grows by the time away, but never by more than the heat that was left. Example:
        // 3,600 s of heat and 5,400 s away add 3,600 s of age and leave the heat at 0. The heat
        // must be read before it is reduced on the next line.
        SetAge(GetAge()+Mathf.Min(GetTimeSinceLastHeating(), GetHeatDuration()));
        SetHeatDuration(Mathf.Max(0f, GetHeatDuration()-GetTimeSinceLastHeating()));
        UpdateLastHeatingTime();
        displayHeatDuration = GetHeatDuration();
    }

    /// <summary>
    /// The completion event is logged only on a change from enabled to disabled, so calling this
    /// again while already disabled logs nothing.
    /// </summary>
    private static void SetTutorial1Enabled(bool iValue)
    {
        if ((IsTutorial1Enabled()) && (!iValue))
        {
            SharedFunctions.LogFlurryEvent("BE_Tutorial1_Complete");
        }
        PlayerPrefs.SetInt("BE_Tutorial1Enabled", iValue ? 1 : 0);
    }

    private static void SetTutorial2Enabled(bool iValue)
    {
        if ((IsTutorial2Enabled()) && (!iValue))
        {
            SharedFunctions.LogFlurryEvent("BE_Tutorial2_Complete");
        }
        PlayerPrefs.SetInt("BE_Tutorial2Enabled", iValue ? 1 : 0);
    }

    private static void SetTutorial3Enabled(bool iValue)
    {
        if ((IsTutorial3Enabled()) && (!iValue))
        {
            SharedFunctions.LogFlurryEvent("BE_Tutorial3_Complete");
        }
        PlayerPrefs.SetInt("BE_Tutorial3Enabled", iValue ? 1 : 0);
    }

    public static float GetDayProgress()
    {
        // Fraction of the current day already passed; an age of 1.5 days is day 2 with a progress
        // of 0.5.
        float dayLength = 24f*60f*60f;
        return (GetAge()-(GetCurrentDay()-1)*dayLength)/dayLength;
    }

    //---------------------------------------------------------------------------
    // Game logic
    //---------------------------------------------------------------------------
    protected override void internalInit()
    {
        base.internalInit();
        // Tutorials 2 and 3 and the ad gate only act on this flag when it is true; this method
        // sets it to false.
        displayTutorial2 = false;
        //
        UpdateGrow();
        // The legacy Animation layers 1 to 3, with mixing transforms, limit each idle clip to its
        // own objects. This lets the dragon, background and thermometer clips play at the same
        // time without overriding each other.
        gui.GetComponent<Animation>()["dragon_idle"].AddMixingTransform(dragon.transform, true);
        gui.GetComponent<Animation>()["dragon_idle"].layer = 1;
        //
        gui.GetComponent<Animation>()["background_idle"].layer = 2;
        foreach (Transform backgroundIdleAnimatedObject in backgroundIdleAnimated)
        {
            gui.GetComponent<Animation>()["background_idle"].AddMixingTransform(backgroundIdleAnimatedObject, true);
        }
        //
        gui.GetComponent<Animation>()["thermometerIdle1"].layer = 3;
        gui.GetComponent<Animation>()["thermometerIdle2"].layer = 3;
        gui.GetComponent<Animation>()["thermometerGrow"].layer = 3;
        foreach (Transform thermometerAnimatedObject in thermometerAnimated)
        {
            gui.GetComponent<Animation>()["thermometerIdle1"].AddMixingTransform(thermometerAnimatedObject, true);
            gui.GetComponent<Animation>()["thermometerIdle2"].AddMixingTransform(thermometerAnimatedObject, true);
            gui.GetComponent<Animation>()["thermometerGrow"].AddMixingTransform(thermometerAnimatedObject, true);
        }
    }

    /// <summary>
    /// Puts the scene lighting in place, starts the sounds, and hides all popups and tutorials. It
    /// then catches up on growth and shows the birthday popup if the egg has not hatched. The view
    /// enters State.None, and internalUpdate later moves it to InGame.
    /// </summary>
    protected override void internalShowView()
    {
        base.internalShowView();
        Color ambientColor = new Color(0.2f, 0.2f, 0.2f);
        RenderSettings.ambientGroundColor = ambientColor;
        RenderSettings.ambientSkyColor = ambientColor;
        RenderSettings.ambientIntensity = 1f;
        RenderSettings.fog = false;
        Screen.orientation = ScreenOrientation.Portrait;
        introSoundSource.Play();
        musicSoundSource.Play();
        heartbeatSoundSource.Play();
        //
        gui.SetActive(true);
        tutorialsGUI.SetActive(true);
        popupsGUI.SetActive(true);
        buyPopup.SetActive(false);
        birthdayPopup.SetActive(false);
        foreach (GameObject tutorial1Object in tutorial1)
        {
            tutorial1Object.SetActive(false);
        }
        tutorial2.SetActive(false);
        tutorial3.SetActive(false);
        //
        gui.GetComponent<Animation>().Play("intro");
        gui.GetComponent<Animation>().Play("dragon_idle");
        gui.GetComponent<Animation>().Play("background_idle");
        gui.GetComponent<Animation>().Play(IsHatUnlocked() ? "thermometerIdle2" : "thermometerIdle1");
        //
        UpdateGrow();
        displayHeatDuration = GetHeatDuration();
        //birthday
        if (!IsHatched())
        {
            // The birthday digits show 271 minus the current day, so day 1 shows 270 and day 270
            // shows 1.
            birthdayPopup.SetActive(true);
            popupsGUI.GetComponent<Animation>().Play("Birthday");
            SharedFunctions.SplitDigit(271-GetCurrentDay(), birthdayDigits, true);
        }
        //
        appQuitButton.SetActive(false);
        SharedFunctions.LogFlurryEvent("BE_Enter_InGame");
        //force update to avoid delaying state update (normal update is delayed by intro animation)
        UpdateView();
        EnterState(State.None);
    }

    protected override void internalHideView()
    {
        base.internalHideView();
        musicSoundSource.Stop();
        heartbeatSoundSource.Stop();
        //
        gui.SetActive(false);
        tutorialsGUI.SetActive(false);
        popupsGUI.SetActive(false);
        buyPopup.SetActive(false);
    }

    /// <summary>
    /// Holds the view in State.None until the main controller finishes its transition, then starts
    /// the in-game state.
    /// </summary>
    protected override void internalUpdate()
    {
        base.internalUpdate();
        if (state == State.None)
        {
            if (!mainController.IsInTransition())
            {
                EnterState(State.InGame);
            }
        }
    }

    protected override void internalLateUpdate()
    {
    }

    //---------------------------------------------------------------------------
    // Log
    override public string GetGameName()
    {
        return "BabyEgg";
    }
    override public string GetGameNameShort()
    {
        return "BE";
    }
    
    protected override void internalEnterState(State iState)
    {
    }

    //---------------------------------------------------------------------------
    // Methods
    //---------------------------------------------------------------------------
    protected override void internalOnGUI()
    {
        // The day label and the heat countdown are drawn only before hatching; the countdown is
        // drawn only while heat remains.
        if (!IsHatched())
        {
            currentDayLabel.OnGUI(mainCamera, "DAY "+GetCurrentDay());
        }
        if ((!IsHatched()) && (GetHeatDuration() > 0))
        {
            // Splits the smoothed heat duration into clock parts; 3,725 s gives 1 hour, 2 minutes
            // and 5 seconds, shown as "1:02:05". Minutes and seconds are padded to two digits and
            // hours are not.
            int hours = Mathf.FloorToInt(displayHeatDuration/60f/60f);
            int minutes = Mathf.FloorToInt((displayHeatDuration-(hours*60f*60f))/60f);
            int seconds = Mathf.FloorToInt(displayHeatDuration-(hours*60f*60f)-(minutes*60f));
            thermometerLabel.OnGUI(mainCamera, hours+":"+((minutes > 9) ? minutes.ToString() : "0"+minutes)+":"+((seconds > 9) ? seconds.ToString() : "0"+seconds));
        }
        if (!buyPopup.activeSelf)
        {
            if (tutorial1[0].activeSelf)
            {
                tutorial1Label.OnGUI(mainCamera, "Rub the egg to raise its temperature");
            }
            if (tutorial2.activeSelf)
            {
                tutorial2Label.OnGUI(mainCamera, "Notify when I'm getting cold?");
                tutorial2LaterButtonLabel.OnGUI(mainCamera, "Later");
                tutorial2NotifyButtonLabel.OnGUI(mainCamera, "Yes!");
            }
            if (tutorial3.activeSelf)
            {
                tutorial3Label.OnGUI(mainCamera, "Heres' how much your egg has grown so far");
            }
        }
    }

    /// <summary>
    /// Order matters here. Escape leaves first, then UpdateView advances the simulation, then the
    /// birthday popup blocks all input until its animation ends. Clicks on the quit and hat buttons
    /// are handled before rubbing, so a handled click never also heats the egg.
    /// </summary>
    protected override void internalUpdateState()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            PlayGUIClickSound();
            mainController.TransitionToState(MainController.State.MainMenu);
            return;
        }
        //
        Ray ray = mainCamera.ScreenPointToRay(Input.mousePosition);
        //
        UpdateView();
        //
        appQuitButton.SetActive((!birthdayPopup.activeSelf) && (!buyPopup.activeSelf) && (!tutorial2.activeSelf));
        //birthday
        if (birthdayPopup.activeSelf)
        {
            // The popup closes once the "Birthday" clip reaches the end of its normalized time.
            // Every frame until then returns early, so no rubbing or ads can happen.
            if (popupsGUI.GetComponent<Animation>()["Birthday"].normalizedTime >= 1f)
            {
                birthdayPopup.SetActive(false);
            }
            return;
        }
        //
        bool clickHandled = false;
        // Button clicks act only on the frame the button goes down, and never while the buy popup
        // is open.
        if ((!buyPopup.activeSelf) && (Input.GetMouseButtonDown(0)))
        {
            if (appQuitButtonRenderer.bounds.IntersectRay(ray))
            {
                PlayGUIClickSound();
                mainController.TransitionToState(MainController.State.MainMenu);
                clickHandled = true;
            }
            else if ((!IsHatUnlocked()) && (buttonHat.GetComponent<Renderer>().bounds.IntersectRay(ray)) && (buttonHat.activeSelf))
            {
                buyPopup.SetActive(true);
                PlayGUIClickSound();
                SharedFunctions.LogFlurryEvent("BE_BuyHat_Show");
                clickHandled = true;
            }
        }
        //heat up egg
        if ((!clickHandled) && (Input.GetMouseButton(0)))
        {
            // Heat is added only on frames where the pointer has moved more than 5% of the screen
            // width from the last recorded position. That position is reset on each press and
            // after each counted move, so holding still does not warm the egg.
            if (eggCollider.bounds.IntersectRay(ray))
            {
                if (Vector2.Distance(lastMousePosition, new Vector2(Input.mousePosition.x, Input.mousePosition.y)) > Screen.width*0.05f)
                {
                    // Tutorial 3 is marked complete by rubbing, but only after tutorial 2 is
                    // already done.
                    if (!IsTutorial2Enabled())
                    {
                        SetTutorial3Enabled(false);
                    }
                    lastMousePosition = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
                    eggTransparency = Mathf.Min(1f, (eggTransparency+(Time.deltaTime*0.5f)));
                    if (eggTransparency > 0.6f)
                    {
                        eggFullyWarmed = true;
                    }
                    // Each counted frame adds 20% of the cap per second of frame time, so about
                    // five seconds of steady rubbing fills an empty egg. When the cap is passed,
                    // heat is clamped to it, the sunrays turn on and tutorial 1 is marked done.
                    SetHeatDuration(GetHeatDuration()+(Time.deltaTime*GetMaxHeatDuration()*0.2f));
                    if (GetHeatDuration() > GetMaxHeatDuration())
                    {
                        SetHeatDuration(GetMaxHeatDuration());
                        sunrayEnabled = true;
                        SetTutorial1Enabled(false);
                    }
                    gui.GetComponent<Animation>().Play("eggrub");
                }
            }
        }
        //alpha
        if (!Input.GetMouseButton(0))
        {
            // The egg fades back to opaque at twice the speed it cleared while rubbing.
            eggTransparency = Mathf.Max(0f, eggTransparency-Time.deltaTime);
        }
        if ((Input.GetMouseButtonUp(0)) && (gui.GetComponent<Animation>().IsPlaying("eggrub")))
        {
            gui.GetComponent<Animation>().Stop("eggrub");
        }
        //ads
        if ((eggFullyWarmed) && (eggTransparency <= 0.01f) && (!IsTutorial1Enabled()))
        {
            // A banner is shown at most once per full warm-and-fade cycle, and only when ads are
            // enabled. eggFullyWarmed is cleared only when the banner is shown.
            if ((!IsTutorial2Enabled()) || ((IsTutorial2Enabled()) && (!displayTutorial2)))
            {
                if (mainController.IsAdsEnabled())
                {
                    adWrapper.ShowBanner();
                    eggFullyWarmed = false;
                }
            }
        }
        //tutorials
        foreach (GameObject tutorial1Object in tutorial1)
        {
            // All tutorial 1 objects follow the saved flag. tutorial1[0] is also the one
            // internalOnGUI checks to draw its label, so the array must not be empty.
            tutorial1Object.SetActive(IsTutorial1Enabled());
        }
        // The tutorials show in sequence: tutorial 2 only after tutorial 1 is done, and tutorial 3
        // only after both are done.
        tutorial2.SetActive((!IsTutorial1Enabled()) && (IsTutorial2Enabled()) && (displayTutorial2));
        tutorial3.SetActive((!IsTutorial1Enabled()) && (!IsTutorial2Enabled()) && (IsTutorial3Enabled()) && (displayTutorial2));
    }

    /// <summary>
    /// On resume the warm state is reset and the time spent away is turned into growth. On pause,
    /// the cold reminders are scheduled while the egg is still unhatched.
    /// </summary>
    public void OnApplicationPause(bool pause)
    {
        if (!pause)
        {
            eggFullyWarmed = false;
            eggTransparency = 0;
            UpdateGrow();
        }
        else
        {
            if (!IsHatched())
            {
                ScheduleNotification();
            }
        }
    }

    /// <summary>
    /// Advances the simulation by one frame and refreshes every visual that depends on it. It is
    /// called from internalUpdateState and once directly from internalShowView.
    /// </summary>
    private void UpdateView()
    {
        eggCaped.SetActive(IsHatUnlocked());
        if (eggCaped.activeSelf)
        {
            SharedFunctions.SetAlpha(eggCaped.GetComponent<Renderer>(), 1f-eggTransparency);
        }
        //
        currentDayProgressBar.material.mainTextureOffset = new Vector2(-0.5f*GetDayProgress(), 0f);
        //thermometer
        thermometerProgressBar.localScale = new Vector3((0.54f+((IsHatUnlocked()) ? 0.46f : 0f))*GetHeatDuration()/GetMaxHeatDuration(), 1f, 1f);
        // The thermometer bar reaches full width only with the hat; without it, it tops out at
        // 0.54. Example: no hat, no scarf, 2 of 4 hours of heat gives a scale of 0.27.
        displayHeatDuration = Mathf.Lerp(displayHeatDuration, GetHeatDuration(), Time.deltaTime*10f);
        thermometerProgressBar.parent.GetComponent<Renderer>().material.mainTexture = (GetHeatDuration() > 0) ? thermometerHotTexture : thermometerColdTexture;
        //egg
        SharedFunctions.SetAlpha(eggShell, 1f-eggTransparency);
        //fetus
        fetus.localScale = Vector3.one*GetAge()/GetBirthAge();
        // The fetus scale and the texture offset track the share of the birth age reached; at day
        // 135 the scale is 0.5.
        fetusCircle.material.mainTextureOffset = new Vector2(0f, -GetAge()/GetBirthAge()*0.95f);
        //
        eggInsigeVeins.material.mainTextureOffset = new Vector2(0f, -eggInsigeVeinsTransform.localPosition.x*100f);
        // Music volume follows the heat fill ratio and heartbeat volume follows egg transparency,
        // each eased by one frame delta. Both are forced to 0 when sounds are disabled.
        musicSoundSource.volume = ApplicationSettings.IsSoundsEnabled() ? Mathf.Lerp(musicSoundSource.volume, GetHeatDuration()/GetMaxHeatDuration(), Time.deltaTime) : 0f;
        heartbeatSoundSource.volume = ApplicationSettings.IsSoundsEnabled() ? Mathf.Lerp(heartbeatSoundSource.volume, eggTransparency, Time.deltaTime) : 0f;
        //
        dragon.SetActive(IsHatched());
        egg.SetActive(!IsHatched());
        timerBar.SetActive(!IsHatched());
        bottomGUI.SetActive(!IsHatched());
        buttonHat.SetActive(false);
        // While heat lasts, each frame moves frame time from heat into age and re-stamps the
        // heating time. This way UpdateGrow later counts only the time the app was not running.
        if (GetHeatDuration() > 0f)
        {
            SetAge(GetAge()+Time.deltaTime);
            SetHeatDuration(GetHeatDuration()-Time.deltaTime);
            UpdateLastHeatingTime();
        }
        // Heat between 0 and 4 hours blends these objects from a blue tint to white; above 4 hours
        // they stay white. Each object's existing alpha is kept.
        foreach (Renderer colorChangingRenderer in colorChangingObjects)
        {
            //from 163, 202, 255 to 255 when heat 0 to 4*60*60
            colorChangingRenderer.material.color = Color.Lerp(new Color(163f/255f, 202f/255f, 255f/255f, colorChangingRenderer.material.color.a), new Color(1f, 1f, 1f, colorChangingRenderer.material.color.a), Mathf.Clamp(GetHeatDuration()/(4f*60f*60f), 0f, 1f));
        }
        // Once heat falls below 95% of the cap, the sunrays fade out. They stay off until rubbing
        // next fills the egg.
        if (GetHeatDuration() < GetMaxHeatDuration()*0.95f)
        {
            sunrayEnabled = false;
        }
        // Each sunray eases toward its animated target alpha at 10 times the frame delta, or
        // toward 0 while the sunrays are off.
        for (int i = 0;i < sunray.Length;i++)
        {
            SharedFunctions.SetAlpha(sunray[i], Mathf.Lerp(sunray[i].material.color.a, -sunrayOpacity[i].localPosition.x*100f*((sunrayEnabled) ? 1f : 0f), Time.deltaTime*10f));
        }
        // Records where a press starts, so the rubbing distance check measures from this point.
        if (Input.GetMouseButtonDown(0))
        {
            lastMousePosition = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        }
    }

    /// <summary>
    /// Closes the buy popup for any product. The hat product or the premium product unlock the hat,
    /// and the scarf product unlocks the scarf. The grow animation is restarted for the scarf but
    /// not for the hat if it is already playing.
    /// </summary>
    public void OnPurchaseSuccessful(string iProductID)
    {
        buyPopup.SetActive(false);
        if ((iProductID == "BabyEgg_WoolyHat") || (iProductID == "FingerFights_Premium"))
        {
            SetHatUnlocked(true);
            if (!gui.GetComponent<Animation>().IsPlaying("thermometerGrow"))
            {
                gui.GetComponent<Animation>().Play("thermometerGrow");
            }
        }
        if (iProductID == "BabyEgg_WoolyScarf")
        {
            SetScarfUnlocked(true);
            gui.GetComponent<Animation>().Play("thermometerGrow");
        }
    }

    private void ScheduleNotification()
    {
        // No reminders are scheduled while tutorial 2 is still pending.
        if (IsTutorial2Enabled())
        {
            return;
        }
        // The first reminder fires when the remaining heat runs out, measured in seconds from now.
        MainController.ScheduleNotification(GetHeatDuration(), "Your Baby Egg is getting cold. Warm Now?");
        // A second reminder after 24 hours is added only when less than 20 hours of heat remain.
        if (GetHeatDuration() < 20f*60f*60f)
        {
            MainController.ScheduleNotification(24f*60f*60f, "Your Baby Egg is freezing. Warm Now?");
        }
    }
}
