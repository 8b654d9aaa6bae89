/*
 * Holds the state machine shared by the game views. EnterState records the old state, lets a
 * subclass react through internalEnterState, then stores the new state, and each frame
 * internalUpdate forwards to internalUpdateState. It also keeps a per-game tutorial flag in
 * PlayerPrefs. It runs a hold-to-quit button whose animation, once played to its end, logs the
 * exit, calls onGameQuit and sends the main controller back to the main menu.
 */
using UnityEngine;

[System.Serializable]
public class GameBaseView : BaseView
{
	public enum State
	{
		None,
		Tutorial,
		Intro,
		InGame,
	    Winner,
		EndGame,
	    Shop
	}
	
	protected State state;
    protected State previousState;
	
	public GameObject appQuitButton;
	public Renderer appQuitButtonRenderer;
	public AudioSource appQuitAudioSource;

	public State GetState()
	{
		return state;
	}

    public State GetPreviousState()
    {
        return previousState;
    }

	public virtual string GetGameName ()
	{
		return string.Empty;
	}

	public virtual string GetGameNameShort() {
		return string.Empty;
	}

	protected virtual void internalEnterState (State iState)
	{
	}

	protected virtual void internalUpdateState ()
	{
	}

	protected virtual void onGameQuit ()
	{
	}

	protected override void internalInit ()
	{
	}
	
	protected override void internalShowView ()
	{
		SharedFunctions.LogFlurryEvent("Game_Start", "GameName", GetGameName());
	}
	
	protected override void internalHideView ()
	{
		if (appQuitButton != null)
		{
			appQuitButton.SetActive(false);
		}
	}
	
	protected override void internalUpdate ()
	{
		UpdateState();
	}

	/// <summary>
	/// A missing key reads as 1, so the tutorial shows until DisableTutorial writes 0 for that game
	/// name; any nonzero value counts as enabled.
	/// </summary>
	public static bool IsTutorialEnabled(string iGameName)
	{
		return PlayerPrefs.GetInt("ShowTutorial_" + iGameName, 1) == 0 ? false : true;
	}

	public static void DisableTutorial(string iGameName)
	{
		PlayerPrefs.SetInt("ShowTutorial_" + iGameName, 0);
	}

	/// <summary>
	/// Re-entering the current state does nothing. While internalEnterState runs, the state field
	/// still holds the old value and iState holds the new one.
	/// </summary>
	public void EnterState(State iState)
	{
		if (iState == state)
			return;
		
        previousState = state;
		internalEnterState(iState);
		state = iState;
	}

	private void UpdateState()
	{
		internalUpdateState();
	}

	protected int ProcessAppQuitButton ()
	{
		return ProcessAppQuitButton(mainCamera);
	}
	
	/// <summary>
	/// Returns the index of the touch holding the button, or -1. A touch that begins on the
	/// collider starts the animation and sound, and a touch that stays or moves on it keeps them
	/// going; with neither, the button resets. Only the first qualifying touch counts, because the
	/// loop breaks on it.
	/// </summary>
	protected int ProcessAppQuitButton (Camera iGUICamera)
	{
		bool buttonPressed = false;
		int touch = -1;
		
		for (int i = 0; i < InputTouchWrapper.GetTouchCount(); ++i)
		{
			TouchPhase phase = InputTouchWrapper.GetPhase(i);
			Ray tapRay = iGUICamera.ScreenPointToRay(InputTouchWrapper.GetPosition(i));
			
			if (appQuitButton.GetComponent<Collider>().bounds.IntersectRay(tapRay))
			{
				if (!appQuitButton.GetComponent<Animation>().isPlaying && phase == TouchPhase.Began)
				{
					appQuitButton.GetComponent<Animation>().Play();
					buttonPressed = true;
					touch = i;
					SharedFunctions.LogFlurryEvent("InGame_QuitStarted");
					appQuitAudioSource.Play();
					break;
				}
				else if (appQuitButton.GetComponent<Animation>().isPlaying &&
				         (phase == TouchPhase.Stationary || phase == TouchPhase.Moved))
				{
					buttonPressed = true;
					touch = i;
					break;
				}
			}
		}
		
		if (!buttonPressed)
		{
			ResetAppQuitButton();
		}
		
		// Reaching the end of the clip means the button was held for the whole animation, which
		// completes the quit.
		if (appQuitButton.GetComponent<Animation>()[appQuitButton.GetComponent<Animation>().clip.name].normalizedTime >= 1.0f)
		{
			SharedFunctions.LogFlurryEvent("InGame_QuitComplete");
			SharedFunctions.LogFlurryEvent("Game_Exit", "GameName", GetGameName());
			onGameQuit ();
			mainController.TransitionToState(MainController.State.MainMenu);
		}
		
		// The button is drawn fully opaque while held and at half alpha otherwise.
		SharedFunctions.SetAlpha(appQuitButtonRenderer, buttonPressed ? 1.0f : 0.5f);

	    return touch;
	}
	
	public void ResetAppQuitButton ()
	{
		SharedFunctions.SampleAnimation(appQuitButton.GetComponent<Animation>(), appQuitButton.GetComponent<Animation>().clip.name, 0.0f);
		if (appQuitAudioSource.isPlaying)
		{
			appQuitAudioSource.Stop();
		}
	}

    public virtual int GetNumberOfNotifications()
    {
        return 0;
    }
}
