/*
 * Empty show and hide hooks for the in-game phase, for subclasses to override.
 */
using UnityEngine;
using System;

[System.Serializable]
public class GameInGameBaseView : GameStateBaseView
{
	public virtual void ShowView()
	{
	}
	
	public virtual void HideView()
	{
	}
}
