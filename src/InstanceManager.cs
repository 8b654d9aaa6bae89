/*
 * Lazily created singleton that keeps one InstanceGroup per prefab, found by reference comparison
 * in a linear search. A group's id is its index in the list, so PutInstance routes an object back
 * by indexing with its id.
 */
using UnityEngine;
using System.Collections;

public class InstanceManager   
{
	static public InstanceManager Instance( )
	{
		if ( manager == null )
		{
			manager = new InstanceManager( );
		}
		return manager;
	}
	
	public InstanceManager ()
	{
		groups = new ArrayList( );
	}
	
	public InstanceData GetInstance( GameObject iPrefab )
	{
		foreach ( InstanceGroup group in groups )
		{
			if ( iPrefab == group.GetPrefab() )
			{
				return group.GetInstance( );
			}
		}
		
		// groups.Count before Add equals the new group's index, keeping id and position aligned;
		// nothing here removes groups.
		groups.Add( new InstanceGroup( iPrefab, groups.Count ) );
		return (groups[ groups.Count-1] as InstanceGroup).GetInstance( );
	}
	
	public void PutInstance( InstanceData iData )
	{
		(groups[ iData.id ] as InstanceGroup).PutInstance( iData );
	}
		
	public void OnGUI( )
	{
		for ( int i = 0; i < groups.Count; ++i )
		{
			GUI.Label( new Rect( 0, i*25, Screen.width, Screen.height ), "Group " + ( groups[ i ] as InstanceGroup ).GetName( ) + " Available:" + ( groups[ i ] as InstanceGroup ).GetAvailableInstances( ) );
		}
	}
	
	ArrayList groups;
	
	static InstanceManager manager;
}
