/*
 * On entering the burrow-in state of a virus's model animator, whose parent holds the agent, this
 * spawns the burrow-in effect at height 0.1 for 2 seconds. It also plays its sound and adds 1
 * rubble to the ground tile if there is one.
 */
using UnityEngine;

public class SA_AI_OnBurrowIn : StateMachineBehaviour
{
	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
		SA_Tile tile = animator.transform.parent.gameObject.GetComponent<SA_AI>().GetGroundTile();
        
        Destroy(Instantiate(animator.transform.parent.gameObject.GetComponent<SA_Virus>().burrowInEffect, 
					new Vector3(animator.transform.parent.gameObject.transform.position.x, 0.1f, animator.transform.parent.gameObject.transform.position.z), 
					animator.transform.parent.gameObject.GetComponent<SA_Virus>().burrowInEffect.transform.rotation), 2f);

        animator.transform.parent.gameObject.GetComponent<SA_Virus>().burrowInSoundSource.Play();

        if(tile != null)
        {
            tile.SetRubble(tile.GetRubble() + 1f, false);
        }
    }
}
