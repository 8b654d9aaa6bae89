/*
 * Serializable inspector record holding an enemy prefab with a name, begin and end scores and a
 * spawn weight.
 */
using UnityEngine;

[System.Serializable]
public class TS_EnemySpawnInfo {
	
	public string			name ;
	public GameObject		prefab ;

	public float			spawnBeginScore ;
	public float			spawnEndScore ;
	public float			spawnWeight ;
}
