/*
 * Drives scene components that the menu never reaches, each through its own code. The maze is
 * loaded from its scene and checked for its layout, reachability and fragment chances. The medal
 * ladder is checked against a stored highscore, and the instance pool is checked for reusing
 * returned objects. The maze tests read the private wall grid by reflection and compare it with
 * the placed objects.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>Components that a scene holds and no code of the menu reaches: the maze, the medal
/// ladder and the instance pool, through their own code.</summary>
public class SceneComponentsTests
{
	/// <summary>Opens the scene holding SmartMazeTest; the chances may be set before it starts.</summary>
	static SmartMaze BuildMaze(System.Action<SmartMaze> chances)
	{
		// The chances callback runs after the scene is loaded but before generation finishes, so
		// the values it sets shape that maze.
		Game.Start();
		Engine.LoadScene("SmartMaze");
		SmartMaze maze = Object.FindObjectOfType<SmartMaze>();
		chances(maze);
		Assert.True(Game.RunUntil(() => maze.GetMazeGenerationCompleted() >= 1));
		return maze;
	}

	static List<Transform> Placed(SmartMaze maze, string prefab)
	{
		// Instantiated copies take the prefab name plus "(Clone)". Only direct children of the
		// "Maze" object are searched.
		return maze.transform.Find("Maze").Cast<Transform>().Where(t => t.name == prefab + "(Clone)").ToList();
	}

	[Fact]
	public void TheMazeIsAGridOfWallAndOpenCellsOneUnitACellAllReachableFromTheEntrance()
	{
		SmartMaze maze = BuildMaze(m => { });
		int size = maze.GetSize();
		bool[][] walls = (bool[][])typeof(SmartMaze).GetField("wallsGrid", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(maze);

		// Each cell is one unit, so the wall at grid cell (x, z) stands at world position (x, z).
		HashSet<Vector2> wallObjects = new HashSet<Vector2>(Placed(maze, "wallPrefab").Select(t => new Vector2(t.position.x, t.position.z)));
		for (int x = 0; x < size; x++)
			for (int z = 0; z < size; z++)
			{
				Assert.Equal(walls[x][z], wallObjects.Contains(new Vector2(x, z)));
				// The whole border must be wall, which also keeps the flood fill below inside the
				// grid.
				if (x == 0 || z == 0 || x == size - 1 || z == size - 1) Assert.True(walls[x][z]);
			}
		Assert.Equal(new Vector3(1, 0, 1), Assert.Single(Placed(maze, "entrancePrefab")).position);
		Assert.Equal(new Vector3(maze.GetExitPositionX(), 0, maze.GetExitPositionZ()), Assert.Single(Placed(maze, "exitPrefab")).position);

		// Breadth-first flood fill from the entrance cell over its four neighbours. HashSet.Add
		// returning false stops any cell being queued twice.
		Queue<Vector2> open = new Queue<Vector2>(new[] { new Vector2(1, 1) });
		HashSet<Vector2> reached = new HashSet<Vector2>(open);
		while (open.Count > 0)
		{
			Vector2 at = open.Dequeue();
			foreach (Vector2 next in new[] { at + new Vector2(1, 0), at - new Vector2(1, 0), at + new Vector2(0, 1), at - new Vector2(0, 1) })
				if (!walls[(int)next.x][(int)next.y] && reached.Add(next)) open.Enqueue(next);
		}
		// Cell i maps to (i / size, i % size); with size 5, i = 7 is (1, 2). Every open cell must
		// be reached.
		Assert.Equal(Enumerable.Range(0, size * size).Count(i => !walls[i / size][i % size]), reached.Count);
		Assert.Contains(new Vector2(maze.GetExitPositionX(), maze.GetExitPositionZ()), reached);
		// With the default chances no traps are placed.
		Assert.Empty(Placed(maze, "triggeredTrapsPrefab").Concat(Placed(maze, "periodicTrapsPrefab")));
	}

	[Fact]
	public void TheMazePlacesItsFragmentsByTheirChances()
	{
		SmartMaze maze = BuildMaze(m =>
		{
			// With empty corridors ruled out and only one trap kind given a chance, only that kind
			// appears.
			m.corridor_EmptyChance = 0;
			m.corridor_TriggeredTrapsChance = 1;
		});
		Assert.NotEmpty(Placed(maze, "triggeredTrapsPrefab"));
		Assert.Empty(Placed(maze, "periodicTrapsPrefab"));

		maze = BuildMaze(m =>
		{
			m.corridor_EmptyChance = 0;
			m.corridor_PeriodicTrapsChance = 1;
		});
		Assert.NotEmpty(Placed(maze, "periodicTrapsPrefab"));
		Assert.Empty(Placed(maze, "triggeredTrapsPrefab"));
	}

	[Fact]
	public void TheMedalLadderStartsAtTheHighscoreAndAdvancesAsThePlayerScores()
	{
		// The stored highscore of 100 uses the key prefix followed by the leaderboard id, and it
		// is set before the game starts.
		Game.Start(() => PlayerPrefs.SetFloat("GameCenter_Highscore_grp.PaintSplash_Highscore_1", 100));
		GameCenterMedals medals = new GameObject("medals").AddComponent<GameCenterMedals>();
		medals.leaderboardID = "grp.PaintSplash_Highscore_1";
		medals.weeklyMedalsAchievmentID = new string[0];
		// Running 0.1 s lets the new component start before its ladder is built.
		Game.Run(0.1f);
		medals.UpdateAvailableAchievments();

		Assert.True(medals.IsHighscoreAchievmentEnabled());
		Assert.Equal(100, medals.GetCurrentAchievment().targetScore);
		// OnScore returns progress toward the current target: 50 of 100 gives 0.5, and 120 gives
		// 1, so the value never exceeds 1.
		Assert.Equal(0.5f, medals.OnScore(50));
		Assert.Null(medals.GetHighestGainedAchievment());
		Assert.Equal(1, medals.OnScore(120));
		Assert.Equal(GameCenterMedals.AchievmentType.Highscore, medals.GetHighestGainedAchievment().achievmentType);

		// A reload empties the ladder until it is built again.
		medals.StartCoroutine(medals.Reload(0));
		Game.Run(0.1f);
		Assert.False(medals.IsAchievmentsAvailable());
		Assert.Null(medals.GetCurrentAchievment());
		Assert.Equal(0, medals.OnScore(200));

		// With no stored highscore no medal is available, so even 500 yields 0.
		Game.Start();
		medals = new GameObject("medals").AddComponent<GameCenterMedals>();
		medals.leaderboardID = "grp.PaintSplash_Highscore_1";
		medals.weeklyMedalsAchievmentID = new string[0];
		Game.Run(0.1f);
		medals.UpdateAvailableAchievments();
		Assert.False(medals.IsAchievmentsAvailable());
		Assert.Equal(0, medals.OnScore(500));
	}

	[Fact]
	public void ThePoolHandsAReturnedInstanceOutAgainAndMakesANewOneWhenEmpty()
	{
		Game.Start();
		GameObject prefab = new GameObject("pooled");
		prefab.AddComponent<Renderer>();
		// The object is made an asset so the pool clones it instead of handing out the object
		// itself.
		Engine.MakeAsset(prefab);
		InstanceManager pool = InstanceManager.Instance();

		InstanceData first = pool.GetInstance(prefab);
		Assert.Equal("pooled(Clone)", first.go.name);
		// A returned instance is deactivated and kept for reuse.
		pool.PutInstance(first);
		Assert.False(first.go.activeSelf);

		InstanceData again = pool.GetInstance(prefab);
		Assert.Same(first.go, again.go);
		Assert.True(again.go.activeSelf);
		Assert.True(again.go.GetComponent<Renderer>().enabled);
		// With the pool empty again, the next request makes a new object.
		Assert.NotSame(again.go, pool.GetInstance(prefab).go);
	}
}
