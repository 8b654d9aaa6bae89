/*
 * Holds the serialized settings for terrain chunks and building groups, and the tile manager that
 * turns parsed tile layouts into placed objects. A tile manager picks a tier by score, then a tile
 * within it, then asks the building group named by each node for a prefab. The group applies lock
 * checks and repeats its choice across a tile. It also applies time-based spawn limits that all
 * groups share.
 */
using UnityEngine;
using System;
using System.Collections;

[Serializable]
public class TerrainInfo
{
	public string name;
	public GameObject model;
	public int length;
	public int minScore;
	public int tilesLength = 100;
	public string[] availableTerrains;
	public string[] availableDecorations;
	public string[] availableCities;
}

[Serializable]
public class BuildingGroup
{
	[Serializable]
	public class BuildingData
	{
		public string name;
		public GameObject prefab;
		public bool isLocked;
		public float spawnDelay;
	}

	public string name;
	
	public BuildingData[] buildingData;
	
	/// <summary>
	/// The choice made for the current tile. A choice with no spawn delay is reused for every later
	/// node of that tile until ResetSelectedBuilding clears it.
	/// </summary>
	BuildingData building;
	
    private class SpawnData
    {
		public string buildingName;
        public float lastSpawnTime;
        public float spawnDelay;

        public SpawnData(string iBuildingName, float iLastSpawnTime, float iSpawnDelay)
        {
			buildingName = iBuildingName;
            lastSpawnTime = iLastSpawnTime;
            spawnDelay = iSpawnDelay;
        }
    }
    
    /// <summary>
    /// Shared by every group and every instance, keyed by building name and created on first use.
    /// </summary>
    private static ArrayList spawnData;

    public GameObject GetBuildingFromGroup()
    {
        if (building != null && building.spawnDelay <= 0)
        {
            return building.prefab;
        }
        
        ArrayList list = new ArrayList();

        foreach (BuildingData buildingData in this.buildingData)
        {
            // A building is a candidate if it is not locked or its toy is unlocked in the
            // settings, and if it has no delay or its delay has run out.
            if (!buildingData.isLocked || ToyBomberSettings.IsToyUnlocked(buildingData.name))
            {
                if (buildingData.spawnDelay <= 0 || CanSpawn(buildingData.name))
                {
                    list.Add(buildingData);
                }
            }
        }
        
        if (list.Count > 0)
        {
            // Uniform random pick among the candidates; null is returned when none qualify, and
            // the tile manager then places nothing at that node.
            int randomIndex = UnityEngine.Random.Range(0, list.Count);

            building = list[randomIndex] as BuildingData;

            if (building.spawnDelay > 0)
            {
                // Picking a delayed building stamps the current time, so a building with a delay
                // of 5 picked at time 10 is excluded until time 15.
                SetSpawnTime(building.name, building.spawnDelay);
            }
            
            return building.prefab;
        }

        return null;
    }

    public void ResetSelectedBuilding()
    {
        building = null;
    }

    private static bool CanSpawn(string iBuildingName)
    {
        if (spawnData == null)
        {
            return true;
        }
        
        foreach (BuildingGroup.SpawnData data in spawnData)
        {
            if (data.buildingName == iBuildingName)
            {
                // Only the first record with this name counts; a name that was never recorded may
                // always spawn.
                return data.lastSpawnTime + data.spawnDelay <= Time.time;
            }
        }
        
        return true;
    }

    private static void SetSpawnTime(string iBuildingName, float iSpawnDelay)
    {
        if (spawnData == null)
        {
            spawnData = new ArrayList();
        }

        foreach (BuildingGroup.SpawnData data in spawnData)
        {
            if (data.buildingName == iBuildingName)
            {
                data.lastSpawnTime = Time.time;
                data.spawnDelay = iSpawnDelay;
                return;
            }
        }

        spawnData.Add(new BuildingGroup.SpawnData(iBuildingName, Time.time, iSpawnDelay));
    }
}

[Serializable]
public class TileManager
{
	public TierInfo[] tiersInfo;
	BuildingGroup[] groupData;
	TierData[] tierData;

	public void Init(BuildingGroup[] iGroupData)
	{
		// Init must run before GenerateTileList. Names are copied in array order, so a node's
		// groupID indexes groupData directly.
		this.groupData = iGroupData;

		string[] buildingGroupsNames = new string[groupData.Length];

		for (int i = 0; i < buildingGroupsNames.Length; ++i)
		{
			buildingGroupsNames[i] = groupData[i].name;
		}

		this.tierData = new TierData[this.tiersInfo.Length];
		
		for (int i = 0; i < this.tierData.Length; i++)
		{
			this.tierData[i] = new TierData(this.tiersInfo[i].tilesData, buildingGroupsNames);
		}
	}

	public void GenerateTileList(ArrayList oTileObjectData, Vector3 iOffset, int iRawScore, int iTileID = -1)
	{
		// The tier is chosen from the tile's world z plus the raw score: an offset of 300 with a
		// score of 200 looks up 500.
		int selectedTierID = GetTierID(Mathf.RoundToInt(iOffset.z) + iRawScore);
		// A non-negative iTileID forces that tile in the chosen tier; otherwise the tile is picked
		// at random.
		int selectedTileID = iTileID >= 0 ? iTileID : GetTileID(selectedTierID);
		
		TileData selectedTileData = this.tierData[selectedTierID].GetTileData(selectedTileID);

		if (selectedTileData == null)
		{
			Debug.Log("No Tile Data");
			return;
		}

		if (selectedTileData.tileNodeData == null || selectedTileData.tileNodeData.Count < 0)
		{
			Debug.Log("No Tile Node Data");
			return;
		}
		
		TileNodeData[] tileNodes = (TileNodeData[])selectedTileData.tileNodeData.ToArray(typeof(TileNodeData));

		if (tileNodes == null || tileNodes.Length < 1)
		{
			return;
		}

		// Clearing each group's choice first lets every tile start with a fresh building pick.
		foreach (BuildingGroup buildingGroup in this.groupData)
		{
			buildingGroup.ResetSelectedBuilding();
		}
		
		for (int i = 0; i < tileNodes.Length; i++)
		{
			if (tileNodes[i].groupID < 0)
			{
				continue;
			}

			GameObject wanted = groupData[tileNodes[i].groupID].GetBuildingFromGroup();
			
			if (wanted != null)
			{
				// Node positions are local to the tile and are shifted by the offset; a length of
				// 0 means the object is removed once the camera passes its z.
				WorldObjectData nodeData = new WorldObjectData(wanted, tileNodes[i].position + iOffset, tileNodes[i].rotation, 0 );
				oTileObjectData.Add(nodeData);
			}
		}
	}

	int GetTierID(int iTotalScore)
	{
		ArrayList tempList = new ArrayList();

		for (int i = 0; i < tiersInfo.Length; i++)
		{
			if (iTotalScore >= tiersInfo[i].startScore)
			{
				// A tier matches when the score lies between its start and end, both inclusive, or
				// from its start onward when its end is 0; one matching tier is picked at random.
				if (iTotalScore <= tiersInfo[i].endScore || tiersInfo[i].endScore == 0)
				{
					tempList.Add(i);
				}
			}
		}

		int tierIndex = (int) tempList[UnityEngine.Random.Range(0, tempList.Count)];
		return tierIndex;
	}

	protected virtual int GetTileID(int iTierID)
	{
		return UnityEngine.Random.Range(0, tiersInfo[iTierID].tilesData.Length);
	}
}

[Serializable]
public class DecorationGroup
{
	public string name;
	public TileManager tileManager;
}

[Serializable]
public class CityGroup
{
	public string name;
	public TileManager tileManager;
}
