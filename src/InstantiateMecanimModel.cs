/*
 * At Start, passes this transform and the prefab to SharedFunctions.AttachPrefab and gives the
 * returned object's Animator the configured controller.
 */
using UnityEngine;

public class InstantiateMecanimModel : MonoBehaviour {

	public GameObject modelPrefab;
	public RuntimeAnimatorController modelAnimationController;

	GameObject model;
	Animator animator;
	
	// Use this for initialization
	void Start () 
	{
		model = SharedFunctions.AttachPrefab( transform, modelPrefab );

		animator = model.GetComponent <Animator>( );
		animator.runtimeAnimatorController = modelAnimationController;
	}
}
