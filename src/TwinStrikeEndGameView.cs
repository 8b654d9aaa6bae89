/*
 * End-game view that sizes the shop from twinStrikeView's notification count and exposes the
 * inherited level-complete flag.
 */
using UnityEngine;
using System;

[Serializable]
public class TwinStrikeEndGameView : OnePlayerGameEndGameView {

	protected override int GetNumberOfShopItems(){
		return gameBaseView.mainController.twinStrikeView.GetNumberOfNotifications() ;
	}

	protected override void OnEnterShop( ){
		base.OnEnterShop ( ) ;
	}

	public bool IsLevelComplete( )
	{
		return isLevelComplete ;
	}
}
