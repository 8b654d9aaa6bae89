/*
 * Entering the travel-to-heal state sends the agent toward its subclass's heal destination.
 */
using UnityEngine;

public class SA_AI_OnTravelToHeal : StateMachineBehaviour
{
	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
		animator.GetComponent<SA_AI>().TravelToHeal();
    }
}
