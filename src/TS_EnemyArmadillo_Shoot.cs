/*
 * On entering the attached animation state, calls Shoot on the TS_EnemyArmadillo found on the
 * Animator object's parent.
 */
using UnityEngine;

public class TS_EnemyArmadillo_Shoot : StateMachineBehaviour
{
  public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
  {
    animator.gameObject.transform.parent.GetComponent<TS_EnemyArmadillo>().Shoot();
  }
}
