/*
 * Entering the travel state picks a new digsite with adjacent tiles allowed.
 */
using UnityEngine;

public class SA_AI_OnTravelToDigsite : StateMachineBehaviour
{
	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
		animator.GetComponent<SA_AI>().FindNewDigsite(false, true);
    }
}
