/*
 * Entering the heal state restores full health and plays the repair sound.
 */
using UnityEngine;

public class SA_AI_OnHeal : StateMachineBehaviour
{
	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
		animator.GetComponent<SA_AI>().OnHeal();
    }
}
