/*
 * On entering the die state of the AI animator, spawns the agent's explosion prefab at its
 * position.
 */
using UnityEngine;

public class SA_AI_OnDie : StateMachineBehaviour
{
	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
		Instantiate(animator.GetComponent<SA_AI>().explosionPrefab, animator.transform.position, Quaternion.identity);
	}
}
