/*
 * Drives each one-player game end to end through the main controller: it seeds saved preferences
 * before start-up, opens a game from the menu by its collider, plays it with simulated taps,
 * drags, touches, tilt and physics messages, and checks the state, level, coins and saved keys
 * that result. Games reach their views through the MainController returned by Game.Start, and
 * several tests read private fields by name through Game.Field. Shop tests end a run first,
 * because the shop opens only from the end screen. Tests that restart the game build a fresh
 * controller each time, so a seed passed to Game.Start holds for that start only.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The one-player games, each played from the menu through its own code.</summary>
public class OnePlayerGamesTests
{
	/// <summary>
	/// Returns the first blob that is both alive and tagged "Blob", or null while none has spawned.
	/// The tests poll it with Game.RunUntil before tapping.
	/// </summary>
	static PS_Blob LiveBlob() { return Object.FindObjectsOfType<PS_Blob>().FirstOrDefault(b => b.IsAlive() && b.tag == "Blob"); }
	static PS_Bomb LiveBomb() { return Object.FindObjectsOfType<PS_Bomb>().FirstOrDefault(b => b.IsAlive()); }

	[Fact]
	public void PaintSplashSplashesBlobsForCoinsUntilABombEndsIt()
	{
		// A stored highscore of 1 lets the score of 3 below beat it, so the end screen must show
		// the highscore badge.
		MainController main = Game.Start(() => PlayerPrefs.SetFloat("GameCenter_Highscore_grp.PaintSplash_Highscore_1", 1));
		PaintSplashView view = main.paintSplashView;
		Game.Open("paintSplashCollider", true);
		Assert.Equal(GameBaseView.State.InGame, view.GetState());

		// Each pass waits for a fresh live blob and taps where it stands. Three splashes should
		// give exactly 3 coins.
		for (int splashed = 0; splashed < 3; splashed++)
		{
			Assert.True(Game.RunUntil(() => LiveBlob() != null));
			Game.Tap(view.mainCamera, LiveBlob().transform.position);
		}
		Assert.Equal(3, main.GetCoinsCollected());
		Assert.Equal(1, PlayerPrefs.GetInt("PS_IsFirstSplashReported"));

		// A tapped bomb ends the run at once, so the state is checked straight after the tap with
		// no extra frames.
		Assert.True(Game.RunUntil(() => LiveBomb() != null));
		Game.Tap(view.mainCamera, LiveBomb().transform.position);
		Assert.Equal(GameBaseView.State.EndGame, view.GetState());
		Assert.Equal(3, view.gameCenterWrapper.GetScore("grp.PaintSplash_Highscore_1"));
		Assert.True(view.gameEndGameView.highscoreBadge.activeSelf);
		Assert.Equal(1, main.gamesInformation.gamesInformation.First(g => g.gameName == "PaintSplash").GetTimesPlayedAlltime());

		// The replay run hits a bomb before splashing anything. Its score of 0 cannot beat the
		// stored 3, so the badge must now be hidden.
		Game.TapEndButton(view, view.gameEndGameView.replayButton);
		Assert.Equal(GameBaseView.State.InGame, view.GetState());
		Assert.True(Game.RunUntil(() => LiveBomb() != null));
		Game.Tap(view.mainCamera, LiveBomb().transform.position);
		Assert.False(view.gameEndGameView.highscoreBadge.activeSelf);
		Assert.Equal(0, Engine.ExceptionCount);
		// The next-game button leads from PaintSplash to Crazy Wheel.
		Game.TapEndButton(view, view.gameEndGameView.nextGameButton);
		Assert.True(main.crazyWheelView.IsEnabled());
	}

	[Fact]
	public void PaintSplashShopUnlocksAColourForAGold()
	{
		MainController main = Game.Start();
		PaintSplashView view = main.paintSplashView;
		Game.Open("paintSplashCollider", true);
		// Tapping a bomb is the quickest way to reach the end screen, and the shop button is only
		// reachable from there.
		Assert.True(Game.RunUntil(() => LiveBomb() != null));
		Game.Tap(view.mainCamera, LiveBomb().transform.position);
		Game.TapEndButton(view, view.gameEndGameView.shopRoot.GetComponent<Renderer>());
		Assert.Equal(GameBaseView.State.Shop, view.GetState());

		// Two purchases at 99 coins both fail and leave the coins untouched, so repeating a
		// purchase you cannot afford does nothing.
		main.SetCoinsCollected(99);
		main.PaintSplash_Shop_BuySelect(2);
		main.PaintSplash_Shop_BuySelect(2);
		Assert.False(PS_Blob.IsColorUnlocked(2));
		Assert.Equal(99, main.GetCoinsCollected());

		// 250 falls to 150 here, so the asserted price of the colour is 100 coins.
		main.SetCoinsCollected(250);
		main.PaintSplash_Shop_BuySelect(2);
		Assert.True(PS_Blob.IsColorUnlocked(2));
		Assert.Equal(150, main.GetCoinsCollected());
		main.PaintSplash_Shop_Close();
		Assert.Equal(GameBaseView.State.EndGame, view.GetState());
	}

	/// <summary>Answers the current tile of a Fast Math run, rightly or wrongly, as its buttons do.</summary>
	static void Answer(MainController main, bool right)
	{
		// Presses left exactly when "the correct answer is the left one" matches the wanted
		// outcome. For example, with rightAnswer 0 and right true it presses left; with
		// rightAnswer 1 and right true it presses right; with right false each choice is the other
		// way round.
		if ((Game.Field<int>(main.fastMathView, "rightAnswer") == 0) == right) main.FastMathOnAnswerLeft(); else main.FastMathOnAnswerRight();
	}

	[Fact]
	public void FastMathRightAnswersSpeedTheRunnerToTheLevelScore()
	{
		// The seeded starting speed of 1 is what makes the final runner speed come out as 8 plus
		// the number of correct answers.
		MainController main = Game.Start(() => PlayerPrefs.SetInt("FM_StartingSpeed", 1));
		FastMathView view = main.fastMathView;
		Game.Open("fastMathCollider", true);
		Assert.True(Game.RunUntil(() => view.GetState() == GameBaseView.State.InGame));
		int answered = 0;
		// The loop gives at most 1200 frames of 1/30 s, which is 40 simulated seconds. It stops as
		// soon as the run leaves InGame, and it answers only while no answer is pending for the
		// current tile.
		for (int frame = 0; frame < 30 * 40 && view.GetState() == GameBaseView.State.InGame; frame++)
		{
			if (!Game.Field<bool>(view, "answerGiven")) { Answer(main, true); answered++; }
			Engine.Step(1 / 30f);
		}
		Assert.Equal(GameBaseView.State.EndGame, view.GetState());
		Assert.Equal(2, view.GetLevel());
		// The coins are the sum 1 + 2 + … + answered plus 100 for completing the level. For
		// example, 5 answers give 15 + 100 = 115.
		Assert.Equal(answered * (answered + 1) / 2 + 100, main.GetCoinsCollected());
		Assert.Equal(8 + answered, Game.Field<float>(view, "runnerSpeed"));
		// Back from the shop (the first tap takes the gift), the end screen still shows the level as won.
		Game.TapEndButton(view, view.endGameView.shopRoot.GetComponent<Renderer>());
		Game.TapEndButton(view, view.endGameView.shopRoot.GetComponent<Renderer>());
		// Only the second tap reaches the Shop state.
		Assert.Equal(GameBaseView.State.Shop, view.GetState());
		main.FastMath_Shop_Close();
		Assert.True(Game.Field<bool>(view.endGameView, "isLevelComplete"));
		// The total is the same as before the shop visit, so going through the shop and closing it
		// neither adds nor removes coins.
		Assert.Equal(answered * (answered + 1) / 2 + 100, main.GetCoinsCollected());
		main.SaveData();
		Assert.Equal(2, PlayerPrefs.GetInt("FM_Level"));
		Assert.Equal(1, main.gamesInformation.gamesInformation.First(g => g.gameName == "FastMath").GetTimesPlayedAlltime());
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void FastMathWrongAndMissedAnswersCutTheSpeedByAFifthDownToSix()
	{
		// With a starting speed of 3, a single wrong answer must leave the speed at exactly 9.
		MainController main = Game.Start(() => PlayerPrefs.SetInt("FM_StartingSpeed", 3));
		FastMathView view = main.fastMathView;
		Game.Open("fastMathCollider", true);
		Assert.True(Game.RunUntil(() => view.GetState() == GameBaseView.State.InGame));
		Answer(main, false);
		Assert.Equal(9, Game.Field<float>(view, "runnerSpeed"));
		// Each later cut is waited for and then pinned: 9 drops to 7, then 7 to 6. Six is the
		// lowest value the test expects.
		Assert.True(Game.RunUntil(() => Game.Field<float>(view, "runnerSpeed") < 9));
		Assert.Equal(7, Game.Field<float>(view, "runnerSpeed"));
		Assert.True(Game.RunUntil(() => Game.Field<float>(view, "runnerSpeed") < 7));
		Assert.Equal(6, Game.Field<float>(view, "runnerSpeed"));
		Assert.Equal(0, main.GetCoinsCollected());
	}

	[Fact]
	public void FastMathShopSellsARunnerForGold()
	{
		MainController main = Game.Start();
		FastMathView view = main.fastMathView;
		Game.Open("fastMathCollider", true);
		// 32 seconds without answering is enough for the run to reach the end screen.
		Game.Run(32);
		Game.TapEndButton(view, view.endGameView.shopRoot.GetComponent<Renderer>());
		Assert.Equal(GameBaseView.State.Shop, view.GetState());

		// Steps the shop to runner 1 before buying. At 499 coins the purchase fails, and at 650 it
		// leaves 150, so the asserted price is 500.
		main.FastMath_Shop_NextRunner();
		main.SetCoinsCollected(499);
		main.FastMath_Shop_BuySelect();
		Assert.False(FastMathView.IsRunnerUnlocked(1));
		main.SetCoinsCollected(650);
		main.FastMath_Shop_BuySelect();
		Assert.True(FastMathView.IsRunnerUnlocked(1));
		Assert.Equal(150, main.GetCoinsCollected());
		main.FastMath_Shop_Close();
		main.SaveData();
		Assert.Equal(1, PlayerPrefs.GetInt("FM_SelectedRunner"));
	}

	[Fact]
	public void CrazyWheelSwipesChangeLanesAndTheDistanceCompletesTheLevel()
	{
		MainController main = Game.Start();
		CrazyWheelView view = main.crazyWheelView;
		Game.Open("crazyWheelCollider", true);
		Assert.True(Game.RunUntil(() => view.GetState() == GameBaseView.State.InGame));
		// A 300-pixel swipe to the right moves the wheelchair to lane -1.
		Game.Drag(new Vector2(960, 540), new Vector2(1260, 540));
		Assert.Equal(-1, Game.Field<int>(view, "wheelchairPosition"));
		// A 140-pixel swipe to the right leaves the wheelchair at -1.
		Game.Drag(new Vector2(960, 540), new Vector2(1100, 540));
		Assert.Equal(-1, Game.Field<int>(view, "wheelchairPosition"));
		// Three left swipes starting from -1 end at 1, not 2. The lane index stops at 1 however
		// many swipes follow.
		Game.Drag(new Vector2(960, 540), new Vector2(660, 540));
		Game.Drag(new Vector2(960, 540), new Vector2(660, 540));
		Game.Drag(new Vector2(960, 540), new Vector2(660, 540));
		Assert.Equal(1, Game.Field<int>(view, "wheelchairPosition"));

		// Cars come up in each of the three lanes.
		HashSet<float> lanes = new HashSet<float>();
		// Every frame until the run ends, this collects the z of cars whose local x is beyond 140.
		// A car is counted only once it is past that x.
		Assert.True(Game.RunUntil(() =>
		{
			foreach (CW_Car car in Object.FindObjectsOfType<CW_Car>().Where(c => c.transform.localPosition.x > 140)) lanes.Add(car.transform.localPosition.z);
			return view.GetState() == GameBaseView.State.EndGame;
		}));
		// The three lanes must sit at z -2, 0 and 2.
		Assert.Equal(new[] { -2f, 0f, 2f }, lanes.OrderBy(z => z));
		Assert.Equal(2, view.GetLevel());
		// 1 + 2 + 3 coins from the run plus 100 for completing the level.
		Assert.Equal(1 + 2 + 3 + 100, main.GetCoinsCollected());
		main.SaveData();
		Assert.Equal(2, PlayerPrefs.GetInt("CW_Level"));
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void CrazyWheelACarHittingTheWheelchairEndsTheRunShortOfTheLevel()
	{
		MainController main = Game.Start();
		CrazyWheelView view = main.crazyWheelView;
		Game.Open("crazyWheelCollider", true);
		Assert.True(Game.RunUntil(() => Object.FindObjectsOfType<CW_Car>().Length > 0));
		// The trigger message goes to the car, with the wheelchair's collider as the other party.
		// This is how a collision is faked without the physics engine.
		Engine.SendPhysicsMessage(Object.FindObjectsOfType<CW_Car>()[0].gameObject, "OnTriggerEnter", view.wheelchairGO.GetComponent<Collider>());
		Assert.Equal(GameBaseView.State.EndGame, view.GetState());
		Assert.Equal(1, view.GetLevel());
		// A tenth of a second after the crash, every car has been removed.
		Game.Run(0.1f);
		Assert.Empty(Object.FindObjectsOfType<CW_Car>());
	}

	[Fact]
	public void EdgeRunnerShowsItsTutorialJumpsOnATouchAndCompletesTheLevelAtItsDistance()
	{
		MainController main = Game.Start();
		EdgeRunnerView view = main.edgeRunnerView;
		Game.Open("edgeRunnerCollider", true);
		Assert.True(Game.RunUntil(() => view.GetState() == GameBaseView.State.InGame));
		// The tutorial screen must be almost fully opaque when the run starts.
		Assert.True(Game.Field<Renderer>(Object.FindObjectOfType<ER_TutorialTile>(), "tutorialScreen").material.color.a > 0.9f);
		// A touch begins; 0.2 seconds later the player must be in the air above height 1.
		Input.SetTouches(new Touch { position = new Vector2(540, 960), phase = TouchPhase.Began });
		Game.Run(0.2f);
		Assert.False(view.player.isTouchingGround);
		float top = view.player.transform.position.y;
		Assert.True(top > 1);
		// The touch ends for one frame, and then the touch list is emptied so that no touch
		// lingers into later frames.
		Input.SetTouches(new Touch { position = new Vector2(540, 960), phase = TouchPhase.Ended });
		Engine.Step(1 / 30f);
		Input.SetTouches();
		Assert.True(Game.RunUntil(() => view.player.isTouchingGround));
		// The player lands back at local height 0, to three decimal places.
		Assert.Equal(0, view.player.transform.localPosition.y, 3);

		Assert.True(Game.RunUntil(() => view.GetState() == GameBaseView.State.EndGame));
		Assert.Equal(2, view.GetLevel());
		// 1 + 2 coins from the run plus 100 for completing the level.
		Assert.Equal(1 + 2 + 100, main.GetCoinsCollected());
		main.SaveData();
		Assert.Equal(2, PlayerPrefs.GetInt("ER_Level"));
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void EdgeRunnerFallingEndsTheRunShortOfTheLevel()
	{
		MainController main = Game.Start();
		EdgeRunnerView view = main.edgeRunnerView;
		Game.Open("edgeRunnerCollider", true);
		Assert.True(Game.RunUntil(() => view.GetState() == GameBaseView.State.InGame));
		Game.Run(1);
		// After one second of running, a trigger with the object named "Fall" ends the run. The
		// player's rigidbody turns kinematic, and no coins are given.
		Engine.SendPhysicsMessage(view.player.gameObject, "OnTriggerEnter", GameObject.Find("Fall").GetComponent<Collider>());
		Assert.Equal(GameBaseView.State.EndGame, view.GetState());
		Assert.True(view.player.GetComponent<Rigidbody>().isKinematic);
		Assert.Equal(1, view.GetLevel());
		Assert.Equal(0, main.GetCoinsCollected());
	}

	[Fact]
	public void EdgeRunnerShopSellsAnEnvironmentForGold()
	{
		MainController main = Game.Start();
		EdgeRunnerView view = main.edgeRunnerView;
		Game.Open("edgeRunnerCollider", true);
		Assert.True(Game.RunUntil(() => view.GetState() == GameBaseView.State.InGame));
		Engine.SendPhysicsMessage(view.player.gameObject, "OnTriggerEnter", GameObject.Find("Fall").GetComponent<Collider>());
		Game.TapEndButton(view, view.endGame.shopRoot.GetComponent<Renderer>());
		Assert.Equal(GameBaseView.State.Shop, view.GetState());

		// At 499 coins environment 1 stays unselected. At 520 the purchase leaves 20, so the
		// asserted price is 500. Buying also selects the environment.
		main.SetCoinsCollected(499);
		main.EdgeRunner_Shop_BuySelect(1);
		Assert.Equal(0, view.selectedEnvironmentID);
		main.SetCoinsCollected(520);
		main.EdgeRunner_Shop_BuySelect(1);
		Assert.Equal(1, view.selectedEnvironmentID);
		Assert.Equal(20, main.GetCoinsCollected());
		main.EdgeRunner_Shop_Close();
		main.SaveData();
		Assert.Equal(1, PlayerPrefs.GetInt("ER_IsEnvironmentUnlocked_1"));
		Assert.Equal(1, PlayerPrefs.GetInt("ER_SelectedEnvironmentID"));
	}

	/// <summary>Buildings in the world (the toy shop shows its toys as well).</summary>
	static int Buildings(string name) { return Object.FindObjectsOfType<TB_Building>().Count(b => b.name == name + "Prefab(Clone)" && b.transform.parent == null); }

	[Fact]
	public void ToyBomberBombsBuildingsForCoinsAndEndsWhenTheBomberDiesOrReachesTheLevel()
	{
		MainController main = Game.Start();
		ToyBomberView view = main.toyBomberView;
		Game.Open("toyBomberCollider", true);
		Assert.Equal(GameBaseView.State.InGame, view.GetState());
		Assert.True(ToyBomberSettings.IsTutorialEnabled());

		// Each city tile has two houses 20 units in; a bomb dropped over the tile's start lands between them.
		Assert.True(Game.RunUntil(() => view.player.transform.position.z % 100 < 2));
		// A tap anywhere on screen drops a bomb. One second later both houses count, giving 2
		// coins.
		Game.Tap(new Vector2(960, 540));
		Game.Run(1);
		Assert.Equal(2, main.GetCoinsCollected());
		Assert.True(view.player.GetRawScore() > 60);

		// Tilting the device 0.2 along x for two seconds must steer the bomber past x 20. The tilt
		// is then reset so it cannot affect later steps.
		Input.acceleration = new Vector3(0.2f, 0, -1);
		Game.Run(2);
		Assert.True(view.player.transform.position.x > 20);
		Input.acceleration = new Vector3(0, 0, -1);

		// A cannon bullet's collision, sent straight to the bomber, kills it. The run ends after a
		// short delay rather than at once, which is why four seconds pass first.
		GameObject bullet = Object.FindObjectOfType<TB_CannonBullet>().gameObject;
		Engine.SendPhysicsMessage(view.player.gameObject, "OnCollisionEnter", bullet.GetComponent<Collider>());
		Assert.False(view.player.IsAlive());
		Game.Run(4);
		Assert.Equal(GameBaseView.State.EndGame, view.GetState());
		// Ending the first run switches the tutorial off.
		Assert.False(ToyBomberSettings.IsTutorialEnabled());
		Assert.Equal(1, view.GetLevel());

		// The replay lasts 40 seconds with no input and must reach level 2. The 2 coins from the
		// first run carry over, with 100 added for the level.
		Game.TapEndButton(view, view.endGameView.replayButton);
		Game.Run(40);
		Assert.Equal(GameBaseView.State.EndGame, view.GetState());
		Assert.Equal(2, view.GetLevel());
		Assert.Equal(2 + 100, main.GetCoinsCollected());
		main.SaveData();
		Assert.Equal(2, PlayerPrefs.GetInt("TB_Level"));

		// A tile layout's numbers read with a decimal point on a device whose culture has a comma.
		CultureInfo culture = CultureInfo.CurrentCulture;
		// The de-DE culture uses a comma as its decimal separator. The parse must still read
		// "10.5" as 10.5, and the finally block restores the old culture so later tests are
		// unaffected.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try { Assert.Equal(new Vector3(10.5f, 0, 20), new TileNodeData("House 10.5 0 20 0 90 0", new[] { "House" }).position); }
		finally { CultureInfo.CurrentCulture = culture; }
	}

	[Fact]
	public void ToyBomberRepairCostsGoldAndDoubles()
	{
		MainController main = Game.Start(() => PlayerPrefs.SetInt("TB_TutorialEnabled", 0));
		ToyBomberView view = main.toyBomberView;
		Game.Open("toyBomberCollider", true);
		// The first repair takes 350 down to 250, a price of 100. The second takes 250 down to 50,
		// a price of 200, so the price doubles.
		main.SetCoinsCollected(350);
		Game.Run(0.5f);
		Engine.SendPhysicsMessage(view.player.gameObject, "OnCollisionEnter", Object.FindObjectOfType<TB_CannonBullet>().GetComponent<Collider>());
		Game.Run(0.5f);
		Assert.True(view.inGameView.repairButtonGUI.activeSelf);
		main.ToyBomberOnRepair();
		Assert.True(view.player.IsAlive());
		Assert.Equal(250, main.GetCoinsCollected());
		Game.Run(4);
		// A bullet built in the test with damage 100 kills the bomber again after its repair. The
		// run stays InGame because the second repair succeeds.
		GameObject bullet = new GameObject("bullet");
		bullet.AddComponent<TB_CannonBullet>().damage = 100;
		Engine.SendPhysicsMessage(view.player.gameObject, "OnCollisionEnter", bullet.AddComponent<SphereCollider>());
		Game.Run(0.5f);
		main.ToyBomberOnRepair();
		Assert.Equal(50, main.GetCoinsCollected());
		Assert.Equal(GameBaseView.State.InGame, view.GetState());
	}

	/// <summary>
	/// A building counts as destroyed once its first child is playing the "destroy" animation. This
	/// requires every building to have such a child.
	/// </summary>
	static bool Destroyed(TB_Building building) { return building.transform.GetChild(0).GetComponent<Animation>().IsPlaying("destroy"); }

	[Fact]
	public void ToyBomberToyShopSellsAChosenToyThatThenStandsAmongTheBuildingsAndAPyroToySendsUpRockets()
	{
		MainController main = Game.Start(() => PlayerPrefs.SetInt("TB_TutorialEnabled", 0));
		ToyBomberView view = main.toyBomberView;
		Game.Open("toyBomberCollider", true);
		// Before any purchase, no Mushroom building stands in the world.
		Assert.Equal(0, Buildings("Mushroom"));
		Engine.SendPhysicsMessage(view.player.gameObject, "OnCollisionEnter", Object.FindObjectOfType<TB_CannonBullet>().GetComponent<Collider>());
		Game.Run(4);
		main.SetCoinsCollected(250);
		Game.TapEndButton(view, view.endGameView.shopRoot.GetComponent<Renderer>());
		Assert.Equal(GameBaseView.State.Shop, view.GetState());
		// At 250 coins, tapping buy does not unlock the Mushroom.
		Game.Tap(new Vector2(960, 240));
		Assert.False(ToyBomberSettings.IsToyUnlocked("Mushroom"));

		// The fifteenth toy, PyroWorkshop (45 gold, four rockets), is 14 places left of the chosen one.
		main.SetCoinsCollected(4520);
		Game.Tap(new Vector2(960 - 14 * 50, 740));
		Game.Run(1);
		// After the shop scrolls to PyroWorkshop, buying takes 4520 down to 20. Only that toy
		// unlocks, and its unlock is saved under its own key.
		Game.Tap(new Vector2(960, 240));
		Assert.True(ToyBomberSettings.IsToyUnlocked("PyroWorkshop"));
		Assert.False(ToyBomberSettings.IsToyUnlocked("Mushroom"));
		Assert.Equal(20, main.GetCoinsCollected());
		Assert.Equal(1, PlayerPrefs.GetInt("ToyUnlocked_PyroWorkshop"));

		// This tap leaves the shop so that the end screen's replay button can be used.
		Game.Tap(new Vector2(1760, 940));
		Game.TapEndButton(view, view.endGameView.replayButton);
		Game.Run(1);
		// Picks the nearest PyroWorkshop, at the root of the scene, that lies more than 30 units
		// ahead. The bomber then flies until it is 20 units short of it, which is where a drop
		// hits it.
		TB_Building toy = Object.FindObjectsOfType<TB_PyroWorkshop>().Where(b => b.transform.parent == null && b.transform.position.z > view.player.transform.position.z + 30)
			.OrderBy(b => b.transform.position.z).First();
		Assert.True(Game.RunUntil(() => view.player.transform.position.z >= toy.transform.position.z - 20));
		Game.Tap(new Vector2(960, 540));
		Assert.True(Game.RunUntil(() => Object.FindObjectOfType<TB_PyroRocket>() != null));
		// One extra frame after the first rocket appears is needed before the toy shows as
		// destroyed.
		Engine.Step(1 / 30f);
		Assert.True(Destroyed(toy));
		// The buildings standing and the coin total are captured before the rockets land, so
		// anything destroyed afterwards can be credited to the rockets.
		TB_Building[] standing = Object.FindObjectsOfType<TB_Building>().Where(b => b.transform.parent == null && !Destroyed(b)).ToArray();
		int coins = main.GetCoinsCollected();
		Dictionary<TB_PyroRocket, Vector2> landings = new Dictionary<TB_PyroRocket, Vector2>();
		Assert.True(Game.RunUntil(() =>
		{
			TB_PyroRocket[] rockets = Object.FindObjectsOfType<TB_PyroRocket>();
			// The dictionary is keyed by rocket and overwritten every frame. Once a rocket is
			// gone, it keeps that rocket's last ground position, which is taken as its landing
			// point.
			foreach (TB_PyroRocket rocket in rockets) landings[rocket] = Ground(rocket.GetComponentInChildren<Rigidbody>());
			return rockets.Length == 0;
		}));
		Assert.Equal(4, landings.Count);
		// All four rockets must land more than 20 units from the toy that fired them.
		Assert.All(landings.Values, landing => Assert.True(Vector2.Distance(Ground(toy), landing) > 20));
		// The null check drops buildings that Unity has destroyed as objects, because their
		// components can no longer be read.
		TB_Building[] blasted = standing.Where(b => b != null && Destroyed(b)).ToArray();
		Assert.NotEmpty(blasted);
		Assert.All(blasted, b => Assert.Contains(landings.Values, landing => Vector2.Distance(Ground(b), landing) < 18));
		// The coins gained must equal the sum of the coin values of the buildings the rockets
		// destroyed.
		Assert.Equal(coins + blasted.Sum(b => b.coins), main.GetCoinsCollected());
	}

	/// <summary>
	/// Projects a position onto the ground plane as (x, z), ignoring height.
	/// </summary>
	static Vector2 Ground(Component thing) { return new Vector2(thing.transform.position.x, thing.transform.position.z); }

	/// <summary>The six achievements that open Baby Egg in the menu.</summary>
	static void OpenBabyEggLocks()
	{
		// Setting the four level keys to 2 and turning off two tutorials makes up the six
		// achievements.
		foreach (string level in new[] { "CW_Level", "ER_Level", "TB_Level", "FM_Level" }) PlayerPrefs.SetInt(level, 2);
		GameBaseView.DisableTutorial("SA_Recharge");
		GameBaseView.DisableTutorial("PaintSplash");
	}

	static void Rub(float seconds)
	{
		// Each 0.4-second step rubs once across and once back. Rub(1) makes 3 passes (t = 0, 0.4,
		// 0.8), and Rub(5) makes 13.
		for (float t = 0; t < seconds; t += 0.4f)
		{
			Game.Drag(new Vector2(240, 960), new Vector2(840, 960));
			Game.Drag(new Vector2(840, 960), new Vector2(240, 960));
		}
	}

	[Fact]
	public void BabyEggOpensOnceUnlockedAndARubWarmsTheEggThatAgesWhileWarm()
	{
		MainController main = Game.Start();
		Game.Open("babyEggCollider", true);
		// While the egg is locked, opening it shows the lock and the menu stays enabled.
		Assert.True(main.mainMenuView.babyEggLock.activeSelf);
		Assert.True(main.mainMenuView.IsEnabled());

		main = Game.Start(OpenBabyEggLocks);
		BabyEggView view = main.babyEggView;
		Game.Open("babyEggCollider", true);
		Assert.True(view.IsEnabled());
		Assert.False(view.birthdayPopup.activeSelf);

		Rub(1);
		float heat = BabyEggView.GetHeatDuration();
		Assert.True(heat > 1000);
		Assert.Equal(1, PlayerPrefs.GetInt("BE_Tutorial1Enabled", 1));
		// More rubbing stops at exactly four hours of heat. That second rub also clears the first
		// tutorial.
		Rub(5);
		Assert.Equal(4 * 3600, BabyEggView.GetHeatDuration(), 0);
		Assert.Equal(0, PlayerPrefs.GetInt("BE_Tutorial1Enabled", 1));
		float age = PlayerPrefs.GetFloat("BE_EggAge");
		// While the egg is warm it ages one second per simulated second.
		Game.Run(3);
		Assert.Equal(age + 3, PlayerPrefs.GetFloat("BE_EggAge"), 0);

		Input.PressKey(KeyCode.Escape);
		Game.Run(2);
		Assert.True(main.mainMenuView.IsEnabled());
		Assert.False(main.mainMenuView.babyEggFrozenNotification.activeSelf);
		Assert.True(main.mainMenuView.babyEggTimer.activeSelf);
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void BabyEggAgesByTheWarmTimeAwayAndHatchesAtTwoHundredSeventyDays()
	{
		MainController main = Game.Start(() =>
		{
			OpenBabyEggLocks();
			PlayerPrefs.SetFloat("BE_EggHeatDuration", 3600);
			PlayerPrefs.SetString("BE_LastHeatTime", System.DateTime.UtcNow.AddHours(-2).ToString());
		});
		// Heat of 3600 s was stored and the last heat was two hours ago. Only the warm hour is
		// added to the age, and the heat runs out to 0, so the menu shows the frozen notice.
		Assert.Equal(3600, PlayerPrefs.GetFloat("BE_EggAge"), 0);
		Assert.Equal(0, BabyEggView.GetHeatDuration());
		Game.Run(2);
		Assert.True(main.mainMenuView.babyEggFrozenNotification.activeSelf);

		main = Game.Start(() =>
		{
			OpenBabyEggLocks();
			// The egg starts one hour short of 270 days. Two hours away with three hours of heat
			// covers that hour, so it hatches at start-up and shows the dragon instead of the egg.
			PlayerPrefs.SetFloat("BE_EggAge", 270 * 86400 - 3600);
			PlayerPrefs.SetFloat("BE_EggHeatDuration", 3 * 3600);
			PlayerPrefs.SetString("BE_LastHeatTime", System.DateTime.UtcNow.AddHours(-2).ToString());
		});
		Assert.True(BabyEggView.IsHatched());
		Game.Open("babyEggCollider", true);
		Assert.True(main.babyEggView.dragon.activeSelf);
		Assert.False(main.babyEggView.egg.activeSelf);
	}

	[Fact]
	public void SmartApplesDroidsDigForCoinsThatATapCollectsWhileEnergyLasts()
	{
		MainController main = Game.Start();
		SmartApplesView view = main.smartApplesView;
		Game.Open("smartApplesCollider", true);
		Assert.True(view.IsEnabled());
		Assert.Single(view.droids);
		Assert.Equal(0, view.availableEnergy);
		// With no energy the single droid leaves the tile's rubble at 10.
		SA_Tile site = view.GetChip(19998, 0);
		Game.Run(2);
		Assert.Equal(10, site.GetRubble());

		// A recharge of 5.5 seconds fills the energy to 14400. After that, energy drops by one per
		// second: 10 seconds leave 14390.
		main.SmartApples_OnRechargeStart();
		Game.Run(5.5f);
		main.SmartApples_OnRechargeEnd();
		Assert.Equal(14400, view.availableEnergy, 0);
		Assert.False(GameBaseView.IsTutorialEnabled("SA_Recharge"));
		Game.Run(10);
		Assert.Equal(14390, view.availableEnergy, 0);
		// A droid digs a fifth of a rubble a second once there is energy, each rubble a coin (a
		// virus that comes up on the tile adds rubble but no coins).
		Assert.InRange(site.GetCoins(), 15.5f * 0.2f - 0.1f, 15.5f * 0.2f + 0.1f);

		// The tap collects the coins rounded up, for example 3.1 gives 4, and clears the tile's
		// coins.
		int dug = Mathf.CeilToInt(site.GetCoins());
		Game.Tap(view.mainCamera, site.GetPosition());
		Assert.Equal(dug, main.GetCoinsCollected());
		Assert.Equal(0, site.GetCoins());

		main.SmartApples_OnQuit();
		Game.Run(2);
		Assert.True(main.mainMenuView.IsEnabled());
		// Quitting saves the tile's rubble under a key made from its coordinates.
		Assert.Equal(site.GetRubble(), PlayerPrefs.GetFloat("SA_WorldTile_Rubble_19998_0"), 1);
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void SmartApplesBuildsThreeDroidsForGoldAndOffersTheStoreBeyond()
	{
		MainController main = Game.Start();
		SmartApplesView view = main.smartApplesView;
		Game.Open("smartApplesCollider", true);
		main.SetCoinsCollected(150);
		// At 150 coins building fails and shows the buy popup. Of the next 1000 coins, the second
		// droid costs 200 and the third costs 300.
		main.SmartApples_OnBuildDroid();
		Assert.Single(view.droids);
		Assert.True(main.mainMenuView.popupBuyGO.activeSelf);
		main.mainMenuView.popupBuyGO.SetActive(false);

		main.SetCoinsCollected(1000);
		main.SmartApples_OnBuildDroid();
		main.SmartApples_OnBuildDroid();
		Assert.Equal(3, view.droids.Count);
		Assert.Equal(1000 - 200 - 300, main.GetCoinsCollected());
		Game.Run(0.1f);
		Assert.True(view.buildDroidButton.gameObject.activeSelf);
		Assert.True(view.buildDroidButtonPremium.activeSelf);
		// A fourth build does nothing beyond showing the popup, while both build buttons stay
		// visible.
		main.SmartApples_OnBuildDroid();
		Assert.Equal(3, view.droids.Count);
		Assert.True(main.mainMenuView.popupBuyGO.activeSelf);

		// This upgrade costs 100 coins and raises both capacity and current energy to 14460.
		main.SmartApples_OnBuyUpgradeWithData();
		Assert.Equal(400, main.GetCoinsCollected());
		Assert.Equal(14460, view.GetMaxEnergyCapacity());
		Assert.Equal(14460, view.availableEnergy);
	}

	[Fact]
	public void SmartApplesCatchesUpOnTheTimeAwayOnce()
	{
		MainController main = Game.Start(() =>
		{
			PlayerPrefs.SetFloat("SA_AvailableEnergy", 14400);
			PlayerPrefs.SetString("SA_LastTickTime", System.DateTime.UtcNow.AddHours(-1).ToString());
		});
		Game.Run(1);
		// One hour away takes about 3600 energy during start-up. Opening the view must not take it
		// again, so only the seconds actually played are lost.
		Assert.InRange(main.smartApplesView.availableEnergy, 10790, 10800);
		Game.Open("smartApplesCollider", true);
		Assert.InRange(main.smartApplesView.availableEnergy, 10780, 10800);
	}

	[Fact]
	public void SmartApplesTapBoostsTheUnitThereADragPansAndTheMenuShowsTheCoinsToCollect()
	{
		MainController main = Game.Start(() => PlayerPrefs.SetFloat("SA_AvailableEnergy", 14400));
		SmartApplesView view = main.smartApplesView;
		Game.Open("smartApplesCollider", true);
		SA_Droid droid = ((GameObject)view.droids[0]).GetComponent<SA_Droid>();
		Game.Tap(view.mainCamera, droid.transform.position);
		// Tapping a droid gives it a boost above 29.
		Assert.True(droid.GetBoost() > 29);

		Vector3 camera = view.mainCamera.transform.position;
		// A 300-pixel drag moves the camera.
		Game.Drag(new Vector2(960, 540), new Vector2(1260, 540), 10);
		Assert.NotEqual(camera, view.mainCamera.transform.position);

		// Asking for notifications turns off the notification tutorial. After quitting, the menu
		// shows the coins waiting to be collected.
		main.SmartApples_OnNotifyMe();
		Assert.False(GameBaseView.IsTutorialEnabled("SA_Notifications"));
		Game.Run(5);
		main.SmartApples_OnQuit();
		Game.Run(2);
		Assert.True(main.mainMenuView.IsEnabled());
		Assert.True(main.mainMenuView.smartApplesCollectiblesRoot.activeSelf);
	}
}
