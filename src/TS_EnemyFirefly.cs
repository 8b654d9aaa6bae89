/*
 * Shielded enemy whose shield hits are reported by TS_EnemyFireflyShield. Each hit plays a sound,
 * spawns effects and sets the impact renderer to full alpha, which internalUpdate then fades out.
 * Update also scrolls the shield texture and plays the shield loop only while the Animator is in
 * Idle. Once the FlyIn state has been left, it starts the four laser particle systems.
 */
using UnityEngine;

public class TS_EnemyFirefly : TS_BaseEnemy
{
  public GameObject[] damageShieldFXPrefabs;

  public AudioSource[] damageShieldSoundSource;

  public AudioSource shieldActiveSoundSource;

  public GameObject laserParticlePrefab;

  private Renderer animatedShieldNode;
  private Renderer animatedShieldImpactNode;

  private ParticleSystem[] laserParticles;

  public void OnDamageShield(Vector3 iDamagePosition)
  {
    // Hits during the fly-in give no sound, FX or flash.
    if (model.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("FlyIn"))
      return;

    damageShieldSoundSource[Random.Range(0, damageShieldSoundSource.Length)].Play();

    foreach (GameObject damageShieldFXPrefab in damageShieldFXPrefabs)
    {
      Destroy(Instantiate(damageShieldFXPrefab, iDamagePosition, Quaternion.identity), 3.5f);
    }

    // Full alpha for the flash; the fade in internalUpdate brings it back to zero.
    SharedFunctions.SetAlpha(animatedShieldImpactNode, 1.0f);
  }

  protected override void internalInit()
  {
    laserParticles = new ParticleSystem[4];

    animatedShieldNode = model.transform.Find("FireflyShieldRoot/FIreflyShield").GetComponent<Renderer>();
    animatedShieldImpactNode = model.transform.Find("FireflyShieldRoot/ShieldImpact").GetComponent<Renderer>();

    laserParticles[0] = SharedFunctions.AttachPrefab(model.transform.Find("FireflyLeftRoot/FireflyLeft/FireflyLeftNode/FIreflyLeftLaserParticleNode"), laserParticlePrefab).GetComponent<ParticleSystem>();

    laserParticles[1] = SharedFunctions.AttachPrefab(model.transform.Find("FireflyLeftRoot/FireflyLeft/FireflyLeftNode/FIreflyLeftLowerBody/FIreflyLeftLightParticleNode"), laserParticlePrefab).GetComponent<ParticleSystem>();


    laserParticles[2] = SharedFunctions.AttachPrefab(model.transform.Find("FireflyRightRoot/FireflyRight/FireflyRightNode/FireflyRightLaserParticleNode"), laserParticlePrefab).GetComponent<ParticleSystem>();

    laserParticles[3] = SharedFunctions.AttachPrefab(model.transform.Find("FireflyRightRoot/FireflyRight/FireflyRightNode/FireflyRightLowerBody/FireflyRightLightParticleNode"), laserParticlePrefab).GetComponent<ParticleSystem>();

    // Zeroing the local position puts each effect exactly on its node, whatever offset the prefab
    // carries.
    for (int i = 0; i < laserParticles.Length; i++)
    {
      laserParticles[i].transform.localPosition = Vector3.zero;
    }

    // Starts invisible until the first shield hit.
    SharedFunctions.SetAlpha(animatedShieldImpactNode, 0f);
  }

  protected override void internalUpdate()
  {
    // Scrolls horizontally by one texture width per second.
    animatedShieldNode.material.mainTextureOffset += new Vector2(Time.deltaTime, 0f);

    // Exponential fade: each frame removes a 4*dt share of the remaining alpha, about 6.7% per
    // frame at 60 fps.
    SharedFunctions.SetAlpha(animatedShieldImpactNode, Mathf.Lerp(animatedShieldImpactNode.material.color.a, 0f, Time.deltaTime * 4f));

    // Together with the next check, keeps the loop playing exactly while the base layer is in
    // Idle.
    if (!shieldActiveSoundSource.isPlaying)
    {
      if (model.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Idle"))
        shieldActiveSoundSource.Play();
    }

    if (shieldActiveSoundSource.isPlaying)
    {
      if (!model.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Idle"))
        shieldActiveSoundSource.Stop();
    }

    // The first system stands for all four; once out of FlyIn they are all started, and nothing
    // here stops them again.
    if (!laserParticles[0].isPlaying)
    {
      if (!model.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("FlyIn"))
      {
        for (int i = 0; i < laserParticles.Length; i++)
        {
          laserParticles[i].Play();
        }
      }
    }
  }
}
