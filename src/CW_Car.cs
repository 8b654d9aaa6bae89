/*
 * Drives one traffic car along its local negative x axis in a lane at z -2, 0 or 2, with a random
 * speed, model animator and body texture chosen in Start. Each frame Update reads the three
 * CW_CarTrigger flags, then brakes behind the wheelchair, swerves one lane around another car, or
 * brakes hard when boxed in, and finally clears the flags so the next frame sees only new
 * overlaps. The car plays a pass sound once at x 50, destroys itself at x -50, and ends the game
 * through MainController when the wheelchair enters its own collider.
 */
using UnityEngine;

public class CW_Car : MonoBehaviour 
{
    public GameObject modelPrefab;
    public RuntimeAnimatorController modelAnimatorPrefab;

    public CW_CarTrigger frontTrigger;
    public CW_CarTrigger leftTrigger;
    public CW_CarTrigger rightTrigger;

    public AudioSource hornAudioSource;
    public AudioClip[] hornSounds;
    public AudioSource skidAudioSource;
    public AudioClip[] skidSounds;
    public AudioSource carPassAudioSource;
    public AudioClip[] carPassSounds;

    public Texture2D[] colorVariations;

    private GameObject model;

    /// <summary>
    /// targetSpeed is the cruising speed the car eases back to after braking; Start sets both
    /// fields to the same random value.
    /// </summary>
    private float targetSpeed = 25.0f;
    private float currentSpeed = 25.0f;

    public float minSpeed = 20.0f;
    public float maxSpeed = 60.0f;

    /// <summary>
    /// Lane the car is heading for, as an integer z; the transform's z slides toward it, so the two
    /// differ only during a lane change.
    /// </summary>
    private int positionZ = 0;

    private bool carPassSoundPlayed;
    
    private void Start()
    {
        model = SharedFunctions.AttachPrefab(transform, modelPrefab);
        model.GetComponent<Animator>().runtimeAnimatorController = modelAnimatorPrefab;
        targetSpeed = currentSpeed = Random.Range(minSpeed, maxSpeed);
        // The cast truncates the spawn z, which CrazyWheelView sets to exactly -2, 0 or 2.
        positionZ = (int)transform.localPosition.z;

        model.transform.GetChild(0).GetComponent<Renderer>().material.mainTexture = colorVariations[Random.Range(0, colorVariations.Length)];
    }

    private void Update()
    {
        bool stoping = false;
        if(frontTrigger.isColliding)
        {
            if(frontTrigger.isPlayer)
            {
                stoping = true;
                // Braking behind the wheelchair compounds per frame and skips the recovery Lerp
                // below; from 40, one frame leaves 39.2.
                currentSpeed *= 0.98f;
            }
            else
            {
                // Moving to lower z needs the right trigger clear, a lane of 0 or 2, and the
                // previous lane change finished to within 0.01; a car in lane 0 tries this side
                // first.
                if(!rightTrigger.isColliding && positionZ >= 0 && Mathf.Abs(positionZ - transform.localPosition.z) <= 0.01f)
                {
                    currentSpeed *= 0.99f;
                    positionZ -= 2;
                    model.GetComponent<Animator>().SetTrigger("TurnLeft");
                }
                else
                if(!leftTrigger.isColliding && positionZ <= 0 && Mathf.Abs(positionZ - transform.localPosition.z) <= 0.01f)
                {
                    // Reached only when the lower-z move is refused: the car moves to higher z
                    // from lane -2 or 0 if the left trigger is clear.
                    currentSpeed *= 0.99f;
                    positionZ += 2;
                    model.GetComponent<Animator>().SetTrigger("TurnRight");
                }
                else
                {
                    // No side lane is free, so the car brakes 10% per frame and holds off the
                    // recovery.
                    stoping = true;
                    currentSpeed *= 0.9f;
                }
            }
        }

        // Recovery toward targetSpeed runs only while not braking, at a rate of half the frame
        // time.
        if(!stoping) currentSpeed = Mathf.Lerp(currentSpeed, targetSpeed, Time.deltaTime * 0.5f);
        transform.Translate(new Vector3(-currentSpeed * Time.deltaTime, 0.0f, 0.0f));
        // The lane shift runs at 6 units per second, so a 2-unit change takes about a third of a
        // second.
        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, Mathf.MoveTowards(transform.localPosition.z, positionZ, Time.deltaTime * 6.0f));

        // Cars are spawned at x 150, so a car lives for 200 units of travel.
        if(transform.localPosition.x <= -50.0f) Destroy(gameObject);

        if(!carPassSoundPlayed)
        {
            // 100 units after spawning the pass sound plays, and the flag keeps it to once per
            // car.
            if(transform.localPosition.x <= 50.0f)
            {
                PlayCarPassSound();
                carPassSoundPlayed = true;
            }
        }

        // The triggers only ever set these flags, in OnTriggerStay; clearing them here means a
        // true flag next frame comes from an overlap reported after this point.
        frontTrigger.isColliding = leftTrigger.isColliding = rightTrigger.isColliding = false;
    }

    public void PlayHornSound()
    {
        // Called when the wheelchair enters the front trigger, so a horn and a skid play together.
        hornAudioSource.PlayOneShot(hornSounds[Random.Range(0, hornSounds.Length)]);
        skidAudioSource.PlayOneShot(skidSounds[Random.Range(0, skidSounds.Length)]);
    }

    public void PlayCarPassSound()
    {
        carPassAudioSource.PlayOneShot(carPassSounds[Random.Range(0, carPassSounds.Length)]);
        // On average one pass in ten also plays the view's mad laugh.
        if(Random.value <= 0.1f) GameObject.FindGameObjectWithTag("MainController").GetComponent<MainController>().crazyWheelView.PlayMadLaughSound();
    }

    private void OnTriggerEnter(Collider iOther)
    {
        if(iOther.name == "Wheelchair")
        {
            GameObject.FindGameObjectWithTag("MainController").GetComponent<MainController>().crazyWheelView.EnterState(GameBaseView.State.EndGame);
        }
    }
}
