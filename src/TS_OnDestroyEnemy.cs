/*
 * Animator state behaviour: on entering its state it tells twinStrikeView to destroy the object
 * three parents above the animated object.
 */
using UnityEngine;

public class TS_OnDestroyEnemy : StateMachineBehaviour {


	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		MainController 	mainController = GameObject.FindGameObjectWithTag("MainController").GetComponent<MainController>();
		mainController.twinStrikeView.DestroyEnemy( animator.gameObject.transform.parent.parent.parent.gameObject ) ;
	}
}
