/*
 * Builds a square tile maze in a boolean grid, then fills the scene with prefab objects to match
 * it. GenerateMaze is a coroutine that runs the stages in a fixed order. First, a randomized
 * depth-first dig from the entrance: its deepest tile becomes the exit and its longest stack
 * becomes the recorded path. Next come two passes, left side then right side, that open side walls
 * along that path to add loops, and then a second dig that may also cut corners. Walls are placed
 * after that, and last the open tiles are sorted into shapes, each rolled for traps, treasure and
 * secrets. Every stage reads the shared wallsGrid, pathToExit and pathToExitGrid left by the
 * stages before it, and unless instant generation is on they yield between steps while
 * generationCompleted reports coarse progress.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Needs a child transform named Maze when Awake runs. A caller starts GenerateMaze with
/// StartCoroutine, may poll GetMazeGenerationCompleted, reads the exit getters only once progress
/// has reached 0.2, and calls ShowMaze to reveal the result.
/// </summary>
public class SmartMaze : MonoBehaviour {
	// Instances Prefab Variables
	public GameObject wallPrefab;
	/// <summary>
	/// Prefabs are placed one per tile at world position (x, 0, z), where x and z are grid indices,
	/// so one grid cell spans one world unit; each is passed to SharedFunctions.AttachPrefab
	/// together with mazeNode.
	/// </summary>
	public GameObject entrancePrefab;
	public GameObject exitPrefab;
	public GameObject finalExitPrefab;
	public GameObject floorPrefab;
	public GameObject triggeredTrapsPrefab;
	public GameObject periodicTrapsPrefab;
	public GameObject trapsDisablerPrefab;
	public GameObject rubyPrefab;
	public GameObject goldPrefab;
	public GameObject secretRubyPrefab;
	public GameObject secretRubyTriggerPrefab;
	public GameObject itemPedestalPrefab;
	public GameObject secretPeriodicTrapsPrefab;
	public GameObject secretPeriodicTrapsTriggerPrefab;
	// Maze Fragments Variables
	public float crossroad_EmptyChance = 1.0f;
	/// <summary>
	/// Each fragment shape has its own group of outcome weights. They are relative: the builder
	/// divides every weight in a group by the group total before rolling, so corridor weights 1, 1
	/// and 2 become 0.25, 0.25 and 0.5. With the defaults, every group that has an empty weight
	/// always rolls empty.
	/// </summary>
	public float crossroad_TriggeredTrapsChance = 0;
	public float crossroad_PeriodicTrapsChance = 0;
	public float crossroad_SecretRubyChance = 0;
	public float crossroad_SecretPeriodicTrapsChance = 0;
	public float junction_EmptyChance = 1.0f;
	public float junction_TriggeredTrapsChance = 0;
	public float junction_PeriodicTrapsChance = 0;
	public float junction_SecretRubyChance = 0;
	public float junction_SecretPeriodicTrapsChance = 0;
	public float corridor_EmptyChance= 1.0f;
	public float corridor_TriggeredTrapsChance = 0;
	public float corridor_PeriodicTrapsChance = 0;
	public float deadend_EmptyChance = 1.0f;
	public float deadend_TriggeredTrapsChance = 0;
	public float deadend_PeriodicTrapsChance = 0;
	/// <summary>
	/// Also used as a flag: CreateDeadEndFragment sets it to zero once a disabler is placed, the
	/// change stays on this instance for later runs, and the singleton dead-end pedestal weight
	/// only counts while it is zero.
	/// </summary>
	public float deadend_TrapsDisablerChance = 0;
	public float singletonDeadend_EmptyChance = 1.0f;
	public float singletonDeadend_TriggeredTrapsChance = 0;
	public float singletonDeadend_PeriodicTrapsChance = 0;
	/// <summary>
	/// Multiplied by 0 in CreateSingletonDeadEndFragment unless deadend_TrapsDisablerChance is zero
	/// at that moment.
	/// </summary>
	public float singletonDeadend_ItemPedestalChance = 0;
	/// <summary>
	/// Area and corner groups have no empty weight. The roll only decides what goes on the center
	/// tile. The other tiles of the shape get floor and gold whatever is rolled, apart from one
	/// area tile in the secret ruby case.
	/// </summary>
	public float area_TriggeredTrapsChance = 0;
	public float area_PeriodicTrapsChance = 0;
	public float area_SecretRubyChance = 0;
	public float corner_TriggeredTrapsChance = 0;
	public float corner_PeriodicTrapsChance = 0;

	// Maze Variables
	private int mazeSize;
	/// <summary>
	/// Selects the exit look: when true CreateExitFragment places the final exit prefab plus a
	/// floor, otherwise the ordinary exit prefab alone.
	/// </summary>
	private bool finalMaze;
	/// <summary>
	/// When true, the per-step yield return null calls are skipped, so a stage runs on without
	/// waiting a frame per step; CreateCrossroads still yields once per path step either way.
	/// </summary>
	private bool instantGeneration;
	/// <summary>
	/// Coarse progress from 0 to 1, set only after each stage: 0.2 first dig, 0.4 and 0.6 crossroad
	/// passes, 0.8 corner dig, 0.85 walls, 1 fragments. It does not move within a stage.
	/// </summary>
	private float generationCompleted;
	/// <summary>
	/// Allowed ratio between path distance and loop length when opening a crossroad. Example: a
	/// detour of 6 steps tolerates RoundToInt(1.5 * 6) = 9 steps along the path between its two
	/// ends.
	/// </summary>
	private const float kCrossroadEscavationTreshold = 1.5f;

	// Maze Node Variables
	private Transform mazeNode;

	// Maze's content variables
	private bool[][] wallsGrid;
	/// <summary>
	/// Set from the GenerateMaze arguments. The dig reads the four neighbours of every stacked tile
	/// without bounds checks, so the entrance must lie at least one tile inside the border.
	/// </summary>
	private int entrancePositionX;
	private int entrancePositionZ;
	/// <summary>
	/// Taken from pathToExit[0], the tile reached at the greatest stack depth in the first dig. In
	/// the tree that dig carves, this is the open tile with the most steps from the entrance.
	/// </summary>
	private int exitPositionX;
	private int exitPositionZ;
	/// <summary>
	/// Grid positions stored as Vector2, with x in x and z in y. Ordered from the exit at index 0
	/// back to the entrance at the last index, because it is copied from a Stack whose ToArray
	/// lists the top first.
	/// </summary>
	private ArrayList pathToExit;
	/// <summary>
	/// For each tile on the recorded path, its step count from the entrance (entrance 0, exit Count
	/// - 1); -1 everywhere else. Crossroad validation subtracts two values to get a distance along
	/// the path, and secret placement uses -1 to pick tiles off the path.
	/// </summary>
	private int[][] pathToExitGrid;

	// Utility Variables
	private int crossroadsLeftFrom;

	// Core Methods
	private void Awake()
	{
		// FindChild searches only direct children named Maze. If there is none, mazeNode is null
		// and the next line throws. The node stays inactive until ShowMaze, so anything placed
		// under it stays hidden during generation.
		mazeNode = transform.FindChild("Maze");
		mazeNode.gameObject.SetActive(false);
	}

	/// <summary>
	/// Must be run through StartCoroutine. It stores the arguments, resets the grids and progress,
	/// and then runs each stage as a nested coroutine, waiting for it with yield return. Stages
	/// therefore never overlap, and each later stage sees the grids exactly as the earlier ones
	/// left them.
	/// </summary>
	public IEnumerator GenerateMaze(int iMazeSize, int iEntrancePositionX, int iEntrancePositionZ, bool iFinalMaze)
	{
		this.mazeSize = iMazeSize;
		this.entrancePositionX = iEntrancePositionX;
		this.entrancePositionZ = iEntrancePositionZ;
		this.finalMaze = iFinalMaze;

		// Time.time is the game time at the start of the frame, so the logged duration counts
		// whole frames, including those spent waiting at yields.
		float startTime = Time.time;
		generationCompleted = 0;

		// Initialize walls grid
		wallsGrid = new bool[mazeSize][];
		// Every tile starts as wall and the digs only clear tiles, so anything never reached stays
		// solid, including the whole outer ring.
		for(int curPositionX = 0; curPositionX < mazeSize; curPositionX++)
		{
			wallsGrid[curPositionX] = new bool[mazeSize];
            for(int curPositionZ = 0; curPositionZ < mazeSize; curPositionZ++)
                wallsGrid[curPositionX][curPositionZ] = true;
		}
		// Spreads the setup over separate frames when generation is not instant.
		if(!instantGeneration) yield return null;

		// Initialize path to exit grid
		pathToExitGrid = new int[mazeSize][];
		// -1 has to be written here because the first dig assigns values to path tiles only; every
		// other tile must read as off the path.
		for(int curPositionX = 0; curPositionX < mazeSize; curPositionX++)
		{
			pathToExitGrid[curPositionX] = new int[mazeSize];
            for (int curPositionZ = 0; curPositionZ < mazeSize; curPositionZ++)
                pathToExitGrid[curPositionX][curPositionZ] = -1;
		}
		if(!instantGeneration) yield return null;

		// Create Entrance
		RemoveWall(entrancePositionX, entrancePositionZ);

		// Create initial maze
		yield return StartCoroutine(EscavateMaze(true, false));
		// Progress is written after the awaited stage returns, so it changes only once that stage
		// has finished.
		generationCompleted = 0.2f;

		// Defines the exit position, based on the path found
		exitPositionX = Mathf.RoundToInt(((Vector2) pathToExit[0]).x);
		exitPositionZ = Mathf.RoundToInt(((Vector2) pathToExit[0]).y);

		// Creates crossroads at left side
		yield return StartCoroutine(CreateCrossroads(true));
		// The right-side pass follows and sees any walls the left pass opened; both passes walk
		// the same path from the first dig and restart crossroadsLeftFrom at 1.
		generationCompleted = 0.4f;

		// Creates crossroads at right side
		yield return StartCoroutine(CreateCrossroads(false));
		generationCompleted = 0.6f;

		// Create maze corners
		yield return StartCoroutine(EscavateMaze(false, true));
		// The corner dig just finished started a fresh visit from the entrance. It walked back
		// through every open tile, because CanEscavate accepts open targets, and carved extra
		// tiles where the corner rules allow. It leaves pathToExit and pathToExitGrid unchanged,
		// so the recorded path is still the first dig's.
		generationCompleted = 0.8f;

		// Instantiate walls objects into scene
		yield return StartCoroutine(InstantiateWalls());
		// Wall objects are built from the final wallsGrid, so no stage after this point may open
		// or close tiles without the scene falling out of step with the grid.
		generationCompleted = 0.85f;

		// Create maze fragments
		yield return StartCoroutine(CreateMazeFragments());
		// Fragment placement needs the entrance and exit positions and pathToExitGrid, which it
		// uses to pick secret trigger tiles off the path.
		generationCompleted = 1f;

		Debug.Log("Maze Generation Complete in: " + (Time.time - startTime));
	}



	// Walls Management Methods
    private void CreateWall(int iPositionX, int iPositionZ)
	{
		wallsGrid[iPositionX][iPositionZ] = true;
	}

    /// <summary>
    /// True when the tile is a wall. There is no bounds check: callers must pass indices in
    /// 0..mazeSize-1, which the shape tests ensure by testing nearer tiles first so that &amp;&amp;
    /// stops before a far index is read.
    /// </summary>
    private bool ExistWall(int iPositionX, int iPositionZ)
	{
		return wallsGrid[iPositionX][iPositionZ] == true;
	}

    /// <summary>
    /// Clears only the grid entry. Wall objects are created later from the grid, so calling this
    /// after InstantiateWalls leaves the wall object standing.
    /// </summary>
    private void RemoveWall(int iPositionX, int iPositionZ)
	{
		wallsGrid[iPositionX][iPositionZ] = false;
	}

	/// <summary>
	/// Decides whether the dig may step from tile (iPositionX, iPositionZ) to its neighbour in
	/// iDirection: 1 is -x, 2 is +x, 3 is -z, 4 is +z, the same codes GetMovementDirection returns.
	/// It refuses border targets, accepts open ones, optionally accepts corner cuts, and otherwise
	/// requires the target to touch no open tile except the source, side-on or diagonally ahead.
	/// This keeps tunnels one tile wide with walls between them.
	/// </summary>
	private bool CanEscavate(int iPositionX, int iPositionZ, int iDirection, bool iEscavateCorners)
	{
		int curPositionX = iPositionX;
		int curPositionZ = iPositionZ;

		switch (iDirection) {
			case 1:
				curPositionX--;
				break;
			case 2:
				curPositionX++;
				break;
			case 3:
				curPositionZ--;
				break;
			case 4:
				curPositionZ++;
				break;
			default:
				break;
		}

		// The target must have a tile on every side inside the grid, so the outer ring is never
		// dug and the checks below can read x±1 and z±1. Example: with mazeSize 10, only targets
		// with x and z in 1..8 pass.
		if(curPositionX - 1 < 0 || curPositionX + 1 >= mazeSize ||
		   curPositionZ - 1 < 0 || curPositionZ + 1 >= mazeSize)
			return false;
		
		// An open target is always accepted. The first dig never reaches this case, because every
		// tile it opened is marked visited and filtered out. The corner dig starts with a fresh
		// visited grid, so this is how it walks back through existing tunnels.
		if(!ExistWall(curPositionX, curPositionZ))
		   	return true;

		// Corner cuts, used only in the corner dig. Each of the four tests accepts a wall target
		// whose only open orthogonal neighbours are the two on one corner (here -x and -z), while
		// the three tiles of the opposite corner are walls. Carving it links the two tunnels
		// around the bend, which the single-opening rule below would refuse.
		if (iEscavateCorners &&
			ExistWall(curPositionX + 1, curPositionZ) &&
			ExistWall(curPositionX + 1, curPositionZ + 1) &&
			ExistWall(curPositionX, curPositionZ + 1) &&
			!ExistWall(curPositionX - 1, curPositionZ) &&
			!ExistWall(curPositionX, curPositionZ - 1))
			return true;

        if (iEscavateCorners &&
			ExistWall(curPositionX - 1, curPositionZ) &&
			ExistWall(curPositionX - 1, curPositionZ + 1) &&
			ExistWall(curPositionX, curPositionZ + 1) &&
			!ExistWall(curPositionX + 1, curPositionZ) &&
			!ExistWall(curPositionX, curPositionZ - 1))
			return true;
		
        if (iEscavateCorners &&
			ExistWall(curPositionX - 1, curPositionZ) &&
			ExistWall(curPositionX - 1, curPositionZ - 1) &&
			ExistWall(curPositionX, curPositionZ - 1) &&
			!ExistWall(curPositionX + 1, curPositionZ) &&
			!ExistWall(curPositionX, curPositionZ + 1))
			return true;

        if (iEscavateCorners &&
			ExistWall(curPositionX + 1, curPositionZ) &&
			ExistWall(curPositionX + 1, curPositionZ - 1) &&
			ExistWall(curPositionX, curPositionZ - 1) &&
			!ExistWall(curPositionX - 1, curPositionZ) &&
			!ExistWall(curPositionX, curPositionZ + 1))
			return true;
		
		// Every orthogonal neighbour of the target other than the source must be wall, so a new
		// tunnel tile never touches a second tunnel side-on. Comparing a single coordinate is
		// enough because the source differs from the target on one axis only: for direction 1 the
		// source is (x + 1, z), so only the +x test is skipped.
		if (curPositionX - 1 != iPositionX && !ExistWall(curPositionX - 1, curPositionZ))
			return false;
		
		if (curPositionX + 1 != iPositionX && !ExistWall(curPositionX + 1, curPositionZ))
			return false;
		
		if (curPositionZ - 1 != iPositionZ && !ExistWall(curPositionX, curPositionZ - 1))
			return false;
		
		if (curPositionZ + 1 != iPositionZ && !ExistWall(curPositionX, curPositionZ + 1))
			return false;

		// Rejects the target when a tile diagonally ahead of it is open. Example for direction 2
		// (target at x, z, moving +x): an open (x + 1, z + 1) would touch the new tile at a
		// corner, so the target is refused.
		switch (iDirection) {
			case 1:
				if (!ExistWall(curPositionX - 1, curPositionZ + 1) && 
					ExistWall(curPositionX - 1, curPositionZ) &&
					ExistWall(curPositionX, curPositionZ + 1))
					return false;
				if (!ExistWall(curPositionX - 1, curPositionZ - 1) && 
					ExistWall(curPositionX - 1, curPositionZ) &&
					ExistWall(curPositionX, curPositionZ - 1))
					return false;
				break;
			case 2:
				if (!ExistWall(curPositionX + 1, curPositionZ + 1) && 
					ExistWall(curPositionX + 1, curPositionZ) &&
					ExistWall(curPositionX, curPositionZ + 1))
					return false;
				if (!ExistWall(curPositionX + 1, curPositionZ - 1) && 
					ExistWall(curPositionX + 1, curPositionZ) &&
					ExistWall(curPositionX, curPositionZ - 1))
					return false;
				break;
			case 3:
				if (!ExistWall(curPositionX + 1, curPositionZ - 1) && 
					ExistWall(curPositionX, curPositionZ - 1) &&
					ExistWall(curPositionX + 1, curPositionZ))
					return false;
				if (!ExistWall(curPositionX - 1, curPositionZ - 1) && 
					ExistWall(curPositionX, curPositionZ - 1) &&
					ExistWall(curPositionX - 1, curPositionZ))
					return false;
				break;
			case 4:
				if (!ExistWall(curPositionX + 1, curPositionZ + 1) && 
					ExistWall(curPositionX, curPositionZ + 1) &&
					ExistWall(curPositionX + 1, curPositionZ))
					return false;
				if (!ExistWall(curPositionX - 1, curPositionZ + 1) && 
					ExistWall(curPositionX, curPositionZ + 1) &&
					ExistWall(curPositionX - 1, curPositionZ))
					return false;
				break;
			default:
				break;
		}

		return true;
	}



    // Maze Escavation Methods
    private IEnumerator EscavateMaze(bool iFillPathToExit, bool iEscavateCorners)
    {
        // Randomized depth-first dig from the entrance. The stack holds the route from the
        // entrance to the current tile. Each step either digs into a random allowed neighbour or
        // backs up one tile, and the loop ends when the stack is empty. iFillPathToExit records
        // the deepest stack as the path and numbers it; iEscavateCorners is passed on to
        // CanEscavate.
        Stack traceHistory = new Stack();
        // Only the first dig records a path; the corner dig keeps the path already stored.
        if(iFillPathToExit)
        	pathToExit = new ArrayList();

        // Create the grid containing the visited tiles.
        bool[][] isVisited = new bool[mazeSize][];
        // A fresh visited grid on each call lets the corner dig re-enter tunnels the first dig
        // opened.
        for(int curPositionX = 0; curPositionX < mazeSize; curPositionX++)
			isVisited[curPositionX] = new bool[mazeSize];
        
        // The start tile is marked visited before the loop so no branch steps back into it.
        traceHistory.Push(new Vector2(entrancePositionX, entrancePositionZ));
        isVisited[entrancePositionX][entrancePositionZ] = true;

        while(traceHistory.Count > 0)
        {
        	// One step per frame when not instant, so a dig takes as many frames as it has pushes
        	// and pops.
        	if(!instantGeneration) yield return null;

            ArrayList canGo = new ArrayList();
            int currentTileX = Mathf.RoundToInt(((Vector2)traceHistory.Peek()).x);
            int currentTileZ = Mathf.RoundToInt(((Vector2)traceHistory.Peek()).y);

            // Index safety: every stacked tile lies at least one tile inside the border, because
            // CanEscavate refuses border targets and the entrance must be interior, so x±1 and z±1
            // are always in range.
            if(!isVisited[currentTileX - 1][currentTileZ] && CanEscavate(currentTileX, currentTileZ, 1, iEscavateCorners))
                canGo.Add(new Vector2(currentTileX - 1, currentTileZ));
            if(!isVisited[currentTileX + 1][currentTileZ] && CanEscavate(currentTileX, currentTileZ, 2, iEscavateCorners))
                canGo.Add(new Vector2(currentTileX + 1, currentTileZ));
            if(!isVisited[currentTileX][currentTileZ - 1] && CanEscavate(currentTileX, currentTileZ, 3, iEscavateCorners))
                canGo.Add(new Vector2(currentTileX, currentTileZ - 1));
            if(!isVisited[currentTileX][currentTileZ + 1] && CanEscavate(currentTileX, currentTileZ, 4, iEscavateCorners))
                canGo.Add(new Vector2(currentTileX, currentTileZ + 1));

            if(canGo.Count > 0)
            {
                // Random.Range with int arguments excludes the upper bound, so this picks one
                // canGo entry uniformly.
                Vector2 selectedDestination = (Vector2)canGo[Random.Range(0, canGo.Count)];
                RemoveWall(Mathf.RoundToInt(selectedDestination.x), Mathf.RoundToInt(selectedDestination.y));
                traceHistory.Push(selectedDestination);

                isVisited[Mathf.RoundToInt(selectedDestination.x)][Mathf.RoundToInt(selectedDestination.y)] = true;

                // The stored path is replaced only when the stack grows longer than it, so at the
                // end it holds the route to the deepest tile reached; on a tie, the first one
                // found is kept.
                if(iFillPathToExit && traceHistory.Count > pathToExit.Count)
                {
                	pathToExit.Clear();
                	pathToExit.AddRange(traceHistory.ToArray());
                }
            }
            else
            {
            	// No way forward: back up so the next iteration looks for unvisited neighbours of
            	// the previous tile.
            	traceHistory.Pop();
            }
        }

        if(iFillPathToExit)
        {
			for(int curPathIndex = 0; curPathIndex < pathToExit.Count; curPathIndex++)
			{
        		Vector2 pathStep = (Vector2) pathToExit[curPathIndex];
        		// Worked example: with 5 entries (exit at index 0, entrance at index 4), the tiles
        		// get 4, 3, 2, 1 and 0, their step counts from the entrance.
        		pathToExitGrid[Mathf.RoundToInt(pathStep.x)][Mathf.RoundToInt(pathStep.y)] = pathToExit.Count - curPathIndex - 1;
			}
        }
    }



    // Crossroad Methods
    private IEnumerator ValidateCrossroad(int iEscavationPointX, int iEscavationPointZ, int iStartPointX, int iStartPointZ)
    {
    	// Checks whether opening the wall at the escavation point makes an acceptable loop. It
    	// walks the off-path tunnels depth-first from the start point, the open tile beyond that
    	// wall, without digging. Each path tile it meets is compared with crossroadsLeftFrom, and
    	// a shortcut that saves too much aborts the walk. If the walk ends without aborting and
    	// met a path tile above step 0, the wall is removed and crossroadsLeftFrom moves to the
    	// furthest path step seen.
    	Stack traceHistory = new Stack();
    	bool[][] isVisited = new bool[mazeSize][];
        for(int curPositionX = 0; curPositionX < mazeSize; curPositionX++)
			isVisited[curPositionX] = new bool[mazeSize];

        traceHistory.Push(new Vector2(iStartPointX, iStartPointZ));
        isVisited[iStartPointX][iStartPointZ] = true;
        // The highest pathToExitGrid value met. It stays 0 when no path tile is reached, and then
        // the wall is left in place.
        int foundMaxPath = 0;

        while(traceHistory.Count > 0)
        {
        	// Yields per step, as the dig does, when not instant.
        	if(!instantGeneration) yield return null;

            ArrayList canGo = new ArrayList();
            int currentTileX = Mathf.RoundToInt(((Vector2)traceHistory.Peek()).x);
            int currentTileZ = Mathf.RoundToInt(((Vector2)traceHistory.Peek()).y);

            if(!isVisited[currentTileX - 1][currentTileZ] && !ExistWall(currentTileX - 1, currentTileZ))
            {
            	// Path tiles are never entered or marked visited; they serve only as measuring
            	// points, so the walk stays inside the side branch.
            	if(pathToExitGrid[currentTileX - 1][currentTileZ] != -1)
            	{
            		// The detour length is the stack size + 2: one step through the opened wall,
            		// the tiles on the stack, and one step onto the path tile. Example: a stack of
            		// 4 gives RoundToInt(1.5 * 6) = 9, so a path tile 10 steps from
            		// crossroadsLeftFrom aborts, while one 9 steps away is accepted.
            		if(Mathf.RoundToInt(kCrossroadEscavationTreshold * (traceHistory.Count + 2)) < Mathf.Abs(crossroadsLeftFrom - pathToExitGrid[currentTileX - 1][currentTileZ]))
            		{
	            		// Aborting empties the stack and zeroes foundMaxPath, so continue ends the
	            		// while loop and the wall below stays standing.
	            		traceHistory.Clear();
	            		foundMaxPath = 0;
            			continue;
            		}
            		else
            		{
            			foundMaxPath = Mathf.Max(foundMaxPath, pathToExitGrid[currentTileX - 1][currentTileZ]);
            		}
            	}
            	else
            	{
                	// Only open, unvisited tiles off the path are candidates to walk into.
                	canGo.Add(new Vector2(currentTileX - 1, currentTileZ));
            	}
            }
            if(!isVisited[currentTileX + 1][currentTileZ] && !ExistWall(currentTileX + 1, currentTileZ))
            {
            	if(pathToExitGrid[currentTileX + 1][currentTileZ] != -1)
            	{
            		if(Mathf.RoundToInt(kCrossroadEscavationTreshold * (traceHistory.Count + 2)) < Mathf.Abs(crossroadsLeftFrom - pathToExitGrid[currentTileX + 1][currentTileZ]))
            		{
	            		traceHistory.Clear();
	            		foundMaxPath = 0;
            			continue;
            		}
            		else
            		{
            			foundMaxPath = Mathf.Max(foundMaxPath, pathToExitGrid[currentTileX + 1][currentTileZ]);
            		}
            	}
            	else
            	{
                	canGo.Add(new Vector2(currentTileX + 1, currentTileZ));
            	}
            }
            if(!isVisited[currentTileX][currentTileZ - 1] && !ExistWall(currentTileX, currentTileZ - 1))
            {
            	if(pathToExitGrid[currentTileX][currentTileZ - 1] != -1)
            	{
            		if(Mathf.RoundToInt(kCrossroadEscavationTreshold * (traceHistory.Count + 2)) < Mathf.Abs(crossroadsLeftFrom - pathToExitGrid[currentTileX][currentTileZ - 1]))
            		{
	            		traceHistory.Clear();
	            		foundMaxPath = 0;
            			continue;
            		}
            		else
            		{
            			foundMaxPath = Mathf.Max(foundMaxPath, pathToExitGrid[currentTileX][currentTileZ - 1]);
            		}
            	}
            	else
            	{
                	canGo.Add(new Vector2(currentTileX, currentTileZ - 1));
            	}
            }
            if(!isVisited[currentTileX][currentTileZ + 1] && !ExistWall(currentTileX, currentTileZ + 1))
            {
            	if(pathToExitGrid[currentTileX][currentTileZ + 1] != -1)
            	{
            		if(Mathf.RoundToInt(kCrossroadEscavationTreshold * (traceHistory.Count + 2)) < Mathf.Abs(crossroadsLeftFrom - pathToExitGrid[currentTileX][currentTileZ + 1]))
            		{
	            		traceHistory.Clear();
	            		foundMaxPath = 0;
            			continue;
            		}
            		else
            		{
            			foundMaxPath = Mathf.Max(foundMaxPath, pathToExitGrid[currentTileX][currentTileZ + 1]);
            		}
            	}
            	else
            	{
                	canGo.Add(new Vector2(currentTileX, currentTileZ + 1));
            	}
            }

            if(canGo.Count > 0)
            {
                Vector2 selectedDestination = (Vector2)canGo[Random.Range(0, canGo.Count)];
                traceHistory.Push(selectedDestination);
                isVisited[Mathf.RoundToInt(selectedDestination.x)][Mathf.RoundToInt(selectedDestination.y)] = true;
            }
            else
            {
            	traceHistory.Pop();
            }
        }

        // Opening the wall moves crossroadsLeftFrom up to the furthest path step the branch
        // touches, so the crossroad pass skips the stretch this loop already spans. Example: at
        // step 12, a branch that touches path steps 15 and 17 sets it to 17, and the caller's
        // increment then makes it 18.
        if(foundMaxPath > 0)
        {
        	crossroadsLeftFrom = Mathf.Max(crossroadsLeftFrom, foundMaxPath);
        	RemoveWall(iEscavationPointX, iEscavationPointZ);
        }
    }

    /// <summary>
    /// Walks the recorded path from the entrance toward the exit, and at each tile tries to open a
    /// wall on one side (iLeft picks which) into a neighbouring off-path tunnel. crossroadsLeftFrom
    /// serves both as the loop counter and as the current tile's step count from the entrance, and
    /// ValidateCrossroad may move it forward. Where the path turns, a second try uses the outgoing
    /// direction.
    /// </summary>
    private IEnumerator CreateCrossroads(bool iLeft)
    {
    	// Step 0 is the entrance, which has no previous step to take a direction from.
    	this.crossroadsLeftFrom = 1;
    	// Stops three steps short of the exit's step number (Count - 1). Example: Count 10 gives
    	// leftTo 7, so steps 1 to 6 are tried, and the lookahead index Count - crossroadsLeftFrom
    	// - 2 starts no lower than 2.
    	int leftTo = this.pathToExit.Count - 3;

	    while(crossroadsLeftFrom < leftTo)
    	{
    		// pathToExit is stored exit-first, so step n from the entrance sits at index Count - n
    		// - 1 and the previous step at Count - n.
    		Vector2 currentWorldPosition = (Vector2) pathToExit[this.pathToExit.Count - crossroadsLeftFrom - 1];
    		Vector2 prievousWorldPosition = (Vector2) pathToExit[this.pathToExit.Count - crossroadsLeftFrom];

    		int movementDirection = GetMovementDirection(prievousWorldPosition, currentWorldPosition);
    		// The tile beside the current one, on the chosen side relative to the direction just
    		// travelled. Opening it joins the path to the tunnel two tiles out.
    		Vector2 escavationPoint = currentWorldPosition + GetRelativePosition(movementDirection, iLeft);

    		// The wall tile must lie inside the border, and CanCreateCrossraod must find a single
    		// wall with an off-path tunnel behind it.
    		if(escavationPoint.x > 0 && escavationPoint.x < mazeSize - 1 &&
    		   escavationPoint.y > 0 && escavationPoint.y < mazeSize - 1 &&
    		   CanCreateCrossraod(Mathf.RoundToInt(currentWorldPosition.x), Mathf.RoundToInt(currentWorldPosition.y), movementDirection, iLeft)
    		)
    		{
    			// Validation starts on the tunnel tile beyond the wall, two tiles from the path.
    			Vector2 validationStartPoint = currentWorldPosition + GetRelativePosition(movementDirection, iLeft) * 2;
    			// The pass waits for the validation, so crossroadsLeftFrom is settled before
    			// anything below reads it.
    			yield return StartCoroutine(ValidateCrossroad(
    				Mathf.RoundToInt(escavationPoint.x),
    				Mathf.RoundToInt(escavationPoint.y),
    				Mathf.RoundToInt(validationStartPoint.x),
    				Mathf.RoundToInt(validationStartPoint.y)));
    		}

    		// If the path turns here, the side of the outgoing direction is tried as well, because
    		// the side tile for the incoming direction differs from the one for the outgoing
    		// direction. The index is the next step toward the exit as long as crossroadsLeftFrom
    		// is unchanged.
    		if(movementDirection != GetMovementDirection(currentWorldPosition, (Vector2) pathToExit[this.pathToExit.Count - crossroadsLeftFrom - 2]))
    		{
    			movementDirection = GetMovementDirection(currentWorldPosition, (Vector2) pathToExit[this.pathToExit.Count - crossroadsLeftFrom - 2]);
    			escavationPoint = currentWorldPosition + GetRelativePosition(movementDirection, iLeft);

	    		if(escavationPoint.x > 0 && escavationPoint.x < mazeSize - 1 &&
	    		   escavationPoint.y > 0 && escavationPoint.y < mazeSize - 1 &&
	    		   CanCreateCrossraod(Mathf.RoundToInt(currentWorldPosition.x), Mathf.RoundToInt(currentWorldPosition.y), movementDirection, iLeft)
	    		)
	    		{
	    			Vector2 validationStartPoint = currentWorldPosition + GetRelativePosition(movementDirection, iLeft) * 2;
	    			yield return StartCoroutine(ValidateCrossroad(
	    				Mathf.RoundToInt(escavationPoint.x),
	    				Mathf.RoundToInt(escavationPoint.y),
	    				Mathf.RoundToInt(validationStartPoint.x),
	    				Mathf.RoundToInt(validationStartPoint.y)));
	    		}
    		}

    		crossroadsLeftFrom++;
    		// Yields once per path step whether or not instantGeneration is set.
    		yield return null;
    	}
    }

    /// <summary>
    /// Maps one step between adjacent tiles to the direction codes CanEscavate uses: 1 for -x, 2
    /// for +x, 3 for -z, 4 for +z, with Vector2.y holding z. Equal or diagonal positions give 0,
    /// which GetRelativePosition turns into a zero offset.
    /// </summary>
    private int GetMovementDirection(Vector2 iPosBefore, Vector2 iPosAfter)
    {
    	if(iPosBefore.y == iPosAfter.y && iPosAfter.x < iPosBefore.x)
    		return 1;

    	if(iPosBefore.y == iPosAfter.y && iPosAfter.x > iPosBefore.x)
    		return 2;

    	if(iPosBefore.x == iPosAfter.x && iPosAfter.y < iPosBefore.y)
    		return 3;

    	if(iPosBefore.x == iPosAfter.x && iPosAfter.y > iPosBefore.y)
    		return 4;

    	return 0;
    }

    /// <summary>
    /// Returns the unit offset to one side of travel; iIsLeftSide false gives the opposite side.
    /// The side turns with the direction: moving +x the true side is +z, and moving +z it is -x.
    /// Seen from above with x to the right and z up, the flag always names the same hand.
    /// </summary>
    private Vector2 GetRelativePosition(int iMovementDirection, bool iIsLeftSide)
    {
    	if(iMovementDirection == 1)
    	{
    		return new Vector2(0, iIsLeftSide == true ? -1 : 1);
    	}

    	if(iMovementDirection == 2)
    	{
    		return new Vector2(0, iIsLeftSide == true ? 1 : -1);
    	}

    	if(iMovementDirection == 3)
    	{
    		return new Vector2(iIsLeftSide == true ? 1 : -1, 0);
    	}

    	if(iMovementDirection == 4)
    	{
    		return new Vector2(iIsLeftSide == true ? -1 : 1, 0);
    	}

    	return Vector2.zero;
    }

    /// <summary>
    /// Tests the wall beside path tile (x, z) on the given side of iMovementDirection. That tile
    /// must be wall, the tile two out must be open and off the path, and the wall's two neighbours
    /// along the travel axis must be walls, so opening it makes a one-tile doorway into a separate
    /// tunnel. Sides match GetRelativePosition: for direction 1, true means -z.
    /// </summary>
    private bool CanCreateCrossraod(int iCurPositionX, int iCurPositionZ, int iMovementDirection, bool iIsLeftSide)
    {
    	if(iMovementDirection == 1)
    	{
    		if(ExistWall(iCurPositionX, iCurPositionZ + (iIsLeftSide == true ? -1 : 1)))
    		{
    			if(!ExistWall(iCurPositionX, iCurPositionZ + (iIsLeftSide == true ? -2 : 2)))
    			{
    				if(pathToExitGrid[iCurPositionX][iCurPositionZ + (iIsLeftSide == true ? -2 : 2)] == -1)
    				{
				    	if(ExistWall(iCurPositionX - 1, iCurPositionZ + (iIsLeftSide == true ? -1 : 1)))
				    	{
    						if(ExistWall(iCurPositionX + 1, iCurPositionZ + (iIsLeftSide == true ? -1 : 1)))
					    	{
					    		return true;
					    	}
					    }
					}
				}
			}
    	}

    	if(iMovementDirection == 2)
    	{
    		if(ExistWall(iCurPositionX, iCurPositionZ + (iIsLeftSide == true ? 1 : -1)))
    		{
    			if(!ExistWall(iCurPositionX, iCurPositionZ + (iIsLeftSide == true ? 2 : -2)))
    			{
    				if(pathToExitGrid[iCurPositionX][iCurPositionZ + (iIsLeftSide == true ? 2 : -2)] == -1)
    				{
				    	if(ExistWall(iCurPositionX - 1, iCurPositionZ + (iIsLeftSide == true ? 1 : -1)))
				    	{
    						if(ExistWall(iCurPositionX + 1, iCurPositionZ + (iIsLeftSide == true ? 1 : -1)))
					    	{
					    		return true;
					    	}
					    }
					}
				}
			}
    	}

    	if(iMovementDirection == 3)
    	{
    		if(ExistWall(iCurPositionX + (iIsLeftSide == true ? 1 : -1), iCurPositionZ))
    		{
    			if(!ExistWall(iCurPositionX + (iIsLeftSide == true ? 2 : -2), iCurPositionZ))
    			{
    				if(pathToExitGrid[iCurPositionX + (iIsLeftSide == true ? 2 : -2)][iCurPositionZ] == -1)
    				{
				    	if(ExistWall(iCurPositionX + (iIsLeftSide == true ? 1 : -1), iCurPositionZ - 1))
				    	{
    						if(ExistWall(iCurPositionX + (iIsLeftSide == true ? 1 : -1), iCurPositionZ + 1))
					    	{
					    		return true;
					    	}
					    }
					}
				}
			}
    	}

    	if(iMovementDirection == 4)
    	{
    		if(ExistWall(iCurPositionX + (iIsLeftSide == true ? -1 : 1), iCurPositionZ))
    		{
    			if(!ExistWall(iCurPositionX + (iIsLeftSide == true ? -2 : 2), iCurPositionZ))
    			{
    				if(pathToExitGrid[iCurPositionX + (iIsLeftSide == true ? -2 : 2)][iCurPositionZ] == -1)
    				{
				    	if(ExistWall(iCurPositionX + (iIsLeftSide == true ? -1 : 1), iCurPositionZ - 1))
				    	{
    						if(ExistWall(iCurPositionX + (iIsLeftSide == true ? -1 : 1), iCurPositionZ + 1))
					    	{
					    		return true;
					    	}
					    }
					}
				}
			}
    	}

    	return false;
    }



    // Maze Instantiation Methods
    private IEnumerator InstantiateWalls()
    {
        // Places one wall object for each wall tile, including the whole solid border.
        for (int curPositionX = 0; curPositionX < mazeSize; curPositionX++)
        {
            for (int curPositionZ = 0; curPositionZ < mazeSize; curPositionZ++)
            {
                if (wallsGrid[curPositionX][curPositionZ])
                {
                    // Yields once per wall object placed, not once per tile checked.
                    if(!instantGeneration) yield return null;

                    GameObject wall = SharedFunctions.AttachPrefab(this.mazeNode, wallPrefab);
                    wall.transform.position = new Vector3(curPositionX, 0, curPositionZ);
                    // Rotation about y is 90 degrees times (x + z), so neighbouring walls differ
                    // by a quarter turn and the pattern repeats every four steps. Example: tile
                    // (3, 2) gets 450 degrees, the same facing as 90.
                    wall.transform.rotation = Quaternion.Euler(0, 90 * (curPositionX + curPositionZ), 0);
                }
            }
        }
    }

    private void InstantiateFloor(int iPositionX, int iPositionZ)
    {
        // Every Instantiate helper gets an object for its prefab from SharedFunctions.AttachPrefab
        // with mazeNode and sets only its position, on the tile at height 0.
        GameObject floor = SharedFunctions.AttachPrefab(this.mazeNode, floorPrefab);
        floor.transform.position = new Vector3(iPositionX, 0, iPositionZ);
    }

    private void InstantiateEntrance(int iPositionX, int iPositionZ)
    {
        GameObject entrance = SharedFunctions.AttachPrefab(this.mazeNode, entrancePrefab);
        entrance.transform.position = new Vector3(iPositionX, 0, iPositionZ);
    }

    private void InstantiateExit(int iPositionX, int iPositionZ)
    {
        GameObject exit = SharedFunctions.AttachPrefab(this.mazeNode, exitPrefab);
        exit.transform.position = new Vector3(iPositionX, 0, iPositionZ);
    }

    private void InstantiateFinalExit(int iPositionX, int iPositionZ)
    {
        GameObject exit = SharedFunctions.AttachPrefab(this.mazeNode, finalExitPrefab);
        exit.transform.position = new Vector3(iPositionX, 0, iPositionZ);
    }

	private void InstantiateGold(int iPositionX, int iPositionZ)
	{
        GameObject gold = SharedFunctions.AttachPrefab(this.mazeNode, goldPrefab);
        gold.transform.position = new Vector3(iPositionX, 0, iPositionZ);
	}
	
    private void InstantiateRuby(int iPositionX, int iPositionZ)
	{
        GameObject ruby = SharedFunctions.AttachPrefab(this.mazeNode, rubyPrefab);
        ruby.transform.position = new Vector3(iPositionX, 0, iPositionZ);
	}

	private void InstantiateTriggeredTraps(int iPositionX, int iPositionZ)
	{
		GameObject traps = SharedFunctions.AttachPrefab(this.mazeNode, triggeredTrapsPrefab);
        traps.transform.position = new Vector3(iPositionX, 0, iPositionZ);
	}

	private void InstantiatePeriodicTraps(int iPositionX, int iPositionZ)
	{
		GameObject traps = SharedFunctions.AttachPrefab(this.mazeNode, periodicTrapsPrefab);
        traps.transform.position = new Vector3(iPositionX, 0, iPositionZ);
	}

	private void InstantiateTrapsDisabler(int iPositionX, int iPositionZ)
	{
		GameObject disabler = SharedFunctions.AttachPrefab(this.mazeNode, trapsDisablerPrefab);
        disabler.transform.position = new Vector3(iPositionX, 0, iPositionZ);
	}

	private void InstantiateSecretRuby(int iPositionX, int iPositionZ, int iTriggerPositionX, int iTriggerPositionZ)
	{
		GameObject ruby = SharedFunctions.AttachPrefab(this.mazeNode, secretRubyPrefab);
		ruby.transform.position = new Vector3(iPositionX, 0, iPositionZ);
	}

	private void InstantiateSecretPeriodicTraps(int iPositionX, int iPositionZ, int iTriggerPositionX, int iTriggerPositionZ)
	{
		GameObject traps = SharedFunctions.AttachPrefab(this.mazeNode, secretPeriodicTrapsPrefab);
		traps.transform.position = new Vector3(iPositionX, 0, iPositionZ);
	}

	private void InstantiateItemPedestal(int iPositionX, int iPositionZ)
	{
		GameObject pedestal = SharedFunctions.AttachPrefab(this.mazeNode, itemPedestalPrefab);
		pedestal.transform.position = new Vector3(iPositionX, 0, iPositionZ);
	}

    // Maze Fragments Creation Methods
    private IEnumerator CreateMazeFragments()
    {
        // A copy of the open tiles marking which ones still await a fragment. Each pass below
        // claims tiles by clearing them here, so later passes skip tiles an earlier one used. The
        // passes run from the most specific shape, the crossroad, down to single leftover tiles,
        // and wallsGrid itself is only read.
        bool[][] emptySpaceGrid = new bool[mazeSize][];
        for (int curPositionX = 0; curPositionX < mazeSize; curPositionX++)
        {
            emptySpaceGrid[curPositionX] = new bool[mazeSize];
            for (int curPositionZ = 0; curPositionZ < mazeSize; curPositionZ++)
            {
                emptySpaceGrid[curPositionX][curPositionZ] = !wallsGrid[curPositionX][curPositionZ];
            }
        }

        // Entry Fragment
        emptySpaceGrid[entrancePositionX][entrancePositionZ] = false;
        // The entrance and exit tiles are claimed first so no other shape includes them.
        CreateEntryFragment(entrancePositionX, entrancePositionZ);

        // Exit Fragment
        emptySpaceGrid[exitPositionX][exitPositionZ] = false;
        CreateExitFragment(exitPositionX, exitPositionZ);

        // Crossroad Fragments
        for (int curPositionX = 0; curPositionX < mazeSize; curPositionX++)
        {
            // Crossroads: a plus shape of five unclaimed tiles, with walls on all four diagonals
            // and each arm continuing into open space two tiles out.
            for (int curPositionZ = 0; curPositionZ < mazeSize; curPositionZ++)
            {
                // The order of tests matters for index safety. The loops cover the border, but the
                // center must be open and therefore interior, and each arm is tested open before
                // the tile two out is read, since && stops at the first false. Example: at x = 1
                // the -x arm is the border wall, so index x - 2 = -1 is never read.
                if (emptySpaceGrid[curPositionX][curPositionZ] &&
                    emptySpaceGrid[curPositionX + 1][curPositionZ] &&
                    emptySpaceGrid[curPositionX - 1][curPositionZ] &&
                    emptySpaceGrid[curPositionX][curPositionZ + 1] &&
                    emptySpaceGrid[curPositionX][curPositionZ - 1] &&
                   !ExistWall(curPositionX + 2, curPositionZ) &&
                   !ExistWall(curPositionX - 2, curPositionZ) &&
                   !ExistWall(curPositionX, curPositionZ + 2) &&
                   !ExistWall(curPositionX, curPositionZ - 2) &&
                    ExistWall(curPositionX + 1, curPositionZ + 1) &&
                    ExistWall(curPositionX + 1, curPositionZ - 1) &&
                    ExistWall(curPositionX - 1, curPositionZ - 1) &&
                    ExistWall(curPositionX - 1, curPositionZ + 1))
                {
                    CreateCrossroadFragment(
                        curPositionX,
                        curPositionZ,
                        curPositionX + 1,
                        curPositionZ,
                        curPositionX - 1,
                        curPositionZ,
                        curPositionX,
                        curPositionZ + 1,
                        curPositionX,
                        curPositionZ - 1
                    );

                    emptySpaceGrid[curPositionX][curPositionZ] = false;
                    emptySpaceGrid[curPositionX + 1][curPositionZ] = false;
                    emptySpaceGrid[curPositionX - 1][curPositionZ] = false;
                    emptySpaceGrid[curPositionX][curPositionZ + 1] = false;
                    emptySpaceGrid[curPositionX][curPositionZ - 1] = false;

                    if(!instantGeneration) yield return null;
                }
            }
        }

        // Junction Fragments
        for (int curPositionX = 0; curPositionX < mazeSize; curPositionX++)
        {
            // Junctions: a T of four unclaimed tiles. In the first test the stem goes +z, the -z
            // side is wall, the stem continues open two out, the corners beside the stem are
            // walls, and each side arm leads on, straight or turning away from the stem. The four
            // tests need opposite wall and open states on the same tiles, so at most one of them
            // matches.
            for (int curPositionZ = 0; curPositionZ < mazeSize; curPositionZ++)
            {
                bool found = false;
                int junctionPosition1X = curPositionX;
                int junctionPosition1Z = curPositionZ;
                int junctionPosition2X = curPositionX;
                int junctionPosition2Z = curPositionZ;
                int junctionPosition3X = curPositionX;
                int junctionPosition3Z = curPositionZ;

                if (emptySpaceGrid[curPositionX][curPositionZ] &&
                    emptySpaceGrid[curPositionX + 1][curPositionZ] &&
                (  !ExistWall(curPositionX + 2, curPositionZ) ||
                   !ExistWall(curPositionX + 1, curPositionZ - 1)) &&
                    emptySpaceGrid[curPositionX - 1][curPositionZ] &&
                (  !ExistWall(curPositionX - 2, curPositionZ) ||
                   !ExistWall(curPositionX - 1, curPositionZ - 1)) &&
                    emptySpaceGrid[curPositionX][curPositionZ + 1] &&
                   !ExistWall(curPositionX, curPositionZ + 2) &&
                    ExistWall(curPositionX, curPositionZ - 1) &&
                    ExistWall(curPositionX + 1, curPositionZ + 1) &&
                    ExistWall(curPositionX - 1, curPositionZ + 1))
                {
                    // The junction positions start at the center and only the changed coordinate
                    // is set, giving arms (x + 1, z) and (x - 1, z) and stem (x, z + 1).
                    found = true;
                    junctionPosition1X = curPositionX + 1;
                    junctionPosition2X = curPositionX - 1;
                    junctionPosition3Z = curPositionZ + 1;
                }

                if (emptySpaceGrid[curPositionX][curPositionZ] &&
                    emptySpaceGrid[curPositionX + 1][curPositionZ] &&
                (  !ExistWall(curPositionX + 2, curPositionZ) ||
                   !ExistWall(curPositionX + 1, curPositionZ + 1)) &&
                    emptySpaceGrid[curPositionX - 1][curPositionZ] &&
                (  !ExistWall(curPositionX - 2, curPositionZ) ||
                   !ExistWall(curPositionX - 1, curPositionZ + 1)) &&
                    emptySpaceGrid[curPositionX][curPositionZ - 1] &&
                   !ExistWall(curPositionX, curPositionZ - 2) &&
                    ExistWall(curPositionX, curPositionZ + 1) &&
                    ExistWall(curPositionX - 1, curPositionZ - 1) &&
                    ExistWall(curPositionX + 1, curPositionZ - 1))
                {
                    found = true;
                    junctionPosition1X = curPositionX + 1;
                    junctionPosition2X = curPositionX - 1;
                    junctionPosition3Z = curPositionZ - 1;
                }

                if (emptySpaceGrid[curPositionX][curPositionZ] &&
                    emptySpaceGrid[curPositionX][curPositionZ + 1] &&
                (  !ExistWall(curPositionX, curPositionZ + 2) ||
                   !ExistWall(curPositionX + 1, curPositionZ + 1)) &&
                    emptySpaceGrid[curPositionX][curPositionZ - 1] &&
                (  !ExistWall(curPositionX, curPositionZ - 2) ||
                   !ExistWall(curPositionX + 1, curPositionZ - 1)) &&
                    emptySpaceGrid[curPositionX - 1][curPositionZ] &&
                   !ExistWall(curPositionX - 2, curPositionZ) &&
                    ExistWall(curPositionX + 1, curPositionZ) &&
                    ExistWall(curPositionX - 1, curPositionZ + 1) &&
                    ExistWall(curPositionX - 1, curPositionZ - 1))
                {
                    found = true;
                    junctionPosition1Z = curPositionZ + 1;
                    junctionPosition2Z = curPositionZ - 1;
                    junctionPosition3X = curPositionX - 1;
                }

                if (emptySpaceGrid[curPositionX][curPositionZ] &&
                    emptySpaceGrid[curPositionX][curPositionZ + 1] &&
                (  !ExistWall(curPositionX, curPositionZ + 2) ||
                   !ExistWall(curPositionX - 1, curPositionZ + 1)) &&
                    emptySpaceGrid[curPositionX][curPositionZ - 1] &&
                (  !ExistWall(curPositionX, curPositionZ - 2) ||
                   !ExistWall(curPositionX - 1, curPositionZ - 1)) &&
                    emptySpaceGrid[curPositionX + 1][curPositionZ] &&
                   !ExistWall(curPositionX + 2, curPositionZ) &&
                    ExistWall(curPositionX - 1, curPositionZ) &&
                    ExistWall(curPositionX + 1, curPositionZ + 1) &&
                    ExistWall(curPositionX + 1, curPositionZ - 1))
                {
                    found = true;
                    junctionPosition1Z = curPositionZ + 1;
                    junctionPosition2Z = curPositionZ - 1;
                    junctionPosition3X = curPositionX + 1;
                }

                if(found)
                {
                    CreateJunctionFragment(
                        curPositionX,
                        curPositionZ,
                        junctionPosition1X, junctionPosition1Z,
                        junctionPosition2X, junctionPosition2Z,
                        junctionPosition3X, junctionPosition3Z);

                    emptySpaceGrid[curPositionX][curPositionZ] = false;
                    emptySpaceGrid[junctionPosition1X][junctionPosition1Z] = false;
                    emptySpaceGrid[junctionPosition2X][junctionPosition2Z] = false;
                    emptySpaceGrid[junctionPosition3X][junctionPosition3Z] = false;
                    
					if(!instantGeneration) yield return null;
                    
                }
            }
        }

        // Dead-ends Fragments
        for (int curPositionX = 0; curPositionX < mazeSize; curPositionX++)
        {
            // Dead-end fragments: three unclaimed tiles in a line or an L, whose last tile is
            // walled on its other three sides. junctionPosition is the end that leads on,
            // deadEndPosition the closed end, and any coordinate left unchanged keeps the center's
            // value.
            for (int curPositionZ = 0; curPositionZ < mazeSize; curPositionZ++)
            {
                bool found = false;
                int junctionPositionX = curPositionX;
                int junctionPositionZ = curPositionZ;
                int deadEndPositionX = curPositionX;
                int deadEndPositionZ = curPositionZ;

                // Straight along x with the closed end at x - 1: walls at (x - 2, z), beside (x -
                // 1, z) and beside the center.
                if (emptySpaceGrid[curPositionX][curPositionZ] &&
                    emptySpaceGrid[curPositionX + 1][curPositionZ] &&
                    emptySpaceGrid[curPositionX - 1][curPositionZ] &&
                    ExistWall(curPositionX, curPositionZ + 1) &&
                    ExistWall(curPositionX, curPositionZ - 1) &&
                    ExistWall(curPositionX - 1, curPositionZ + 1) &&
                    ExistWall(curPositionX - 1, curPositionZ - 1) &&
                    ExistWall(curPositionX - 2, curPositionZ))
                {
                    found = true;
                    junctionPositionX = curPositionX + 1;
                    deadEndPositionX = curPositionX - 1;
                }

                if (emptySpaceGrid[curPositionX][curPositionZ] &&
                    emptySpaceGrid[curPositionX + 1][curPositionZ] &&
                    emptySpaceGrid[curPositionX - 1][curPositionZ] &&
                    ExistWall(curPositionX, curPositionZ + 1) &&
                    ExistWall(curPositionX, curPositionZ - 1) &&
                    ExistWall(curPositionX + 1, curPositionZ + 1) &&
                    ExistWall(curPositionX + 1, curPositionZ - 1) &&
                    ExistWall(curPositionX + 2, curPositionZ))
                {
                    found = true;
                    junctionPositionX = curPositionX - 1;
                    deadEndPositionX = curPositionX + 1;
                }

                if (emptySpaceGrid[curPositionX][curPositionZ] &&
                    emptySpaceGrid[curPositionX][curPositionZ + 1] &&
                    emptySpaceGrid[curPositionX][curPositionZ - 1] &&
                    ExistWall(curPositionX + 1, curPositionZ) &&
                    ExistWall(curPositionX - 1, curPositionZ) &&
                    ExistWall(curPositionX + 1, curPositionZ - 1) &&
                    ExistWall(curPositionX - 1, curPositionZ - 1) &&
                    ExistWall(curPositionX, curPositionZ - 2))
                {
                    found = true;
                    junctionPositionZ = curPositionZ + 1;
                    deadEndPositionZ = curPositionZ - 1;
                }

                if (emptySpaceGrid[curPositionX][curPositionZ] &&
                    emptySpaceGrid[curPositionX][curPositionZ + 1] &&
                    emptySpaceGrid[curPositionX][curPositionZ - 1] &&
                    ExistWall(curPositionX + 1, curPositionZ) &&
                    ExistWall(curPositionX - 1, curPositionZ) &&
                    ExistWall(curPositionX + 1, curPositionZ + 1) &&
                    ExistWall(curPositionX - 1, curPositionZ + 1) &&
                    ExistWall(curPositionX, curPositionZ + 2))
                {
                    found = true;
                    junctionPositionZ = curPositionZ - 1;
                    deadEndPositionZ = curPositionZ + 1;
                }

                // Bent cases: the center joins an x arm and a z arm and is walled on its other two
                // sides. Here (x + 1, z) is the closed end, walled at x + 2 and on both z sides,
                // and (x, z + 1) leads on.
                if (emptySpaceGrid[curPositionX][curPositionZ] &&
                    emptySpaceGrid[curPositionX + 1][curPositionZ] &&
                    emptySpaceGrid[curPositionX][curPositionZ + 1] &&
                    ExistWall(curPositionX - 1, curPositionZ) &&
                    ExistWall(curPositionX, curPositionZ - 1) &&
                    ExistWall(curPositionX + 2, curPositionZ) &&
                    ExistWall(curPositionX + 1, curPositionZ - 1) &&
                    ExistWall(curPositionX + 1, curPositionZ + 1))
                {
                    found = true;
                    junctionPositionZ = curPositionZ + 1;
                    deadEndPositionX = curPositionX + 1;
                }

                if (emptySpaceGrid[curPositionX][curPositionZ] &&
                    emptySpaceGrid[curPositionX + 1][curPositionZ] &&
                    emptySpaceGrid[curPositionX][curPositionZ + 1] &&
                    ExistWall(curPositionX - 1, curPositionZ) &&
                    ExistWall(curPositionX, curPositionZ - 1) &&
                    ExistWall(curPositionX, curPositionZ + 2) &&
                    ExistWall(curPositionX - 1, curPositionZ + 1) &&
                    ExistWall(curPositionX + 1, curPositionZ + 1))
                {
                    found = true;
                    junctionPositionX = curPositionX + 1;
                    deadEndPositionZ = curPositionZ + 1;
                }

                if (emptySpaceGrid[curPositionX][curPositionZ] &&
                    emptySpaceGrid[curPositionX + 1][curPositionZ] &&
                    emptySpaceGrid[curPositionX][curPositionZ - 1] &&
                    ExistWall(curPositionX - 1, curPositionZ) &&
                    ExistWall(curPositionX, curPositionZ + 1) &&
                    ExistWall(curPositionX + 2, curPositionZ) &&
                    ExistWall(curPositionX + 1, curPositionZ + 1) &&
                    ExistWall(curPositionX + 1, curPositionZ - 1))
                {
                    found = true;
                    junctionPositionZ = curPositionZ - 1;
                    deadEndPositionX = curPositionX + 1;
                }

                if (emptySpaceGrid[curPositionX][curPositionZ] &&
                    emptySpaceGrid[curPositionX + 1][curPositionZ] &&
                    emptySpaceGrid[curPositionX][curPositionZ - 1] &&
                    ExistWall(curPositionX - 1, curPositionZ) &&
                    ExistWall(curPositionX, curPositionZ + 1) &&
                    ExistWall(curPositionX, curPositionZ - 2) &&
                    ExistWall(curPositionX - 1, curPositionZ - 1) &&
                    ExistWall(curPositionX + 1, curPositionZ - 1))
                {
                    found = true;
                    junctionPositionX = curPositionX + 1;
                    deadEndPositionZ = curPositionZ - 1;
                }

                if (emptySpaceGrid[curPositionX][curPositionZ] &&
                    emptySpaceGrid[curPositionX - 1][curPositionZ] &&
                    emptySpaceGrid[curPositionX][curPositionZ - 1] &&
                    ExistWall(curPositionX + 1, curPositionZ) &&
                    ExistWall(curPositionX, curPositionZ + 1) &&
                    ExistWall(curPositionX - 2, curPositionZ) &&
                    ExistWall(curPositionX - 1, curPositionZ + 1) &&
                    ExistWall(curPositionX - 1, curPositionZ - 1))
                {
                    found = true;
                    junctionPositionZ = curPositionZ - 1;
                    deadEndPositionX = curPositionX - 1;
                }

                if (emptySpaceGrid[curPositionX][curPositionZ] &&
                    emptySpaceGrid[curPositionX - 1][curPositionZ] &&
                    emptySpaceGrid[curPositionX][curPositionZ - 1] &&
                    ExistWall(curPositionX + 1, curPositionZ) &&
                    ExistWall(curPositionX, curPositionZ + 1) &&
                    ExistWall(curPositionX, curPositionZ - 2) &&
                    ExistWall(curPositionX + 1, curPositionZ - 1) &&
                    ExistWall(curPositionX - 1, curPositionZ - 1))
                {
                    found = true;
                    junctionPositionX = curPositionX - 1;
                    deadEndPositionZ = curPositionZ - 1;
                }

                if (emptySpaceGrid[curPositionX][curPositionZ] &&
                    emptySpaceGrid[curPositionX - 1][curPositionZ] &&
                    emptySpaceGrid[curPositionX][curPositionZ + 1] &&
                    ExistWall(curPositionX + 1, curPositionZ) &&
                    ExistWall(curPositionX, curPositionZ - 1) &&
                    ExistWall(curPositionX - 2, curPositionZ) &&
                    ExistWall(curPositionX - 1, curPositionZ - 1) &&
                    ExistWall(curPositionX - 1, curPositionZ + 1))
                {
                    found = true;
                    junctionPositionZ = curPositionZ + 1;
                    deadEndPositionX = curPositionX - 1;
                }

                if (emptySpaceGrid[curPositionX][curPositionZ] &&
                    emptySpaceGrid[curPositionX - 1][curPositionZ] &&
                    emptySpaceGrid[curPositionX][curPositionZ + 1] &&
                    ExistWall(curPositionX + 1, curPositionZ) &&
                    ExistWall(curPositionX, curPositionZ - 1) &&
                    ExistWall(curPositionX, curPositionZ + 2) &&
                    ExistWall(curPositionX + 1, curPositionZ + 1) &&
                    ExistWall(curPositionX - 1, curPositionZ + 1))
                {
                    found = true;
                    junctionPositionX = curPositionX - 1;
                    deadEndPositionZ = curPositionZ + 1;
                }

                // Three tiles are claimed; the end that leads on gets its floor inside
                // CreateDeadEndFragment.
                if(found)
                {
                    CreateDeadEndFragment(
                        curPositionX,
                        curPositionZ,
                        junctionPositionX,
                        junctionPositionZ,
                        deadEndPositionX,
                        deadEndPositionZ);

                    emptySpaceGrid[curPositionX][curPositionZ] = false;
                    emptySpaceGrid[junctionPositionX][junctionPositionZ] = false;
                    emptySpaceGrid[deadEndPositionX][deadEndPositionZ] = false;

                    if(!instantGeneration) yield return null;
                }
            }
        }

        // Corridor Fragments
        for (int curPositionX = 0; curPositionX < mazeSize; curPositionX++)
        {
            // Corridors: three unclaimed tiles, straight or bent, where the center is walled on
            // its other sides and each end tile leads on to at least one more open tile, so
            // neither end is a dead end.
            for (int curPositionZ = 0; curPositionZ < mazeSize; curPositionZ++)
            {
                bool found = false;
                int junctionPosition1X = curPositionX;
                int junctionPosition1Z = curPositionZ;
                int junctionPosition2X = curPositionX;
                int junctionPosition2Z = curPositionZ;

                // Straight along x: walls at z ± 1, and each arm open beyond itself or open to
                // either side of the arm tile.
                if (emptySpaceGrid[curPositionX][curPositionZ] &&
                    ExistWall(curPositionX, curPositionZ + 1) &&
                    ExistWall(curPositionX, curPositionZ - 1) &&
                    emptySpaceGrid[curPositionX + 1][curPositionZ] &&
                (  !ExistWall(curPositionX + 2, curPositionZ) ||
                   !ExistWall(curPositionX + 1, curPositionZ - 1) ||
                   !ExistWall(curPositionX + 1, curPositionZ + 1)) &&
                    emptySpaceGrid[curPositionX - 1][curPositionZ] &&
                (  !ExistWall(curPositionX - 2, curPositionZ) ||
                   !ExistWall(curPositionX - 1, curPositionZ + 1) ||
                   !ExistWall(curPositionX - 1, curPositionZ - 1)))
                {
                    found = true;
                    junctionPosition1X = curPositionX + 1;
                    junctionPosition2X = curPositionX - 1;
                }


                if (emptySpaceGrid[curPositionX][curPositionZ] &&
                    ExistWall(curPositionX + 1, curPositionZ) &&
                    ExistWall(curPositionX - 1, curPositionZ) &&
                    emptySpaceGrid[curPositionX][curPositionZ + 1] &&
                (  !ExistWall(curPositionX, curPositionZ + 2) ||
                   !ExistWall(curPositionX - 1, curPositionZ + 1) ||
                   !ExistWall(curPositionX + 1, curPositionZ + 1)) &&
                    emptySpaceGrid[curPositionX][curPositionZ - 1] &&
                (  !ExistWall(curPositionX, curPositionZ - 2) ||
                   !ExistWall(curPositionX + 1, curPositionZ - 1) ||
                   !ExistWall(curPositionX - 1, curPositionZ - 1)))
                {
                    found = true;
                    junctionPosition1Z = curPositionZ + 1;
                    junctionPosition2Z = curPositionZ - 1;
                }


                // Bent with arms +x and +z: walls at -x, at -z and on the inner corner (x + 1, z +
                // 1), and each arm must continue straight or toward its outer side.
                if (emptySpaceGrid[curPositionX][curPositionZ] &&
                    emptySpaceGrid[curPositionX + 1][curPositionZ] &&
                (  !ExistWall(curPositionX + 2, curPositionZ) ||
                   !ExistWall(curPositionX + 1, curPositionZ - 1)) &&
                    emptySpaceGrid[curPositionX][curPositionZ + 1] &&
                (  !ExistWall(curPositionX, curPositionZ + 2) ||
                   !ExistWall(curPositionX - 1, curPositionZ + 1)) &&
                    ExistWall(curPositionX - 1, curPositionZ) &&
                    ExistWall(curPositionX, curPositionZ - 1) &&
                    ExistWall(curPositionX + 1, curPositionZ + 1))
                {
                    found = true;
                    junctionPosition1X = curPositionX + 1;
                    junctionPosition2Z = curPositionZ + 1;
                }


                if (emptySpaceGrid[curPositionX][curPositionZ] &&
                    emptySpaceGrid[curPositionX + 1][curPositionZ] &&
                (  !ExistWall(curPositionX + 2, curPositionZ) ||
                   !ExistWall(curPositionX + 1, curPositionZ + 1)) &&
                    emptySpaceGrid[curPositionX][curPositionZ - 1] &&
                (  !ExistWall(curPositionX, curPositionZ - 2) ||
                   !ExistWall(curPositionX - 1, curPositionZ - 1)) &&
                    ExistWall(curPositionX - 1, curPositionZ) &&
                    ExistWall(curPositionX, curPositionZ + 1) &&
                    ExistWall(curPositionX + 1, curPositionZ - 1))
                {
                    found = true;
                    junctionPosition1X = curPositionX + 1;
                    junctionPosition2Z = curPositionZ - 1;
                }


                if (emptySpaceGrid[curPositionX][curPositionZ] &&
                    emptySpaceGrid[curPositionX - 1][curPositionZ] &&
                (  !ExistWall(curPositionX - 2, curPositionZ) ||
                   !ExistWall(curPositionX - 1, curPositionZ - 1)) &&
                    emptySpaceGrid[curPositionX][curPositionZ + 1] &&
                (  !ExistWall(curPositionX, curPositionZ + 2) ||
                   !ExistWall(curPositionX + 1, curPositionZ + 1)) &&
                    ExistWall(curPositionX + 1, curPositionZ) &&
                    ExistWall(curPositionX, curPositionZ - 1) &&
                    ExistWall(curPositionX - 1, curPositionZ + 1))
                {
                    found = true;
                    junctionPosition1X = curPositionX - 1;
                    junctionPosition2Z = curPositionZ + 1;
                }

                if (emptySpaceGrid[curPositionX][curPositionZ] &&
                    emptySpaceGrid[curPositionX - 1][curPositionZ] &&
                (  !ExistWall(curPositionX - 2, curPositionZ) ||
                   !ExistWall(curPositionX - 1, curPositionZ + 1)) &&
                    emptySpaceGrid[curPositionX][curPositionZ - 1] &&
                (  !ExistWall(curPositionX, curPositionZ - 2) ||
                   !ExistWall(curPositionX + 1, curPositionZ - 1)) &&
                    ExistWall(curPositionX + 1, curPositionZ) &&
                    ExistWall(curPositionX, curPositionZ + 1) &&
                    ExistWall(curPositionX - 1, curPositionZ - 1))
                {
                    found = true;
                    junctionPosition1X = curPositionX - 1;
                    junctionPosition2Z = curPositionZ - 1;
                }

                if(found)
                {
                    CreateCorridorFragment(curPositionX, curPositionZ,
                        junctionPosition1X, junctionPosition1Z,
                        junctionPosition2X, junctionPosition2Z);

                    emptySpaceGrid[curPositionX][curPositionZ] = false;
                    emptySpaceGrid[junctionPosition1X][junctionPosition1Z] = false;
                    emptySpaceGrid[junctionPosition2X][junctionPosition2Z] = false;

                    if(!instantGeneration) yield return null;
                }
            }
        }

        // Dead ends
        for (int curPositionX = 0; curPositionX < mazeSize; curPositionX++)
        {
            // Single dead-end tiles: any unclaimed tile with at least three of its four orthogonal
            // neighbours walled, after the longer shapes have taken what they can.
            for (int curPositionZ = 0; curPositionZ < mazeSize; curPositionZ++)
            {
                if (emptySpaceGrid[curPositionX][curPositionZ])
                {
                    if ((ExistWall(curPositionX + 1, curPositionZ) && ExistWall(curPositionX - 1, curPositionZ) && ExistWall(curPositionX, curPositionZ + 1)) ||
                        (ExistWall(curPositionX + 1, curPositionZ) && ExistWall(curPositionX - 1, curPositionZ) && ExistWall(curPositionX, curPositionZ - 1)) ||
                        (ExistWall(curPositionX, curPositionZ + 1) && ExistWall(curPositionX, curPositionZ - 1) && ExistWall(curPositionX + 1, curPositionZ)) ||
                        (ExistWall(curPositionX, curPositionZ + 1) && ExistWall(curPositionX, curPositionZ - 1) && ExistWall(curPositionX - 1, curPositionZ)))
                    {
                        // Singleton Dead-end
                        CreateSingletonDeadEndFragment(curPositionX, curPositionZ);
                        // Claimed so the area and corner passes that follow cannot use it.
                        emptySpaceGrid[curPositionX][curPositionZ] = false;

                    	if(!instantGeneration) yield return null;
                    }
                }
            }
        }

        // Areas
        for (int curPositionX = 1; curPositionX < mazeSize - 1; curPositionX++)
        {
            // Areas: a 3x3 block of unclaimed tiles, found scanning x then z; tiles claimed by one
            // block cannot join an overlapping one. The loops keep one tile off each edge so the
            // ±1 reads stay in range.
            for (int curPositionZ = 1; curPositionZ < mazeSize - 1; curPositionZ++)
            {
                if (emptySpaceGrid[curPositionX][curPositionZ] &&
                    emptySpaceGrid[curPositionX - 1][curPositionZ] &&
                    emptySpaceGrid[curPositionX + 1][curPositionZ] &&
                    emptySpaceGrid[curPositionX][curPositionZ - 1] &&
                    emptySpaceGrid[curPositionX - 1][curPositionZ - 1] &&
                    emptySpaceGrid[curPositionX + 1][curPositionZ - 1] &&
                    emptySpaceGrid[curPositionX][curPositionZ + 1] &&
                    emptySpaceGrid[curPositionX - 1][curPositionZ + 1] &&
                    emptySpaceGrid[curPositionX + 1][curPositionZ + 1])
                {
                    CreateAreaFragment(curPositionX, curPositionZ);

                    emptySpaceGrid[curPositionX][curPositionZ] = false;
                    emptySpaceGrid[curPositionX - 1][curPositionZ] = false;
                    emptySpaceGrid[curPositionX + 1][curPositionZ] = false;
                    emptySpaceGrid[curPositionX][curPositionZ - 1] = false;
                    emptySpaceGrid[curPositionX - 1][curPositionZ - 1] = false;
                    emptySpaceGrid[curPositionX + 1][curPositionZ - 1] = false;
                    emptySpaceGrid[curPositionX][curPositionZ + 1] = false;
                    emptySpaceGrid[curPositionX - 1][curPositionZ + 1] = false;
                    emptySpaceGrid[curPositionX + 1][curPositionZ + 1] = false;

                    if(!instantGeneration) yield return null;
                }
            }
        }

        // Corner fragments
        for (int curPositionX = 1; curPositionX < mazeSize - 1; curPositionX++)
        {
            // Corners: a 2x2 block of unclaimed tiles with the three tiles around the opposite
            // outer corner walled. In the first test the block extends to +x and +z, the walls sit
            // on the -x and -z side, and the other three block tiles become (x + 1, z + 1), (x, z
            // + 1) and (x + 1, z).
            for (int curPositionZ = 1; curPositionZ < mazeSize - 1; curPositionZ++)
            {
                bool found = false;
                int junctionPosition1X = curPositionX;
                int junctionPosition1Z = curPositionZ;
                int junctionPosition2X = curPositionX;
                int junctionPosition2Z = curPositionZ;
                int junctionPosition3X = curPositionX;
                int junctionPosition3Z = curPositionZ;

                if(emptySpaceGrid[curPositionX][curPositionZ] &&
                   emptySpaceGrid[curPositionX + 1][curPositionZ] &&
                   emptySpaceGrid[curPositionX + 1][curPositionZ + 1] &&
                   emptySpaceGrid[curPositionX][curPositionZ + 1] &&
                   ExistWall(curPositionX - 1, curPositionZ - 1) &&
                   ExistWall(curPositionX - 1, curPositionZ) &&
                   ExistWall(curPositionX, curPositionZ - 1))
                {
                    found = true;
                    junctionPosition1X = curPositionX + 1;
                    junctionPosition1Z = curPositionZ + 1;
                    junctionPosition2Z = curPositionZ + 1;
                    junctionPosition3X = curPositionX + 1;
                }

                if(emptySpaceGrid[curPositionX][curPositionZ] &&
                   emptySpaceGrid[curPositionX - 1][curPositionZ] &&
                   emptySpaceGrid[curPositionX - 1][curPositionZ - 1] &&
                   emptySpaceGrid[curPositionX][curPositionZ - 1] &&
                   ExistWall(curPositionX + 1, curPositionZ + 1) &&
                   ExistWall(curPositionX + 1, curPositionZ) &&
                   ExistWall(curPositionX, curPositionZ + 1))
                {
                    found = true;
                    junctionPosition1X = curPositionX - 1;
                    junctionPosition1Z = curPositionZ - 1;
                    junctionPosition2Z = curPositionZ - 1;
                    junctionPosition3X = curPositionX - 1;
                }
    
                if(emptySpaceGrid[curPositionX][curPositionZ] &&
                   emptySpaceGrid[curPositionX + 1][curPositionZ] &&
                   emptySpaceGrid[curPositionX + 1][curPositionZ - 1] &&
                   emptySpaceGrid[curPositionX][curPositionZ - 1] &&
                   ExistWall(curPositionX - 1, curPositionZ + 1) &&
                   ExistWall(curPositionX - 1, curPositionZ) &&
                   ExistWall(curPositionX, curPositionZ + 1))
                {
                    found = true;
                    junctionPosition1X = curPositionX + 1;
                    junctionPosition1Z = curPositionZ - 1;
                    junctionPosition2Z = curPositionZ - 1;
                    junctionPosition3X = curPositionX + 1;
                }
    
                if(emptySpaceGrid[curPositionX][curPositionZ] &&
                   emptySpaceGrid[curPositionX - 1][curPositionZ] &&
                   emptySpaceGrid[curPositionX - 1][curPositionZ + 1] &&
                   emptySpaceGrid[curPositionX][curPositionZ + 1] &&
                   ExistWall(curPositionX + 1, curPositionZ - 1) &&
                   ExistWall(curPositionX + 1, curPositionZ) &&
                   ExistWall(curPositionX, curPositionZ - 1))
                {
                    found = true;
                    junctionPosition1X = curPositionX - 1;
                    junctionPosition1Z = curPositionZ + 1;
                    junctionPosition2Z = curPositionZ + 1;
                    junctionPosition3X = curPositionX - 1;
                }

                if(found)
                {
                    CreateCornerFragment(curPositionX, curPositionZ,
                        junctionPosition1X, junctionPosition1Z,
                        junctionPosition2X, junctionPosition2Z,
                        junctionPosition3X, junctionPosition3Z);

                    emptySpaceGrid[curPositionX][curPositionZ] = false;
                    emptySpaceGrid[junctionPosition1X][junctionPosition1Z] = false;
                    emptySpaceGrid[junctionPosition2X][junctionPosition2Z] = false;
                    emptySpaceGrid[junctionPosition3X][junctionPosition3Z] = false;
					
					if(!instantGeneration) yield return null;
                }
            }
        }

        // Singleton Transitional Fragments
        for (int curPositionX = 0; curPositionX < mazeSize; curPositionX++)
        {
            // Every open tile still unclaimed gets a plain floor and gold, so after this pass each
            // open tile has been handed to some fragment.
            for (int curPositionZ = 0; curPositionZ < mazeSize; curPositionZ++)
            {
                if(emptySpaceGrid[curPositionX][curPositionZ])
                {
                    CreateSingletonTransitionalFragment(curPositionX, curPositionZ);

                    emptySpaceGrid[curPositionX][curPositionZ] = false;
					
					if(!instantGeneration) yield return null;
                }
            }
        }

        // Yields once more at the end, in instant mode too.
        yield return null;
    }

    /// <summary>
    /// Places only the entrance prefab; the entrance tile gets no floor or treasure from here.
    /// </summary>
    private void CreateEntryFragment(int iEntrancePositionX, int iEntrancePositionZ)
    {
        InstantiateEntrance(iEntrancePositionX, iEntrancePositionZ);
    }

    /// <summary>
    /// The ordinary exit gets only its prefab, while the final exit also gets a floor.
    /// </summary>
    private void CreateExitFragment(int iExitPositionX, int iExitPositionZ)
    {
    	if(!finalMaze)
    	{
	    	InstantiateExit(iExitPositionX, iExitPositionZ);
	    }
	    else
	    {
    		InstantiateFinalExit(iExitPositionX, iExitPositionZ);
    		InstantiateFloor(iExitPositionX, iExitPositionZ);
    	}
    }

    /// <summary>
    /// Rolls one outcome for a crossroad. The normalized weights form bands along 0..1 in the order
    /// empty, triggered traps, periodic traps, secret ruby, secret periodic traps, and a single
    /// Random.value takes the first band whose running total reaches it. Example: weights 2, 1, 1,
    /// 0, 0 become 0.5, 0.25, 0.25, 0, 0, so a roll of 0.6 lands in triggered traps (0.5 &lt; 0.6
    /// &lt;= 0.75).
    /// </summary>
    private void CreateCrossroadFragment(
    	int iCenterX, int iCenterZ,
        int iJunctionPosition1X, int iJunctionPosition1Z,
        int iJunctionPosition2X, int iJunctionPosition2Z,
        int iJunctionPosition3X, int iJunctionPosition3Z,
        int iJunctionPosition4X, int iJunctionPosition4Z)
    {
    	float[] chance = new float[] {
    		crossroad_EmptyChance,
    		crossroad_TriggeredTrapsChance,
    		crossroad_PeriodicTrapsChance,
    		crossroad_SecretRubyChance,
    		crossroad_SecretPeriodicTrapsChance
    	};
    	chance = NormalizeChance(chance);

    	float roll = Random.value;

    	if(roll <= chance[0])
    	{
    		InstantiateFloor(iCenterX, iCenterZ);
    		InstantiateFloor(iJunctionPosition1X, iJunctionPosition1Z);
    		InstantiateFloor(iJunctionPosition2X, iJunctionPosition2Z);
    		InstantiateFloor(iJunctionPosition3X, iJunctionPosition3Z);
    		InstantiateFloor(iJunctionPosition4X, iJunctionPosition4Z);
    		// A gold chance of 1.0 always gives gold, since Random.value never exceeds 1.
    		SpawnTreasure(iCenterX, iCenterZ, 1.0f, 0.00f);
    		SpawnTreasure(iJunctionPosition1X, iJunctionPosition1Z, 1.0f, 0.00f);
    		SpawnTreasure(iJunctionPosition2X, iJunctionPosition2Z, 1.0f, 0.00f);
    		SpawnTreasure(iJunctionPosition3X, iJunctionPosition3Z, 1.0f, 0.00f);
    		SpawnTreasure(iJunctionPosition4X, iJunctionPosition4Z, 1.0f, 0.00f);
    	}
    	else if(roll <= chance[0] + chance[1])
    	{
    		// The trap outcomes put the trap object on the center in place of a floor and give the
    		// center a small ruby chance: 2% here, 4% for periodic traps.
    		InstantiateTriggeredTraps(iCenterX, iCenterZ);
    		InstantiateFloor(iJunctionPosition1X, iJunctionPosition1Z);
    		InstantiateFloor(iJunctionPosition2X, iJunctionPosition2Z);
    		InstantiateFloor(iJunctionPosition3X, iJunctionPosition3Z);
    		InstantiateFloor(iJunctionPosition4X, iJunctionPosition4Z);
    		SpawnTreasure(iCenterX, iCenterZ, 0.98f, 0.02f);
    		SpawnTreasure(iJunctionPosition1X, iJunctionPosition1Z, 1.0f, 0.00f);
    		SpawnTreasure(iJunctionPosition2X, iJunctionPosition2Z, 1.0f, 0.00f);
    		SpawnTreasure(iJunctionPosition3X, iJunctionPosition3Z, 1.0f, 0.00f);
    		SpawnTreasure(iJunctionPosition4X, iJunctionPosition4Z, 1.0f, 0.00f);
    	}
    	else if(roll <= chance[0] + chance[1] + chance[2])
    	{
    		InstantiatePeriodicTraps(iCenterX, iCenterZ);
    		InstantiateFloor(iJunctionPosition1X, iJunctionPosition1Z);
    		InstantiateFloor(iJunctionPosition2X, iJunctionPosition2Z);
    		InstantiateFloor(iJunctionPosition3X, iJunctionPosition3Z);
    		InstantiateFloor(iJunctionPosition4X, iJunctionPosition4Z);
    		SpawnTreasure(iCenterX, iCenterZ, 0.96f, 0.04f);
    		SpawnTreasure(iJunctionPosition1X, iJunctionPosition1Z, 1.0f, 0.00f);
    		SpawnTreasure(iJunctionPosition2X, iJunctionPosition2Z, 1.0f, 0.00f);
    		SpawnTreasure(iJunctionPosition3X, iJunctionPosition3Z, 1.0f, 0.00f);
    		SpawnTreasure(iJunctionPosition4X, iJunctionPosition4Z, 1.0f, 0.00f);
    	}
    	else if(roll <= chance[0] + chance[1] + chance[2] + chance[3])
    	{
    		// The secret outcomes take the first of arms 1 to 3 that is off the recorded path as
    		// the trigger tile. That arm and the center get no floor or treasure from here, only
    		// the secret object on the center.
    		if(pathToExitGrid[iJunctionPosition1X][iJunctionPosition1Z] == -1)
    		{
				InstantiateSecretRuby(iCenterX, iCenterZ, iJunctionPosition1X, iJunctionPosition1Z);
	    		InstantiateFloor(iJunctionPosition2X, iJunctionPosition2Z);
	    		InstantiateFloor(iJunctionPosition3X, iJunctionPosition3Z);
	    		InstantiateFloor(iJunctionPosition4X, iJunctionPosition4Z);
	    		SpawnTreasure(iJunctionPosition2X, iJunctionPosition2Z, 1.0f, 0.00f);
	    		SpawnTreasure(iJunctionPosition3X, iJunctionPosition3Z, 1.0f, 0.00f);
	    		SpawnTreasure(iJunctionPosition4X, iJunctionPosition4Z, 1.0f, 0.00f);
			}
			else if(pathToExitGrid[iJunctionPosition2X][iJunctionPosition2Z] == -1)
			{
				InstantiateSecretRuby(iCenterX, iCenterZ, iJunctionPosition2X, iJunctionPosition2Z);
	    		InstantiateFloor(iJunctionPosition1X, iJunctionPosition1Z);
	    		InstantiateFloor(iJunctionPosition3X, iJunctionPosition3Z);
	    		InstantiateFloor(iJunctionPosition4X, iJunctionPosition4Z);
	    		SpawnTreasure(iJunctionPosition1X, iJunctionPosition1Z, 1.0f, 0.00f);
	    		SpawnTreasure(iJunctionPosition3X, iJunctionPosition3Z, 1.0f, 0.00f);
	    		SpawnTreasure(iJunctionPosition4X, iJunctionPosition4Z, 1.0f, 0.00f);
			}
			else if(pathToExitGrid[iJunctionPosition3X][iJunctionPosition3Z] == -1)
			{
				InstantiateSecretRuby(iCenterX, iCenterZ, iJunctionPosition3X, iJunctionPosition3Z);
	    		InstantiateFloor(iJunctionPosition1X, iJunctionPosition1Z);
	    		InstantiateFloor(iJunctionPosition2X, iJunctionPosition2Z);
	    		InstantiateFloor(iJunctionPosition4X, iJunctionPosition4Z);
	    		SpawnTreasure(iJunctionPosition1X, iJunctionPosition1Z, 1.0f, 0.00f);
	    		SpawnTreasure(iJunctionPosition2X, iJunctionPosition2Z, 1.0f, 0.00f);
	    		SpawnTreasure(iJunctionPosition4X, iJunctionPosition4Z, 1.0f, 0.00f);
			}
    	}
    	else if(roll <= chance[0] + chance[1] + chance[2] + chance[3] + chance[4])
    	{
    		if(pathToExitGrid[iJunctionPosition1X][iJunctionPosition1Z] == -1)
    		{
    			InstantiateSecretPeriodicTraps(iCenterX, iCenterZ, iJunctionPosition1X, iJunctionPosition1Z);
    			InstantiateFloor(iJunctionPosition2X, iJunctionPosition2Z);
    			InstantiateFloor(iJunctionPosition3X, iJunctionPosition3Z);
    			InstantiateFloor(iJunctionPosition4X, iJunctionPosition4Z);
    			SpawnTreasure(iJunctionPosition2X, iJunctionPosition2Z, 1.0f, 0.00f);
    			SpawnTreasure(iJunctionPosition3X, iJunctionPosition3Z, 1.0f, 0.00f);
    			SpawnTreasure(iJunctionPosition4X, iJunctionPosition4Z, 1.0f, 0.00f);
    		}
    		else if(pathToExitGrid[iJunctionPosition2X][iJunctionPosition2Z] == -1)
    		{
    			InstantiateSecretPeriodicTraps(iCenterX, iCenterZ, iJunctionPosition2X, iJunctionPosition2Z);
    			InstantiateFloor(iJunctionPosition1X, iJunctionPosition1Z);
    			InstantiateFloor(iJunctionPosition3X, iJunctionPosition3Z);
    			InstantiateFloor(iJunctionPosition4X, iJunctionPosition4Z);
    			SpawnTreasure(iJunctionPosition1X, iJunctionPosition1Z, 1.0f, 0.00f);
    			SpawnTreasure(iJunctionPosition3X, iJunctionPosition3Z, 1.0f, 0.00f);
    			SpawnTreasure(iJunctionPosition4X, iJunctionPosition4Z, 1.0f, 0.00f);
    		}
    		else if(pathToExitGrid[iJunctionPosition3X][iJunctionPosition3Z] == -1)
    		{
    			InstantiateSecretPeriodicTraps(iCenterX, iCenterZ, iJunctionPosition3X, iJunctionPosition3Z);
    			InstantiateFloor(iJunctionPosition1X, iJunctionPosition1Z);
    			InstantiateFloor(iJunctionPosition2X, iJunctionPosition2Z);
    			InstantiateFloor(iJunctionPosition4X, iJunctionPosition4Z);
    			SpawnTreasure(iJunctionPosition1X, iJunctionPosition1Z, 1.0f, 0.00f);
    			SpawnTreasure(iJunctionPosition2X, iJunctionPosition2Z, 1.0f, 0.00f);
    			SpawnTreasure(iJunctionPosition4X, iJunctionPosition4Z, 1.0f, 0.00f);
    		}
    	}
    }

    /// <summary>
    /// Uses the same banded roll as the crossroad version, with the junction weights and three
    /// arms; trapped centers carry a 3% or 5% ruby chance.
    /// </summary>
    private void CreateJunctionFragment(int iCenterX, int iCenterZ,
        int iJunctionPosition1X, int iJunctionPosition1Z,
        int iJunctionPosition2X, int iJunctionPosition2Z,
        int iJunctionPosition3X, int iJunctionPosition3Z)
    {
    	float[] chance = new float[] {
    		junction_EmptyChance,
    		junction_TriggeredTrapsChance,
    		junction_PeriodicTrapsChance,
    		junction_SecretRubyChance,
    		junction_SecretPeriodicTrapsChance
    	};
    	chance = NormalizeChance(chance);

    	float roll = Random.value;

    	if(roll <= chance[0])
    	{
    		InstantiateFloor(iCenterX, iCenterZ);
    		InstantiateFloor(iJunctionPosition1X, iJunctionPosition1Z);
    		InstantiateFloor(iJunctionPosition2X, iJunctionPosition2Z);
    		InstantiateFloor(iJunctionPosition3X, iJunctionPosition3Z);
    		SpawnTreasure(iCenterX, iCenterZ, 1.0f, 0.00f);
    		SpawnTreasure(iJunctionPosition1X, iJunctionPosition1Z, 1.0f, 0.00f);
    		SpawnTreasure(iJunctionPosition2X, iJunctionPosition2Z, 1.0f, 0.00f);
    		SpawnTreasure(iJunctionPosition3X, iJunctionPosition3Z, 1.0f, 0.00f);
    	}
    	else if(roll <= chance[0] + chance[1])
    	{
    		InstantiateTriggeredTraps(iCenterX, iCenterZ);
    		InstantiateFloor(iJunctionPosition1X, iJunctionPosition1Z);
    		InstantiateFloor(iJunctionPosition2X, iJunctionPosition2Z);
    		InstantiateFloor(iJunctionPosition3X, iJunctionPosition3Z);
    		SpawnTreasure(iCenterX, iCenterZ, 0.97f, 0.03f);
    		SpawnTreasure(iJunctionPosition1X, iJunctionPosition1Z, 1.0f, 0.00f);
    		SpawnTreasure(iJunctionPosition2X, iJunctionPosition2Z, 1.0f, 0.00f);
    		SpawnTreasure(iJunctionPosition3X, iJunctionPosition3Z, 1.0f, 0.00f);
    	}
    	else if(roll <= chance[0] + chance[1] + chance[2])
    	{
    		InstantiatePeriodicTraps(iCenterX, iCenterZ);
    		InstantiateFloor(iJunctionPosition1X, iJunctionPosition1Z);
    		InstantiateFloor(iJunctionPosition2X, iJunctionPosition2Z);
    		InstantiateFloor(iJunctionPosition3X, iJunctionPosition3Z);
    		SpawnTreasure(iCenterX, iCenterZ, 0.95f, 0.05f);
    		SpawnTreasure(iJunctionPosition1X, iJunctionPosition1Z, 1.0f, 0.00f);
    		SpawnTreasure(iJunctionPosition2X, iJunctionPosition2Z, 1.0f, 0.00f);
    		SpawnTreasure(iJunctionPosition3X, iJunctionPosition3Z, 1.0f, 0.00f);
    	}
    	else if(roll <= chance[0] + chance[1] + chance[2] + chance[3])
    	{
    		if(pathToExitGrid[iJunctionPosition1X][iJunctionPosition1Z] == -1)
    		{
				InstantiateSecretRuby(iCenterX, iCenterZ, iJunctionPosition1X, iJunctionPosition1Z);
	    		InstantiateFloor(iJunctionPosition2X, iJunctionPosition2Z);
	    		InstantiateFloor(iJunctionPosition3X, iJunctionPosition3Z);
	    		SpawnTreasure(iJunctionPosition2X, iJunctionPosition2Z, 1.0f, 0.00f);
	    		SpawnTreasure(iJunctionPosition3X, iJunctionPosition3Z, 1.0f, 0.00f);
			}
			else if(pathToExitGrid[iJunctionPosition2X][iJunctionPosition2Z] == -1)
			{
				InstantiateSecretRuby(iCenterX, iCenterZ, iJunctionPosition2X, iJunctionPosition2Z);
	    		InstantiateFloor(iJunctionPosition1X, iJunctionPosition1Z);
	    		InstantiateFloor(iJunctionPosition3X, iJunctionPosition3Z);
	    		SpawnTreasure(iJunctionPosition1X, iJunctionPosition1Z, 1.0f, 0.00f);
	    		SpawnTreasure(iJunctionPosition3X, iJunctionPosition3Z, 1.0f, 0.00f);
			}
			else if(pathToExitGrid[iJunctionPosition3X][iJunctionPosition3Z] == -1)
			{
				InstantiateSecretRuby(iCenterX, iCenterZ, iJunctionPosition3X, iJunctionPosition3Z);
	    		InstantiateFloor(iJunctionPosition1X, iJunctionPosition1Z);
	    		InstantiateFloor(iJunctionPosition2X, iJunctionPosition2Z);
	    		SpawnTreasure(iJunctionPosition1X, iJunctionPosition1Z, 1.0f, 0.00f);
	    		SpawnTreasure(iJunctionPosition2X, iJunctionPosition2Z, 1.0f, 0.00f);
			}
    	}
    	else if(roll <= chance[0] + chance[1] + chance[2] + chance[3] + chance[4])
    	{
    		if(pathToExitGrid[iJunctionPosition1X][iJunctionPosition1Z] == -1)
    		{
    			InstantiateSecretPeriodicTraps(iCenterX, iCenterZ, iJunctionPosition1X, iJunctionPosition1Z);
    			InstantiateFloor(iJunctionPosition2X, iJunctionPosition2Z);
    			InstantiateFloor(iJunctionPosition3X, iJunctionPosition3Z);
    			SpawnTreasure(iJunctionPosition2X, iJunctionPosition2Z, 1.0f, 0.00f);
    			SpawnTreasure(iJunctionPosition3X, iJunctionPosition3Z, 1.0f, 0.00f);
    		}
    		else if(pathToExitGrid[iJunctionPosition2X][iJunctionPosition2Z] == -1)
    		{
    			InstantiateSecretPeriodicTraps(iCenterX, iCenterZ, iJunctionPosition2X, iJunctionPosition2Z);
    			InstantiateFloor(iJunctionPosition1X, iJunctionPosition1Z);
    			InstantiateFloor(iJunctionPosition3X, iJunctionPosition3Z);
    			SpawnTreasure(iJunctionPosition1X, iJunctionPosition1Z, 1.0f, 0.00f);
    			SpawnTreasure(iJunctionPosition3X, iJunctionPosition3Z, 1.0f, 0.00f);
    		}
    		else if(pathToExitGrid[iJunctionPosition3X][iJunctionPosition3Z] == -1)
    		{
    			InstantiateSecretPeriodicTraps(iCenterX, iCenterZ, iJunctionPosition3X, iJunctionPosition3Z);
    			InstantiateFloor(iJunctionPosition1X, iJunctionPosition1Z);
    			InstantiateFloor(iJunctionPosition2X, iJunctionPosition2Z);
    			SpawnTreasure(iJunctionPosition1X, iJunctionPosition1Z, 1.0f, 0.00f);
    			SpawnTreasure(iJunctionPosition2X, iJunctionPosition2Z, 1.0f, 0.00f);
    		}
    	}
    }

    /// <summary>
    /// Only the center is rolled (empty, triggered traps, periodic traps), and the two end tiles
    /// always get floor and gold after the roll. The center's ruby chance rises with danger: 20%
    /// when empty, 60% with triggered traps, 80% with periodic traps.
    /// </summary>
    private void CreateCorridorFragment(int iCenterX, int iCenterZ,
        int iJunctionPosition1X, int iJunctionPosition1Z,
        int iJunctionPosition2X, int iJunctionPosition2Z)
    {
    	float[] chance = new float[] {
    		corridor_EmptyChance,
    		corridor_TriggeredTrapsChance,
    		corridor_PeriodicTrapsChance
    	};
    	chance = NormalizeChance(chance);

    	float roll = Random.value;

    	if(roll <= chance[0])
    	{
    		InstantiateFloor(iCenterX, iCenterZ);
   			SpawnTreasure(iCenterX, iCenterZ, 0.8f, 0.2f);
    	}
    	else if(roll <= chance[0] + chance[1])
    	{
    		InstantiateTriggeredTraps(iCenterX, iCenterZ);
   			SpawnTreasure(iCenterX, iCenterZ, 0.4f, 0.6f);
    	}
    	else if(roll <= chance[0] + chance[1] + chance[2])
    	{
    		InstantiatePeriodicTraps(iCenterX, iCenterZ);
   			SpawnTreasure(iCenterX, iCenterZ, 0.2f, 0.8f);
    	}


   		InstantiateFloor(iJunctionPosition1X, iJunctionPosition1Z);
   		InstantiateFloor(iJunctionPosition2X, iJunctionPosition2Z);
   		SpawnTreasure(iJunctionPosition1X, iJunctionPosition1Z, 1.0f, 0.00f);
   		SpawnTreasure(iJunctionPosition2X, iJunctionPosition2Z, 1.0f, 0.00f);
    }

    /// <summary>
    /// Rolls the center's content and the dead-end tile's reward. The junction tile always gets
    /// gold and, after the branches, a floor. In the trap outcomes the dead-end treasure is a ruby
    /// unless the roll is exactly 0; when empty it is a ruby 25% of the time.
    /// </summary>
    private void CreateDeadEndFragment(int iCenterX, int iCenterZ,
        int iJunctionPositionX, int iJunctionPositionZ,
        int iDeadEndPositionX, int iDeadEndPositionZ)
    {
    	float[] chance = new float[] {
    		deadend_EmptyChance,
    		deadend_TriggeredTrapsChance,
    		deadend_PeriodicTrapsChance,
    		deadend_TrapsDisablerChance
    	};
    	chance = NormalizeChance(chance);

    	float roll = Random.value;

    	if(roll <= chance[0])
    	{
    		InstantiateFloor(iCenterX, iCenterZ);
    		InstantiateFloor(iDeadEndPositionX, iDeadEndPositionZ);
    		SpawnTreasure(iCenterX, iCenterZ, 1.00f, 0.00f);
    		SpawnTreasure(iJunctionPositionX, iJunctionPositionZ, 1.00f, 0.00f);
    		SpawnTreasure(iDeadEndPositionX, iDeadEndPositionZ, 0.75f, 0.25f);
    	}
    	else if(roll <= chance[0] + chance[1])
    	{
    		InstantiateTriggeredTraps(iCenterX, iCenterZ);
    		InstantiateFloor(iDeadEndPositionX, iDeadEndPositionZ);
    		SpawnTreasure(iCenterX, iCenterZ, 1.00f, 0.00f);
    		SpawnTreasure(iJunctionPositionX, iJunctionPositionZ, 1.00f, 0.00f);
    		SpawnTreasure(iDeadEndPositionX, iDeadEndPositionZ, 0.00f, 1.00f);
    	}
    	else if(roll <= chance[0] + chance[1] + chance[2])
    	{
    		InstantiatePeriodicTraps(iCenterX, iCenterZ);
    		InstantiateFloor(iDeadEndPositionX, iDeadEndPositionZ);
    		SpawnTreasure(iCenterX, iCenterZ, 1.00f, 0.00f);
    		SpawnTreasure(iJunctionPositionX, iJunctionPositionZ, 1.00f, 0.00f);
    		SpawnTreasure(iDeadEndPositionX, iDeadEndPositionZ, 0.00f, 1.00f);
    	}
    	else if(roll <= chance[0] + chance[1] + chance[2] + chance[3])
    	{
    		// Disabler outcome: the disabler takes the dead-end tile, which gets no floor or
    		// treasure here.
    		InstantiateFloor(iCenterX, iCenterZ);
    		InstantiateTrapsDisabler(iDeadEndPositionX, iDeadEndPositionZ);
			// Zeroing the weight gives the disabler band zero width in later rolls on this
			// instance, so at most one disabler is placed, and it opens the pedestal outcome for
			// singleton dead ends.
			deadend_TrapsDisablerChance = 0.0f;
    		SpawnTreasure(iCenterX, iCenterZ, 1.00f, 0.00f);
    		SpawnTreasure(iJunctionPositionX, iJunctionPositionZ, 1.00f, 0.00f);
    	}

   		// Runs after every branch, so the junction tile gets a floor whatever was rolled.
   		InstantiateFloor(iJunctionPositionX, iJunctionPositionZ);
    }

    /// <summary>
    /// A single dead-end tile. Empty gives a 20% ruby chance, triggered traps 92.5%, and periodic
    /// traps a ruby unless the roll is exactly 0. The pedestal band places a floor and a pedestal
    /// with no treasure.
    /// </summary>
    private void CreateSingletonDeadEndFragment(int iCenterX, int iCenterZ)
    {
    	float[] chance = new float[] {
    		singletonDeadend_EmptyChance,
    		singletonDeadend_TriggeredTrapsChance,
    		singletonDeadend_PeriodicTrapsChance,
    		singletonDeadend_ItemPedestalChance * (deadend_TrapsDisablerChance == 0f ? 1f : 0f)
    	};
    	chance = NormalizeChance(chance);

    	float roll = Random.value;
    	if(roll <= chance[0])
    	{
    		InstantiateFloor(iCenterX, iCenterZ);
    		SpawnTreasure(iCenterX, iCenterZ, 0.8f, 0.2f);
    	}
    	else if(roll <= chance[0] + chance[1])
    	{
    		InstantiateTriggeredTraps(iCenterX, iCenterZ);
    		SpawnTreasure(iCenterX, iCenterZ, 0.075f, 0.925f);
    	}
    	else if(roll <= chance[0] + chance[1] + chance[2])
    	{
    		InstantiatePeriodicTraps(iCenterX, iCenterZ);
    		SpawnTreasure(iCenterX, iCenterZ, 0.0f, 1.0f);
    	}
    	else if(roll <= chance[0] + chance[1] + chance[2] + chance[3])
    	{
    		InstantiateFloor(iCenterX, iCenterZ);
    		InstantiateItemPedestal(iCenterX, iCenterZ);
    	}
	}

    /// <summary>
    /// One roll decides the center of a 3x3 area: triggered traps, periodic traps or a secret ruby.
    /// The eight outer tiles, at offsets -1..1 around the center, get floor and gold.
    /// </summary>
    private void CreateAreaFragment(int iCenterX, int iCenterZ)
    {
    	float[] chance = new float[] {
    		area_TriggeredTrapsChance,
    		area_PeriodicTrapsChance,
    		area_SecretRubyChance
    	};
    	chance = NormalizeChance(chance);

    	float roll = Random.value;

    	for(int fragX = -1; fragX <= 1; fragX++)
    	{
    		for(int fragZ = -1; fragZ <= 1; fragZ ++)
    		{
    			if(fragX == 0 && fragZ == 0)
    			{
			    	if(roll <= chance[0])
			    	{
    					InstantiateTriggeredTraps(iCenterX, iCenterZ);
			    		SpawnTreasure(iCenterX, iCenterZ, 0.25f, 0.75f);
			    	}
			    	else if(roll <= chance[0] + chance[1])
			    	{
    					InstantiatePeriodicTraps(iCenterX, iCenterZ);
			    		SpawnTreasure(iCenterX, iCenterZ, 0.0f, 1.0f);
			    	}
			    	else if(roll <= chance[0] + chance[1] + chance[2])
			    	{
    					InstantiateSecretRuby(iCenterX, iCenterZ, fragX, fragZ - 1);
			    	}
    			}
    			else
    			{
			    	// In the secret ruby band, the tile directly -z of the center is skipped and
			    	// left without floor or treasure.
			    	if(roll > chance[0] + chance[1] && fragX == 0 && fragZ == -1)
			    		continue;

			    	InstantiateFloor(iCenterX + fragX, iCenterZ + fragZ);
			    	SpawnTreasure(iCenterX + fragX, iCenterZ + fragZ, 1.0f, 0.00f);
    			}
    		}
    	}
    }

    /// <summary>
    /// A matched band traps the center, and the other three tiles of the block get floor and gold;
    /// the weights offer no empty outcome.
    /// </summary>
    private void CreateCornerFragment(int iCenterX, int iCenterZ,
        int iJunctionPosition1X, int iJunctionPosition1Z,
        int iJunctionPosition2X, int iJunctionPosition2Z,
        int iJunctionPosition3X, int iJunctionPosition3Z)
    {
    	float[] chance = new float[] {
    		corner_TriggeredTrapsChance,
    		corner_PeriodicTrapsChance
    	};
    	chance = NormalizeChance(chance);

    	float roll = Random.value;

    	if(roll <= chance[0])
    	{
    		InstantiateTriggeredTraps(iCenterX, iCenterZ);
    		InstantiateFloor(iJunctionPosition1X, iJunctionPosition1Z);
    		InstantiateFloor(iJunctionPosition2X, iJunctionPosition2Z);
    		InstantiateFloor(iJunctionPosition3X, iJunctionPosition3Z);
    		SpawnTreasure(iCenterX, iCenterZ, 0.075f, 0.925f);
    		SpawnTreasure(iJunctionPosition1X, iJunctionPosition1Z, 1.0f, 0.00f);
    		SpawnTreasure(iJunctionPosition2X, iJunctionPosition2Z, 1.0f, 0.00f);
    		SpawnTreasure(iJunctionPosition3X, iJunctionPosition3Z, 1.0f, 0.00f);
    	}
    	else if(roll <= chance[0] + chance[1])
    	{
    		InstantiatePeriodicTraps(iCenterX, iCenterZ);
    		InstantiateFloor(iJunctionPosition1X, iJunctionPosition1Z);
    		InstantiateFloor(iJunctionPosition2X, iJunctionPosition2Z);
    		InstantiateFloor(iJunctionPosition3X, iJunctionPosition3Z);
    		SpawnTreasure(iCenterX, iCenterZ, 0.00f, 1.00f);
    		SpawnTreasure(iJunctionPosition1X, iJunctionPosition1Z, 1.0f, 0.00f);
    		SpawnTreasure(iJunctionPosition2X, iJunctionPosition2Z, 1.0f, 0.00f);
    		SpawnTreasure(iJunctionPosition3X, iJunctionPosition3Z, 1.0f, 0.00f);
    	}
    }

    /// <summary>
    /// A plain floor with guaranteed gold for a tile no other shape took.
    /// </summary>
    private void CreateSingletonTransitionalFragment(int iCenterX, int iCenterZ)
    {
    	InstantiateFloor(iCenterX, iCenterZ);
    	SpawnTreasure(iCenterX, iCenterZ, 1.0f, 0.00f);
    }

    /// <summary>
    /// Places exactly one treasure: gold when a fresh Random.value is at most iGoldChance, a ruby
    /// otherwise, so the ruby odds are 1 - iGoldChance. Example: iGoldChance 0.8 with a roll of
    /// 0.83 gives a ruby.
    /// </summary>
    private void SpawnTreasure(int iPositionX, int iPositionZ, float iGoldChance, float iRubyChance)
    {
    	float roll = Random.value;

    	if(roll <= iGoldChance)
    	{
    		InstantiateGold(iPositionX, iPositionZ);
    	}
    	else
    	{
    		InstantiateRuby(iPositionX, iPositionZ);
    	}
    }



    // Public Interface Area
    public float GetMazeGenerationCompleted()
    {
    	// Coarse stage progress from generationCompleted; it reaches 1 only after fragment
    	// placement ends.
    	return generationCompleted;
    }

    /// <summary>
    /// Read at every yield check, so changing it also affects a generation already running.
    /// </summary>
    public void SetInstanceMazeGeneration(bool iValue)
    {
    	instantGeneration = iValue;
    }

    public int GetSize()
    {
    	return mazeSize;
    }

    public int GetEntrancePositionX()
    {
    	return entrancePositionX;
    }

    public int GetEntrancePositionZ()
    {
    	return entrancePositionZ;
    }

    /// <summary>
    /// The exit getters hold meaningful values only after the first dig has finished, that is once
    /// progress is 0.2 or more.
    /// </summary>
    public int GetExitPositionX()
    {
    	return exitPositionX;
    }

    public int GetExitPositionZ()
    {
    	return exitPositionZ;
    }

    /// <summary>
    /// Reactivates the Maze child node that Awake deactivated.
    /// </summary>
    public void ShowMaze()
    {
    	mazeNode.gameObject.SetActive(true);
    }

    // Utility Area
    private float[] NormalizeChance(float[] iRawChance)
    {
    	// Divides each weight by the sum of all weights and returns a new array whose entries add
    	// up to 1, within float rounding. Example: 1, 0, 3 gives 0.25, 0, 0.75. If every weight is
    	// zero, each entry becomes 0 / 0 = NaN, every roll comparison against NaN is false, and
    	// the caller picks no band.
    	float[] normalizedChance = new float[iRawChance.Length];
    	float rawTotalChance = 0.0f;

    	foreach(float curRawChance in iRawChance)
    		rawTotalChance += curRawChance;

    	for(int curRawChanceIndex = 0; curRawChanceIndex < iRawChance.Length; curRawChanceIndex++)
    		normalizedChance[curRawChanceIndex] = iRawChance[curRawChanceIndex] / rawTotalChance;

		return normalizedChance;
    }
}
