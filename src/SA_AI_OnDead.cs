/*
 * On entering the dead state, removes the agent's root object, the model's parent, from both the
 * virus and droid lists, since either may hold it, and then destroys it.
 */
using UnityEngine;

public class SA_AI_OnDead : StateMachineBehaviour
{
	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
		MainController mainController = GameObject.FindGameObjectWithTag("MainController").GetComponent<MainController>();

		mainController.smartApplesView.viruses.Remove(animator.transform.parent.gameObject);
		mainController.smartApplesView.droids.Remove(animator.transform.parent.gameObject);

		Destroy(animator.transform.parent.gameObject);
	}
}
