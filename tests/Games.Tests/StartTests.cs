using UnityEngine;
using Xunit;

// The engine stand-in keeps its objects in one static scene, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class StartTests
{
	[Fact]
	public void StartShowsTheMenuAndATapOpensAGame()
	{
		MainController main = Game.Start();
		Assert.True(main.mainMenuView.IsEnabled());
		Assert.False(main.castleCrushView.IsEnabled());

		Game.Run(2);
		Game.TapMenu("castleCrushCollider");
		Assert.True(main.IsInTransition());
		Game.Run(2);

		Assert.False(main.IsInTransition());
		Assert.True(main.castleCrushView.IsEnabled());
		Assert.False(main.mainMenuView.IsEnabled());
		Assert.Equal(0, Engine.ExceptionCount);
	}
}
