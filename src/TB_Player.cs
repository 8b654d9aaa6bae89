/*
 * Controls the player's plane. Each frame it moves forward until the destroy animation finishes,
 * accrues score and distance from speed, steers from device tilt while alive and keeps the bomb
 * target under the plane. Damage arrives through OnCollisionEnter and OnHit. At zero health the
 * plane plays destroy, disables its collider and counts down kRepairTime, after which OnDie spawns
 * a crash explosion and moves the view to EndGame. OnRepair restores full health and opens a
 * healing window in which hits are ignored and at whose end the collider returns.
 */
using UnityEngine;

public class TB_Player : MonoBehaviour
{
    public GameObject aeroplanePrefab;
    public GameObject bombPrefab;
    public GameObject explosionPrefab;
    public GameObject crashExplosionPrefab;
    public GameObject target;

    public AudioSource bombFallSound;
    public AudioSource crashSound;
    public AudioSource repairSound;

    public GameObject smokePrefab;
    public GameObject healPrefab;

    /// <summary>
    /// The target sits 48.5 below and 10 ahead of the plane; Reset and UpdateTarget both place it
    /// with this offset.
    /// </summary>
    private static Vector3 kTargetOffset = new Vector3(0, -48.5f, 10);

    private const float kInitialSpeed = 50;
    private const float kHorizontalRotationSpeed = 18.0F;
    /// <summary>
    /// Rate factor for the tilt-driven roll smoothing in KinematicBehavior.
    /// </summary>
    private const float kGyroSmoother = 5;
    private const float kCameraPositionOffsetY = 47f;
    private const float kCameraPositionOffsetZ = -65f;
    private const float kCameraLookOffsetY = 24;
    /// <summary>
    /// Keeps the sideways position within -40 to 40.
    /// </summary>
    private const float kMaxPositionX = 40f;

    private GameObject aeroplane;
    private MainController mainController;
    private float speed;
    /// <summary>
    /// Accumulates travel points and GiveScore points; GetScore then adds flightDistance.
    /// </summary>
    private float score;
    private int candyCollected = 0;
    private int candySpent = 0;
    private int stuffDestroyed = 0;
    private int bombsDropped = 0;
    /// <summary>
    /// Grows at 0.15 per unit travelled, while score grows at 0.1 per unit.
    /// </summary>
    private float flightDistance;

    private const float kRepairTime = 3.0f;
    private const float kHealingTime = 3.0f;
    private const float kMaxHealth = 100;
    /// <summary>
    /// Set to kRepairTime when health runs out, and counted down only while the plane is dead and
    /// the game is InGame.
    /// </summary>
    private float leftTimeToRepair;
    /// <summary>
    /// Positive while healing after OnRepair; collisions are ignored for as long as it stays
    /// positive.
    /// </summary>
    private float leftTimeToHeal = 0f;

    private Transform smokeDummy;
    private Transform fxDummy;
    private GameObject bomberHeal;

    float health = kMaxHealth;

    ParticleSystem aeroplaneHitSmoke;

    /// <summary>
    /// Static, so it is shared by all instances and keeps growing until Reset zeroes it.
    /// </summary>
    private static float playTime = 0.0f;

    public GameObject GetAeroplane() {
        return aeroplane;
    }

    void Awake()
    {
        // This is done in Awake, so the aeroplane and its dummy transforms are ready before this
        // component's first Update.
        aeroplane = SharedFunctions.AttachPrefab(transform, aeroplanePrefab);
        mainController = GameObject.FindGameObjectWithTag("MainController").GetComponent<MainController>();
        speed = kInitialSpeed;

        // Both dummies must exist in the aeroplane prefab; fxDummy anchors the crash explosion,
        // the heal effect and the bomb's drop height.
        smokeDummy = aeroplane.transform.Find("DummyPlane/DummySmoke");
        fxDummy = aeroplane.transform.Find("DummyPlane/DummySpriteFX");

        this.aeroplaneHitSmoke = SharedFunctions.AttachPrefab(smokeDummy, smokePrefab).GetComponent<ParticleSystem>();
    }

    // Update is called once per frame
    void Update()
    {
        // Counts time only while this component is enabled.
        playTime += Time.deltaTime;

        // repair time end, start healing
        if (leftTimeToHeal > 0f)
        {
            // Counts down the window opened by OnRepair.
            leftTimeToHeal -= Time.deltaTime;

            // healing end, cleanup
            if (leftTimeToHeal <= 0f)
            {
                if (bomberHeal != null)
                {
                    foreach (ParticleSystem particleSystem in bomberHeal.GetComponentsInChildren<ParticleSystem>())
                    {
                        particleSystem.Stop();
                    }
                    // Detaches the heal effect so it stays in place while its particles wind down;
                    // the Destroy scheduled in OnRepair removes it after 4 seconds.
                    bomberHeal.transform.parent = null;
                    bomberHeal.GetComponentInChildren<Animation>().Stop();
                }
                // The collider was disabled in OnHit at zero health and comes back here or in
                // Reset.
                GetComponent<Collider>().enabled = true;
            }
        }

        // finished repairing, go back to idle
        if (aeroplane.GetComponent<Animation>()["repair"].normalizedTime >= 1f)
        {
            // This is checked every frame; playing idle is also what lets KinematicBehavior apply
            // steering directly.
            aeroplane.GetComponent<Animation>().Play("idle");
        }

        // The plane keeps moving while the destroy clip plays and stops once it finishes. At speed
        // 50 for one second, score gains 5 and flightDistance gains 7.5.
        if (aeroplane.GetComponent<Animation>()["destroy"].normalizedTime < 1f)
        {
            transform.Translate(0f, 0f, speed * Time.deltaTime);

            score += speed * Time.deltaTime * 0.1f;
            flightDistance += speed * Time.deltaTime * 0.15f;
        }

        // when not alive, wait for repair to start, then execute death code
        if (!IsAlive() && mainController.toyBomberView.GetState() == GameBaseView.State.InGame)
        {
            // The countdown runs only in InGame; OnDie fires once it drops below zero.
            leftTimeToRepair -= Time.deltaTime;
            if (leftTimeToRepair < 0)
                OnDie();
        }

        // Steering stops while the plane is dead.
        if (IsAlive())
            KinematicBehavior();

        // normal play
        if (target.activeSelf)
            UpdateTarget();
    }

    /// <summary>
    /// Returns 1 right after death and falls as the countdown runs, so 1.5 seconds left gives 0.5.
    /// </summary>
    public float GetLeftTimeToRepairNormalized()
    {
        return leftTimeToRepair / kRepairTime;
    }

    public void Reset()
    {
        speed = kInitialSpeed;
        score = 0;
        candyCollected = 0;
        candySpent = 0;
        stuffDestroyed = 0;
        bombsDropped = 0;
        flightDistance = 0;
        health = kMaxHealth;
        playTime = 0;

        // position
        transform.position = new Vector3(0, transform.position.y, 0);
        transform.rotation = Quaternion.identity;

        // indicators
        GetComponent<Collider>().enabled = true;
        // Ends any healing window so hits register at once.
        leftTimeToHeal = 0;

        // aeroplane
        aeroplane.GetComponent<Animation>().Stop();
        aeroplane.GetComponent<Animation>().Play("idle");

        // target
        target.SetActive(true);
        target.GetComponent<Animation>().Play("idle");
        // Snaps the target under the plane's reset position.
        target.transform.position = transform.position + kTargetOffset;

        // hit smoke
        aeroplaneHitSmoke.Stop();
    }

    void KinematicBehavior()
    {
        // The roll target is the tilt value times 50 degrees, mirrored, and LerpAngle takes the
        // shorter way around 0/360. With acceleration.x at 0.4 the tilt value is -0.5, so roll
        // aims at 25 degrees and x aims at 75, but the result is clamped to 40.
        float z = Mathf.LerpAngle(transform.eulerAngles.z, GetGyroHorizontal() * 50f * -1f, Time.deltaTime * kGyroSmoother);
        float newPositionX = Mathf.Lerp(transform.position.x, GetGyroHorizontal() * 150f * -1, Time.deltaTime * 2f);

        newPositionX = Mathf.Clamp(newPositionX, -kMaxPositionX, kMaxPositionX);

        // While idle, the smoothed values are applied directly. In other clips such as repair or
        // win, an extra lerp at rate 100 is applied, and this reaches its target in one frame
        // whenever the frame time is 0.01 seconds or more.
        if (aeroplane.GetComponent<Animation>().IsPlaying("idle"))
        {
            transform.rotation = Quaternion.Euler(0f, 0f, z);
            transform.position = new Vector3(newPositionX, transform.position.y, transform.position.z);
        }
        else
        {
            transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(0f, 0f, z), Time.deltaTime * 100f);
            transform.position = Vector3.Lerp(transform.position, new Vector3(newPositionX, transform.position.y, transform.position.z), Time.deltaTime * 100f);
        }
    }

    float GetGyroHorizontal()
    {
        // Maps device tilt on x to a steering value scaled by -1.25, so a tilt of 0.8 gives -1.
        return -1.25f * Input.acceleration.x;
    }

    void UpdateTarget()
    {
        target.transform.position = transform.position + kTargetOffset;
        // Returns the target to idle once the destroy clip that DropBomb starts has played
        // through.
        if (target.GetComponent<Animation>().IsPlaying("destroy") && target.GetComponent<Animation>()["destroy"].normalizedTime >= 1f)
        {
            target.GetComponent<Animation>().Play("idle");
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        // Ignores hits on the Bombs layer, and any hit while the plane is dead or the game is
        // outside InGame.
        if (collision.collider.gameObject.layer != LayerMask.NameToLayer("Bombs") && IsAlive() && mainController.toyBomberView.GetState() == GameBaseView.State.InGame)
        {
            // if under repair or autohealing
            if (leftTimeToHeal > 0f)
                return;

            // Requires the colliding object to carry TB_CannonBullet, whose damage feeds OnHit.
            OnHit(collision.collider.gameObject.GetComponent<TB_CannonBullet>().damage);

            // The layer test below can still read this object because Unity's Destroy takes effect
            // at the end of the frame.
            Destroy(collision.collider.gameObject);

            if (collision.collider.gameObject.layer == LayerMask.NameToLayer("ToyBomberEnemyBullets") || collision.collider.gameObject.layer == LayerMask.NameToLayer("ToyBomberExplosion"))
                Instantiate(explosionPrefab, transform.position, explosionPrefab.transform.rotation);
        }
    }

    void OnDie()
    {
        Instantiate(crashExplosionPrefab, fxDummy.position, explosionPrefab.transform.rotation);
        mainController.toyBomberView.EnterState(GameBaseView.State.EndGame);
    }

    public void OnWin()
    {
        aeroplane.GetComponent<Animation>().Play("win");
    }

    /// <summary>
    /// Damage is clamped to 0..100 before it is subtracted, so a negative value cannot heal; for
    /// example, health 30 hit for 50 drops to -20 and starts the breakdown.
    /// </summary>
    public void OnHit(float iDamage)
    {
        // remove health
        health -= Mathf.Clamp(iDamage, 0, kMaxHealth);

        // out of health start repairing mechanism and make plane blink
        if (health <= 0)
        {
            // Starts the countdown read by Update and by GetLeftTimeToRepairNormalized.
            leftTimeToRepair = kRepairTime;
            // Stops further hits until healing ends.
            GetComponent<Collider>().enabled = false;

            if (!aeroplane.GetComponent<Animation>().IsPlaying("destroy"))
                aeroplane.GetComponent<Animation>().Play("destroy");

            // Hides the bomb target while the plane is down; OnRepair shows it again.
            target.SetActive(false);

            crashSound.Play();
            this.aeroplaneHitSmoke.Play();
        }
    }

    public float GetScore()
    {
        // After 100 seconds at speed 50, travel alone gives 500 score plus 750 distance, for 1250.
        return flightDistance + score;
    }

    /// <summary>
    /// Excludes flightDistance.
    /// </summary>
    public float GetRawScore()
    {
        return score;
    }

    /// <summary>
    /// TB_Building.Destroy calls this to add a building's points.
    /// </summary>
    public void GiveScore(float iValue)
    {
        score += iValue;
    }

    public int GetCandySpent()
    {
        return candySpent;
    }

    public int GetCandyCollected()
    {
        return candyCollected;
    }

    public int GetStuffDestroyed()
    {
        return stuffDestroyed;
    }

    public int GetBombsDropped()
    {
        return bombsDropped;
    }

    public bool IsAlive()
    {
        return health > 0;
    }

    public static float GetPlayTime()
    {
        return playTime;
    }

    /// <summary>
    /// The bomb spawns at the plane's x and z and at fxDummy's height.
    /// </summary>
    public void DropBomb()
    {
        // start drop animation, spawn bomb and add gravitation with some angle for a easier hit
        GameObject bomb = (GameObject)Instantiate(bombPrefab, new Vector3(transform.position.x, fxDummy.position.y, transform.position.z), Quaternion.identity);
        // Pushes the bomb down by 5000 and forward along z by 2000 at release.
        bomb.GetComponent<Rigidbody>().AddForce(new Vector3(0f, -5000f, 2000f));

        // UpdateTarget returns the target to idle when this clip finishes.
        target.GetComponent<Animation>().Play("destroy");

        bombFallSound.Play();
        bombsDropped++;
    }

    public void Disable()
    {
        // Disabling the component stops Update, so movement, timers and playTime freeze.
        this.enabled = false;
        target.SetActive(false);
    }

    public void Enable()
    {
        target.SetActive(true);
        this.enabled = true;
    }

    public bool IsEnabled()
    {
        return this.enabled;
    }

    public void OnRepair()
    {
        // remember time when health reached 0 again before last repairing
        leftTimeToHeal = kHealingTime;

        // plane after repairing is supposed to have full health again
        health = kMaxHealth;

        // repair animation to look good when blend into idle
        aeroplane.GetComponent<Animation>().CrossFade("repair", 0.5f);

        // stop plane smoking
        aeroplaneHitSmoke.Stop();

        // spawn some fancy sparks and aureola
        bomberHeal = SharedFunctions.AttachPrefab(fxDummy, healPrefab);
        // Removes the heal effect after 4 seconds, one second after the 3-second healing window
        // ends.
        Destroy(bomberHeal, 4.0f);

        // show target again
        target.SetActive(true);

        // play repairing effect sound
        repairSound.Play();

        //stop playing crash sound
        crashSound.Stop();
    }
}
