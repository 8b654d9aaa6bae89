/*
 * Plays the tutorial animation once. When it finishes, the tutorial is turned off for this game,
 * so IsTutorialEnabled returns false from then on, and play moves on to Intro.
 */
using UnityEngine;
using System;

[System.Serializable]
public class GameTutorialBaseView : GameStateBaseView
{
	public GameObject tutorial;
	
	public void ShowView()
	{
		tutorial.SetActive(true);
		tutorial.GetComponent<Animation>().Play();
	}
	
	public void HideView()
	{
		tutorial.SetActive(false);
	}
	
	public void Update()
	{
		if (tutorial.GetComponent<Animation>()[tutorial.GetComponent<Animation>().clip.name].normalizedTime >= 1.0f)
		{
			GameBaseView.DisableTutorial(gameBaseView.GetGameName());
			tutorial.SetActive(false);
			gameBaseView.EnterState(GameBaseView.State.Intro);

			SharedFunctions.LogFlurryEvent("OnTutorialComplete", "GameName", gameBaseView.GetGameName());
		}
	}
}
