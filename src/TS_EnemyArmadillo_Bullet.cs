/*
 * Moves the bullet by its velocity each frame, scaled by frame time.
 */
using UnityEngine;

public class TS_EnemyArmadillo_Bullet : TS_BaseBullet
{
  public Vector3 velocity;

  protected override void internalUpdate()
  {
    transform.position += velocity * Time.deltaTime;
  }
}
