/*
 * Mine enemy that starts a countdown sound and a scrolling pulse texture once the Animator's
 * IsFlyInComplete flag is true. When health reaches zero it spawns an explosion whose final size
 * grows with how far the current animation state had played. TS_EnemyMine_Destroy calls
 * CreateExplosion(1) for a full-size blast.
 */
using UnityEngine;

public class TS_EnemyMine : TS_BaseEnemy
{
  public GameObject explosionPrefab;
  public AudioSource countdownAudioSource;

  private bool countdownStarted;

  private Renderer pulseSphere;

  protected override void internalInit()
  {
    pulseSphere = model.transform.Find("MineRotation/PulseSphere").GetComponent<Renderer>();
  }

  protected override void OnDamage(Vector3 iDamagePosition, float iDamage, bool iEmitDamageFX = true)
  {
    // Stops hits on a dead mine from spawning a second explosion.
    if (health <= 0f)
      return;

    base.OnDamage(iDamagePosition, iDamage, iEmitDamageFX);

    if (health <= 0f)
      CreateExplosion(model.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime);
  }

  public void CreateExplosion(float iNormalizedTime)
  {
    TS_EnemyMineExplosion explosion = GameObject.Instantiate(explosionPrefab, transform.position, Quaternion.identity).GetComponent<TS_EnemyMineExplosion>();

    // Scales the prefab's end size by progress and never goes below startSize; for example, start
    // 1, end 10 and time 0.3 give 3.
    explosion.endSize = Mathf.Max(explosion.startSize, iNormalizedTime * explosion.endSize);
  }

  protected override void internalUpdate()
  {
    base.internalUpdate();

    bool isFlyInComplete = model.GetComponent<Animator>().GetBool("IsFlyInComplete");
    // countdownStarted makes the sound start only once, while the pulse scrolls every frame after
    // fly-in.
    if (isFlyInComplete && !countdownStarted)
    {
      countdownAudioSource.Play();
      countdownStarted = true;
    }

    if (isFlyInComplete)
      pulseSphere.material.mainTextureOffset += new Vector2(0f, -Time.deltaTime);
  }
}
