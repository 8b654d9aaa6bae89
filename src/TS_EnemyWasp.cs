/*
 * Wasp enemy that attaches turbine effects to its four engine glow nodes at init. Shoot is called
 * from TS_EnemyWasp_Shoot; it spawns a bullet at the wasp's own position and plays one randomly
 * chosen shot sound.
 */
using UnityEngine;

public class TS_EnemyWasp : TS_BaseEnemy
{
  public GameObject bulletPrefab;

  public AudioSource[] shotAudioSource;

  protected override void internalInit()
  {
    // One slot per engine; the array size must match the four AttachPrefab calls below.
    turbineParticles = new ParticleSystem[4];

    turbineParticles[0] = SharedFunctions.AttachPrefab(model.transform.Find("WaspMovementNode/WaspBodyNode/Engine1/Engine1Glow"), turbineParticlesPrefab).GetComponent<ParticleSystem>();
    turbineParticles[1] = SharedFunctions.AttachPrefab(model.transform.Find("WaspMovementNode/WaspBodyNode/Engine2/Engine2Glow"), turbineParticlesPrefab).GetComponent<ParticleSystem>();
    turbineParticles[2] = SharedFunctions.AttachPrefab(model.transform.Find("WaspMovementNode/WaspBodyNode/Engine3/Engine3Glow"), turbineParticlesPrefab).GetComponent<ParticleSystem>();
    turbineParticles[3] = SharedFunctions.AttachPrefab(model.transform.Find("WaspMovementNode/WaspBodyNode/Engine4/Engine4Glow"), turbineParticlesPrefab).GetComponent<ParticleSystem>();
  }

  public void Shoot()
  {
    GameObject bullet = GameObject.Instantiate(bulletPrefab);
    bullet.transform.position = transform.position;

    // The integer Random.Range excludes its upper bound, so any source can play and none is out of
    // range.
    shotAudioSource[Random.Range(0, shotAudioSource.Length)].Play();
  }
}
