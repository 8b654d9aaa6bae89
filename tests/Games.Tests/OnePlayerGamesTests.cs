using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The one-player games, each played from the menu through its own code.</summary>
public class OnePlayerGamesTests
{
	static PS_Blob LiveBlob() { return Object.FindObjectsOfType<PS_Blob>().FirstOrDefault(b => b.IsAlive() && b.tag == "Blob"); }
	static PS_Bomb LiveBomb() { return Object.FindObjectsOfType<PS_Bomb>().FirstOrDefault(b => b.IsAlive()); }

	[Fact]
	public void PaintSplashSplashesBlobsForCoinsUntilABombEndsIt()
	{
		MainController main = Game.Start(() => PlayerPrefs.SetFloat("GameCenter_Highscore_grp.PaintSplash_Highscore_1", 1));
		PaintSplashView view = main.paintSplashView;
		Game.Open("paintSplashCollider", true);
		Assert.Equal(GameBaseView.State.InGame, view.GetState());

		for (int splashed = 0; splashed < 3; splashed++)
		{
			Assert.True(Game.RunUntil(() => LiveBlob() != null));
			Game.Tap(view.mainCamera, LiveBlob().transform.position);
		}
		Assert.Equal(3, main.GetCoinsCollected());
		Assert.Equal(1, PlayerPrefs.GetInt("PS_IsFirstSplashReported"));

		Assert.True(Game.RunUntil(() => LiveBomb() != null));
		Game.Tap(view.mainCamera, LiveBomb().transform.position);
		Assert.Equal(GameBaseView.State.EndGame, view.GetState());
		Assert.Equal(3, view.gameCenterWrapper.GetScore("grp.PaintSplash_Highscore_1"));
		Assert.True(view.gameEndGameView.highscoreBadge.activeSelf);
		Assert.Equal(1, main.gamesInformation.gamesInformation.First(g => g.gameName == "PaintSplash").GetTimesPlayedAlltime());

		Game.TapEndButton(view, view.gameEndGameView.replayButton);
		Assert.Equal(GameBaseView.State.InGame, view.GetState());
		Assert.True(Game.RunUntil(() => LiveBomb() != null));
		Game.Tap(view.mainCamera, LiveBomb().transform.position);
		Assert.False(view.gameEndGameView.highscoreBadge.activeSelf);
		Assert.Equal(0, Engine.ExceptionCount);
		Game.TapEndButton(view, view.gameEndGameView.nextGameButton);
		Assert.True(main.crazyWheelView.IsEnabled());
	}

	[Fact]
	public void PaintSplashShopUnlocksAColourForAGold()
	{
		MainController main = Game.Start();
		PaintSplashView view = main.paintSplashView;
		Game.Open("paintSplashCollider", true);
		Assert.True(Game.RunUntil(() => LiveBomb() != null));
		Game.Tap(view.mainCamera, LiveBomb().transform.position);
		Game.TapEndButton(view, view.gameEndGameView.shopRoot.GetComponent<Renderer>());
		Assert.Equal(GameBaseView.State.Shop, view.GetState());

		main.SetCoinsCollected(99);
		main.PaintSplash_Shop_BuySelect(2);
		main.PaintSplash_Shop_BuySelect(2);
		Assert.False(PS_Blob.IsColorUnlocked(2));
		Assert.Equal(99, main.GetCoinsCollected());

		main.SetCoinsCollected(250);
		main.PaintSplash_Shop_BuySelect(2);
		Assert.True(PS_Blob.IsColorUnlocked(2));
		Assert.Equal(150, main.GetCoinsCollected());
		main.PaintSplash_Shop_Close();
		Assert.Equal(GameBaseView.State.EndGame, view.GetState());
	}
}
