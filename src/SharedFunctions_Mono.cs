/*
 * Holds UI button handlers and sound helpers. Clicks log an event through
 * SharedFunctions.LogFlurryEvent and play guiClickSound on this object's AudioSource. Pause and
 * resume set Time.timeScale, and the sound toggle flips ApplicationSettings. Update sets
 * soundImage to match the current sound setting every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class SharedFunctions_Mono : MonoBehaviour
{   
    public AudioClip guiClickSound;

    //================================================================================
    // Button Callback
    //================================================================================

    public void OnGameCenterClick_Leaderboards()
    {
        // Finds the wrapper by tag on each click; if no object carries the GameCenterWrapper tag,
        // the lookup returns null and this call throws.
        GameObject.FindGameObjectWithTag( "GameCenterWrapper" ).GetComponent<GameCenterWrapper>().ShowLeaderboardGUI();
    }

    public void OnGameCenterClick_Achievments()
    {
        GameObject.FindGameObjectWithTag( "GameCenterWrapper" ).GetComponent<GameCenterWrapper>().ShowAchievmentsGUI();
    }

    //================================================================================
    
    public void OnSoundClick()
    {
        // Only the stored setting changes here; the icon follows on the next Update.
        ApplicationSettings.SetSoundsEnabled( !ApplicationSettings.IsSoundsEnabled() );

        OnGUIClick( "OnSoundClick" );
    }
    
    //================================================================================
    
    public void LogFlurryEvent( string iEventName )
    {
       SharedFunctions.LogFlurryEvent( iEventName );
    }

    //================================================================================

    public void OnPauseGame()
    {
        OnGUIClick( "OnPauseClick" );

        // A time scale of 0 stops scaled time such as physics and time-based animation, but Update
        // still runs, so the sound icon keeps refreshing while paused.
        Time.timeScale = 0.0f;
    }

    //================================================================================

    public void OnResumeGame()
    {
        OnGUIClick( "OnResumeClick" );

        // Resets to exactly 1, so any other scale in effect before pausing is not restored.
        Time.timeScale = 1.0f;
    }

    //================================================================================

    public void OnGUIClick( string iEventName )
    {
        LogFlurryEvent( iEventName );
		// The event is always logged; the sound is skipped when no clip is assigned.
		if ( guiClickSound != null )
		{
			SharedFunctions.PlayOneShot( GetComponent<AudioSource>(), guiClickSound );
		}
    }

    //================================================================================
    // Audio
    //================================================================================
    public Image soundImage;
    public Sprite soundOn;
    public Sprite soundOff;

	// Update is called once per frame
    void Update()
    {
		if ( soundImage != null )
		{
			// Polled every frame, so the icon also follows changes made from anywhere else.
			soundImage.sprite = ApplicationSettings.IsSoundsEnabled() ? soundOn : soundOff;
        }
    }

    //================================================================================

    public void PlaySound( AudioClip iAudioClip )
    {
        // A null clip is ignored rather than passed to PlayOneShot.
        if (iAudioClip != null)
        {
           SharedFunctions.PlayOneShot(GetComponent<AudioSource>(), iAudioClip );
        }
    }
}
