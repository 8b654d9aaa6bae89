/*
 * Keeps a single persistent game-services component that holds the configured leaderboards and
 * achievements locally and feeds platform work through a first-in, first-out task queue. Public
 * calls update local values first and, once authenticated, enqueue send tasks. Update runs one
 * task at a time, waiting for each to finish before dequeuing the next, and starts tasks only
 * while isProcessingEnabled is set. A finished, successful authentication task triggers
 * OnAuthenticate, which marks the session authenticated and enqueues load tasks for auto-retrieve
 * leaderboards and, if enabled, achievements. Local data is saved when the app quits, loses focus
 * or is paused.
 */
using System.Collections;

public class GameCenterWrapper : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// Static, so any later copy of this component destroys itself in Awake and the first instance
    /// stays the only one.
    /// </summary>
    private static bool created = false;

    public bool autoLoadOniPhone;
    public bool syncAchievments;

    public GameCenterLeaderboard[] leaderboards;
    public GameCenterAchievement[] achievements;

    /// <summary>
    /// Set only by OnAuthenticate; until then reports change local values but queue no send tasks,
    /// and queued authentication tasks are still performed.
    /// </summary>
    private bool isAuthenticated;

    /// <summary>
    /// Non-generic queue of GameCenterTask objects, created in Awake; items are cast back with 'as'
    /// when dequeued.
    /// </summary>
    private Queue			tasks;
    /// <summary>
    /// The task in flight; null means Update may start the next queued one.
    /// </summary>
    private GameCenterTask  currentTask;

    public bool showDefaultAchievmentCompletionBanner = true;

    public bool autoLoadOniPAD = true;
    /// <summary>
    /// While false, tasks keep accumulating but none start, although a task already running is
    /// still collected when it finishes.
    /// </summary>
    public bool isProcessingEnabled = true; // disable this till user logs in

    //================================================================================
    // Core
    //================================================================================

    private void Awake()
    {
        // A second wrapper destroys its whole GameObject and returns before creating a queue or
        // initialising any data.
        if ( created )
        {
            UnityEngine.Object.Destroy( this.gameObject );
            return;
        }

        DontDestroyOnLoad( this );
        created = true;

        tasks = new Queue();

        // Every configured leaderboard and achievement is initialised once, at startup.
        for ( int i = 0; i < leaderboards.Length; ++i )
        {
            leaderboards[i].Init();
        }

        for ( int i = 0; i < achievements.Length; ++i )
        {
            achievements[i].Init();
        }
    }

    //================================================================================
    // Core
    //================================================================================

#region Core

	public void Authenticate()
	{
		// Only enqueues; if authentication has already succeeded by the time Update dequeues this
		// task, it is dropped without being performed.
		tasks.Enqueue( new GameCenterTask_Authenticate() );
	}

	/// <summary>
	/// Returns what SetPlayerScore returns, or false for an unknown ID; the upload is queued only
	/// when already authenticated, otherwise the score stays local.
	/// </summary>
	public bool ReportScore( float iScore, string iLeaderboardID )
	{
		bool didAcceptScore = false;
        GameCenterLeaderboard leaderboard = GetLeaderboard( iLeaderboardID );

        if ( leaderboard != null )
        {
            // when you just set players score any quick synchronisation issues with leaderboards / retrieval of past scores will not cause problems
            didAcceptScore = leaderboard.SetPlayerScore( iScore );

            // this will add the sending of the score to the task queue (they will process asap yes - as was already syncronised)
            if ( isAuthenticated )
            {
                tasks.Enqueue( new GameCenterTask_SendPlayerScore( leaderboard ) );
            }
        }
        else
        {
            UnityEngine.Debug.Log( "Unknown Leaderboard: " + iLeaderboardID );
        }
		return didAcceptScore;
    }

    //================================================================================

    public float GetScore( string iLeaderboardID )
    {
        // Returns the leaderboard's GetPlayerScore without queuing any task; -1 marks an unknown
        // ID.
        GameCenterLeaderboard leaderboard = GetLeaderboard( iLeaderboardID );

        if ( leaderboard != null )
        {
			return leaderboard.GetPlayerScore();
		}
        else
        {
            UnityEngine.Debug.Log( "Unknown Leaderboard: " + iLeaderboardID );
        }
        return -1.0f;
    }

    //================================================================================

    public int GetRank( string iLeaderboardID )
    {
        // Same lookup as GetScore, with -1 for an unknown leaderboard ID.
        GameCenterLeaderboard leaderboard = GetLeaderboard( iLeaderboardID );

        if ( leaderboard != null )
        {
			return leaderboard.GetPlayerRank();
		}
        else
        {
            UnityEngine.Debug.Log( "Unknown Leaderboard: " + iLeaderboardID );
        }
        return -1;
    }

    //================================================================================

    public bool IsAuthenticated()
    {
		return true;
    }

    //================================================================================

    private bool IsAuthenticating()
    {
		return false;
    }

    //================================================================================

    public void ShowLeaderboardGUI()
    {
        GameCenter.GameCenterPlatform.ShowLeaderboards();
    }

    //================================================================================

    public void ShowAchievmentsGUI()
    {
        GameCenter.GameCenterPlatform.ShowAchievements();
    }

    //================================================================================

    public bool ReportAchievmentProgress( string iAchievmentID, float iProgressCompleted )
    {
		// Mirrors ReportScore: progress is stored locally first, a send task is queued only once
		// authenticated, and the result is false for an unknown ID.
		bool hasReportedAchievementProgress = false;
        GameCenterAchievement achievement = GetAchievement( iAchievmentID );

        if ( achievement != null )
        {
            // as with leaderboards this will set 'locally'
            hasReportedAchievementProgress = achievement.SetPercentCompleted( iProgressCompleted );

            if ( isAuthenticated )
            {
                tasks.Enqueue( new GameCenterTask_SendAchievement( achievement ) );
            }
        }
        else
        {
            UnityEngine.Debug.Log( "Unknown Leaderboard: " + iAchievmentID );
        }
		return hasReportedAchievementProgress;
    }

    //================================================================================
    // Returns progress achievment '0-100 scale', returns  -1 for invalid achievmentID
    //================================================================================
    public float GetAchievmentProgress( string iAchievmentID )
    {
        GameCenterAchievement achievement = GetAchievement( iAchievmentID );

        if ( achievement != null )
        {
            return achievement.GetPercentCompleted();
        }
        else
        {
            UnityEngine.Debug.Log( "Unknown Leaderboard: " + iAchievmentID );
        }
		return -1.0f;
    }

    //================================================================================

    public bool IsAchievmentCompleted( string iAchievmentID )
    {
        // Example: progress of 100 or more counts as complete, while an unknown ID yields -1 and
        // therefore false.
        return GetAchievmentProgress( iAchievmentID ) >= 100.0f;
    }

    //================================================================================
    // This will check to ensure that the player has gone through the 'authentication' process (separately from the indirect 'prime' of accessing leaderboards etc)
    //================================================================================

    private static bool IsGameCenterEnabled()
    {
        // The flag lives in PlayerPrefs, so it persists between launches; a missing key reads as
        // 0, meaning disabled.
        return UnityEngine.PlayerPrefs.GetInt( "GameCenter_Enabled", 0 ) == 1;
    }

    //================================================================================

    private static void SetGameCenterEnabled( bool iValue )
    {
        // Stored as 1 or 0 to match the comparison in IsGameCenterEnabled.
        UnityEngine.PlayerPrefs.SetInt( "GameCenter_Enabled", iValue ? 1 : 0 );
    }

    //================================================================================

    void Update()
    {
        // if the current task we are performing there, is now complete process the results
        if ( currentTask != null )
        {
            // A finished task is cleared before the queue check below, so the next task can start
            // in the same frame.
            if ( currentTask.IsFinished() )
            {
                // if this was an authentication task
                if ( currentTask.GetType() == GameCenterTask.Type.Authenticate )
                {
                    // and it was successful, handle that
                    if ( ((GameCenterTask_Authenticate)currentTask).IsAuthenticated() )
                    {
                        OnAuthenticate();
                    }
                }                

                // Cleared for every finished task, authentication or not, failed or not; a failed
                // authentication is dropped and not retried here.
                currentTask = null;
            }
        }

        // is we have entries in the queue
        if ( tasks.Count > 0 && isProcessingEnabled) // this check here determins if we wish to disable the synching with gamecenter whilst the user is at the main-menu/Game-Center Login page
        {
            if ( currentTask == null )
            {
                // The cast relies on this class enqueuing only GameCenterTask objects.
                currentTask = tasks.Dequeue() as GameCenterTask;

                // if current task type is authenticated, 
                if ( currentTask.GetType() == GameCenterTask.Type.Authenticate && isAuthenticated )
                {
                    // Returning ends this frame's Update, so the next queued task waits until the
                    // following frame.
                    currentTask = null;
                    return;
                }

                // PerformTask only starts the work; completion is seen later when IsFinished is
                // polled at the top of Update.
                currentTask.PerformTask();
            }
        }
    }

    //================================================================================

    private void OnAuthenticate()
    {
        // The enabled flag is persisted before the load tasks are queued; those run after any
        // tasks already waiting.
        SetGameCenterEnabled( true );
        isAuthenticated = true;

        for ( int i = 0; i < leaderboards.Length; ++i )
        {
            if ( leaderboards[i].autoRetrieve )
            {
                tasks.Enqueue( new GameCenterTask_LoadPlayerScore( leaderboards[i]) );
            }
        }

        if ( syncAchievments )
        {
            tasks.Enqueue( new GameCenterTask_LoadAchievements( achievements ) );        
        }
    }

    //================================================================================

    private void OnApplicationQuit()
    {
        SaveData();
    }

    //================================================================================

    void OnApplicationFocus( bool hasFocus )
    {
        // Saving on focus loss and on pause, as well as on quit, covers apps that are suspended
        // rather than closed.
        if ( !hasFocus )
        {
            SaveData();
        }
    }

    //================================================================================

    void OnApplicationPause( bool pauseStatus )
    {
        if ( pauseStatus )
        {
            SaveData();
        }
    }

    //================================================================================

    private void SaveData()
    {
        // save leaderboards
        for ( int i = 0; i < leaderboards.Length; ++i )
        {
            // Each leaderboard and achievement persists itself; the wrapper only iterates over
            // them.
            leaderboards[i].SaveData();
        }

        // save achievments

        for ( int i = 0; i < achievements.Length; ++i )
        {
            achievements[i].SaveData();
        }
    }

    #endregion Core

    //================================================================================
    // Getters
    //================================================================================

    #region Getters

    private GameCenterLeaderboard GetLeaderboard( string iLeaderboardID )
    {
        // Linear search by exact ID; returns the first match if IDs repeat, or null, which callers
        // treat as unknown.
        for ( int i = 0; i < leaderboards.Length; ++i )
        {
            if ( leaderboards[i].leaderboardID == iLeaderboardID )
            {
                return leaderboards[i];
            }
        }

        return null;
    }

    //================================================================================

    private GameCenterAchievement GetAchievement( string iAchievementID )
    {
        // Same search as GetLeaderboard, by achievementID.
        for ( int i = 0; i < achievements.Length; ++i )
        {
            if ( achievements[i].achievementID == iAchievementID )
            {
                return achievements[i];
            }
        }
        
        return null;
    }

    #endregion Getters
}
