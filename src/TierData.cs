/*
 * Parses text assets into tile layouts: a tier holds one tile per asset, a tile is the
 * semicolon-separated list of its nodes, and each node names a building group and gives a position
 * and rotation. Group names are turned into indices into the array passed in, so a node's groupID
 * later selects from a building group array kept in that same order.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Globalization;

[System.Serializable]
public class TierInfo
{
	public TextAsset[] tilesData;
	public int startScore;
	public int endScore;
}

public class TierData
{
	TileData[] tilesData;
	
	public TierData(TextAsset[] iTiles, string[] iBuildingGroups)
	{
		// With a null or empty asset list the tile array is left unset.
		if (iTiles == null || iTiles.Length <= 0)
		{
			return;
		}
		
		this.tilesData = new TileData[iTiles.Length];
		
		for (int i = 0; i < tilesData.Length; i++)
		{
			tilesData[i] = new TileData(iTiles[i], iBuildingGroups);
		}
	}

	public TileData GetTileData(int iTileID)
	{
		return this.tilesData[iTileID];
	}
}

public class TileData
{
	public ArrayList tileNodeData;

	public TileData(TextAsset iTile, string[] iBuildingGroups)
	{
		this.tileNodeData = new ArrayList();

		string[] dataLines = (iTile.text.Split(';'));
		
		for ( int i = 0; i < dataLines.Length; i++)
		{
			// Entries of five characters or fewer, such as blank text after the last semicolon,
			// are skipped rather than parsed.
			if (dataLines[i].Length > 5)
			{	
				tileNodeData.Add(new TileNodeData(dataLines[i], iBuildingGroups));
			}
		}
	}
}

public class TileNodeData : IComparable<object>
{
	public Vector3 position;
	public Quaternion rotation;
	public int groupID = -1;

	/// <summary>
	/// Each node is space-separated as: group name, position x y z, then Euler rotation x y z.
	/// Numbers are read with a decimal point, whatever the device's culture. An unknown group
	/// leaves groupID at -1, and that node is skipped when building.
	/// </summary>
	public TileNodeData( string iData, string[] iBuildingGroups )
	{	
		string[] values = iData.Split(' ');

		string buildingTypeName = values[0];

		for (int i = 0; i < iBuildingGroups.Length; ++i)
		{
			if (iBuildingGroups[i] == buildingTypeName)
			{
				this.groupID = i;
				break;
			}
		}

		this.position	= new Vector3 (float.Parse (values [1], CultureInfo.InvariantCulture), float.Parse (values [2], CultureInfo.InvariantCulture), float.Parse(values[3], CultureInfo.InvariantCulture));
		this.rotation	= Quaternion.Euler (new Vector3 (float.Parse (values [4], CultureInfo.InvariantCulture), float.Parse (values [5], CultureInfo.InvariantCulture), float.Parse(values[6], CultureInfo.InvariantCulture)));

		if (groupID < 0 && Application.isEditor)
		{
			Debug.Log("Could no find building: " + buildingTypeName);
		}
	}

	/// <summary>
	/// Orders nodes by their z position; a null comparand sorts before this node.
	/// </summary>
	public int CompareTo(object other) 
	{
		if (other == null) return 1;
		TileNodeData otherTile = other as TileNodeData;
		return this.position.z.CompareTo(otherTile.position.z);
	}
}
