/*
 * Cannon building that fires at the player once it is no more than 200 units ahead of the player
 * on z, the game is InGame and its destroy clip is not playing. Update decides when to fire, and
 * the Shoot coroutine launches a bullet with an impulse toward a point above the player.
 * internalDestroy counts destroyed cannons in a static tally.
 */
using UnityEngine;
using System.Collections;

public class TB_Cannon : TB_Building
{
    public GameObject bulletPrefab;
    public GameObject shootEffectPrefab;
    public AudioSource shootSound;

    /// <summary>
    /// This private field hides the base class's static mainController; Update and Shoot read this
    /// one.
    /// </summary>
    private MainController mainController;

    private GameObject shootEffect;
    private Transform smokeDummy;

    private const float fireForce = 2000f;

    /// <summary>
    /// Decremented before the coroutine starts, so with the initial value of 1 each cannon shoots
    /// only once.
    /// </summary>
    private int shotsLeft = 1;

    public static int cannonsDestroyed = 0;

    protected override void internalStart()
    {
        smokeDummy = mesh.transform.Find("Smoke");
        shootEffect = SharedFunctions.AttachPrefab(smokeDummy, shootEffectPrefab);

        mainController = GameObject.FindGameObjectWithTag("MainController").GetComponent<MainController>();
        base.internalStart();
    }

    protected override void internalDestroy()
    {
        cannonsDestroyed++;
    }

    void Update()
    {
        if (shotsLeft <= 0 || transform.position.z - mainController.toyBomberView.player.transform.localPosition.z > 200 || mesh.GetComponent<Animation>().IsPlaying("destroy") || mainController.toyBomberView.GetState() != GameBaseView.State.InGame)
            return;

        shotsLeft--;
        StartCoroutine(Shoot());
    }

    IEnumerator Shoot()
    {
        // Aims 10 units above the player; only the direction is kept, and it is scaled to
        // fireForce.
        Vector3 playerDistance = mainController.toyBomberView.player.transform.localPosition + new Vector3(0f, 10f, 0f) - transform.localPosition;

        GameObject bullet = (GameObject)Instantiate(bulletPrefab, smokeDummy.position, Quaternion.identity);
        bullet.GetComponent<Rigidbody>().AddForce(playerDistance.normalized * fireForce, ForceMode.Impulse);

        shootEffect.GetComponent<ParticleSystem>().Play();
        shootSound.Play();

        yield break;
    }
}
