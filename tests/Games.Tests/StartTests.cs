using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in keeps its objects in one static scene, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class StartTests
{
	static void Run(float seconds)
	{
		for (float t = 0; t < seconds; t += 1 / 30f) Engine.Step(1 / 30f);
	}

	static void Tap(Vector2 at)
	{
		Input.SetTouches(new Touch { position = at, phase = TouchPhase.Began });
		Engine.Step(1 / 30f);
		Input.SetTouches(new Touch { position = at, phase = TouchPhase.Ended });
		Engine.Step(1 / 30f);
		Input.SetTouches();
	}

	[Fact]
	public void StartShowsTheMenuAndATapOpensAGame()
	{
		Environment.SetEnvironmentVariable("GAMES_PREFS", Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prefs"));
		PlayerPrefs.Reload();
		Engine.Reset();
		Scenes.Register();
		Engine.LoadScene("Start");
		Run(0.1f);

		MainController main = GameObject.FindGameObjectWithTag("MainController").GetComponent<MainController>();
		Assert.True(main.mainMenuView.IsEnabled());
		Assert.False(main.castleCrushView.IsEnabled());

		Run(2);
		Vector2 button = Scenes.MenuButtons["castleCrushCollider"];
		Tap(new Vector2(540 + 100 * button.x, 960 + 100 * button.y));
		Assert.True(main.IsInTransition());
		Run(2);

		Assert.False(main.IsInTransition());
		Assert.True(main.castleCrushView.IsEnabled());
		Assert.False(main.mainMenuView.IsEnabled());
		Assert.Equal(0, Engine.ExceptionCount);
	}
}
