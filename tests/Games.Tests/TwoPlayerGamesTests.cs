/*
 * Plays each two-player game from the menu with simulated touches, engine steps and physics
 * messages sent straight to colliders. Each test then checks scores, coins, tutorial flags and
 * state changes through to the end screen. Private view fields are read with Game.Field. Helpers
 * wait for live game objects, which are the parented ones, before they act. Most tests end by
 * asserting that no exception was raised during play.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The two-player games, each played from the menu through its own code.</summary>
public class TwoPlayerGamesTests
{
	/// <summary>
	/// Only a ball with a parent counts as in play, and it must be named "Ball".
	/// </summary>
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
		// The drag runs from the ball's screen position over four steps. The ball must gain
		// forward z velocity and travel more than 3 units in 0.2 s.
		Game.Drag(new Vector2(view.mainCamera.WorldToScreenPoint(start).x, view.mainCamera.WorldToScreenPoint(start).y), new Vector2(540, 1300), 4);
		Assert.True(ball.GetComponent<Rigidbody>().velocity.z > 0);
		Game.Run(0.2f);
		Assert.True(ball.transform.position.z > start.z + 3);

		FS_RedSoccerGate red = Object.FindObjectOfType<FS_RedSoccerGate>();
		FS_BlueSoccerGate blue = Object.FindObjectOfType<FS_BlueSoccerGate>();
		// A ball in the blue gate scores for red: one coin, and the first-score flag is set.
		Engine.SendPhysicsMessage(blue.gameObject, "OnCollisionEnter", ball.GetComponent<Collider>());
		Assert.Equal(1, main.GetCoinsCollected());
		Assert.Equal(1, PlayerPrefs.GetInt("FS_IsFirstScoreReported"));
		// Nine balls into the red gate take blue to 9, which wins; coins reach 1 + 9 = 10.
		for (int goal = 0; goal < 9; goal++)
		{
			Assert.True(Game.RunUntil(() => Ball() != null));
			Engine.SendPhysicsMessage(red.gameObject, "OnCollisionEnter", Ball().GetComponent<Collider>());
			Game.Run(0.1f);
		}
		Assert.Equal(GameBaseView.State.Winner, view.GetState());
		Assert.Equal(10, main.GetCoinsCollected());
		Assert.Equal(1, Game.Field<int>(view, "redScore"));
		Assert.Equal(9, Game.Field<int>(view, "blueScore"));
		Assert.True(Game.RunUntil(() => view.GetState() == GameBaseView.State.EndGame));
		Assert.Equal(1, main.gamesInformation.gamesInformation.First(g => g.gameName == "FingerSoccer").GetTimesPlayedAlltime());

		// Replaying resets the scores to 0.
		Game.TapEndButton(view, view.gameEndGameView.replayButton);
		Assert.True(Game.RunUntil(() => view.GetState() == GameBaseView.State.InGame));
		Assert.Equal(0, Game.Field<int>(view, "blueScore"));
		Assert.Equal(0, Engine.ExceptionCount);
	}

	/// <summary>A live item of a Castle Crush kind, as a tower meets it.</summary>
	static Collider Item(string tag)
	{
		// Returns the first tagged object that has a parent, or null when none is live.
		GameObject item = GameObject.FindGameObjectsWithTag(tag).FirstOrDefault(i => i.transform.parent != null);
		return item != null ? item.GetComponent<Collider>() : null;
	}

	/// <summary>A Castle Crush balloon that one finger takes and a second one touches.</summary>
	static void Pop(CastleCrushView view, GameObject balloon)
	{
		Vector3 at = view.mainCamera.WorldToScreenPoint(balloon.transform.position);
		// The first finger must attach the balloon; a second finger beginning on the same spot
		// while the first holds still then pops it.
		Input.SetTouches(new Touch { position = at, phase = TouchPhase.Began });
		Engine.Step(1 / 30f);
		Assert.Same(balloon, view.fingerManager.fingersData[0].attachedGO);
		Input.SetTouches(new Touch { position = at, phase = TouchPhase.Stationary }, new Touch { fingerId = 1, position = at, phase = TouchPhase.Began });
		Engine.Step(1 / 30f);
		// Clearing the touches keeps the fingers from carrying into later steps.
		Input.SetTouches();
	}

	static void Hit(CC_CastleTower tower, string tag)
	{
		Assert.True(Game.RunUntil(() => Item(tag) != null));
		Engine.SendPhysicsMessage(tower.gameObject, "OnCollisionEnter", Item(tag));
		Game.Run(0.1f);
	}

	[Fact]
	public void CastleCrushBalloonsAndBlastsKnockTowersDownShovelsRepairThemAndAFallenCastleLoses()
	{
		MainController main = Game.Start();
		CastleCrushView view = main.castleCrushView;
		Game.Open("castleCrushCollider", false);
		Assert.True(Game.RunUntil(() => view.GetState() == GameBaseView.State.InGame));
		Assert.False(GameBaseView.IsTutorialEnabled("CastleCrush"));

		// A second finger on a balloon that a finger holds pops it out of both.
		Assert.True(Game.RunUntil(() => Item("Balloon") != null));
		GameObject balloon = Item("Balloon").transform.parent.gameObject;
		Pop(view, balloon);
		Assert.All(view.fingerManager.fingersData, finger => Assert.Null(finger.attachedGO));
		// The balloon object is destroyed, and a destroyed object compares equal to null.
		Assert.True(balloon == null);

		// A balloon takes tower 0 to 0. The next balloon on that downed tower lowers tower 1, so
		// damage passes to the next tower.
		Hit(view.redTower[0], "Balloon");
		Assert.Equal(0, view.redTower[0].GetHealth());
		Assert.Equal(1, main.GetCoinsCollected());
		Assert.Equal(1, PlayerPrefs.GetInt("CC_IsFirstDamageReported"));
		Hit(view.redTower[0], "Balloon");
		Assert.Equal(0, view.redTower[1].GetHealth());
		// A resource repairs tower 0 to 1 and pays two coins, for a total of 3.
		Hit(view.redTower[0], "Resource");
		Assert.Equal(1, view.redTower[0].GetHealth());
		Assert.Equal(3, main.GetCoinsCollected());
		Assert.True(Game.RunUntil(() => GameObject.FindGameObjectWithTag("LargeBalloonExplosion") != null));
		// The large balloon blast reaches towers through a trigger, not a collision.
		Engine.SendPhysicsMessage(view.redTower[2].gameObject, "OnTriggerEnter", GameObject.FindGameObjectWithTag("LargeBalloonExplosion").GetComponent<Collider>());
		Assert.Equal(0, view.redTower[2].GetHealth());

		// Tower 0 falls again, so all three towers are down and blue wins the round.
		Hit(view.redTower[0], "Balloon");
		Assert.Equal(GameBaseView.State.Winner, view.GetState());
		Assert.True(Game.RunUntil(() => view.GetState() == GameBaseView.State.EndGame));
		Assert.Equal(1, Game.Field<int>(view, "totalBlueScore"));
		Assert.Equal(0, Game.Field<int>(view, "totalRedScore"));
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void CastleCrushAWaveEveryThirtySecondsDamagesBothCastles()
	{
		MainController main = Game.Start(() => GameBaseView.DisableTutorial("CastleCrush"));
		CastleCrushView view = main.castleCrushView;
		// No shovel comes while both castles stand whole (the chance that the view gives them from
		// its first frame on, here from the spawner's), also when the large balloons that a draw
		// picks are at their cap: each balloon that comes is popped to make room.
		view.ballSpawner.ballInfo[1].maxBalls = 0;
		view.ballSpawner.ballInfo[2].localChance = 0;
		Game.Open("castleCrushCollider", false);
		Assert.True(Game.RunUntil(() => view.GetState() == GameBaseView.State.InGame));
		float start = Time.time;
		// Twelve balloons are popped as they come, and no resource may appear in that time.
		for (int popped = 0; popped < 12; popped++)
		{
			Assert.True(Game.RunUntil(() => Item("Balloon") != null || Item("Resource") != null));
			Assert.Null(Item("Resource"));
			Pop(view, Item("Balloon").transform.parent.gameObject);
		}
		// The run stops just short of 30 s from the start, with no coins yet. The 2 s after it
		// cross the wave, which downs tower 2 on both sides and pays 2 coins.
		Game.Run(29 - (Time.time - start));
		Assert.Equal(0, main.GetCoinsCollected());
		Game.Run(2);
		Assert.Equal(0, view.redTower[2].GetHealth());
		Assert.Equal(0, view.blueTower[2].GetHealth());
		Assert.Equal(2, main.GetCoinsCollected());
	}

	[Fact]
	public void ToyRaceCarsSteerToTheirTouchAndPickupsCountUntilAHundredWins()
	{
		MainController main = Game.Start();
		ToyRaceView view = main.toyRaceView;
		Game.Open("toyRaceCollider", false);
		Assert.True(Game.RunUntil(() => view.GetState() == GameBaseView.State.InGame));
		Assert.False(GameBaseView.IsTutorialEnabled("ToyRace"));

		Transform red = view.carRed.transform;
		// The touch begins on the red car and is held at a point 6 units ahead for 30 steps. The
		// car must end more than 1 unit closer to that point.
		Vector3 start = red.position, target = start + new Vector3(0, 0, 6);
		Vector3 from = view.mainCamera.WorldToScreenPoint(start), to = view.mainCamera.WorldToScreenPoint(target);
		Input.SetTouches(new Touch { position = from, phase = TouchPhase.Began });
		Engine.Step(1 / 30f);
		for (int i = 0; i < 30; i++)
		{
			Input.SetTouches(new Touch { position = to, phase = TouchPhase.Moved });
			Engine.Step(1 / 30f);
		}
		Input.SetTouches();
		Assert.True(Vector3.Distance(red.position, target) < Vector3.Distance(start, target) - 1);

		TR_ToyCar redCar = view.carRed.GetComponent<TR_ToyCar>();
		Collider body = red.Find("RedCarBody").GetComponent<Collider>();
		while (redCar.GetCoinCollected() < TR_ToyCar.maxCoins)
		{
			Assert.True(Game.RunUntil(() => Object.FindObjectOfType<TR_Pickup>() != null));
			// One step lets the new pickup start before it is touched.
			Engine.Step(1 / 30f);
			int before = redCar.GetCoinCollected();
			Engine.SendPhysicsMessage(Object.FindObjectOfType<TR_Pickup>().gameObject, "OnTriggerEnter", body);
			// Each pickup adds between 1 and 9 coins, and the loop runs until the car reaches
			// maxCoins.
			Assert.InRange(redCar.GetCoinCollected() - before, 1, 9);
			Game.Run(0.1f);
		}
		Assert.Equal(GameBaseView.State.Winner, view.GetState());
		Assert.Equal(100, main.GetCoinsCollected());
		Assert.True(Game.RunUntil(() => view.GetState() == GameBaseView.State.EndGame));
		Assert.Equal(1, Game.Field<int>(view, "totalRedScore"));
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void SpiderBountySpidersTakeNodesInTurnBreakingThoseLeftUntilBothFallAndTheQuitButtonIsNoNode()
	{
		MainController main = Game.Start();
		SpiderBountyView view = main.spiderBountyView;
		Game.Open("spiderBountyCollider", false);
		Assert.Equal(GameBaseView.State.InGame, view.GetState());
		Transform nodes = view.webRoot.transform.Find("CoinsRoot");
		// This tap is on the point that, held for 2 s after the replay, leaves to the menu; during
		// play it must not count as a move.
		Game.Tap(new Vector2(140, 1760));
		int taken = 0;
		for (int move = 0; move < 30 && view.GetState() == GameBaseView.State.InGame; move++)
		{
			// The target is the first node with an enabled collider. When there is none, the test
			// waits and looks again, for up to 30 moves in all.
			Transform target = nodes.Cast<Transform>().FirstOrDefault(n => n.GetComponent<SphereCollider>().enabled);
			if (target == null) { Game.Run(0.5f); continue; }
			bool green = Game.Field<bool>(view, "isGreenPlayerTurn");
			SB_Node from = Game.Field<SB_Node>(view, green ? "currentGreenNode" : "currentYellowNode");
			Game.Tap(view.mainCamera, target.position);
			Game.Run(1);
			// The current player's spider is on the tapped node, and the node it left is broken.
			Assert.Equal(target.name, Game.Field<SB_Node>(view, green ? "currentGreenNode" : "currentYellowNode").GetName());
			Assert.False(from.IsActive());
			taken++;
		}
		Assert.True(taken >= 2);
		Assert.True(Game.RunUntil(() => view.GetState() == GameBaseView.State.EndGame));
		int gold = Game.Field<int>(view, "greenGold") + Game.Field<int>(view, "yellowGold");
		// Each move earns at least one gold, and the gold of both players is what the game pays
		// out as coins.
		Assert.True(gold >= taken);
		Assert.Equal(gold, main.GetCoinsCollected());
		Assert.False(GameBaseView.IsTutorialEnabled("SpiderBounty"));
		Game.TapEndButton(view, view.gameEndGameView.replayButton);
		Hold(new Vector2(140, 1760), 2);
		Assert.True(Game.RunUntil(() => main.mainMenuView.IsEnabled()));
		Assert.Equal(0, Engine.ExceptionCount);
	}

	/// <summary>A player answers the equation in front of them, rightly or wrongly, by a touch (the
	/// top player, sitting opposite, has the right answer on the other side).</summary>
	static void Answer(MathReactorView view, bool bottom, bool right)
	{
		MR_Equation equation = view.GetEquation(bottom ? view.GetBottomPlayerEquation() : view.GetTopPlayerEquation());
		// Worked example: bottom player, right answer, leftIsCorrect true gives (true == true) ==
		// true, so the left collider. For the top player the same case gives false, so the right
		// collider, because the top player faces the other way.
		bool left = (equation.leftIsCorrect == right) == bottom;
		Collider answer = bottom ? (left ? view.bottomLeftAnswerCollider : view.bottomRightAnswerCollider) : (left ? view.topLeftAnswerCollider : view.topRightAnswerCollider);
		Game.Tap(view.mainCamera, answer.transform.position);
		// The 0.4 s wait lets the answer register and the next equation come up.
		Game.Run(0.4f);
	}

	[Fact]
	public void MathReactorRightAnswersScoreAndCoinWrongOnesCostAPointUntilTimeSeparatesThePlayers()
	{
		MainController main = Game.Start();
		MathReactorView view = main.mathReactorView;
		Game.Open("mathReactorCollider", false);
		Assert.True(Game.RunUntil(() => view.GetState() == GameBaseView.State.InGame));
		Game.Run(0.6f);

		// Two right answers take bottom to 2. Top's right then wrong answer leaves it at 0, and
		// only the three right answers pay coins.
		Answer(view, true, true);
		Answer(view, true, true);
		Answer(view, false, true);
		Answer(view, false, false);
		Assert.Equal(2, view.GetBottomPlayerScore());
		Assert.Equal(0, view.GetTopPlayerScore());
		Assert.Equal(3, main.GetCoinsCollected());
		Assert.Equal(3, view.GetBottomPlayerEquation());

		// Once time runs out, the higher score wins the round.
		Assert.True(Game.RunUntil(() => view.GetState() == GameBaseView.State.Winner));
		Assert.Equal(1, view.GetBottomPlayerVictories());
		Assert.Equal(0, view.GetTopPlayerVictories());
		Assert.True(Game.RunUntil(() => view.GetState() == GameBaseView.State.EndGame));
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void MathReactorPlaysOnPastTheClockWhileTheScoresAreLevel()
	{
		MainController main = Game.Start();
		MathReactorView view = main.mathReactorView;
		Game.Open("mathReactorCollider", false);
		Assert.True(Game.RunUntil(() => view.GetState() == GameBaseView.State.InGame));
		// After 20 s with both scores at 0 the game is still on; one right answer by the top
		// player ends it at once.
		Game.Run(20);
		Assert.Equal(GameBaseView.State.InGame, view.GetState());
		Answer(view, false, true);
		Game.Run(0.1f);
		Assert.Equal(GameBaseView.State.Winner, view.GetState());
		Assert.Equal(1, view.GetTopPlayerVictories());
	}

	static void Hold(Vector2 at, float seconds)
	{
		for (float t = 0; t < seconds; t += 1 / 30f)
		{
			// The first step is Began and the rest are Stationary; the release is followed by one
			// more step so it is handled.
			Input.SetTouches(new Touch { position = at, phase = t == 0 ? TouchPhase.Began : TouchPhase.Stationary });
			Engine.Step(1 / 30f);
		}
		Input.SetTouches();
		Engine.Step(1 / 30f);
	}

	/// <summary>A fresh shot of a Twin Strike bullet prefab meets a ship or an enemy.</summary>
	static void Shoot(Component target, GameObject bulletPrefab)
	{
		// A new bullet is instantiated for each shot, so the trigger always comes from a fresh
		// object.
		Engine.SendPhysicsMessage(target.gameObject, "OnTriggerEnter", ((GameObject)Object.Instantiate(bulletPrefab)).GetComponent<Collider>());
	}

	[Fact]
	public void TwinStrikeShipsMoveByTheirHalvesFireAtEnemiesAndTheLevelEndsAtItsScore()
	{
		MainController main = Game.Start();
		TwinStrikeView view = main.twinStrikeView;
		Game.Open("twinStrikeCollider", false);
		Assert.Equal(GameBaseView.State.InGame, view.GetState());
		float bottomX = view.twinSpaceshipBottom.transform.localPosition.x;
		// Holding at (400, 540) moves the bottom ship along +x.
		Hold(new Vector2(400, 540), 0.3f);
		Assert.True(view.twinSpaceshipBottom.transform.localPosition.x > bottomX);
		// Two fingers on both halves are held until the twins merge or 60 steps pass; releasing
		// them splits the twins again within 1 s.
		Input.SetTouches(new Touch { position = new Vector2(400, 540), phase = TouchPhase.Began }, new Touch { fingerId = 1, position = new Vector2(1500, 540), phase = TouchPhase.Began });
		for (int i = 0; i < 60 && !view.IsTwinsMerged(); i++)
		{
			Engine.Step(1 / 30f);
			Input.SetTouches(new Touch { position = new Vector2(400, 540), phase = TouchPhase.Stationary }, new Touch { fingerId = 1, position = new Vector2(1500, 540), phase = TouchPhase.Stationary });
		}
		Assert.True(view.IsTwinsMerged());
		Input.SetTouches();
		Game.Run(1);
		Assert.False(view.IsTwinsMerged());
		Assert.False(GameBaseView.IsTutorialEnabled("TwinStrike"));
		Assert.NotEmpty(Object.FindObjectsOfType<TS_TwinSpaceshipBullet>());

		Assert.True(Game.RunUntil(() => Object.FindObjectOfType<TS_EnemyWasp>() != null));
		Game.Run(1.5f);
		TS_EnemyWasp wasp = Object.FindObjectOfType<TS_EnemyWasp>();
		// Three basic bullets bring the wasp's health to 0 or below.
		for (int shot = 0; shot < 3; shot++)
			Shoot(wasp, view.basicBulletPrefab);
		Assert.True(wasp.GetHealth() <= 0);
		// Hits on a downed wasp, in the same step and after it, pay nothing more.
		float score = Game.Field<float>(view, "score");
		Shoot(wasp, view.basicBulletPrefab);
		Assert.Equal(score, Game.Field<float>(view, "score"));
		Game.Run(0.1f);
		score = Game.Field<float>(view, "score");
		Shoot(wasp, view.basicBulletPrefab);
		Assert.Equal(score, Game.Field<float>(view, "score"));
		foreach (TS_GoldPickup gold in Object.FindObjectsOfType<TS_GoldPickup>())
			Engine.SendPhysicsMessage(view.twinSpaceshipTop.gameObject, "OnTriggerEnter", gold.GetComponent<Collider>());
		Assert.Equal(1 + 1 + 3, main.GetCoinsCollected());

		// The level ends by its score within 100 s and advances to 2; SaveData then stores that
		// level.
		Game.Run(100);
		Assert.Equal(GameBaseView.State.EndGame, view.GetState());
		Assert.Equal(2, view.GetLevel());
		main.SaveData();
		Assert.Equal(2, PlayerPrefs.GetInt("TS_Level"));
	}

	[Fact]
	public void TwinStrikeEndsWhenBothShipsAreDownAndItsShopRaisesUpgradesForGold()
	{
		MainController main = Game.Start(() => GameBaseView.DisableTutorial("TwinStrike"));
		TwinStrikeView view = main.twinStrikeView;
		Game.Open("twinStrikeCollider", false);
		GameObject enemyBullet = view.enemySpawnInfo[6].prefab.GetComponent<TS_EnemyWasp>().bulletPrefab;
		float health = view.twinSpaceshipTop.GetHealth();
		Shoot(view.twinSpaceshipTop, enemyBullet);
		// One wasp bullet costs a ship 50 health.
		Assert.Equal(health - 50, view.twinSpaceshipTop.GetHealth());
		// Live wasps are shot, for at most 20 shots, until a health pickup appears.
		for (int shot = 0; shot < 20 && Object.FindObjectOfType<TS_HealthPickup>() == null; shot++)
		{
			Assert.True(Game.RunUntil(() => Object.FindObjectsOfType<TS_EnemyWasp>().Any(w => w.GetHealth() > 0)));
			Game.Run(1.1f);
			Shoot(Object.FindObjectsOfType<TS_EnemyWasp>().First(w => w.GetHealth() > 0), view.basicBulletPrefab);
		}
		float score = Game.Field<float>(view, "score");
		Engine.SendPhysicsMessage(view.twinSpaceshipTop.gameObject, "OnTriggerEnter", Object.FindObjectOfType<TS_HealthPickup>().GetComponent<Collider>());
		// The pickup restores the full health and adds 10 to the score.
		Assert.Equal(health, view.twinSpaceshipTop.GetHealth());
		Assert.Equal(score + 10, Game.Field<float>(view, "score"));
		// Twelve wasp bullets on each ship bring both down, which ends the game without advancing
		// the level.
		for (int hit = 0; hit < 12; hit++)
			foreach (TS_TwinSpaceship ship in new[] { view.twinSpaceshipTop, view.twinSpaceshipBottom })
				Shoot(ship, enemyBullet);
		Game.Run(0.1f);
		Assert.Equal(GameBaseView.State.EndGame, view.GetState());
		Assert.Equal(1, view.GetLevel());

		Game.TapEndButton(view, view.gameEndGameView.shopRoot.GetComponent<Renderer>());
		Assert.Equal(GameBaseView.State.Shop, view.GetState());
		main.SetCoinsCollected(50);
		// 50 coins cannot buy the first health upgrade. With 520 coins the first two cost 100 and
		// then 400, leaving 20.
		main.TwinStrike_Shop_BuySelect(0);
		Assert.Equal(0, view.GetHealthUpgrade());
		main.SetCoinsCollected(520);
		main.TwinStrike_Shop_BuySelect(0);
		main.TwinStrike_Shop_BuySelect(0);
		Assert.Equal(2, view.GetHealthUpgrade());
		Assert.Equal(520 - 100 - 400, main.GetCoinsCollected());
		main.TwinStrike_Shop_Close();
		Assert.Equal(GameBaseView.State.EndGame, view.GetState());
	}

	/// <summary>A Twin Strike enemy of the kind, alive and past its fly-in; until one comes, each
	/// other enemy is shot, now and then, to make room.</summary>
	static T Enemy<T>(TwinStrikeView view) where T : TS_BaseEnemy
	{
		// Up to 40 rounds of 3.1 s. Each round shoots every other live enemy with double bullets
		// to make room for the wanted kind.
		for (int i = 0; i < 40 && !Object.FindObjectsOfType<T>().Any(e => e.GetHealth() > 0); i++)
		{
			Game.Run(3.1f);
			foreach (TS_BaseEnemy other in Object.FindObjectsOfType<TS_BaseEnemy>().Where(e => !(e is T) && e.GetHealth() > 0))
				Shoot(other, view.doubleBulletPrefab);
		}
		Game.Run(1.1f);
		// The extra 1.1 s takes the enemy past its fly-in; First throws if no live enemy of the
		// kind came.
		return Object.FindObjectsOfType<T>().First(e => e.GetHealth() > 0);
	}

	[Fact]
	public void TwinStrikeMinesHurtTheNearerShipMoreArmadillosDefendAfterAHitAndFireflyShieldsEatBullets()
	{
		MainController main = Game.Start(() => GameBaseView.DisableTutorial("TwinStrike"));
		TwinStrikeView view = main.twinStrikeView;
		Game.Open("twinStrikeCollider", false);
		Hold(new Vector2(400, 540), 1);
		Enemy<TS_EnemyMine>(view);
		Assert.True(Game.RunUntil(() => Object.FindObjectOfType<TS_EnemyMineExplosion>() != null));
		Collider blast = Object.FindObjectOfType<TS_EnemyMineExplosion>().GetComponent<Collider>();
		// The ships are ordered nearest first, so the nearer one must end with less health.
		TS_TwinSpaceship[] ships = new[] { view.twinSpaceshipTop, view.twinSpaceshipBottom }
			.OrderBy(ship => Vector3.Distance(ship.transform.position, blast.transform.position)).ToArray();
		foreach (TS_TwinSpaceship ship in ships)
			Engine.SendPhysicsMessage(ship.gameObject, "OnTriggerEnter", blast);
		Assert.True(ships[0].GetHealth() < ships[1].GetHealth());
		Assert.True(ships[1].GetHealth() < 250);

		TS_EnemyArmadillo armadillo = Enemy<TS_EnemyArmadillo>(view);
		float health = armadillo.GetHealth();
		Shoot(armadillo, view.basicBulletPrefab);
		Game.Run(1);
		Shoot(armadillo, view.basicBulletPrefab);
		// The first shot costs 50. The shot 1 s later costs only 5, because the armadillo now
		// defends; the comparison uses 3 decimal places.
		Assert.Equal(health - 50 - 5, armadillo.GetHealth(), 3);

		TS_EnemyFirefly firefly = Enemy<TS_EnemyFirefly>(view);
		health = firefly.GetHealth();
		// A bullet on the shield leaves the firefly's health unchanged; a direct hit costs 50.
		Shoot(firefly.GetComponentInChildren<TS_EnemyFireflyShield>(), view.basicBulletPrefab);
		Assert.Equal(health, firefly.GetHealth());
		Shoot(firefly, view.basicBulletPrefab);
		Assert.Equal(health - 50, firefly.GetHealth());
	}

	/// <summary>Both Prita Van players drag from their starts towards their finishes, together, as
	/// far as the given share of the way (the red one lifts there when it is short of the end).</summary>
	static void DragPaths(PritaVanView view, float redShare)
	{
		Transform paths = Game.Field<GameObject>(view, "path").transform;
		Vector3 Screen(string node) { return view.mainCamera.WorldToScreenPoint(paths.Find(node).position); }
		// Screen converts a path node's world position to screen space. With a share of 0.5 the
		// red finger stops halfway while blue still reaches its finish.
		Vector3 redFrom = Screen("RedStart"), redTo = Vector3.Lerp(redFrom, Screen("RedFinish"), redShare), blueFrom = Screen("BlueStart"), blueTo = Screen("BlueFinish");
		for (int i = 0; i <= 11; i++)
		{
			// Step 0 is Began, steps 1 to 10 are Moved, and step 11 is Ended. The fraction is
			// capped at 10/10, so the release happens on the finish point.
			TouchPhase phase = i == 0 ? TouchPhase.Began : i == 11 ? TouchPhase.Ended : TouchPhase.Moved;
			Input.SetTouches(new Touch { fingerId = 0, position = Vector3.Lerp(redFrom, redTo, Mathf.Min(i, 10) / 10f), phase = phase },
				new Touch { fingerId = 1, position = Vector3.Lerp(blueFrom, blueTo, Mathf.Min(i, 10) / 10f), phase = phase });
			Engine.Step(1 / 30f);
		}
		Input.SetTouches();
		Engine.Step(1 / 30f);
	}

	[Fact]
	public void PritaVanPathsDraggedToTheirEndsScoreTimesTheMultiplierUntilTheTimeIsUp()
	{
		MainController main = Game.Start(() => PlayerPrefs.SetFloat("GameCenter_Highscore_grp.PritaVan_Highscore_1", 1));
		PritaVanView view = main.pritaVanView;
		Game.Open("pritaVanCollider", false);
		Assert.True(Game.RunUntil(() => view.GetState() == GameBaseView.State.InGame));
		Assert.False(GameBaseView.IsTutorialEnabled("BoilMe"));

		// Each completed pair adds 10 times the stars earned. Stars go 2, then 3; the half drag
		// drops them to 1 and scores nothing; the last pair stays at 1. The score is 20 + 30 + 10
		// = 60.
		DragPaths(view, 1);
		Assert.Equal(2, Game.Field<int>(view, "starsEarned"));
		Assert.Equal(1 * 2, main.GetCoinsCollected());
		DragPaths(view, 1);
		Assert.Equal(3, Game.Field<int>(view, "starsEarned"));
		Assert.Equal(2 + 3, main.GetCoinsCollected());
		DragPaths(view, 0.5f);
		Assert.Equal(1, Game.Field<int>(view, "starsEarned"));
		DragPaths(view, 1);
		Assert.Equal(1, Game.Field<int>(view, "starsEarned"));
		Assert.Equal(10 * 2 + 10 * 3 + 10 * 1, Game.Field<float>(view, "score"));
		Assert.Equal(1, Game.Field<int>(view, "currentTier"));

		Assert.True(Game.RunUntil(() => view.GetState() == GameBaseView.State.EndGame));
		// The final score of 60 is reported to the board.
		Assert.Equal(60, view.gameCenterWrapper.GetScore("grp.PritaVan_Highscore_1"));
		Assert.Equal(0, view.GetMaxStarsEarned());
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void PritaVanShopSellsAnotherSecondForGoldUpToNinety()
	{
		MainController main = Game.Start(() => GameBaseView.DisableTutorial("BoilMe"));
		PritaVanView view = main.pritaVanView;
		Game.Open("pritaVanCollider", false);
		Assert.True(Game.RunUntil(() => view.GetState() == GameBaseView.State.EndGame));
		Game.TapEndButton(view, view.gameEndGameView.shopRoot.GetComponent<Renderer>());
		Assert.Equal(GameBaseView.State.Shop, view.GetState());
		// 99 coins cannot buy a second, so the time stays 20. With 350 coins two seconds cost 100
		// and then 200, giving 22 s and leaving 50 coins.
		main.SetCoinsCollected(99);
		main.PritaVan_Shop_Buy();
		Assert.Equal(20, view.GetInitialMatchTime());
		main.SetCoinsCollected(350);
		main.PritaVan_Shop_Buy();
		main.PritaVan_Shop_Buy();
		Assert.Equal(22, view.GetInitialMatchTime());
		Assert.Equal(350 - 100 - 200, main.GetCoinsCollected());
		main.PritaVan_Shop_Close();
		Assert.Equal(GameBaseView.State.EndGame, view.GetState());
	}
}
