/*
 * Serializable inspector record pairing a name with a path prefab and the animator controller for
 * it.
 */
using UnityEngine;

[System.Serializable]
public class TS_EnemyPath {

	public string			name ;
	public GameObject		pathPrefab ;
	public RuntimeAnimatorController	animatorPrefab ;
}
