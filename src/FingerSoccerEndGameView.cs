using UnityEngine;

[System.Serializable]
public class FingerSoccerEndGameView : GameEndGameBaseView
{
	// Red player score.
	public LabelViewSkinned redScoreLabel;

	// Blue player trophy particles.
	public ParticleSystem[] trophyBlueParticles;

	// Red player trophy particles.
	public ParticleSystem[] trophyRedParticles;

	// Is red player winner.
	private bool redWinner;

	// Is blue player winner.
	private bool blueWinner;

	protected override void OnFadeInComplete()
	{
		base.OnFadeInComplete();
	
		// Play win particle.
		if (blueWinner)
		{
			foreach (var i in trophyBlueParticles)
			{
				i.Play();
			}
		}
		if (redWinner)
		{
			foreach (var i in trophyRedParticles)
			{
				i.Play();
			}
		}
	}

	// Show end game view with selected win player.
	public void ShowView(bool iBlueWinner, bool iRedWinner)
	{
		blueWinner = iBlueWinner;
		redWinner = iRedWinner;
		ShowView();
	}

	// Draw players score and back button.
	public void OnGUI(Camera guiCamera, int iTotalBlueScore, int iTotalRedScore)
	{
		OnGUI();

		// Draw player scores.
		int redScore = iTotalRedScore;
		int blueScore = iTotalBlueScore;
		// Until the idle animation has run 0.3 s, the winner's score is shown one lower, so the
		// new point appears after the intro.
		if (!endGame.GetComponent<Animation>().IsPlaying("idle") || endGame.GetComponent<Animation>().IsPlaying("idle") && endGame.GetComponent<Animation>()["idle"].time < 0.3f)
		{

			if (blueWinner)
			{
				blueScore -= 1;
			}
		}
		if (!endGame.GetComponent<Animation>().IsPlaying("idle") || endGame.GetComponent<Animation>().IsPlaying("idle") && endGame.GetComponent<Animation>()["idle"].time < 0.3f)
		{
			if (redWinner)
			{
				redScore -= 1;
			}
		}
		redScoreLabel.OnGUI(guiCamera, redScore.ToString());
		Matrix4x4 matrix = GUI.matrix;
		// The blue score reuses the red label rotated 180 degrees about the screen centre, so it
		// faces the player on the opposite side; the saved matrix is restored afterwards.
		GUIUtility.RotateAroundPivot(180, new Vector2(Screen.width, Screen.height) / 2);
		redScoreLabel.OnGUI(guiCamera, blueScore.ToString());		
		GUI.matrix = matrix;
	}

	// Reset trophy particles.
	public void ResetView()
	{
		foreach (var i in trophyBlueParticles)
		{
			i.Clear();
		}
		foreach (var i in trophyRedParticles)
		{
			i.Clear();
		}
	}
}
