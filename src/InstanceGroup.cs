/*
 * Pools inactive copies of one prefab. PutInstance deactivates an object, disables all its child
 * renderers and stores it. GetInstance reuses the most recently stored object or instantiates a
 * new copy, then reactivates it and re-enables its renderers.
 */
using UnityEngine;
using System.Collections;

public class InstanceGroup  
{
	public InstanceGroup( GameObject iPrefab, int iID )
	{
		prefab = iPrefab;
		id = iID;
		name = iPrefab.name;
		
		availableInstances = new ArrayList( );
		
		Debug.Log( "Creating instance group: '" + name + "'" );
	}
	
	public void PutInstance( InstanceData iData )
	{
		iData.go.SetActive( false );

		Renderer[] rends = iData.go.GetComponentsInChildren< Renderer >( );
		foreach ( Renderer rend in rends )
		{
			rend.enabled = false;
		}		
		availableInstances.Add( iData );
	}
	
	public InstanceData GetInstance( )
	{
		InstanceData data = null;
		
		if ( availableInstances.Count > 0 )
		{
			// Taking from the end makes reuse last-in, first-out and avoids shifting the list.
			data = availableInstances[ availableInstances.Count - 1 ] as InstanceData;
			availableInstances.RemoveAt( availableInstances.Count - 1 );
		}
		else
		{
			// New copies carry this group's id so InstanceManager.PutInstance can route them back.
			data = new InstanceData( Object.Instantiate( prefab ) as GameObject, id );
		}

		data.go.SetActive( true );

		Renderer[] rends = data.go.GetComponentsInChildren< Renderer >( );
		foreach ( Renderer rend in rends )
		{
			rend.enabled = true;
		}
		
		return data;
	}
	
	public string GetName( )
	{
		return name;
	}

	public int GetAvailableInstances( )
	{
		return availableInstances.Count;
	}

	public GameObject GetPrefab()
	{
		return prefab;
	}

	string name;
	int id;
	
	GameObject prefab;
	
	ArrayList availableInstances;
}
