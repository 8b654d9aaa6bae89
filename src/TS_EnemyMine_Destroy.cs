/*
 * On entering the attached animation state, has the parent TS_EnemyMine spawn its explosion at
 * full size.
 */
using UnityEngine;

public class TS_EnemyMine_Destroy : StateMachineBehaviour
{
  public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
  {
    animator.gameObject.transform.parent.GetComponent<TS_EnemyMine>().CreateExplosion(1f);
  }
}
