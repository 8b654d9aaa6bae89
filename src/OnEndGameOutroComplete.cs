/*
 * Leaving this animator state tells the tagged MainController's current view that its end-game
 * outro finished.
 */
using UnityEngine;

public class OnEndGameOutroComplete : StateMachineBehaviour
{
	public override void OnStateExit (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		GameObject.FindGameObjectWithTag ("MainController").GetComponent<MainController> ().OnEndGameOutroComplete ();
	}
}
