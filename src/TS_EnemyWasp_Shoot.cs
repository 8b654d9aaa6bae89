/*
 * On entering the attached animation state, calls Shoot on the parent TS_EnemyWasp.
 */
using UnityEngine;

public class TS_EnemyWasp_Shoot : StateMachineBehaviour
{
  public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
  {
    animator.gameObject.transform.parent.GetComponent<TS_EnemyWasp>().Shoot();
  }
}
