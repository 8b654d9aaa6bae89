/*
 * Entering this animator state tells the tagged MainController's current view that its end-game
 * intro finished.
 */
using UnityEngine;

public class OnEndGameIntroComplete : StateMachineBehaviour
{
	override public void OnStateEnter (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		GameObject.FindGameObjectWithTag ("MainController").GetComponent<MainController> ().OnEndGameIntroComplete ();
	}
}
