/*
 * FastMath end view whose shop item count is the FastMath view's notification count.
 */
using UnityEngine;
using System;

[Serializable]
public class FM_EndGameView : OnePlayerGameEndGameView
{

	protected override int GetNumberOfShopItems()
	{
		return gameBaseView.mainController.fastMathView.GetNumberOfNotifications();
	}
}
