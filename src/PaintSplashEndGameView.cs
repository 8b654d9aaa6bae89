/*
 * Runs the PaintSplash end-game screen: it sets the star textures, score digits and highscore
 * badge, and plays the end-game sound. An idle sound starts when the fade-in completes and stops
 * on replay, menu, next game or entering the shop.
 */
using System;
using UnityEngine;

[Serializable]
public class PaintSplashEndGameView : GameEndGameBaseView
{
	public AudioSource endGameSoundSource;
	public AudioSource replaySoundSource;
	public AudioSource endGameIdleSoundSource;
	
	public Renderer[] stars;
	public Renderer[] scoreDigits;
	public GameObject highscoreBadge;

	public Texture2D starEnabled;
	public Texture2D starDisabled;

	public void Init(GameBaseView iGameBaseView)
	{
		base.Init(iGameBaseView);
	}

	protected override void OnReplayClick()
	{
		base.OnReplayClick();

		endGameIdleSoundSource.Stop();
		replaySoundSource.Play();
	}

	protected override void OnMenuClick()
	{
		base.OnMenuClick();

		endGameIdleSoundSource.Stop();
	}

	protected override void OnFadeInComplete()
	{
		base.OnFadeInComplete();
		
	
		endGameIdleSoundSource.Play();
	}

	protected override void OnNextGameClick()
	{
		base.OnNextGameClick();

		endGameIdleSoundSource.Stop();
		replaySoundSource.Play();
	}
	
	public void ResetView()
	{

	}
	
	public void ShowView(int iScore, int iStarsEarned, bool iHighscore)
	{
		
		// When coming back from the shop, the view is shown again but stars, score and sound stay
		// as they were.
		ShowView();

		if (gameBaseView.GetPreviousState() == GameBaseView.State.Shop )
			return;
			

		// The first iStarsEarned stars get the enabled texture and the rest get the disabled one.
		for (int i = 0; i < stars.Length; i ++)
			stars[i].material.mainTexture = (i < iStarsEarned) ? starEnabled : starDisabled;
		
		SharedFunctions.SplitDigit(iScore, scoreDigits, true, true);
		highscoreBadge.SetActive(iHighscore);

		endGameSoundSource.Play();
	}

	public override void HideView()
	{
		base.HideView();
	}

	protected override int GetNumberOfShopItems(){
	
		return gameBaseView.mainController.paintSplashView.GetNumberOfNotifications();			

	}
	
	protected override void OnEnterShop ()
	{
		base.OnEnterShop ();

		endGameIdleSoundSource.Stop();
	}


}
