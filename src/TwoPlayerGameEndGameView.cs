/*
 * End-of-game screen for two-player games that shows both scores, trophy particles and themed
 * colours. ShowView records who won and applies the colours and cup material, then shows the base
 * view. OnFadeInComplete starts the particles, and the per-frame Update draws both scores.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class TwoPlayerGameEndGameView : GameEndGameBaseView
{
	public Renderer[] topDigits;
	public Renderer[] bottomDigits;
	public ParticleSystem[] topTrophyParticles;
	public ParticleSystem[] bottomTrophyParticles;
	public Renderer topBackground;
	public Renderer bottomBackground;
	public Color topBackgroundColor;
	public Color bottomBackgroundColor;
	public Renderer[] button;
	public Color buttonColor;
	public Renderer[] buttonIcon;
	public Color buttonIconColor;
	public Renderer[] cup;
	public Material cupMaterial;

	private bool topWinner = false;
	private bool bottomWinner = false;

	protected override void OnFadeInComplete ()
	{
		base.OnFadeInComplete ();

		// A bottom win plays the particles listed for the top side, and a top win plays those for
		// the bottom side.
		if( bottomWinner ){
			foreach (ParticleSystem particle in topTrophyParticles) {
				particle.Play ();
			}
		}
		if( topWinner ){
			foreach (ParticleSystem particle in bottomTrophyParticles) {
				particle.Play ();
			}
		}
	}

	public void ShowView( bool iBottomWinner, bool iTopWinner )
	{
		// Coming back from the shop keeps the earlier winners and colours instead of setting them
		// again.
		if( gameBaseView.GetPreviousState() != GameBaseView.State.Shop ){
			bottomWinner = iBottomWinner;
			topWinner = iTopWinner;

			topBackground.material.color = topBackgroundColor;
			bottomBackground.material.color = bottomBackgroundColor;

			foreach (Renderer render in button) {
				render.material.color = buttonColor;
			}

			foreach (Renderer render in buttonIcon) {
				render.material.color = buttonIconColor;
			}

			foreach( Renderer render in cup ){
				render.material = cupMaterial;
			}
		}

		ShowView();
	}

	public virtual void Update( Ray iCameraRay, int iTotalBottomScore, int iTotalTopScore )
	{
		int topScore = iTotalTopScore;
		int bottomScore = iTotalBottomScore;

		// Until the end animator is past 17% of its idle state, each winner's score shows one
		// lower, so the winning point appears as the animation settles; a final 5 first reads 4.
		if (!endGameAnimator.GetCurrentAnimatorStateInfo(0).IsName ("idle") ||
		    endGameAnimator.GetCurrentAnimatorStateInfo(0).IsName ("idle") &&
		    endGameAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 0.17f) {
			
			if( bottomWinner ){
				bottomScore--;
			}

			if( topWinner ){
				topScore--;
			}

		}

		SharedFunctions.SplitDigit( topScore, topDigits, false, true );
		SharedFunctions.SplitDigit( bottomScore, bottomDigits, false, true );

		base.Update( iCameraRay );
	}

	/// <summary>
	/// Clear removes the live particles on both sides.
	/// </summary>
	public void ResetView()
	{
		foreach (ParticleSystem particle in topTrophyParticles) {
			particle.Clear ();
		}
		foreach (ParticleSystem particle in bottomTrophyParticles) {
			particle.Clear ();
		}
	}
}
