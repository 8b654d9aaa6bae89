/*
 * Shows the winner cups. ShowView tints both cups and starts the animation and particles of
 * whichever sides won, possibly both. Update moves the game to EndGame once an active cup's
 * animation reaches its end, and ResetView stops and clears all particles.
 */
using UnityEngine;
using System;

[System.Serializable]
public class GameWinnerBaseView : GameStateBaseView
{
	public AudioSource winnerSoundSource;

	public GameObject winnerTop;
	public GameObject winnerBottom;
	public ParticleSystem[] winnerTopParticles;
	public ParticleSystem[] winnerBottomParticles;

	private Renderer winnerTopColor;
	private Renderer winnerBottomColor;
	
	public void Init(GameBaseView iGameBaseView)
	{
		base.Init(iGameBaseView);
		// Each tint renderer is looked up once by this fixed child path, so the cup objects must
		// keep that hierarchy.
		winnerTopColor = winnerTop.transform.Find("WinnerCupRoot/WinnerCup/WinnerColor").GetComponent<Renderer>();
		winnerBottomColor = winnerBottom.transform.Find("WinnerCupRoot/WinnerCup/WinnerColor").GetComponent<Renderer>();

	}

	public void ShowView(bool iWinnerTop, bool iWinnerBottom, Color iTopCupColor, Color iBottomCupColor)
	{
		if (winnerSoundSource != null)
		{
			winnerSoundSource.Play();
		}
		
		// Both cups are tinted even when only one of them is shown.
		winnerTopColor.material.color = iTopCupColor;
		winnerBottomColor.material.color = iBottomCupColor;

		if (iWinnerTop)
		{
			winnerTop.SetActive(true);
			winnerTop.GetComponent<Animation>().Stop();
			winnerTop.GetComponent<Animation>().Play();
							
			foreach (ParticleSystem particle in winnerTopParticles)
			{
				particle.Play();
			}
		}
		
		if (iWinnerBottom)
		{
			winnerBottom.SetActive(true);
			winnerBottom.GetComponent<Animation>().Stop();
			winnerBottom.GetComponent<Animation>().Play();
							
			foreach (ParticleSystem particle in winnerBottomParticles)
			{
				particle.Play();
			}
		}
	}

	public void HideView ()
	{
		winnerTop.SetActive(false);
		winnerBottom.SetActive(false);

		if (winnerSoundSource != null)
		{
			winnerSoundSource.Stop();
		}
	}
	
	public void ResetView()
	{
		foreach (ParticleSystem particle in winnerTopParticles)
		{
			particle.Stop();
			particle.Clear();
		}
		
		foreach (ParticleSystem particle in winnerBottomParticles)
		{
			particle.Stop();
			particle.Clear();
		}
	}
	
	/// <summary>
	/// When both cups finish in the same frame, the second EnterState call is ignored because the
	/// state is already EndGame.
	/// </summary>
	public void Update ()
	{
		// A cup is checked only while active, so once hidden it does not trigger EndGame again.
		if (winnerTop.activeSelf && winnerTop.GetComponent<Animation>()[winnerTop.GetComponent<Animation>().clip.name].normalizedTime >= 1.0f)
		{
			winnerTop.SetActive(false);
			gameBaseView.EnterState(GameBaseView.State.EndGame);
		}

		if (winnerBottom.activeSelf && winnerBottom.GetComponent<Animation>()[winnerBottom.GetComponent<Animation>().clip.name].normalizedTime >= 1.0f)
		{
			winnerBottom.SetActive(false);
			gameBaseView.EnterState(GameBaseView.State.EndGame);
		}
	}
}
