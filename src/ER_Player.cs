/*
 * Controls the runner's rigidbody: two downward raycasts decide ground contact, a press jumps, a
 * release cuts the jump short, forward speed stays at 15, and the global time scale rises with
 * distance and the chosen environment. The game state is read from the animator's current state
 * name, and entering a trigger on the EdgeRunnerFall layer makes the body kinematic, starts the
 * falling animation and ends the game through MainController.
 */
using UnityEngine;

public class ER_Player : MonoBehaviour 
{
    public enum State
    {
        None,
        AppIntro,
        MainMenu,
        Intro,
        InGame,
        EndGame
    }

    public GameObject mainCamera;
    public Animator playerAnimator;

    [System.NonSerialized]
    public bool isTouchingGround = true;

    public AudioSource[] jumpSounds;
    public AudioSource[] landSounds;
    public AudioClip musicSound;
    public AudioSource runAudioSource;
    
    private float lookAtHeight = 0.0f;
    private float timeInAir = 0.0f;
    private MainController mainController;

    private void Start()
    {
        mainController = GameObject.FindGameObjectWithTag("MainController").GetComponent<MainController>();
    }

    private void Update()
    {
        // Once a fall has made the body kinematic, this return stops all movement and input.
        if(GetState() != State.InGame || GetComponent<Rigidbody>().isKinematic) return;

        if(!isTouchingGround) timeInAir += Time.deltaTime;

        RaycastHit lHit;
        RaycastHit lRHit;
        // Both rays start 1 unit above the feet, one at the player's z and one 0.5 ahead, and hit
        // only the given layer mask.
        bool lHitCondition = Physics.Raycast(transform.position + new Vector3(0.0f, 1.0f, -0.0f), new Vector3(0.0f, -1.0f, 0.0f), out lHit, float.MaxValue, 8192);
        bool lRHitCondition = Physics.Raycast(transform.position + new Vector3(0.0f, 1.0f, 0.5f), new Vector3(0.0f, -1.0f, 0.0f), out lRHit, float.MaxValue, 8192);

        if(!lHitCondition) isTouchingGround = false;
        else if(!isTouchingGround)
        {
            // A hit within 1 unit means ground at or above the feet; the forward ray lets a ledge
            // just ahead count as landing.
            if((lHitCondition && lHit.distance <= 1.0f) || (lHitCondition && lRHitCondition && lRHit.distance <= 1.0f))
            {
                // While the button is held, landing waits until the player has been airborne for
                // at least 0.5 seconds.
                if(!Input.GetMouseButton(0) || timeInAir >= 0.5f)
                {
                    isTouchingGround = true;
                    // Rounding Random.value × (n - 1) picks the end sounds half as often: with
                    // three sounds, index 0 covers values below 0.25, index 1 values up to 0.75
                    // and index 2 the rest.
                    landSounds[Mathf.RoundToInt(Random.value * (landSounds.Length - 1))].Play();
                }
            }
        }

        runAudioSource.volume = Mathf.Lerp(runAudioSource.volume, ApplicationSettings.IsSoundsEnabled() && isTouchingGround ? 1.0f : 0.0f, Time.deltaTime * 4.0f); 
        // A zero time scale means a pause, so the run sound is muted outright.
        if(Time.timeScale == 0) runAudioSource.volume = 0.0f;
        
        playerAnimator.SetBool("IsTouchingGround", isTouchingGround);

        // In the air the camera's look target drifts down toward -7.5, and on the ground it
        // returns to 0.
        if(isTouchingGround) lookAtHeight = Mathf.Lerp(lookAtHeight, 0.0f, Time.deltaTime * 10.0f);
        else                 lookAtHeight = Mathf.Lerp(lookAtHeight, -7.5f, Time.deltaTime * 5.0f);
        
        // Presses in the top-right corner, above 85% of both width and height, never start a jump.
        if(Input.GetMouseButtonDown(0) && isTouchingGround && !(Input.mousePosition.x > Screen.width * 0.85f && Input.mousePosition.y > Screen.height * 0.85f))
        {
            // Vertical speed is set to 0.5 before the force so each jump starts from the same
            // speed.
            GetComponent<Rigidbody>().velocity = new Vector3(GetComponent<Rigidbody>().velocity.x, 0.5f, GetComponent<Rigidbody>().velocity.z);
            GetComponent<Rigidbody>().AddForce(new Vector3(0.0f, 500.0f, 0.0f));
            isTouchingGround = false;
            jumpSounds[Mathf.RoundToInt(Random.value * (jumpSounds.Length - 1))].Play();
            timeInAir = 0.0f;
        }

        if(Input.GetMouseButtonUp(0))
        {
            // Releasing drops any upward speed and pushes down, so a short tap gives a low jump.
            GetComponent<Rigidbody>().velocity = new Vector3(GetComponent<Rigidbody>().velocity.x, Mathf.Min(0.0f, GetComponent<Rigidbody>().velocity.y), GetComponent<Rigidbody>().velocity.z);
            GetComponent<Rigidbody>().AddForce(new Vector3(0.0f, -650.0f, 0.0f));
        }

        if(isTouchingGround)
        {
            // Grounded, the body is snapped to the hit height and moves straight ahead at 15, with
            // no drift in x.
            GetComponent<Rigidbody>().MovePosition(new Vector3(transform.position.x, lHitCondition ? lHit.point.y : lRHit.point.y, transform.position.z));
            GetComponent<Rigidbody>().velocity = new Vector3(0.0f, 0.0f, 15.0f);
        }
        else
        {
            GetComponent<Rigidbody>().velocity = new Vector3(0.0f, GetComponent<Rigidbody>().velocity.y, 15.0f);
        }

        if(Time.timeScale != 0.0f)
        {
            // The scale grows by 1 per 5000 units past z 1000 and stops at 2 from z 6000, then
            // each environment ID adds 25%: at z 3500 with ID 1 it is 1.5 × 1.25 = 1.875.
            Time.timeScale = Mathf.Min(2.0f, 1.0f + Mathf.Max(0.0f,transform.localPosition.z - 1000.0f) / 5000.0f) * (1.0f + mainController.edgeRunnerView.selectedEnvironmentID * 0.25f);
            // The multiplier is 0.25 / scale + 0.75; at scale 2 it is 0.875, so the animation
            // plays at 1.75 times normal speed, not 2.
            playerAnimator.SetFloat("RunSpeedMultiplier", Mathf.Lerp(1.0f / Time.timeScale, 1.0f, 0.75f));
        }

        // The look point stays 10 units ahead, offset vertically by lookAtHeight.
        mainCamera.transform.LookAt(new Vector3(mainCamera.transform.position.x, lookAtHeight + mainCamera.transform.position.y, mainCamera.transform.position.z + 10.0f));
    }

    public bool IsPlayingAnimation(string iName)
    {
        return playerAnimator.GetCurrentAnimatorStateInfo(0).IsName(iName);
    }

    public State GetState()
    {
        // The intro check comes first, so the intro animation always reads as Intro; any state
        // other than these two reads as InGame.
        if(IsPlayingAnimation("MainMenu_Intro")) return State.Intro;
        if(IsPlayingAnimation("IsFalling")) return State.EndGame;
        return State.InGame;
    }

    private void OnTriggerEnter(Collider other)
    {
        if(other.gameObject.layer == LayerMask.NameToLayer("EdgeRunnerFall"))
        {
            playerAnimator.SetBool("IsFalling", true);
            GetComponent<Rigidbody>().isKinematic = true;
            mainController.edgeRunnerView.EnterState(GameBaseView.State.EndGame);
            runAudioSource.volume = 0.0f;
        }
    }

    public void Reset()
    {
        isTouchingGround = true;
        // Clearing isKinematic lets Update run again after a fall.
        GetComponent<Rigidbody>().isKinematic = false;
        lookAtHeight = 0.0f;
    }
}
