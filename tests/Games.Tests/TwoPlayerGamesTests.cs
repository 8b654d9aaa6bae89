using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The two-player games, each played from the menu through its own code.</summary>
public class TwoPlayerGamesTests
{
	static T Field<T>(object owner, string name)
	{
		return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
	}

	static GameObject Ball() { return GameObject.FindGameObjectsWithTag("SoccerBall").FirstOrDefault(b => b.transform.parent != null && b.name == "Ball"); }

	[Fact]
	public void FingerSoccerFlungBallsScoreInTheOtherSidesGateUntilNineWin()
	{
		MainController main = Game.Start();
		FingerSoccerView view = main.fingerSoccerView;
		Game.Open("fingerSoccerCollider", false);
		Assert.True(Game.RunUntil(() => view.GetState() == GameBaseView.State.InGame));
		Assert.Contains("[Analytics] OnTutorialComplete {GameName=FingerSoccer}", Game.Log.ToString());
		Assert.False(GameBaseView.IsTutorialEnabled("FingerSoccer"));

		Assert.True(Game.RunUntil(() => Ball() != null));
		GameObject ball = Ball();
		Vector3 start = ball.transform.position;
		Game.Drag(new Vector2(view.mainCamera.WorldToScreenPoint(start).x, view.mainCamera.WorldToScreenPoint(start).y), new Vector2(540, 1300), 4);
		Assert.True(ball.GetComponent<Rigidbody>().velocity.z > 0);
		Game.Run(0.2f);
		Assert.True(ball.transform.position.z > start.z + 3);

		FS_RedSoccerGate red = Object.FindObjectOfType<FS_RedSoccerGate>();
		FS_BlueSoccerGate blue = Object.FindObjectOfType<FS_BlueSoccerGate>();
		Engine.SendPhysicsMessage(blue.gameObject, "OnCollisionEnter", ball.GetComponent<Collider>());
		Assert.Equal(1, main.GetCoinsCollected());
		Assert.Equal(1, PlayerPrefs.GetInt("FS_IsFirstScoreReported"));
		for (int goal = 0; goal < 9; goal++)
		{
			Assert.True(Game.RunUntil(() => Ball() != null));
			Engine.SendPhysicsMessage(red.gameObject, "OnCollisionEnter", Ball().GetComponent<Collider>());
			Game.Run(0.1f);
		}
		Assert.Equal(GameBaseView.State.Winner, view.GetState());
		Assert.Equal(10, main.GetCoinsCollected());
		Assert.Equal(1, Field<int>(view, "redScore"));
		Assert.Equal(9, Field<int>(view, "blueScore"));
		Assert.True(Game.RunUntil(() => view.GetState() == GameBaseView.State.EndGame));
		Assert.Equal(1, main.gamesInformation.gamesInformation.First(g => g.gameName == "FingerSoccer").GetTimesPlayedAlltime());

		Game.TapEndButton(view, view.gameEndGameView.replayButton);
		Assert.True(Game.RunUntil(() => view.GetState() == GameBaseView.State.InGame));
		Assert.Equal(0, Field<int>(view, "blueScore"));
		Assert.Equal(0, Engine.ExceptionCount);
	}
}
