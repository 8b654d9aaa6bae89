/*
 * Runs a 60-second match in which each level is a path instantiated from the current tier's pool
 * and shared by a red and a blue boiler. A level ends when both boilers finish while time remains;
 * it adds the tier's base score times the star multiplier and then spawns the next path. Failures
 * lower the multiplier once per level, and three levels advance the tier until the last one, which
 * repeats. When time runs out the paths are removed, stars are derived from the score, the score
 * is reported and achievements are checked. In tutorial mode two fixed paths replace the tier
 * pool.
 */
using UnityEngine;

public class MainController_BoilMe : MainController
{
	private const float kInitialMatchTime = 60f;
	private const int kNumLevelsPerTier = 3;

    /// <summary>
    /// paths is the pool a level is drawn from; tierBaseScore is multiplied by starsEarned at each
    /// completed level.
    /// </summary>
    [System.Serializable]
    public class TierData
    {
        public GameObject[]				paths;
        public float					tierBaseScore;
    }
    public TierData[]	tiers;

    public Renderer[]					timerDigits;
    /// <summary>
    /// Acts as the score multiplier: it starts at 1, rises by one per level without failure, and a
    /// failure never takes it below 1.
    /// </summary>
    private int starsEarned = 1;
    public Renderer[]					scoreDigits;
    public Renderer[]					endLevelScoreDigits;
    public Renderer[]					multiplierDigits;
    public Renderer[]					endGameStars;
    public GameObject					ingameScore;
    public GameObject					multiplierIcon;
    public GameObject					timer;
    public GameObject					moon;
    public GameObject					hat;
    public GameObject					endingFailure;
    public GameObject					endingSuccess;
    public GameObject					highscore;
    public Boiler						redBoiler;
    public Boiler						blueBoiler;
    public	Texture2D					endGameStarEnabled;
    public	Texture2D					endGameStarDisabled;
    public	Renderer					endingSuccessPhrase;
    public	Texture2D					endingPhraseSuccess;
    public	Texture2D					endingPhraseHighscore;
    public  AudioClip                   levelCompleteSound;
    public  AudioClip                   gameCompleteSound;
    public  AudioClip                   timerSound;

    private AudioSource                 levelCompleteAudio;

    private GameObject					path;
    private float						leftTime;
    /// <summary>
    /// Holds the previous frame's time so the countdown tick fires once per whole second.
    /// </summary>
    private float                       prievousLeftTime;
    /// <summary>
    /// Per-level flag, cleared in InitializePaths; hasLostStar is its match-wide counterpart and is
    /// never cleared here.
    /// </summary>
    private bool						isStarLost;
    private int							currentTier;
    private int							currentTierLevel;
    private float						score;
    private bool						hasLostStar;
    /// <summary>
    /// -1 means there is no previous path, so any pick is accepted.
    /// </summary>
    private int							lastPathID = -1;

    public GameObject                   tutorialPath1;
    public GameObject                   tutorialPath2;

    protected override void internalStart()
    {
        if(PlayerPrefs.GetInt("OptionsSound", 1) == 0)
        {
            foreach(AudioSource aud in this.GetComponents<AudioSource>())
                aud.enabled = false;
        }

		leftTime		= kInitialMatchTime;
        prievousLeftTime = kInitialMatchTime;
		// Speed is clip length divided by 60, so the clip plays once over the whole match; a
		// 12-second clip gets speed 0.2.
		moon.animation[moon.animation.clip.name].speed = moon.animation[moon.animation.clip.name].length / leftTime;

		// Higher layers take precedence in Unity's animation blending, so "end" overrides "score",
		// which overrides "idle".
		hat.animation["idle"].layer		= 0;
		hat.animation["score"].layer	= 1;
		hat.animation["end"].layer		= 2;

        SharedFunctions.SetRenderingEnabled(endingFailure, false);
        SharedFunctions.SetRenderingEnabled(endingSuccess, false);
        SharedFunctions.SetRenderingEnabled(highscore, false);

        // A separate source added at runtime for the level and match completion one-shots.
        levelCompleteAudio   = this.gameObject.AddComponent<AudioSource>();

        if(IsTutorialEnabled(GetGameName()))
        {
            InitializePaths(tutorialPath1);
        }
        else
        {
            InstantiatePaths();
        }
    }

    protected override void internalUpdate()
    {
        UpdateSounds();
        ResolveSorting();
        UpdateTimer();
        UpdateScoreCounter();
        UpdateStars();

        // Level completion is only accepted while time remains; DestroyPaths nulls path, so the
        // same level cannot complete twice.
        if(path != null &&
            redBoiler != null && blueBoiler != null &&
            redBoiler.IsFinished() && blueBoiler.IsFinished() &&
                0f < leftTime)
            OnLevelComplete();

        if(!endGameButtons.animation.isPlaying && 0f >= leftTime)
            OnMatchEnd();

        // Once the "start" clip has reached its end, the screen switches to "idle".
        if(1f <= endingFailure.animation["start"].normalizedTime && !endingFailure.animation.IsPlaying("idle"))
            endingFailure.animation.Play("idle");

        if(1f <= endingSuccess.animation["start"].normalizedTime && !endingSuccess.animation.IsPlaying("idle"))
            endingSuccess.animation.Play("idle");
    }

    public override string GetGameName()                { return "BoilMe"; }

    public override void OnMatchEnd(bool iIsHighscore = false)
    {
        DestroyPaths();

        hat.animation.CrossFade("end");
        foreach(Renderer renderer in scoreDigits)
            renderer.enabled = false;

        foreach(Renderer renderer in timerDigits)
            renderer.enabled = false;

        int nStars = EndGameStarsEarned();
        for(int i = 0; i < endGameStars.Length; i++)
            endGameStars[i].material.mainTexture = (i < nStars) ? endGameStarEnabled : endGameStarDisabled;

        if (PlayerPrefs.GetInt("OptionsSound", 1) == 1)
        {
            levelCompleteAudio.PlayOneShot(gameCompleteSound);
        }


        bool isNewHighscore = gameCenterWrapper.ReportScore(score, "grp.PritaVan_Highscore_1");
        // The success screen needs 3 or more stars or a new highscore; its phrase texture shows
        // which of the two applied.
        if(nStars >= 3 || isNewHighscore)
        {
            SharedFunctions.SetRenderingEnabled(endingFailure, false);
            SharedFunctions.SetRenderingEnabled(endingSuccess, true);
            endingSuccess.animation.Play("start");
            endingSuccessPhrase.material.mainTexture = isNewHighscore ? endingPhraseHighscore : endingPhraseSuccess;
        }
        else
        {
            SharedFunctions.SetRenderingEnabled(endingFailure, true);
            SharedFunctions.SetRenderingEnabled(endingSuccess, false);
            endingFailure.animation.Play("start");
        }


        // -- Check achievements --------------------

        if(!hasLostStar && 15 <= starsEarned && !gameCenterWrapper.IsAchievmentCompleted("grp.spellcasting"))
        {
            gameCenterWrapper.ReportAchievmentProgress("grp.spellcasting", 100f);
            isNewHighscore = true;
        }                

        if(5 <= nStars && !gameCenterWrapper.IsAchievmentCompleted("grp.hatapproves"))
        {
            gameCenterWrapper.ReportAchievmentProgress("grp.hatapproves", 100f);
            isNewHighscore = true;
        }

        base.OnMatchEnd(isNewHighscore);
    }

    /// <summary>
    /// Rerolls only once when the pick repeats the last path, so a second repeat is accepted; with
    /// a single path it is always 0.
    /// </summary>
    private void InstantiatePaths()
    {
        int newPathID = GetNewPathID();
        if(newPathID == lastPathID)
            newPathID = GetNewPathID();
        lastPathID = newPathID;

        InitializePaths(tiers[currentTier].paths[newPathID]);
    }

    private void InitializePaths(GameObject iSrc)
    {
        path = Instantiate(iSrc) as GameObject;
        // Both boilers are initialised on the same path instance, told apart by the colour name.
        redBoiler.Init(path, "Red");
        blueBoiler.Init(path, "Blue");
        
        isStarLost = false;
    }

    private void DestroyPaths()
    {
        // The null check lets both level completion and match end call this without destroying
        // twice.
        if(path != null)
        {
            Destroy(path);
            path = null;
            redBoiler.Destroy();
            blueBoiler.Destroy();
        }
    }

    private void UpdateTimer()
    {
        leftTime -= Time.deltaTime;
        // Clamps at zero and returns before redrawing, so the digits keep their last drawn value.
        if(0f >= leftTime)
        {
            leftTime = 0f;
            return;
        }
        
        // play timer sound
        if(4f > leftTime && Mathf.FloorToInt(leftTime) != Mathf.FloorToInt(prievousLeftTime))
        {
            timer.animation.Play();

            if (PlayerPrefs.GetInt("OptionsSound", 1) == 1)
            {
                audio.PlayOneShot(timerSound);
            } 
        }

        // Folds the doubled normalized time into a ping-pong: 0.25 gives 0.5, 0.5 gives 1 (fully
        // red), 0.75 gives 1.5, which folds back to 0.5.
        float t = Mathf.Abs(timer.animation[timer.animation.clip.name].normalizedTime * 2f);
        if(1f < t)
            t = 1f - Mathf.Abs(t - 1f);
        Color color = Color.Lerp(Color.white, Color.red, t);

        SharedFunctions.SplitDigit(Mathf.FloorToInt(0f < leftTime ? leftTime : 0f), timerDigits, true, true);
        foreach(Renderer timerDigit in timerDigits)
            timerDigit.material.color = color;

        prievousLeftTime = leftTime;
    }

    private void UpdateScoreCounter()
    {
        SharedFunctions.SplitDigit(Mathf.FloorToInt(score), scoreDigits, false, true);
        // The end-of-level digits are filled only after time has run out.
        if(0 >= leftTime)
            SharedFunctions.SplitDigit(Mathf.FloorToInt(score), endLevelScoreDigits, false, true);
    }

    void OnGUI()                        {}

    private void OnLevelComplete()
    {
        DestroyPaths();

        // A level with a failure earns no star; otherwise the multiplier rises before scoring, so
        // base 10 with starsEarned going from 2 to 3 adds 30.
        if(isStarLost)
            hasLostStar = true;
        else
        {
            starsEarned++;
            ingameScore.animation.Blend("multiplierGet", 1f, 0f);
        }

        score += tiers[currentTier].tierBaseScore * starsEarned;
        currentTierLevel++;
        // After three levels the tier advances unless it is the last, which then repeats;
        // lastPathID is reset because path IDs index the previous tier's array.
        if(kNumLevelsPerTier <= currentTierLevel && currentTier + 1 < tiers.Length)
        {
            currentTier++;
            currentTierLevel = 0;
            lastPathID = -1;
        }

		hat.animation.Blend("score");

        if (PlayerPrefs.GetInt("OptionsSound", 1) == 1)
        {
            levelCompleteAudio.PlayOneShot (levelCompleteSound);
        }

        ingameScore.animation.Blend("score", 1f, 0f);

        // Shows the highscore banner mid-match once the score beats the stored best, but only if
        // that best is above zero and the banner is not already playing.
        if(null != gameCenterWrapper
            && score > gameCenterWrapper.GetScore("grp.PritaVan_Highscore_1")
            && !highscore.animation.isPlaying
            && gameCenterWrapper.GetScore("grp.PritaVan_Highscore_1") > 0)
        {
            SharedFunctions.SetRenderingEnabled(highscore, true);
            highscore.animation.Play();
        }

        if(IsTutorialEnabled(GetGameName()))
        {
            InitializePaths(tutorialPath2);
        }
        else
        {
            InstantiatePaths();
        }
    }

    private void UpdateStars()
    {
        bool isActive = 0f < leftTime;
        SharedFunctions.SplitDigit(starsEarned, multiplierDigits, false, true);
        SharedFunctions.SetRenderingEnabled(multiplierDigits, isActive);
        multiplierIcon.renderer.enabled = isActive;
    }

    private void ResolveSorting()
    {
        RenderQueue.SortByY(moon, mainCamera.transform.position.y - mainCamera.farClipPlane,
                    mainCamera.transform.position.y - mainCamera.nearClipPlane);
        
        if(0f >= leftTime)
            RenderQueue.SortByY(endGameButtons, mainCamera.transform.position.y - mainCamera.farClipPlane,
                        mainCamera.transform.position.y - mainCamera.nearClipPlane);
    }

    private bool IsLastTier()                   {return currentTier + 1 >= tiers.Length;}
    /// <summary>
    /// Rounds a scaled random value, so the end indices are half as likely: with 3 paths, below
    /// 0.25 gives 0, 0.25 to 0.75 gives 1, above 0.75 gives 2.
    /// </summary>
    private int GetNewPathID()                  {return Mathf.RoundToInt((tiers[currentTier].paths.Length - 1) * Random.value);}
    private int EndGameStarsEarned()
    {
        // Fixed score thresholds: for example, a score of 300 falls below 1000 and earns 3 stars.
        if(score <   15)
            return 0;
        if(score <   50)
            return 1;
        if(score <  250)
            return 2;
        if(score < 1000)
            return 3;
        if(score < 2000)
            return 4;
        return 5;
    }

    private void UpdateSounds()
    {
        if(PlayerPrefs.GetInt("OptionsSound", 1) != 1)
            return;

        // The loop plays while time remains and at least one boiler is inactive; the next block
        // stops it once both are active or time is out.
        if(0f < leftTime)
        {
            if(!redBoiler.IsActive() || !blueBoiler.IsActive())
            {
                if(!audio.isPlaying)
                    audio.Play();
            }
        }

        if(0f >= leftTime || redBoiler.IsActive() && blueBoiler.IsActive())
        {
            if(audio.isPlaying)
                audio.Stop();
        }

        // After time runs out both boilers are deactivated every frame.
        if(0f >= leftTime)
        {
            blueBoiler.gameObject.active = false;
            redBoiler.gameObject.active = false;
        }
    }

    public void OnFailure()
    {
        SharedFunctions.Vibrate();

        // The multiplier drops at most once per level, since isStarLost stays set until the next
        // path.
        if(!isStarLost)
        {
            starsEarned = Mathf.Max(1, starsEarned - 1);
            ingameScore.animation.Blend("multiplierLoss", 1f, 0f);
        }

        isStarLost = true;
    }

    protected override void OnTutorialEnd()
    {
        base.OnTutorialEnd();
        // Reloads the current scene, which restarts all match state.
        Application.LoadLevel(Application.loadedLevelName);
    }
}
