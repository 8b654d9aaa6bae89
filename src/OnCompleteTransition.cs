/*
 * Entering this animator state finds the tagged MainController and completes its pending state
 * transition.
 */
using UnityEngine;

public class OnCompleteTransition : StateMachineBehaviour
{
	override public void OnStateEnter (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		GameObject.FindGameObjectWithTag ("MainController").GetComponent<MainController> ().CompleteStateTransition ();
	}
}
