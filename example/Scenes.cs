using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The scene data that Unity would load, as blank placeholders: the first scene holds LoadMainScene;
/// "Main" holds the objects that the game's code finds or that the scene holds, and one generic fill
/// gives every null serialized field a blank object of its type. What a job needs beyond that (the
/// animators' states, where the buttons sit) is set here.
/// </summary>
public static class Scenes
{
	/// <summary>The menu's camera is orthographic, 100 pixels to a world unit, so a button at
	/// world (x, y) sits at screen (540 + 100x, 960 + 100y) in portrait.</summary>
	public static readonly Dictionary<string, Vector2> MenuButtons = new Dictionary<string, Vector2>
	{
		{ "castleCrushCollider", new Vector2(-3, 4) }, { "pritaVanCollider", new Vector2(0, 4) },
		{ "fingerSoccerCollider", new Vector2(3, 4) }, { "twinStrikeCollider", new Vector2(-3, 1) },
		{ "spiderBountyCollider", new Vector2(0, 1) }, { "toyRaceCollider", new Vector2(3, 1) },
		{ "mathReactorCollider", new Vector2(-3, -2) }, { "crazyWheelCollider", new Vector2(-3, 4) },
		{ "edgeRunnerCollider", new Vector2(0, 4) }, { "toyBomberCollider", new Vector2(3, 4) },
		{ "fastMathCollider", new Vector2(-3, 1) }, { "smartApplesCollider", new Vector2(0, 1) },
		{ "paintSplashCollider", new Vector2(3, 1) }, { "babyEggCollider", new Vector2(-3, -2) },
		{ "gameModeCollider", new Vector2(0, -6) },
	};
	public static readonly Vector2 SoundButton = new Vector2(3, -6);
	/// <summary>Each game's quit button sits at the top left of its camera's view.</summary>
	public static readonly Vector2 QuitButton = new Vector2(-4, 8);

	public static void Register()
	{
		Engine.RegisterScene("Start", () => new GameObject("LoadMainScene").AddComponent<LoadMainScene>());
		Engine.RegisterScene("Main", BuildMain);
		Engine.RegisterScene("SmartMaze", BuildSmartMaze);
		// The project's layer settings: the layer that Toy Race's cars steer on by number, and Edge
		// Runner's fall, apart from its ground (13).
		LayerMask.SetLayerName(12, "ToyRaceRoad");
		LayerMask.SetLayerName(14, "EdgeRunnerFall");
		// MainController wakes after the scene's other objects, whose Awake its views rely on.
		Engine.ExecutionOrder[typeof(MainController)] = 100;
	}

	static T Add<T>(string name, string tag = "Untagged") where T : MonoBehaviour
	{
		return new GameObject(name) { tag = tag }.AddComponent<T>();
	}

	static readonly HashSet<object> filled = new HashSet<object>(ReferenceEqualityComparer.Instance);

	/// <summary>A scene object or prefab that carries one of the game's components.</summary>
	static T Carry<T>(GameObject holder) where T : MonoBehaviour
	{
		T component = holder.AddComponent<T>();
		Fill(component, filled);
		return component;
	}

	static void BuildMain()
	{
		filled.Clear();
		MainController main = Add<MainController>("MainController", "MainController");
		// Made-up ad units, the game's name on the servers, and its version and store id.
		AdWrapper ads = Add<AdWrapper>("AdWrapper", "AdWrapper");
		ads.kAdMobInterstitialAndroidID = "interstitial-unit";
		ads.kAdMobBannerAndroidID = "banner-unit";
		// The leaderboards that the games report to.
		Add<GameCenterWrapper>("GameCenterWrapper", "GameCenterWrapper").leaderboards = new[] {
			new GameCenterLeaderboard { leaderboardID = "grp.PaintSplash_Highscore_1" }, new GameCenterLeaderboard { leaderboardID = "grp.PritaVan_Highscore_1" } };
		StoreKitWrapper store = Add<StoreKitWrapper>("StoreKitWrapper", "StoreKitWrapper");
		store.productIdentifiers = new[] { "FingerFights_Premium", "FingerFight_NoAds", "BabyEgg_WoolyHat", "BabyEgg_WoolyScarf" };
		store.autoLoadProducts = true;
		main.ageGate = Add<AgeGating>("AgeGate").gameObject;
		Add<SurveyManager>("SurveyManager").gameName = "MiniGames";
		AppVersion version = Add<AppVersion>("AppVersion");
		version.appName = "MiniGames";
		version.version = 1;
		version.bundleIdentifier = "com.example.minigames";
		// The shared UI callbacks play their click through the object's own audio source.
		Add<SharedFunctions_Mono>("SharedFunctions_Mono").gameObject.AddComponent<AudioSource>();
		Add<MasterAudioMixer>("MasterAudioMixer");
		// The menu's buy pop-up is the purchase pop-up.
		main.mainMenuView = new MainMenuView { popupBuyGO = Add<PurchasePopup>("PurchasePopup").gameObject };
		// Paint Splash spawns blobs (entry 0) and bombs (entry 1).
		main.paintSplashView = new PaintSplashView { ballSpawner = new GameObject("ballSpawner").AddComponent<BallSpawner>() };
		main.paintSplashView.ballSpawner.ballInfo = new[] { new BallSpawner.BallInfo(), new BallSpawner.BallInfo() };
		// Fast Math starts with the first runner selected, which runs for half a minute; the shop
		// offers a second one for 5 gold, which runs for 45 seconds.
		main.fastMathView = new FastMathView { runners = new[] { new FastMathView.Runner { time = 30 }, new FastMathView.Runner { time = 45, price = 5 } } };

		foreach (MonoBehaviour behaviour in Engine.Objects.SelectMany(g => g.GetComponents<MonoBehaviour>()).ToList())
			Fill(behaviour, filled);

		Color[] paintColors = { Color.red, Color.green, Color.blue, Color.yellow };
		PS_Blob blob = Carry<PS_Blob>(main.paintSplashView.ballSpawner.ballInfo[0].prefab);
		foreach (PS_Blob each in new[] { blob, main.mainMenuView.paintSplashBlob })
		{
			each.colors = paintColors;
			each.spawnSoundSource = Blanks<AudioSource>("spawnSoundSource", 1);
		}
		// Paint Splash: blobs and bombs, tagged as the view asks, appear on a 3 x 3 grid of spawn
		// points in front of its camera (screen x 240, 540, 840 and y 560, 960, 1360), one every half
		// second, three blobs to a bomb; the finger rays come from the view's camera.
		BallSpawner spawner = main.paintSplashView.ballSpawner;
		spawner.initialBallAppearTime = spawner.finalBallAppearTime = 0.5f;
		spawner.ballInfo[0].prefab.GetComponent<Rigidbody>().drag = spawner.ballInfo[1].prefab.GetComponent<Rigidbody>().drag = 50;
		spawner.ballInfo[0].prefab.tag = "Blob";
		spawner.ballInfo[0].chance = 3;
		spawner.ballInfo[1].chance = 1;
		blob.splashTextures = new Texture2D[1];
		PS_Bomb bomb = Carry<PS_Bomb>(spawner.ballInfo[1].prefab);
		bomb.gameObject.tag = "Bomb";
		bomb.gameObject.AddComponent<SphereCollider>();
		bomb.splashTextures = new Texture2D[1];
		Carry<PS_BombShockwave>(main.paintSplashView.bombShockwavePrefab);
		spawner.ballSpawnPoint = Blanks<Transform>("ballSpawnPoint", 9);
		for (int i = 0; i < 9; i++) spawner.ballSpawnPoint[i].position = main.paintSplashView.mainCamera.transform.position + new Vector3(3 * (i % 3) - 3, 4 * (i / 3) - 4, 10);
		main.paintSplashView.fingerManager.mainCamera = main.paintSplashView.mainCamera;
		main.paintSplashView.shopGUIBuySelectButton = Blanks<UnityEngine.UI.Button>("shopGUIBuySelectButton", paintColors.Length);
		Carry<SA_Droid>(main.smartApplesView.droidPrefab);
		Carry<SA_Virus>(main.smartApplesView.virusPrefab);
		Carry<FM_TrackTile>(main.fastMathView.trackTilePrefab);
		Carry<FM_Flag>(main.fastMathView.highscoreFlag);

		// Edge Runner: the player's animator plays the intro, runs, and falls when told; tiles of
		// 20 units, each with its next tiles' nodes 20 units ahead, ground on layer 13 and a fall
		// trigger ("Fall", on the layer the player knows) below; the starting tile shows the tutorial
		// screen; three environments.
		EdgeRunnerView runner = main.edgeRunnerView;
		runner.player.playerAnimator = runner.playerAnimator;
		runner.player.mainCamera = runner.mainCamera.gameObject;
		runner.player.gameObject.AddComponent<BoxCollider>();
		runner.player.jumpSounds = Blanks<AudioSource>("jumpSound", 1);
		runner.player.landSounds = Blanks<AudioSource>("landSound", 1);
		RuntimeAnimatorController runnerStates = runner.playerAnimator.runtimeAnimatorController = new RuntimeAnimatorController();
		runnerStates.AddState("MainMenu_Intro", 2, "Run");
		runnerStates.AddTransition(null, "IsFalling", a => a.GetBool("IsFalling"));
		runner.cameraPosition.SetParent(new GameObject("cameraRig").transform);
		GameObject tileModel = (GameObject)Blank(typeof(GameObject), "tileModelPrefab");
		for (int i = 1; i < 20; i++) tileModel.transform.Find("NextTiles/NextTile" + i).localPosition = new Vector3(0, 0, 20);
		BoxCollider ground = tileModel.transform.Find("Tile").gameObject.AddComponent<BoxCollider>();
		ground.center = new Vector3(0, -0.5f, 10);
		ground.size = new Vector3(10, 1, 20);
		ground.gameObject.layer = 13;
		GameObject fall = tileModel.transform.Find("Fall").gameObject;
		fall.AddComponent<BoxCollider>().center = new Vector3(0, -20, 10);
		fall.layer = LayerMask.NameToLayer("EdgeRunnerFall");
		runner.tilePrefabs = Enumerable.Range(0, 4).Select(i => (GameObject)Blank(typeof(GameObject), "tilePrefab")).ToArray();
		foreach (GameObject tile in runner.tilePrefabs.Concat(new[] { runner.startingTilePrefab }))
		{
			ER_Tile erTile = tile == runner.startingTilePrefab ? Carry<ER_TutorialTile>(tile) : Carry<ER_Tile>(tile);
			erTile.modelPrefab = tileModel;
			erTile.tileColor = new Texture[] { new Texture2D(1, 1), new Texture2D(1, 1), new Texture2D(1, 1) };
			erTile.groundMaterial = Enumerable.Range(0, 3).Select(i => new Material(Shader.Find("Standard"))).ToArray();
		}
		runner.background = Enumerable.Range(0, 3).Select(i => (GameObject)Blank(typeof(GameObject), "background")).ToArray();
		runner.windAudioMixers = Enumerable.Range(0, 3).Select(i => new UnityEngine.Audio.AudioMixerGroup()).ToArray();
		runner.endGame.petalColors = runner.endGame.cameraColors = new[] { Color.white, Color.yellow, Color.green };
		runner.environmentPrice = new[] { 0, 5, 10 };
		runner.shopGUIBuySelectButton = Blanks<UnityEngine.UI.Button>("shopGUIBuySelectButton", 3);
		foreach (UnityEngine.UI.Button button in runner.shopGUIBuySelectButton)
			button.transform.SetParent(new GameObject("shopGUIBuySelectButtonBackground") { isPlaceholder = true }.transform);
		runner.shopGUIBuySelectButtonLabel = Blanks<UnityEngine.UI.Text>("shopGUIBuySelectButtonLabel", 3);
		runner.shopGUIBuySelectButtonCoins = Blanks<Transform>("shopGUIBuySelectButtonCoins", 3).Select(t => t.gameObject).ToArray();
		runner.shopGUIBuySelectButtonCheck = Blanks<Transform>("shopGUIBuySelectButtonCheck", 3).Select(t => t.gameObject).ToArray();

		// Toy Bomber: the plane flies 48.5 above the ground, with the camera riding 47 above and 65
		// behind it on its root; the
		// world comes in chunks of 300 units with a city tile every 100, laid out by the tile files
		// in src/Data/ToyBomberTiles (a building group and a place a node), with trees beside it.
		// Houses, trees, cannons (each fires one bullet that downs the plane) and the shop's toys
		// (once bought, one of them at each toy spot of a tile) are buildings that a blast destroys.
		// The plane's bombs are on the "Bombs" layer, whose touch does the plane no harm.
		ToyBomberView bomber = main.toyBomberView;
		bomber.player.transform.position = new Vector3(0, 48.5f, 0);
		Transform cameraNode = bomber.gameCameraRoot.transform.Find("CameraNode");
		cameraNode.localPosition = new Vector3(0, 47, -65);
		bomber.mainCamera.transform.SetParent(cameraNode, false);
		bomber.gameCameraLookAt.SetParent(bomber.gameCameraRoot.transform, false);
		bomber.gameCameraLookAt.localPosition = new Vector3(0, 0, 60);
		bomber.gameCameraFov.localPosition = new Vector3(60, 0, 0);
		Carry<TB_Bomb>(bomber.player.bombPrefab).gameObject.layer = LayerMask.NameToLayer("Bombs");
		WorldGenerator world = bomber.worldGenerator;
		world.mainCamera = bomber.mainCamera;
		world.viewDistance = 600;
		GameObject terrain = (GameObject)Blank(typeof(GameObject), "terrainPrefab");
		world.terrainInfo = new[] { "Tutorial0", "Default" }.Select(name => new TerrainInfo { name = name, model = terrain, length = 300,
			availableTerrains = new[] { "Default" }, availableDecorations = new[] { "Trees" }, availableCities = new[] { "City" } }).ToArray();
		BuildingGroup.BuildingData[] toys = new[] { "Mushroom", "Pumpkin", "Strawberry", "CactusBandit", "ChiliHouse", "PiggyBank", "Safebox", "Chest",
			"Vault", "MoneyBank", "CoinDoubler" }.Select(toy => Building<TB_Building>(toy, true)).Concat(new[] { Building<TB_PyroBuilding>("PyroCart", true),
			Building<TB_PyroBuilding>("PyroKiosk", true), Building<TB_PyroBuilding>("PyroShop", true), Building<TB_PyroWorkshop>("PyroWorkshop", true),
			Building<TB_PyroFactory>("PyroFactory", true) }).ToArray();
		world.groupsData = new[] { Group("House", Building<TB_Building>("House", false)), Group("Toy", toys), Group("Tree", Building<TB_Building>("Tree", false)),
			Group("Cannon", Building<TB_Cannon>("Cannon", false)) };
		// A pyro toy (the fifth from the last, with one rocket, to the last, with five) sends its
		// rockets up as it is destroyed; each comes down 25 units from it (ahead, behind or to a
		// side, each way once before the ways come round again) a second later, and blasts the
		// buildings around where it lands.
		GameObject rocketPrefab = (GameObject)Blank(typeof(GameObject), "rocketPrefab");
		TB_PyroRocket rocket = Carry<TB_PyroRocket>(rocketPrefab);
		rocket.fxPrefabs = new[] { Vector3.forward, Vector3.back, Vector3.left, Vector3.right }.Select(way =>
		{
			GameObject fx = (GameObject)Blank(typeof(GameObject), "rocketFxPrefab");
			Transform node = fx.transform.Find("RocketRotation/RocketNode");
			node.localPosition = new Vector3(0, 30, 0);
			node.gameObject.AddComponent<Rigidbody>().velocity = way * 25 + new Vector3(0, -30, 0);
			return fx;
		}).ToArray();
		Carry<TB_PyroRocketFireworks>(rocket.explosionPrefab).sounds = new[] { new AudioClip { name = "fireworksSound" } };
		for (int i = 11; i < toys.Length; i++)
		{
			TB_PyroBuilding pyro = toys[i].prefab.GetComponent<TB_PyroBuilding>();
			pyro.rocketPrefab = rocketPrefab;
			pyro.rockets = i - 10;
			pyro.destroySound = Blanks<AudioSource>("destroySound", 1);
		}
		TB_Cannon cannon = world.groupsData[3].buildingData[0].prefab.GetComponent<TB_Cannon>();
		Carry<TB_CannonBullet>(cannon.bulletPrefab).damage = 100;
		world.cityGroups = new[] { new CityGroup { name = "City", tileManager = Tiles("City0", "City1") } };
		world.decorationGroups = new[] { new DecorationGroup { name = "Trees", tileManager = Tiles("Trees0") } };
		// The toy shop sells the toys in their order, each 3 gold dearer than the one before; they
		// sit in a row 50 pixels apart (the slider's 25 units to a toy, at a fiftieth), the chosen
		// one in the middle and the next ones to its left.
		ToyBomberToyShopView shop = bomber.toyShopView;
		shop.items = toys.Select((toy, i) => new ToyBomberToyShopView.ToyShopItem { name = toy.name, price = 3 * (i + 1), prefab = toy.prefab, slot = i }).ToArray();
		Camera shopCamera = shop.guiCamera.GetComponent<Camera>();
		Transform sliderRow = new GameObject("sliderRow").transform;
		Attach(sliderRow, shopCamera, new Vector3(0, 2, 10));
		sliderRow.localScale = Vector3.one * 0.02f;
		shop.itemSlider.SetParent(sliderRow, false);
		foreach (ToyBomberToyShopView.ToyShopItem item in shop.items)
		{
			Transform button = shop.itemSlider.Find("Button" + item.name);
			shop.itemSlider.Find("SliderNode" + item.name).localPosition = button.localPosition = new Vector3(-25 * item.slot, 0, 0);
			button.localScale = Vector3.one * 20;
		}
		foreach (Camera camera in new[] { shopCamera, bomber.toyShopView.shopBackgroundCamera })
		{
			camera.orthographic = true;
			camera.orthographicSize = 5.4f;
		}
		Attach(shop.closeButton, shopCamera, new Vector3(8, 4, 10));
		Attach(shop.buyButton, shop.shopBackgroundCamera, new Vector3(0, -3, 10));

		// Baby Egg: the egg fills the middle of the screen, where a rub warms it.
		BabyEggView babyEgg = main.babyEggView;
		Attach(babyEgg.eggCollider, babyEgg.mainCamera, new Vector3(0, 0, 10));
		babyEgg.eggCollider.transform.localScale = new Vector3(6, 6, 1);
		babyEgg.tutorial1 = new[] { (GameObject)Blank(typeof(GameObject), "tutorial1") };
		babyEgg.thermometerProgressBar.SetParent(new GameObject("thermometer") { isPlaceholder = true }.transform);

		// Finger Soccer: a pitch seen from above (screen x along x, screen y along z, 100 pixels a
		// unit), balls (a "SoccerBall" that a finger grabs, under the ball that the spawner counts)
		// appearing at three points across the middle, the red gate along the top and the blue one
		// along the bottom, parts of the stadium, and nine lamps a side for the goals.
		FingerSoccerView soccer = main.fingerSoccerView;
		TopDown(soccer.mainCamera, soccer.fingerManager);
		GameObject soccerBall = (GameObject)Blank(typeof(GameObject), "soccerBallPrefab");
		soccerBall.tag = "SoccerBall";
		Carry<FS_SoccerBall>(soccerBall);
		GameObject ballBody = soccerBall.transform.Find("Ball").gameObject;
		ballBody.tag = "SoccerBall";
		ballBody.AddComponent<SphereCollider>();
		soccer.ballSpawner.ballInfo = new[] { new BallSpawner.BallInfo { name = "SoccerBall", prefab = soccerBall, chance = 1 } };
		soccer.ballSpawner.maxBalls = 3;
		soccer.ballSpawner.ballSpawnPoint = new[] { -2, 0, 2 }.Select(x => Point(soccer.mainCamera, x, 0)).ToArray();
		soccer.redlights = Blanks<Renderer>("redlight", 9);
		soccer.bluelights = Blanks<Renderer>("bluelight", 9);
		Gate<FS_RedSoccerGate>("redGate", soccer.stadium, soccer.mainCamera, 8);
		Gate<FS_BlueSoccerGate>("blueGate", soccer.stadium, soccer.mainCamera, -8);

		// Castle Crush: a board seen from above, the red castle's three towers along the top (x -3,
		// 0, 3; z 7) and the blue one's along the bottom (z -7), each tower beside the next; balloons,
		// large balloons and shovels ("Resource") appear each second at three points across the middle, each a
		// tagged item that a finger grabs (a large balloon goes off 5 seconds after it appears, its
		// blast a "LargeBalloonExplosion" that towers meet); a wave brings one piece of junk.
		CastleCrushView castle = main.castleCrushView;
		TopDown(castle.mainCamera, castle.fingerManager);
		castle.redTower = Towers("redTower", castle.castleRed, castle.mainCamera, 7);
		castle.blueTower = Towers("blueTower", castle.castleBlue, castle.mainCamera, -7);
		castle.ballSpawner.ballInfo = new[] { Item<CC_Balloon>("Balloon", 3), Item<CC_LargeBalloon>("LargeBalloon", 1), Item<CC_Resource>("Resource", 1) };
		castle.ballSpawner.ballInfo[0].prefab.GetComponent<CC_Balloon>().colors = new[] { Color.red };
		GameObject largeBalloonMesh = castle.ballSpawner.ballInfo[1].prefab.GetComponent<CC_LargeBalloon>().meshPrefab;
		for (int i = 0; i < 12; i++) largeBalloonMesh.transform.Find("Gradient" + i).gameObject.AddComponent<Renderer>();
		largeBalloonMesh.GetComponent<Animation>().clip = new AnimationClip { name = "timer", length = 5 };
		GameObject blast = castle.ballSpawner.ballInfo[1].prefab.GetComponent<CC_LargeBalloon>().explosionPrefab;
		blast.name = blast.tag = "LargeBalloonExplosion";
		blast.AddComponent<SphereCollider>();
		castle.ballSpawner.maxBalls = 3;
		castle.ballSpawner.initialBallAppearTime = castle.ballSpawner.finalBallAppearTime = 1;
		castle.ballSpawner.ballSpawnPoint = new[] { -2, 0, 2 }.Select(x => Point(castle.mainCamera, x, 0)).ToArray();
		castle.junks = new[] { (GameObject)Blank(typeof(GameObject), "junkPrefab") };
		castle.junkNodes = new[] { Point(castle.mainCamera, 0, 3) };

		// Toy Race: a track of 30 x 30 units seen from above (its camera turned half round, so screen
		// x runs along -x and screen y along -z), the red car starting 2 units to the +x side and
		// the yellow one 2 to the -x side, each with its body (tagged "Car") and its glow; pickups
		// appear at the track's six checkpoints around them (the track model lies turned a quarter
		// round x). The end screen's buttons ride on the GUI camera.
		ToyRaceView race = main.toyRaceView;
		Carry<TR_ToyCar>(race.carRed);
		Carry<TR_ToyCar>(race.carYellow);
		TR_RaceTrack track = Carry<TR_RaceTrack>(race.raceTrackPrefab);
		track.raceTrackPrefabs = new[] { (GameObject)Blank(typeof(GameObject), "raceTrackModelPrefab") };
		track.raceTrackPrefabs[0].AddComponent<BoxCollider>().size = new Vector3(30, 30, 0.1f);
		track.raceTrackPrefabs[0].transform.Find("CarNodeRed").localPosition = new Vector3(2, 0, 0);
		track.raceTrackPrefabs[0].transform.Find("CarNodeYellow").localPosition = new Vector3(-2, 0, 0);
		Carry<TR_RaceTrackBackground>(race.raceTrackBackroundPrefab).models = new[] { (GameObject)Blank(typeof(GameObject), "backgroundModelPrefab") };
		race.raceTrackBackroundPrefab.GetComponent<TR_RaceTrackBackground>().groundColors = race.raceTrackBackroundPrefab.GetComponent<TR_RaceTrackBackground>().carpetColors = new[] { Color.white };
		foreach (KeyValuePair<GameObject, string> toy in new Dictionary<GameObject, string> { { race.carRed, "RedCar" }, { race.carYellow, "YellowCar" } })
		{
			toy.Key.name = toy.Value;
			GameObject body = toy.Key.transform.Find(toy.Value + "Body").gameObject;
			body.tag = "Car";
			body.AddComponent<BoxCollider>();
			TR_ToyCar toyCar = toy.Key.GetComponent<TR_ToyCar>();
			toyCar.otherCar = (toy.Key == race.carRed ? race.carYellow : race.carRed).GetComponent<TR_ToyCar>();
			toyCar.guiCamera = race.guiCamera;
			toyCar.wheels = Blanks<Renderer>("wheel", 4);
		}
		race.ballSpawner.ballInfo = new[] { new BallSpawner.BallInfo { name = "Pickup", prefab = (GameObject)Blank(typeof(GameObject), "pickupPrefab"), chance = 1 } };
		race.ballSpawner.ballInfo[0].prefab.tag = "TR_Pickup";
		Carry<TR_Pickup>(race.ballSpawner.ballInfo[0].prefab).gameObject.AddComponent<SphereCollider>();
		race.ballSpawner.maxBalls = 6;
		race.ballSpawner.initialBallAppearTime = race.ballSpawner.finalBallAppearTime = 1;
		for (int i = 0; i < 6; i++) track.raceTrackPrefabs[0].transform.Find("Checkpoints/Checkpoint" + i).localPosition = new Vector3(4 * (i % 3) - 4, 4 * (i / 3) - 2, 0);
		race.carBounceSoundSource = Blanks<AudioSource>("carBounceSound", 1);

		// Spider Bounty: a web of nine nodes ("1" to "9", three rows of three, 3 units apart, in front
		// of the camera: screen x 240, 540, 840 and y 1260, 960, 660), each linked to the nodes
		// beside it ("12" links 1 and 2, with its glow); green starts at 8, yellow at 2.
		SpiderBountyView spider = main.spiderBountyView;
		Transform web = spider.webRoot.transform;
		for (int k = 1; k <= 9; k++) web.Find("CoinsRoot/" + k).position = new Vector3(3 * ((k - 1) % 3) - 3, 3 - 3 * ((k - 1) / 3), 10);
		foreach (string link in new[] { "12", "23", "45", "56", "78", "89", "14", "47", "25", "58", "36", "69" })
			web.Find("SpiderWebRoot/" + link + "/Glow" + link).gameObject.AddComponent<Renderer>();
		web.Find("StartGreen/Start8");
		web.Find("StartYellow/Start2");
		// The web's rays pass over the quit button by its name.
		spider.appQuitButton.name = "AppClose";

		// Math Reactor: each player's two answers across their half of the screen, left and right
		// as the screen has them: the bottom player's at (290, 360) and (790, 360), the top
		// player's at (290, 1560) and (790, 1560); an equation rolls in, then waits for an answer,
		// and changes when its buttons are answered.
		MathReactorView reactor = main.mathReactorView;
		Attach(reactor.bottomLeftAnswerCollider, reactor.mainCamera, new Vector3(-2.5f, -6, 10));
		Attach(reactor.bottomRightAnswerCollider, reactor.mainCamera, new Vector3(2.5f, -6, 10));
		Attach(reactor.topLeftAnswerCollider, reactor.mainCamera, new Vector3(-2.5f, 6, 10));
		Attach(reactor.topRightAnswerCollider, reactor.mainCamera, new Vector3(2.5f, 6, 10));
		foreach (Collider answer in new[] { reactor.bottomLeftAnswerCollider, reactor.bottomRightAnswerCollider, reactor.topLeftAnswerCollider, reactor.topRightAnswerCollider })
			answer.transform.localScale = new Vector3(4, 3, 1);
		foreach (Animator equation in new[] { reactor.topEquationAnimator, reactor.bottomEquationAnimator, reactor.topChoiceButtonsAnimator, reactor.bottomChoiceButtonsAnimator })
		{
			RuntimeAnimatorController states = equation.runtimeAnimatorController = new RuntimeAnimatorController();
			states.AddState("Hidden", 1, null);
			states.AddState("Rollin", 0.5f, "Idle");
			states.AddState("Idle", 1, null);
			states.AddState("ChangeEquation", 0.3f, "Idle");
			states.AddState("Answer", 0.3f, "Idle", new MR_OnChangeEquation());
		}
		reactor.rightAnswerTopSounds = reactor.rightAnswerBottomSounds = new[] { new AudioClip { name = "rightAnswerSound" } };

		// Twin Strike: the ships fly along the middle of a field seen from above (screen x along x:
		// a touch on the left half moves the bottom ship right, one on the right half the top one
		// left), firing bullets ahead (+z, screen up); enemies come in on seven paths 11 units ahead,
		// fly in, drop gold or now and then health when hit, and go when they fall. Wasps come from
		// the start and shoot every two seconds; from a score of 10 mines come too, which blow up
		// when killed or six seconds after they fly in; from 20 armadillos, which shoot at a ship
		// every two seconds and after each hit take a tenth for 3 seconds; from 30 fireflies, whose
		// shield (a part of their own) eats the bullets that meet it.
		TwinStrikeView strike = main.twinStrikeView;
		LookDown(strike.mainCamera);
		strike.twinSpaceshipTop.isTop = true;
		strike.backgroundTextures = new[] { new Texture2D(1, 1) };
		foreach (TS_TwinSpaceship ship in new[] { strike.twinSpaceshipTop, strike.twinSpaceshipBottom })
		{
			ship.baseHealth = 250;
			ship.damageSoundSource = Blanks<AudioSource>("damageSound", 1);
			ship.gameObject.AddComponent<BoxCollider>();
		}
		foreach (GameObject bullet in new[] { strike.basicBulletPrefab, strike.doubleBulletPrefab })
		{
			TS_TwinSpaceshipBullet shot = Carry<TS_TwinSpaceshipBullet>(bullet);
			shot.velocity = new Vector3(0, 0, 10);
			shot.baseDamage = bullet == strike.basicBulletPrefab ? 50 : 100;
			bullet.tag = "FriendlyBullet";
			bullet.AddComponent<SphereCollider>();
		}
		strike.spaceshipShotAudioSource = strike.twinShotAudioSource = Blanks<AudioSource>("shotSound", 1);
		TS_EnemyWasp waspEnemy = Enemy<TS_EnemyWasp>("wasp", 150, null);
		waspEnemy.shotAudioSource = Blanks<AudioSource>("waspSound", 1);
		Carry<TS_EnemyWasp_Bullet>(waspEnemy.bulletPrefab).velocity = new Vector3(0, 0, -5);
		waspEnemy.bulletPrefab.GetComponent<TS_EnemyWasp_Bullet>().baseDamage = 50;
		EnemyBullet(waspEnemy.bulletPrefab);
		waspEnemy.coinPickupPrefab.tag = "GoldPickup";
		Carry<TS_GoldPickup>(waspEnemy.coinPickupPrefab).gameObject.AddComponent<SphereCollider>();
		waspEnemy.healthPickupPrefab.tag = "TS_HealthPickup";
		Carry<TS_HealthPickup>(waspEnemy.healthPickupPrefab).gameObject.AddComponent<SphereCollider>();
		waspEnemy.modelAnimator.AddState("Idle", 2, "Shoot");
		waspEnemy.modelAnimator.AddState("Shoot", 0.1f, "Idle", new TS_EnemyWasp_Shoot());

		TS_EnemyArmadillo armadillo = Enemy<TS_EnemyArmadillo>("armadillo", 300, waspEnemy);
		armadillo.shotAudioSource = armadillo.damageShieldSoundSource = Blanks<AudioSource>("armadilloSound", 1);
		Carry<TS_EnemyArmadillo_Bullet>(armadillo.bulletPrefab).baseDamage = 50;
		EnemyBullet(armadillo.bulletPrefab);
		RuntimeAnimatorController armadilloStates = armadillo.modelAnimator;
		armadilloStates.AddState("Idle", 2, "Shoot");
		armadilloStates.AddState("Shoot", 0.1f, "Idle", new TS_EnemyArmadillo_Shoot());
		armadilloStates.AddState("Defensive", 1, null);
		armadilloStates.AddState("Impact", 0.2f, "Defensive");
		armadilloStates.transitions["OnImpact"] = "Impact";
		armadilloStates.AddTransition("Idle", "Defensive", a => a.GetBool("IsDefensive"));
		armadilloStates.AddTransition("Defensive", "Idle", a => !a.GetBool("IsDefensive"));

		TS_EnemyFirefly firefly = Enemy<TS_EnemyFirefly>("firefly", 200, waspEnemy);
		firefly.damageShieldSoundSource = Blanks<AudioSource>("fireflySound", 1);
		GameObject shield = firefly.transform.Find("FireflyShield").gameObject;
		Carry<TS_EnemyFireflyShield>(shield);
		shield.AddComponent<SphereCollider>();
		firefly.modelAnimator.AddState("Idle", 1, null);

		TS_EnemyMine mine = Enemy<TS_EnemyMine>("mine", 100, waspEnemy);
		mine.explosionPrefab.name = "MineExplosion";
		mine.explosionPrefab.tag = "Explosion";
		mine.explosionPrefab.AddComponent<SphereCollider>();
		TS_EnemyMineExplosion mineBlast = Carry<TS_EnemyMineExplosion>(mine.explosionPrefab);
		mineBlast.startSize = 2;
		mineBlast.endSize = 16;
		mineBlast.maxDamage = 200;
		mineBlast.modelPrefab.GetComponent<Animation>().clip = new AnimationClip { name = "Explosion" };
		mine.modelAnimator.AddState("Idle", 6, "Explode");
		mine.modelAnimator.AddState("Explode", 0.1f, "Destroyed", new TS_EnemyMine_Destroy());

		// The wasp keeps the last entry, which the tutorial and the fallback deploy.
		strike.enemySpawnInfo = new[] { Spawn(mine, 10), Spawn(armadillo, 20), Spawn(firefly, 30) }
			.Concat(Enumerable.Range(0, 4).Select(i => Spawn(waspEnemy, 0))).ToArray();
		RuntimeAnimatorController pathStates = new RuntimeAnimatorController();
		pathStates.AddState("Movement", 1, null);
		strike.pathPrefab = Enumerable.Range(1, 7).Select(i => new TS_EnemyPath { name = "Path" + i, pathPrefab = (GameObject)Blank(typeof(GameObject), "pathPrefab"), animatorPrefab = pathStates }).ToArray();
		foreach (TS_EnemyPath path in strike.pathPrefab) path.pathPrefab.transform.GetChild(0).localPosition = new Vector3(3 * (int.Parse(path.name.Substring(4)) % 3) - 3, 0, 0);
		RuntimeAnimatorController tutorialStates = strike.guiTutorial.GetComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController();
		tutorialStates.AddState("Tutorial1", 1, null);
		tutorialStates.AddState("Tutorial2", 1, null);

		// Prita Van: a board seen from above (screen x = 960 + 100 x, y = 540 + 100 z in landscape);
		// each path runs 6 units from its start to its finish, red at x -4 and blue at x 4 (screen
		// x 560 and 1360, from y 240 up to 840), or turned half round; two tiers of one path each.
		PritaVanView van = main.pritaVanView;
		LookDown(van.mainCamera);
		foreach (MS_Boiler boiler in new[] { van.redBoiler, van.blueBoiler })
		{
			boiler.mainCamera = van.mainCamera;
			Carry<MS_BoilerStart>(boiler.pathStartPrefab).gameObject.AddComponent<SphereCollider>();
			Carry<MS_BoilerEnd>(boiler.pathEndPrefab).gameObject.AddComponent<SphereCollider>();
			Carry<MS_BoilerDrag>(boiler.dragPrefab);
		}
		van.tiers = new[] { 10, 20 }.Select(score => new PritaVanView.TierData { paths = new[] { BoilerPaths("pathPrefab") }, tierBaseScore = score, tierBaseCoins = score / 10 }).ToArray();
		van.tutorialPath1 = BoilerPaths("tutorialPath1");
		van.tutorialPath2 = BoilerPaths("tutorialPath2");
		foreach (FieldInfo items in typeof(PritaVanEndGameView).GetFields().Where(f => f.FieldType == typeof(PritaVanEndGameView.Item[])))
			items.SetValue(van.gameEndGameView, new[] { new PritaVanEndGameView.Item { model = (GameObject)Blank(typeof(GameObject), "itemPrefab"), sound = new AudioClip { name = items.Name } } });

		// Crazy Wheel: one kind of car, with its three triggers, on highway segments; the camera's
		// intro ends in its in-game idle; the cars know the wheelchair by its name.
		CrazyWheelView wheel = main.crazyWheelView;
		wheel.carPrefab = new[] { (GameObject)Blank(typeof(GameObject), "carPrefab") };
		CW_Car car = Carry<CW_Car>(wheel.carPrefab[0]);
		car.frontTrigger = Carry<CW_CarTrigger>(car.transform.Find("FrontTrigger").gameObject);
		car.leftTrigger = Carry<CW_CarTrigger>(car.transform.Find("LeftTrigger").gameObject);
		car.rightTrigger = Carry<CW_CarTrigger>(car.transform.Find("RightTrigger").gameObject);
		car.gameObject.AddComponent<BoxCollider>();
		car.hornSounds = car.skidSounds = car.carPassSounds = new[] { new AudioClip { name = "carSound" } };
		car.colorVariations = new[] { new Texture2D(1, 1) };
		Carry<CW_Highway>(wheel.highwayPrefab);
		wheel.madLaughSounds = new[] { new AudioClip { name = "madLaughSound" } };
		wheel.wheelchairGO.name = "Wheelchair";
		wheel.wheelchairGO.AddComponent<BoxCollider>();
		wheel.mainCameraAnimator.runtimeAnimatorController = new RuntimeAnimatorController();
		wheel.mainCameraAnimator.runtimeAnimatorController.AddState("Hidden", 1, null);
		wheel.mainCameraAnimator.runtimeAnimatorController.AddState("Intro", 2, "InGame_Idle");

		// The games as the menu lists them, each under its view's name.
		string[] twoPlayer = GameNames(main, MainController.State.CastleCrush, MainController.State.PritaVan, MainController.State.FingerSoccer,
			MainController.State.TwinStrike, MainController.State.SpiderBounty, MainController.State.ToyRace, MainController.State.MathReactor);
		string[] onePlayer = GameNames(main, MainController.State.CrazyWheel, MainController.State.EdgeRunner, MainController.State.ToyBomber,
			MainController.State.FastMath, MainController.State.SmartApples, MainController.State.PaintSplash, MainController.State.BabyEgg);
		main.gamesInformation.twoPlayerGames = twoPlayer;
		main.gamesInformation.onePlayerGames = onePlayer;
		main.gamesInformation.gamesInformation = Enum.GetValues(typeof(MainController.State)).Cast<MainController.State>().Skip(1)
			.Select(state => new GamesInformation.GameData { gameName = GameNames(main, state)[0], nextGameState = state, nextGameTexture = new Texture2D(1, 1) }).ToArray();
		foreach (OnePlayerGameEndGameView endGame in filled.OfType<OnePlayerGameEndGameView>())
		{
			endGame.coinBonusDigits9 = Blanks<Renderer>("coinBonusDigits9", 1);
			endGame.coinBonusDigits99 = Blanks<Renderer>("coinBonusDigits99", 2);
		}
		main.fastMathView.stepAudioSource = Blanks<AudioSource>("stepAudioSource", 1);
		// Fast Math's buy button sits on a background, and its answers show on one label each.
		main.fastMathView.shopGUIBuySelectButton.transform.SetParent(new GameObject("shopGUIBuySelectButtonBackground") { isPlaceholder = true }.transform);
		main.fastMathView.answerGUIAnimatorLeftAnswer = Blanks<UnityEngine.UI.Text>("answerGUIAnimatorLeftAnswer", 1);
		main.fastMathView.answerGUIAnimatorRightAnswer = Blanks<UnityEngine.UI.Text>("answerGUIAnimatorRightAnswer", 1);
		foreach (OnePlayerGameInGameView inGame in filled.OfType<OnePlayerGameInGameView>())
			inGame.coinCounterSounds = new[] { new AudioClip { name = "coinCounterSound" } };

		main.transitionEffectAnimator.runtimeAnimatorController = TransitionController();
		foreach (GameEndGameBaseView endGame in filled.OfType<GameEndGameBaseView>())
			endGame.endGame.GetComponent<Animator>().runtimeAnimatorController = EndGameController();

		main.mainMenuView.soundButton.transform.position = new Vector3(SoundButton.x, SoundButton.y, 10);
		Camera menuCamera = main.mainMenuView.mainCamera;
		menuCamera.orthographic = true;
		menuCamera.orthographicSize = 9.6f;
		foreach (KeyValuePair<string, Vector2> button in MenuButtons)
		{
			Collider collider = (Collider)typeof(MainMenuView).GetField(button.Key).GetValue(main.mainMenuView);
			collider.transform.position = new Vector3(button.Value.x, button.Value.y, 10);
		}
		// The menu's objects are parts of the menu, hidden with it.
		foreach (FieldInfo field in typeof(MainMenuView).GetFields())
		{
			Transform part = field.GetValue(main.mainMenuView) is GameObject ? ((GameObject)field.GetValue(main.mainMenuView)).transform
				: field.GetValue(main.mainMenuView) is Component ? ((Component)field.GetValue(main.mainMenuView)).transform : null;
			if (part != null && part.parent == null && part != main.mainMenuView.mainMenu.transform && part != menuCamera.transform)
				part.SetParent(main.mainMenuView.mainMenu.transform, true);
		}
		// Each game's camera is orthographic, 100 pixels to a unit in the game's orientation, and
		// carries the game's quit button and its end screen's buttons: in portrait (1080 x 1920) the
		// quit button at (140, 1760), replay, menu and next game at (240, 360), (540, 360) and
		// (840, 360), the shop at (540, 660); in landscape (1920 x 1080) the quit button at
		// (160, 940), the others at (660, 140), (960, 140), (1260, 140) and (960, 440). The games
		// whose end screens count shop items have a shop.
		foreach (GameBaseView view in filled.OfType<GameBaseView>().Where(v => v.mainCamera != null))
		{
			bool landscape = LandscapeGames.Contains(view.GetType());
			Camera camera = view is ToyRaceView ? ((ToyRaceView)view).guiCamera : view.mainCamera;
			foreach (Camera each in new[] { view.mainCamera, camera })
			{
				each.orthographic = true;
				each.orthographicSize = landscape ? 5.4f : 9.6f;
			}
			Vector3 bottom = landscape ? new Vector3(0, -4, 10) : new Vector3(0, -6, 10);
			if (view.appQuitButton != null) Attach(view.appQuitButton, camera, landscape ? new Vector3(-8, 4, 10) : new Vector3(QuitButton.x, QuitButton.y, 10));
			if (view.appQuitButton != null) view.appQuitButtonRenderer = view.appQuitButton.GetComponent<Renderer>();
			foreach (GameEndGameBaseView end in view.GetType().GetFields().Select(f => f.GetValue(view)).OfType<GameEndGameBaseView>())
			{
				Attach(end.replayButton, camera, bottom + new Vector3(-3, 0, 0));
				Attach(end.menuButton, camera, bottom);
				Attach(end.nextGameButton, camera, bottom + new Vector3(3, 0, 0));
				Attach(end.shopRoot, camera, bottom + new Vector3(0, 3, 0));
				end.hasShop = end.GetType().GetMethod("GetNumberOfShopItems", BindingFlags.Instance | BindingFlags.NonPublic).DeclaringType != typeof(GameEndGameBaseView);
			}
		}
		SeparateGames(main);
		// Smart Apples' world lies where its code puts it: a grid of 9 x 9 tiles, one unit apart,
		// around (20000, 0, 0), on a ground that taps hit; its camera looks down on it from a pivot
		// there. Droids and viruses act through their state machines (UnitStates, ModelStates).
		SmartApplesView apples = main.smartApplesView;
		for (int i = 0; i < 81; i++)
			new GameObject("tile") { isPlaceholder = true }.transform.SetParent(apples.tileNodesRoot, false);
		for (int i = 0; i < 81; i++)
			apples.tileNodesRoot.GetChild(i).position = new Vector3(20000 + i % 9 - 4, 0, i / 9 - 4);
		Transform pivot = new GameObject("cameraPivot").transform;
		pivot.position = new Vector3(20000, 0, 0);
		apples.mainCamera.transform.SetParent(pivot, false);
		apples.mainCamera.transform.localPosition = new Vector3(-7, 10, 7);
		apples.mainCamera.transform.rotation = Quaternion.LookRotation(new Vector3(7, -10, -7));
		apples.motherbase.transform.position = new Vector3(20000, 0, 0);
		apples.groudCollider.transform.position = new Vector3(20000, -0.5f, 0);
		apples.groudCollider.AddComponent<BoxCollider>().size = new Vector3(200, 1, 200);
		apples.rubbleModelSmallPrefab = new[] { (GameObject)Blank(typeof(GameObject), "rubbleModelSmallPrefab") };
		apples.rubbleModelMediumPrefab = new[] { (GameObject)Blank(typeof(GameObject), "rubbleModelMediumPrefab") };
		apples.rubbleModelLargePrefab = new[] { (GameObject)Blank(typeof(GameObject), "rubbleModelLargePrefab") };
		foreach (SA_AI unit in new SA_AI[] { apples.droidPrefab.GetComponent<SA_Droid>(), apples.virusPrefab.GetComponent<SA_Virus>() })
		{
			unit.GetComponent<Animator>().runtimeAnimatorController = UnitStates();
			unit.modelAnimationControllerPrefab = ModelStates();
			unit.gameObject.AddComponent<SphereCollider>();
		}
	}

	/// <summary>A scene holding SmartMazeTest: the maze object, its "Maze" node and blank prefabs.</summary>
	static void BuildSmartMaze()
	{
		filled.Clear();
		GameObject maze = new GameObject("SmartMaze");
		new GameObject("Maze").transform.SetParent(maze.transform);
		Carry<SmartMaze>(maze);
		maze.AddComponent<SmartMazeTest>();
	}

	/// <summary>Each game's objects stand apart from the others', 1000 units along x a game (the
	/// menu stays at the origin), so that a game's camera sees, and its rays hit, only its own.</summary>
	static void SeparateGames(MainController main)
	{
		HashSet<GameObject> scene = new HashSet<GameObject>(Engine.Objects);
		HashSet<object> seen = new HashSet<object>(ReferenceEqualityComparer.Instance);
		int k = 0;
		foreach (FieldInfo field in typeof(MainController).GetFields().Where(f => typeof(GameBaseView).IsAssignableFrom(f.FieldType)))
		{
			Transform root = new GameObject(field.Name).transform;
			foreach (Transform part in Parts(field.GetValue(main), seen).Select(t => t.root).Distinct().ToList())
				if (part != root && scene.Contains(part.gameObject)) part.SetParent(root, true);
			root.position = new Vector3(1000 * ++k, 0, 0);
		}
	}

	/// <summary>The scene objects that a view names, through its own classes and components.</summary>
	static IEnumerable<Transform> Parts(object value, HashSet<object> seen)
	{
		if (value == null || value is string || value.GetType().IsValueType || !seen.Add(value)) yield break;
		if (value is IList)
		{
			foreach (object item in (IList)value) foreach (Transform t in Parts(item, seen)) yield return t;
			yield break;
		}
		if (value is UnityEngine.Object && !(UnityEngine.Object)value) yield break;
		if (value is GameObject) { yield return ((GameObject)value).transform; yield break; }
		if (value is Component) yield return ((Component)value).transform;
		if (value.GetType().Namespace != null) yield break;
		for (Type t = value.GetType(); t != null && t.Namespace == null; t = t.BaseType)
			foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				foreach (Transform part in Parts(field.GetValue(value), seen)) yield return part;
	}

	/// <summary>A Twin Strike enemy prefab, tagged its own name: it comes in on paths 1 to 6 and
	/// falls when its health is gone (its model's states: FlyIn, then Idle as the caller gives it; Die
	/// and Destroyed), paying score and coins, and drops the given enemy's gold and health.</summary>
	static T Enemy<T>(string name, float health, TS_BaseEnemy drops) where T : TS_BaseEnemy
	{
		T enemy = Carry<T>((GameObject)Blank(typeof(GameObject), name + "Prefab"));
		enemy.availablePaths = Enumerable.Range(1, 6).Select(i => "Path" + i).ToArray();
		enemy.baseHealth = health;
		enemy.destructionScore = 10;
		enemy.destructionCoins = 3;
		enemy.damageSoundSource = Blanks<AudioSource>(name + "Sound", 1);
		enemy.gameObject.AddComponent<SphereCollider>();
		if (drops != null)
		{
			enemy.coinPickupPrefab = drops.coinPickupPrefab;
			enemy.healthPickupPrefab = drops.healthPickupPrefab;
		}
		RuntimeAnimatorController states = enemy.modelAnimator = new RuntimeAnimatorController();
		states.AddState("FlyIn", 1, "Idle");
		states.AddState("Die", 1, "Destroyed");
		states.AddState("Destroyed", 1, null, new TS_OnDestroyEnemy());
		states.AddTransition(null, "Die", a => !a.GetBool("IsAlive") && a.GetCurrentAnimatorStateInfo(0).IsName("Destroyed") == false);
		states.defaults["IsAlive"] = true;
		return enemy;
	}

	static void EnemyBullet(GameObject bullet)
	{
		bullet.tag = "EnemyBullet";
		bullet.AddComponent<SphereCollider>();
	}

	static TS_EnemySpawnInfo Spawn(TS_BaseEnemy enemy, float beginScore)
	{
		return new TS_EnemySpawnInfo { name = enemy.name, prefab = enemy.gameObject, spawnBeginScore = beginScore, spawnEndScore = -1, spawnWeight = 1 };
	}

	/// <summary>A Toy Bomber building: a prefab tagged "Buildings".</summary>
	static BuildingGroup.BuildingData Building<T>(string building, bool locked) where T : TB_Building
	{
		GameObject prefab = (GameObject)Blank(typeof(GameObject), building + "Prefab");
		prefab.tag = "Buildings";
		Carry<TB_CoinDrop>(Carry<T>(prefab).coinDropPrefab);
		return new BuildingGroup.BuildingData { name = building, prefab = prefab, isLocked = locked };
	}

	static BuildingGroup Group(string group, params BuildingGroup.BuildingData[] buildings)
	{
		return new BuildingGroup { name = group, buildingData = buildings };
	}

	/// <summary>Toy Bomber tiles of one tier, from the game's tile files.</summary>
	static TileManager Tiles(params string[] files)
	{
		string folder = Path.Combine(AppContext.BaseDirectory, "Data", "ToyBomberTiles");
		return new TileManager { tiersInfo = new[] { new TierInfo { tilesData = files.Select(f => new TextAsset(File.ReadAllText(Path.Combine(folder, f + ".txt"))) { name = f }).ToArray() } } };
	}

	/// <summary>A camera that looks down on a board 10 units below it: a screen point shows the
	/// board at x = 540 + 100 (x - camera x), y = 960 + 100 (z - camera z) in portrait.</summary>
	static void LookDown(Camera camera)
	{
		camera.transform.position = new Vector3(0, 10, 0);
		camera.transform.rotation = Quaternion.Euler(90, 0, 0);
	}

	/// <summary>A camera that looks down on a board (LookDown), the fingers' rays coming from it, and
	/// the board's floor taking them where nothing else is.</summary>
	static void TopDown(Camera camera, FingerManager fingers)
	{
		LookDown(camera);
		fingers.mainCamera = camera;
		BoxCollider floor = new GameObject("floor").AddComponent<BoxCollider>();
		floor.size = new Vector3(40, 0.1f, 40);
		floor.transform.position = new Vector3(0, -0.55f, 0);
		floor.transform.SetParent(camera.transform, true);
	}

	/// <summary>A point on a top-down board, x and z units from under its camera.</summary>
	static Transform Point(Camera camera, float x, float z)
	{
		Transform point = new GameObject("point").transform;
		point.position = new Vector3(camera.transform.position.x + x, 0, camera.transform.position.z + z);
		point.SetParent(camera.transform.parent, true);
		return point;
	}

	/// <summary>A Prita Van path prefab: for each player a start, a finish, the eye that moves along,
	/// and the path between, whose length runs along its local y (its texture's v).</summary>
	static GameObject BoilerPaths(string name)
	{
		GameObject paths = (GameObject)Blank(typeof(GameObject), name);
		foreach (KeyValuePair<string, float> side in new Dictionary<string, float> { { "Red", -4 }, { "Blue", 4 } })
		{
			paths.transform.Find(side.Key + "Start").localPosition = paths.transform.Find(side.Key + "Eye").localPosition = new Vector3(side.Value, 0, -3);
			paths.transform.Find(side.Key + "Finish").localPosition = new Vector3(side.Value, 0, 3);
			Transform path = paths.transform.Find(side.Key + "Path");
			path.localPosition = new Vector3(side.Value, 0, 0);
			path.localRotation = Quaternion.Euler(90, 0, 0);
			path.localScale = new Vector3(1, 6, 1);
		}
		return paths;
	}

	/// <summary>Three Castle Crush towers across a top-down board, z units from under its camera,
	/// parts of their castle, each next to the next.</summary>
	static CC_CastleTower[] Towers(string name, GameObject castle, Camera camera, float z)
	{
		CC_CastleTower[] towers = new[] { -3, 0, 3 }.Select(x => Carry<CC_CastleTower>(Point(camera, x, z).gameObject)).ToArray();
		for (int i = 0; i < towers.Length; i++)
		{
			towers[i].name = name + i;
			towers[i].transform.SetParent(castle.transform, true);
			towers[i].gameObject.AddComponent<BoxCollider>().size = new Vector3(2, 1, 1);
			towers[i].adjacentFriendlyTowers = towers.Where(t => Mathf.Abs(t.transform.position.x - towers[i].transform.position.x) == 3).ToArray();
		}
		return towers;
	}

	/// <summary>A Castle Crush item: under its prefab, the tagged part that fingers grab and towers
	/// meet.</summary>
	static BallSpawner.BallInfo Item<T>(string tag, float chance) where T : CC_BalloonBase
	{
		GameObject prefab = (GameObject)Blank(typeof(GameObject), tag + "Prefab");
		prefab.tag = "CC_" + tag;
		Carry<T>(prefab);
		prefab.AddComponent<Rigidbody>();
		GameObject part = prefab.transform.Find(tag).gameObject;
		part.tag = tag;
		part.AddComponent<SphereCollider>();
		return new BallSpawner.BallInfo { name = tag, prefab = prefab, chance = chance };
	}

	/// <summary>A goal across a top-down board, z units from under its camera, part of the board.</summary>
	static T Gate<T>(string name, GameObject board, Camera camera, float z) where T : MonoBehaviour
	{
		T gate = new GameObject(name).AddComponent<T>();
		gate.gameObject.AddComponent<BoxCollider>().size = new Vector3(8, 1, 1);
		gate.transform.position = new Vector3(camera.transform.position.x, 0, camera.transform.position.z + z);
		gate.transform.SetParent(board.transform, true);
		return gate;
	}

	static readonly Type[] LandscapeGames = { typeof(CrazyWheelView), typeof(PritaVanView), typeof(SmartApplesView), typeof(ToyBomberView), typeof(TwinStrikeView) };

	/// <summary>Puts a button where a camera sees it, riding along with the camera.</summary>
	static void Attach(object button, Camera camera, Vector3 local)
	{
		Transform t = button is GameObject ? ((GameObject)button).transform : ((Component)button).transform;
		t.SetParent(camera.transform, false);
		t.localPosition = local;
	}

	static T[] Blanks<T>(string name, int count) where T : Component
	{
		return Enumerable.Range(0, count).Select(i => new GameObject(name) { isPlaceholder = true }.GetComponent<T>()).ToArray();
	}

	static string[] GameNames(MainController main, params MainController.State[] states)
	{
		return states.Select(state => ((GameBaseView)main.GetBaseView(state)).GetGameName()).ToArray();
	}

	/// <summary>Menu to game and back: the first half of the effect hands over to the second, which
	/// swaps the views as it starts, and the effect comes to rest in "Hidden".</summary>
	static RuntimeAnimatorController TransitionController()
	{
		RuntimeAnimatorController controller = new RuntimeAnimatorController();
		controller.AddState("Hidden", 1, null);
		controller.AddState("TransitionMenuGame1", 0.5f, "TransitionMenuGame2");
		controller.AddState("TransitionMenuGame2", 0.5f, "Hidden", new OnCompleteTransition());
		controller.AddState("TransitionGameMenu1", 0.5f, "TransitionGameMenu2");
		controller.AddState("TransitionGameMenu2", 0.5f, "Hidden", new OnCompleteTransition());
		return controller;
	}

	/// <summary>A Smart Apples unit's behaviour: it travels to a digsite and digs it, goes for an
	/// enemy it has and attacks it, goes to heal when damaged, and dies when out of health.</summary>
	static RuntimeAnimatorController UnitStates()
	{
		RuntimeAnimatorController c = new RuntimeAnimatorController();
		c.AddState("Idle", 1, null);
		c.AddState("TravelToDigsite", 1, null, new SA_AI_OnTravelToDigsite());
		c.AddState("Dig", 1, null);
		c.AddState("TravelToEnemy", 1, null);
		c.AddState("Attack", 1, null);
		c.AddState("TravelToHeal", 1, null, new SA_AI_OnTravelToHeal());
		c.AddState("Heal", 1, "Idle", new SA_AI_OnHeal());
		c.AddState("Insane", 2, "Idle");
		c.AddState("Die", 1, null, new SA_AI_OnDie());
		c.defaults["IsAlive"] = true;
		foreach (string alive in new[] { "Idle", "TravelToDigsite", "Dig", "TravelToEnemy", "Attack", "TravelToHeal", "Heal", "Insane" })
			c.AddTransition(alive, "Die", a => !a.GetBool("IsAlive"));
		foreach (string busy in new[] { "Idle", "TravelToDigsite", "Dig" })
			c.AddTransition(busy, "TravelToEnemy", a => a.GetBool("EnemyDetected"));
		c.AddTransition("Idle", "TravelToHeal", a => a.GetBool("Damaged"));
		c.AddTransition("Dig", "TravelToHeal", a => a.GetBool("Damaged"));
		c.AddTransition("Idle", "TravelToDigsite", a => !a.GetBool("IsInactive"));
		c.AddTransition("TravelToDigsite", "Dig", a => a.GetFloat("DistanceToDestination") < 0.5f);
		c.AddTransition("Dig", "Idle", a => a.GetBool("FinishedDiging"));
		c.AddTransition("TravelToEnemy", "Attack", a => a.GetFloat("DistanceToDestination") < 1.5f);
		c.AddTransition("TravelToEnemy", "Idle", a => !a.GetBool("EnemyDetected"));
		c.AddTransition("Attack", "Idle", a => !a.GetBool("EnemyDetected"));
		c.AddTransition("TravelToHeal", "Heal", a => a.GetFloat("DistanceToDestination") < 1);
		return c;
	}

	/// <summary>A Smart Apples unit's model: it falls, or a virus burrows in, and then the unit is
	/// gone.</summary>
	static RuntimeAnimatorController ModelStates()
	{
		RuntimeAnimatorController c = new RuntimeAnimatorController();
		c.AddState("Idle", 1, null);
		c.AddState("Die", 1, "Dead");
		c.AddState("BurrowIn", 1, "Dead", new SA_AI_OnBurrowIn());
		c.AddState("Dead", 1, null, new SA_AI_OnDead());
		c.defaults["IsAlive"] = true;
		c.AddTransition("Idle", "Die", a => !a.GetBool("IsAlive"));
		c.AddTransition("Idle", "BurrowIn", a => a.GetBool("BurrowIn"));
		return c;
	}

	/// <summary>The end screen: its intro ends in "idle", which reports the intro complete (a
	/// winner's goes by the gift, which waits for a tap); its outro reports that it is complete as
	/// it ends.</summary>
	static RuntimeAnimatorController EndGameController()
	{
		RuntimeAnimatorController controller = new RuntimeAnimatorController();
		controller.AddState("Hidden", 1, null);
		controller.AddState("Intro", 1, "idle");
		controller.AddState("IntroWinner", 1, "IdleGift");
		controller.AddState("IdleGift", 1, null);
		controller.AddState("PickupGift", 1, "idle");
		controller.AddTransition("Intro", "IntroWinner", a => a.GetBool("IsWinner"));
		controller.AddState("idle", 1, null, new OnEndGameIntroComplete());
		controller.AddState("Outro", 1, "Hidden", new OnEndGameOutroComplete());
		controller.transitions["Idle"] = "idle";
		return controller;
	}

	/// <summary>The game's own components that the scene's objects carry, where the views name them.</summary>
	static readonly Type[] SceneComponents =
	{
		typeof(BallSpawner), typeof(FingerManager), typeof(MS_Boiler), typeof(PS_Blob), typeof(ER_Player),
		typeof(TB_Player), typeof(WorldGenerator), typeof(SA_Motherbase), typeof(TS_TwinSpaceship),
	};

	// ---- the generic fill ----------------------------------------------------------------------

	/// <summary>Gives each null serialized field a blank object of its type: a GameObject, an engine
	/// component on a blank GameObject, an asset, a [Serializable] class (filled in turn), an empty
	/// array or list, or "". Components of the game's own code are not made up.</summary>
	static void Fill(object target, HashSet<object> filled)
	{
		filled.Add(target);
		for (Type t = target.GetType(); t != null && t.Namespace == null; t = t.BaseType)
			foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (field.IsInitOnly || field.IsNotSerialized || !(field.IsPublic || field.IsDefined(typeof(SerializeField), false))) continue;
				object value = field.GetValue(target);
				if (value == null && SceneComponents.Contains(field.FieldType))
				{
					value = new GameObject(field.Name) { isPlaceholder = true }.AddComponent(field.FieldType);
					field.SetValue(target, value);
					Fill(value, filled);
				}
				if (value == null || (value is UnityEngine.Object && !(UnityEngine.Object)value))
				{
					value = Blank(field.FieldType, field.Name);
					if (value != null) field.SetValue(target, value);
				}
				foreach (object item in value is IList ? (IList)value : new[] { value })
					if (item != null && !(item is UnityEngine.Object) && item.GetType().IsSerializable && item.GetType().Namespace == null
						&& item.GetType().IsClass && !filled.Contains(item))
						Fill(item, filled);
			}
	}

	static object Blank(Type type, string name)
	{
		if (type == typeof(string)) return "";
		if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
		if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
		if (type == typeof(GameObject))
		{
			GameObject blank = new GameObject(name) { isPlaceholder = true };
			// A blank prefab is an asset, tagged with its own name so that a search by its tag finds
			// only its copies.
			if (name.ToLower().Contains("prefab")) { Engine.MakeAsset(blank); blank.tag = name; }
			return blank;
		}
		if (typeof(Component).IsAssignableFrom(type))
		{
			if (!Engine.IsEngineComponent(type)) return null;
			GameObject holder = new GameObject(name) { isPlaceholder = true };
			return type == typeof(Transform) ? holder.transform : holder.GetComponent(type);
		}
		if (type == typeof(Texture2D)) return new Texture2D(1, 1) { name = name };
		if (type == typeof(Material)) return new Material(Shader.Find("Standard")) { name = name };
		if (typeof(UnityEngine.Object).IsAssignableFrom(type) || (type.IsSerializable && type.IsClass && type.Namespace == null))
		{
			if (type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null) return null;
			object blank = Activator.CreateInstance(type);
			if (blank is UnityEngine.Object) ((UnityEngine.Object)blank).name = name;
			return blank;
		}
		return null;
	}
}
