/*
 * Entering this animator state destroys the parent of the animator's object.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public sealed class TR_PickupDead : StateMachineBehaviour
{
	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		Destroy (animator.transform.parent.gameObject);
	}
}
