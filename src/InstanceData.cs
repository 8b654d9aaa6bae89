/*
 * Pairs a pooled GameObject with the index of the pool group it returns to.
 */
using UnityEngine;

public class InstanceData 
{
	public InstanceData( GameObject iGO, int iID )
	{
		go = iGO;
		id = iID;
	}

	public GameObject go;
	public int id;
}
