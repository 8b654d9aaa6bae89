/*
 * Streams the level ahead of the camera along z. WorldGenerator lays out terrain chunks until they
 * reach past the camera by viewDistance, and each chunk queues its terrain model, decoration tiles
 * and city tiles as WorldObjectData. Three WorldObjectManager instances turn queued data into
 * scene objects once these come within each manager's own distance, and destroy them once the
 * camera has passed them. Clear empties the managers and resets the chunk cursor, so Clear
 * followed by WarmUp restarts the world from z zero.
 */
using UnityEngine;
using System;
using System.Collections;

public class WorldObjectData
{
	public WorldObjectData (GameObject iPrefab, Vector3 iPosition, Quaternion iRotation, float iLength = 0)
	{
		this.prefab = iPrefab;
		this.position = iPosition;
		this.rotation = iRotation;
		this.length = iLength;
	}

	public GameObject prefab;
	public Vector3 position;
	public Quaternion rotation;
	public float length;
	/// <summary>
	/// Scene instance created from the prefab when the object is shown; null while the data is
	/// still queued.
	/// </summary>
	public GameObject model;
}

public class WorldObjectManager
{
	Camera mainCamera;
	float viewDistance;
	/// <summary>
	/// Both queues are first in, first out: queuedObjects holds data not yet instantiated, and
	/// activeObjects holds data whose model is in the scene.
	/// </summary>
	Queue queuedObjects;
	Queue activeObjects;

	public WorldObjectManager(Camera iMainCamera, float iViewDistance)
	{
		mainCamera = iMainCamera;
		viewDistance = iViewDistance;
		queuedObjects = new Queue();
		activeObjects = new Queue();
	}

	public void Update()
	{
		// Only the head of each queue is checked, so at most one object is created and one
		// destroyed per call, and an item waits behind any earlier one that is still out of range.
		if (queuedObjects.Count > 0)
		{
			WorldObjectData data = (WorldObjectData)queuedObjects.Peek();

			if (data.position.z < mainCamera.transform.position.z + viewDistance)
			{
				data.model = (GameObject) MonoBehaviour.Instantiate (data.prefab, data.position, data.rotation);
				SharedFunctions.SetLayer(data.model, data.prefab.layer);
				data.model.tag = data.prefab.tag;
				activeObjects.Enqueue(data);
				queuedObjects.Dequeue();
			}
		}

		if (activeObjects.Count > 0)
		{
			WorldObjectData data = (WorldObjectData)activeObjects.Peek();

			// An object goes once its end, z plus length, is behind the camera: a 200-long chunk
			// at z 0 stays until the camera passes z 200.
			if (data.position.z + data.length < mainCamera.transform.position.z)
			{
				UnityEngine.Object.Destroy(data.model);
				activeObjects.Dequeue();
			}
		}
	}

	public void WarmUp()
	{
		// Unlike Update, this creates everything already in range in one call and stops at the
		// first queued item that is not.
		while (queuedObjects.Count > 0)
		{
			WorldObjectData data = (WorldObjectData)queuedObjects.Peek();

			if (data.position.z < mainCamera.transform.position.z + viewDistance)
			{
				data.model = (GameObject) MonoBehaviour.Instantiate (data.prefab, data.position, data.rotation);
				SharedFunctions.SetLayer(data.model, data.prefab.layer);
				data.model.tag = data.prefab.tag;
				activeObjects.Enqueue(data);
				queuedObjects.Dequeue();
			}
			else
			{
				return;
			}
		}
	}

	public void Enqueue(WorldObjectData iObjectData)
	{
		queuedObjects.Enqueue(iObjectData);
	}

	public void Clear()
	{
		while (activeObjects.Count > 0)
		{
			UnityEngine.Object.Destroy(((WorldObjectData)activeObjects.Dequeue()).model);
		}
		activeObjects.Clear();
		queuedObjects.Clear();
	}
}

public class WorldGenerator : MonoBehaviour
{
	public Camera mainCamera;
	public float viewDistance;

	public TerrainInfo[] terrainInfo;
	public DecorationGroup[] decorationGroups;
	public CityGroup[] cityGroups;
	public BuildingGroup[] groupsData;

	/// <summary>
	/// Static, so all generators share it; it counts city tile requests and is reset by Clear.
	/// </summary>
	static int numCityTilesCreated = 0;
	/// <summary>
	/// World z where the next terrain chunk begins, which is also the end of all terrain generated
	/// so far.
	/// </summary>
	int lastTerrainChunk;
	TerrainInfo nextTerrainInfo;

	// Managers
	WorldObjectManager buildingsManager;
	WorldObjectManager decorationsManager;
	WorldObjectManager terrainManager;

	const float kBuildingsViewDistance = 400;
	const float kDecorationsViewDistance = 1000;
	const float kTerrainViewDistance = 1000;

	public bool isSpawning;

	void Awake()
	{
		// A view distance of 0 set in the inspector falls back to the camera's far clip plane.
		if (viewDistance == 0)
		{
			viewDistance = mainCamera.farClipPlane;
		}

		// Each manager has its own fixed show distance, separate from viewDistance, which only
		// decides how far ahead chunks are laid out.
		buildingsManager = new WorldObjectManager (mainCamera, kBuildingsViewDistance);
		decorationsManager = new WorldObjectManager (mainCamera, kDecorationsViewDistance);
		terrainManager = new WorldObjectManager (mainCamera, kTerrainViewDistance);

		// The first chunk uses the terrain named Tutorial0 in tutorial mode and the one named
		// Default otherwise.
		this.nextTerrainInfo = ToyBomberSettings.IsTutorialEnabled() ? GetTerrainInfo("Tutorial0") : GetTerrainInfo("Default");
		
		foreach (DecorationGroup decorationGroup in this.decorationGroups)
		{
			decorationGroup.tileManager.Init(this.groupsData);
		}

		foreach (CityGroup cityGroup in this.cityGroups)
		{
			cityGroup.tileManager.Init(this.groupsData);
		}
	}

	public DecorationGroup GetDecorationGroup(string iGroupName)
	{
		foreach (DecorationGroup decorationGroup in this.decorationGroups)
		{
			if (decorationGroup.name == iGroupName)
			{
				return decorationGroup;
			}
		}

		return null;
	}

	public CityGroup GetCityGroup(string iGroupName)
	{
		foreach (CityGroup cityGroup in this.cityGroups)
		{
			if (cityGroup.name == iGroupName)
			{
				return cityGroup;
			}
		}

		return null;
	}
	
	public TerrainInfo GetTerrainInfo(string iName)
	{
		foreach (TerrainInfo info in terrainInfo)
		{
			if (info.name == iName)
			{
				return info;
			}
		}
		
		return null;
	}

	string  GetNextTerrainName(TerrainInfo iTerrainInfo, int iTotalScore)
	{
		if (iTerrainInfo.availableTerrains.Length == 1)
		{
			return iTerrainInfo.availableTerrains[0];
		}

		ArrayList list = new ArrayList();

		foreach (string name in iTerrainInfo.availableTerrains)
		{
			if (iTotalScore >= GetTerrainInfo(name).minScore)
			{
				list.Add(name);
			}
		}

		if (list.Count == 1)
		{
			return list[0] as string;
		}

		// With none of them reached by the score, the first one is taken, as when it is the only one.
		if (list.Count == 0)
		{
			return iTerrainInfo.availableTerrains[0];
		}

		int randomTerrainIndex = UnityEngine.Random.Range(0, list.Count);
		return (string)list[randomTerrainIndex];
	}

	public void UpdateWorld(int iScore)
	{
		if (this.isSpawning)
		{
			UpdateChunks(iScore);
		}
	}

	void UpdateChunks(int iRawScore)
	{
		// Chunks are added until the last one ends beyond camera z plus viewDistance: with
		// viewDistance 500, the camera at 0 and 200-long chunks, chunks start at 0, 200 and 400,
		// and the loop stops when the end reaches 600. Each chunk must have a positive length for
		// the loop to end.
		while (lastTerrainChunk - viewDistance - this.mainCamera.transform.position.z <= 0)
		{
			nextTerrainInfo = GenerateTerrainChunk(nextTerrainInfo, lastTerrainChunk, iRawScore);
		}

		buildingsManager.Update();
		decorationsManager.Update();
		terrainManager.Update();
	}

	public void WarmUp()
	{
		// Generation here uses score 0, so the first tiers and terrains depend on z alone.
		UpdateChunks(0);

		buildingsManager.WarmUp();
		decorationsManager.WarmUp();
		terrainManager.WarmUp();
	}

	public void Clear()
	{
		buildingsManager.Clear();
		decorationsManager.Clear();
		terrainManager.Clear();

		lastTerrainChunk = 0;
		this.nextTerrainInfo = ToyBomberSettings.IsTutorialEnabled() ? GetTerrainInfo("Tutorial0") : GetTerrainInfo("Default");
		numCityTilesCreated = 0;
	}

	public TerrainInfo GenerateTerrainChunk(TerrainInfo iTerrainInfo, int iOffsetZ, int iRawScore)
	{
		// The cursor moves before the chunk is filled, while iOffsetZ still holds this chunk's
		// start.
		this.lastTerrainChunk += iTerrainInfo.length;
		
		terrainManager.Enqueue(new WorldObjectData(iTerrainInfo.model, new Vector3(0,0, iOffsetZ), Quaternion.identity, iTerrainInfo.length));
		
		ArrayList decorationList = new ArrayList();
		ArrayList cityObjectList = new ArrayList();

		foreach (string decorationGroupName in iTerrainInfo.availableDecorations)
		{
			DecorationGroup decorationGroup = GetDecorationGroup(decorationGroupName);
			
			if (decorationGroup == null)
			{
				Debug.Log("Decoration group not found: '" + decorationGroupName + "'");
				continue;
			}

			// Decoration tiles are laid once per chunk, at the chunk's start.
			decorationGroup.tileManager.GenerateTileList(decorationList, new Vector3(0, 0, iOffsetZ), iRawScore);
		}

		// City tiles fill the chunk in steps of tilesLength: a 300-long chunk with 100-long tiles
		// gets tiles at offsets 0, 100 and 200, one per city group at each offset.
		for (int zOffset = 0; zOffset < iTerrainInfo.length; zOffset += iTerrainInfo.tilesLength)
		{
			foreach (string cityGroupName in iTerrainInfo.availableCities)
			{
				CityGroup cityGroup = GetCityGroup(cityGroupName);
				
				if (cityGroup == null)
				{
					Debug.Log("City group not found: '" + cityGroupName + "'");
					continue;
				}

				// Hack to have always the first city starting with the standard ground tile
				cityGroup.tileManager.GenerateTileList(cityObjectList, new Vector3(0, 0, iOffsetZ + zOffset), iRawScore, numCityTilesCreated < 3 ? 0 : -1);
				// The count rises once per city group at each offset, so only the first three such
				// requests overall are forced to tile 0.
				numCityTilesCreated++;
			}
		}

		for (int i = 0; i < cityObjectList.Count; i++)
		{
			buildingsManager.Enqueue(cityObjectList[i] as WorldObjectData);
		}

		for (int i = 0; i < decorationList.Count; i++)
		{
			decorationsManager.Enqueue(decorationList[i] as WorldObjectData);
		}

		// The next terrain is chosen from this terrain's list, using the raw score plus this
		// chunk's start.
		return GetTerrainInfo(GetNextTerrainName(iTerrainInfo, iRawScore + iOffsetZ));
	}
}
