/// <summary>
/// Specialises MainController for a soccer match. Its start hook passes the release force cap and
/// dark-spot colliders to the finger manager, and its update hook lets free fingers grab balls and
/// keeps an ambient loop playing. Goals scored in the gates call PlayCheerSound, and a full gate
/// calls RedPlayerWins or BluePlayerWins, which raise the winner's stored score, set the winner
/// flag and end the match. Ending the tutorial clears both gates.
/// </summary>
public class MainController_FingerSoccer : MainController
{
	public UnityEngine.Texture2D redPlayerFlag;
	public UnityEngine.Texture2D bluePlayerFlag;
	public UnityEngine.GameObject winnerFlag;
	public UnityEngine.Renderer[] redPlayerScoreBoard;
	public UnityEngine.Renderer[] bluePlayerScoreBoard;
	public UnityEngine.AudioClip goalCheerSound;
	public UnityEngine.AudioClip ambientSound;
	public UnityEngine.Collider[] darkSpots;
	public SoccerGate redGate;
	public SoccerGate blueGate;


	float kMaxBallReleaseForce = 7.5f;
	
	protected override void internalStart()
	{	
		audio.enabled = UnityEngine.PlayerPrefs.GetInt("OptionsSound", 1) == 1;
		
		fingerManager.SetMaxReleaseForce(kMaxBallReleaseForce);
		fingerManager.SetDarkSpots(darkSpots);
	}

	protected override void internalUpdate()
	{
		ProcessFingerTouch();
		
		// A cheer clip is set with loop off, so once it ends nothing is playing and the looping
		// ambient clip is restored. It is only played when sound is on.
		if (audio.isPlaying == false)
		{
			audio.loop = true;
			audio.clip = ambientSound;
			if (UnityEngine.PlayerPrefs.GetInt("OptionsSound", 1) == 1)
			{
				audio.Play();
			}
		}
	}
	
	public override string GetGameName()
	{
		return "FingerSoccer";
	}

	public override void OnMatchEnd(bool iIsHighscore = false)
	{
		 // The score boards are drawn after the base match-end handling, from the already updated
		 // scores.
		 base.OnMatchEnd(iIsHighscore);

		SharedFunctions.SplitDigit(GetBluePlayerScore(), bluePlayerScoreBoard, false, true);
		SharedFunctions.SplitDigit(GetRedPlayerScore(), redPlayerScoreBoard, true, true);
	}

	void ProcessFingerTouch()
	{
		foreach(FingerData fingerData in fingerManager.fingersData)
		{
			// Only a finger holding nothing can grab a ball it touches. Any other finger holding
			// that ball is released first, so a ball has at most one holder.
			if (fingerData.hits != null && fingerData.hits.tag == "SoccerBall" && fingerData.attachedGO == null)
			{
				foreach(FingerData finger in fingerManager.fingersData)
				{
					if (finger.attachedGO == fingerData.hits)
					{
						finger.Release(0);
					}
				}
				fingerData.Attach(fingerData.hits);
			}
		}
	}
	
	public void BluePlayerWins()
	{
		SetBluePlayerScore(GetBluePlayerScore() + 1);
		winnerFlag.renderer.material.mainTexture = bluePlayerFlag;
		OnMatchEnd();
	}
	
	public void RedPlayerWins()
	{
		SetRedPlayerScore(GetRedPlayerScore() + 1);
		winnerFlag.renderer.material.mainTexture = redPlayerFlag;
		OnMatchEnd();
	}
	
	public void PlayCheerSound()
	{
		if (UnityEngine.PlayerPrefs.GetInt("OptionsSound", 1) != 1) return;
		
		// An idle cheer clip is replayed, a cheer that is still playing is left alone, and any
		// other clip is replaced by the cheer with looping off.
		if (audio.clip == goalCheerSound && audio.isPlaying == false)
		{
			audio.Play();
		}
		else if (audio.clip != goalCheerSound)
		{
			audio.loop = false;
			audio.clip = goalCheerSound;
			audio.Play();
		}
	}

	protected override void OnTutorialEnd()
	{
		base.OnTutorialEnd();

		redGate.Reset();
		blueGate.Reset();
	}
}
