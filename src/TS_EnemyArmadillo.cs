/*
 * Armadillo enemy that goes into a defensive mode for three seconds after each hit. While
 * defensive, incoming damage is scaled down, shield effects and sounds play, the turbine particles
 * stop and the Animator's IsDefensive flag is set. internalUpdate counts the timer down each frame
 * and drives the impact field's texture offset and alpha from two animated helper nodes. Shoot is
 * called from TS_EnemyArmadillo_Shoot and fires one bullet at a randomly chosen ship that is still
 * alive.
 */
using UnityEngine;
using System.Collections;

public class TS_EnemyArmadillo : TS_BaseEnemy
{
  /// <summary>
  /// Damage multiplier while defensive; with 0.1, a 20-point hit deals 2.
  /// </summary>
  public float defensiveFactor = 0.1f;

  public GameObject bulletPrefab;

  public AudioSource[] shotAudioSource;

  public GameObject[] damageShieldFXPrefabs;

  public AudioSource[] damageShieldSoundSource;

  /// <summary>
  /// Seconds left in defensive mode. Every hit sets it to 3, internalUpdate lowers it, and it can
  /// go below zero, which counts as not defensive.
  /// </summary>
  private float defensiveTime;

  private Transform bulletNode;

  /// <summary>
  /// Helper nodes moved by animation; their local positions carry the field's texture offset (y)
  /// and alpha (negated x).
  /// </summary>
  private Transform impactFieldOffsetNode;
  private Transform impactFieldAlphaNode;
  private Renderer impactField;

  protected override void internalInit()
  {
    turbineParticles = new ParticleSystem[3];

    turbineParticles[0] = SharedFunctions.AttachPrefab(model.transform.Find("Body/ExhaustParticlesCenter"), turbineParticlesPrefab).GetComponent<ParticleSystem>();
    turbineParticles[1] = SharedFunctions.AttachPrefab(model.transform.Find("Body/ExhaustParticlesLeft"), turbineParticlesPrefab).GetComponent<ParticleSystem>();
    turbineParticles[2] = SharedFunctions.AttachPrefab(model.transform.Find("Body/ExhaustParticlesRight"), turbineParticlesPrefab).GetComponent<ParticleSystem>();

    bulletNode = model.transform.Find("BulletNode");

    impactFieldOffsetNode = model.transform.Find("ImpactFieldOffset");
    impactFieldAlphaNode = model.transform.Find("ImpactFieldAlpha");
    impactField = model.transform.Find("Body/ImpactField").GetComponent<Renderer>();
  }

  protected override void internalUpdate()
  {
    base.internalUpdate();

    defensiveTime -= Time.deltaTime;

    impactField.material.mainTextureOffset = new Vector2(0f, -impactFieldOffsetNode.localPosition.y);
    // The sign is flipped, so a node at x = -1 gives alpha 1.
    SharedFunctions.SetAlpha(impactField, -impactFieldAlphaNode.localPosition.x);

    // The first system stands for all three, so the systems are stopped or started only when the
    // mode changes, not restarted every frame.
    if (turbineParticles[0].isPlaying && defensiveTime > 0f)
    {
      foreach (ParticleSystem turbineParticle in turbineParticles)
      {
        turbineParticle.Stop();
      }
    }

    if (!turbineParticles[0].isPlaying && defensiveTime <= 0f)
    {
      foreach (ParticleSystem turbineParticle in turbineParticles)
      {
        turbineParticle.Play();
      }
    }

    model.GetComponent<Animator>().SetBool("IsDefensive", defensiveTime > 0);
  }

  protected override void OnDamage(Vector3 iDamagePosition, float iDamage, bool iEmitDamageFX = true)
  {
    if (defensiveTime > 0f)
    {
      foreach (GameObject damageShieldFXPrefab in damageShieldFXPrefabs)
      {
        Destroy(GameObject.Instantiate(damageShieldFXPrefab, iDamagePosition, Quaternion.identity), 3.5f);
      }
    }

    if (defensiveTime > 0f)
    {
      model.GetComponent<Animator>().SetTrigger("OnImpact");

      damageShieldSoundSource[Random.Range(0, damageShieldSoundSource.Length)].Play();
    }

    // The check runs before the timer is reset, so the hit that triggers defense takes full damage
    // with FX; later hits inside the window take scaled damage and no normal damage FX.
    base.OnDamage(iDamagePosition, defensiveTime > 0 ? iDamage * defensiveFactor : iDamage, defensiveTime <= 0);

    // Every hit, including hits during defense, restarts the full 3-second window.
    defensiveTime = 3f;
  }

  public void Shoot()
  {
    // Only ships with health above zero are candidates; with both dead no bullet is created and no
    // sound plays.
    ArrayList possibleTargets = new ArrayList();
    if (mainController.twinStrikeView.twinSpaceshipTop.GetHealth() > 0f)
      possibleTargets.Add(mainController.twinStrikeView.twinSpaceshipTop.transform.position);
    if (mainController.twinStrikeView.twinSpaceshipBottom.GetHealth() > 0f)
      possibleTargets.Add(mainController.twinStrikeView.twinSpaceshipBottom.transform.position);

    if (possibleTargets.Count > 0)
    {
      GameObject bullet = GameObject.Instantiate(bulletPrefab);
      bullet.transform.position = bulletNode.position;

      Vector3 pos = (Vector3)possibleTargets[Random.Range(0, possibleTargets.Count)];

      // Direction is pos minus this enemy's root position, not the muzzle node, at 7 units per
      // second.
      bullet.GetComponent<TS_EnemyArmadillo_Bullet>().velocity = 7.0f * -(transform.position - pos).normalized;
      bullet.transform.LookAt(pos);
      // Keeps only the yaw from LookAt and adds a 180-degree roll, so the bullet faces its target
      // in the horizontal plane.
      bullet.transform.rotation = Quaternion.Euler(0f, bullet.transform.eulerAngles.y, 180f);

      shotAudioSource[Random.Range(0, shotAudioSource.Length)].Play();
    }
  }
}
