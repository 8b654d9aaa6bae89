/*
 * Drives one toy car each frame from a single pointer: a scripted finger node in the tutorial, the
 * mouse in the editor, and a touch that this car claims on devices. The pointer's ground point
 * sets a target heading and a forward force that grows with its distance. The car eases toward
 * that heading, while its drag rises with wheels off the road and with larger turns. The two cars
 * share touches through otherCar, so a finger one car holds is skipped when the other looks for a
 * touch. Engine and collision sounds scale with speed and impact.
 */
using UnityEngine;

public class TR_ToyCar : MonoBehaviour {

	public Camera guiCamera;
    public Renderer[] wheels;
    public Texture2D carGlowTexture;
    public Texture2D carGlowInactiveTexture;
    public TR_ToyCar otherCar;
    /// <summary>
    /// Static, so the cap is shared by every car; SetCoinCollected applies it.
    /// </summary>
    public static int maxCoins = 100;
    public AudioSource pickupStarAudioSource;
    public AudioSource pickupStarTripleAudioSource;
    public Transform tutorialFingerNode;
    public int tutorialFingerTouchAnimationTime;
    public int tutorialFingerReleaseAnimationTime;
    public AudioSource[] wallBounceAudioSource;
    public AudioSource[] cubeBounceAudioSource;
    public AudioSource carDriveAudioSource;
    public AudioSource carDriveCarpetAudioSource;

    private Transform carGlow;
    private Transform[] wheelColliders;
    /// <summary>
    /// Finger id of the touch driving this car, or -1 when none is held; the other car reads it so
    /// it does not claim the same finger.
    /// </summary>
    private int touchID = -1;
    private MainController mainController;
    private int coinCollected;

	void  Awake () {

        mainController = GameObject.FindGameObjectWithTag("MainController").GetComponent<MainController>();
        
        // links
	    wheelColliders = new Transform[4];
        // Wheel probe points are the children Wheels/1 to Wheels/4, and GetNumberOfWheelsOnRoad
        // casts one ray down from each.
        for(int i = 0; i < 4; i++) {
            wheelColliders[i] = transform.Find("Wheels/" + (i + 1).ToString());
        }
        carGlow = transform.Find("CarGlow");
        // The glow starts with the inactive texture until a touch takes the car.
        carGlow.GetComponentInChildren<Renderer>().material.mainTexture = carGlowInactiveTexture;
    }
    
    public Transform[] GetWheels() {
    
        return wheelColliders;
    }
    
    public int GetTouchID() {
    
        return touchID;
    }
    
    public int GetCoinCollected() {
    
        return coinCollected;
    }
    
    public void SetCoinCollected(int iCoinsCollected) {
    
        // Clamps only from above: 130 is stored as 100, while negative values pass through
        // unchanged.
        coinCollected = Mathf.Min(TR_ToyCar.maxCoins, iCoinsCollected);
    }
	
    public Transform GetCarGlow() {
    
        return carGlow;
    }
    
	void  Update () {

        // drive audio
        carDriveAudioSource.volume = GetComponent<Rigidbody>().velocity.magnitude / 10;
        // Engine volume and pitch follow speed over 10: at speed 5 both are 0.5, and pitch stops
        // rising at 1.5 from speed 15. The carpet sound takes the share of wheels off the road, so
        // with 1 of 4 wheels on road at speed 5 its volume is 0.75 * 0.5 = 0.375.
        carDriveAudioSource.pitch = Mathf.Min(1.5f, GetComponent<Rigidbody>().velocity.magnitude / 10);
        carDriveCarpetAudioSource.volume = (1f - (GetNumberOfWheelsOnRoad() / 4f)) * GetComponent<Rigidbody>().velocity.magnitude / 10; // is louder if less wheels are on road
        
        // animate wheels
        foreach(Renderer r in wheels) {
            // The wheel texture scrolls by twice the speed per second, so the tread rolls at a
            // pace tied to speed.
            r.material.mainTextureOffset -= new Vector2(0, Time.deltaTime * GetComponent<Rigidbody>().velocity.magnitude * 2);
        }
        
        float fDriveForce = 0.0f;
        float fSteerForce = 0.0f;
        Quaternion newRotation = transform.rotation;
        // The glow snaps back onto the car each frame and moves to the pointer's ground point only
        // while a pointer drives, so releasing returns it to the car.
        carGlow.localPosition = Vector3.zero;
        // Outside InGame and Tutorial the car gets a fixed drag of 5 and no force, so it slows to
        // a stop and input is ignored.
        if(mainController.toyRaceView.GetState() != GameBaseView.State.InGame && mainController.toyRaceView.GetState() != GameBaseView.State.Tutorial) {
        
            GetComponent<Rigidbody>().drag = 5;
            carGlow.gameObject.SetActive(false);
            return;
            
        } else {
        
            carGlow.gameObject.SetActive(true);
        }
        
        // get drive and steer instructions
        if(mainController.toyRaceView.GetState() == GameBaseView.State.Tutorial) {
        
            float fTutorialGlobalTime = mainController.toyRaceView.tutorialView.GetAnimationTime();
        
            // Animation seconds are multiplied by 30 to compare with the two int fields; with 45
            // and 120, the finger drives from 1.5 s up to 4 s.
            if(fTutorialGlobalTime * 30 >= tutorialFingerTouchAnimationTime && fTutorialGlobalTime * 30 < tutorialFingerReleaseAnimationTime) {
            
                Vector3 direction = new Vector3(tutorialFingerNode.position.x, 0f, tutorialFingerNode.position.z) - new Vector3(transform.position.x, 0f, transform.position.z);
                newRotation = Quaternion.LookRotation(direction.normalized);
                // Scripted force is gentler than player force: 1000 at the car, rising to 2000
                // from a distance of 10 on, since Lerp clamps its factor.
                fDriveForce = Mathf.Lerp(1000, 2000, direction.magnitude / 10);
                carGlow.position = new Vector3(tutorialFingerNode.position.x, 0f, tutorialFingerNode.position.z);
                
            } else {
            
                fDriveForce = 0;
            }
            
        } else if(Application.isEditor == true) {
            
            // In the editor, holding the left mouse button stands in for a touch and needs no
            // claim on the car.
            Ray mouseRay = mainController.toyRaceView.mainCamera.ScreenPointToRay(Input.mousePosition);
            if(Input.GetMouseButton(0) == true) {
                
                RaycastHit hit;
                // The mask selects layer 12 alone, so the pointer point comes only from colliders
                // on that layer.
                int layers = (1 << 12);
                if(Physics.Raycast(mouseRay, out hit, float.MaxValue, layers) == true) {
                    
                    Vector3 direction = new Vector3(hit.point.x, 0f, hit.point.z) - new Vector3(transform.position.x, 0f, transform.position.z);
                    newRotation = Quaternion.LookRotation(direction.normalized);
                    carGlow.position = new Vector3(hit.point.x, 0f, hit.point.z);
                    
                    // Force grows with the flat distance to the pointer: 5 units away gives
                    // Lerp(1000, 6000, 0.5) = 3500, and 10 or more gives 6000.
                    fDriveForce = Mathf.Lerp(1000, 6000, direction.magnitude / 10);
                }
                
            } else {
                
                fDriveForce = 0;
            }
            
        } else {
        
            // check if touch on car  
            if(touchID == -1) {
                // A free car takes the first active touch not held by the other car, but only if
                // its ray meets this car's glow bounds. If the other car already holds a touch,
                // any such finger is taken wherever it lands.
                for(int i = 0; i < Input.touchCount; i++) {
                    if(Input.touches[i].fingerId != otherCar.GetTouchID()) {       // touch can't be in other car
                    
                        if(Input.touches[i].phase == TouchPhase.Began || Input.touches[i].phase == TouchPhase.Moved || Input.touches[i].phase == TouchPhase.Stationary) {
                            
                            Ray touchRay = mainController.toyRaceView.mainCamera.ScreenPointToRay(Input.touches[i].position);
                            if(carGlow.GetComponent<Collider>().bounds.IntersectRay(touchRay) == true || otherCar.GetTouchID() != -1) {
                                
                                touchID = Input.touches[i].fingerId;
                                break;
                            }
                        }
                    }
                }
            } 
            // Fingers are tracked by id because a touch's index in Input.touches can change
            // between frames; a lifted finger no longer appears, and the claim is dropped.
            if(touchID != -1 && GetTouchIndex(touchID) == -1) {         // untrack touch
            
                touchID = -1;
            }
    
            // get drive and steer instructions
            if(touchID != -1) {
                
                // convert current screen position to world position with raycast
                int touchIndex = GetTouchIndex(touchID);
                Ray touchRay = mainController.toyRaceView.mainCamera.ScreenPointToRay(Input.touches[touchIndex].position);
                
                // An Ended or Canceled phase stops the force and frees the finger for either car.
                if(Input.touches[touchIndex].phase == TouchPhase.Began || Input.touches[touchIndex].phase == TouchPhase.Moved || Input.touches[touchIndex].phase == TouchPhase.Stationary) {
                    
                    RaycastHit hit;
                    int layers = (1 << 12);
                    if(Physics.Raycast(touchRay, out hit, float.MaxValue, layers) == true) {
                        
                        Vector3 direction = new Vector3(hit.point.x, 0f, hit.point.z) - new Vector3(transform.position.x, 0f, transform.position.z);
                        newRotation = Quaternion.LookRotation(direction.normalized);
                        carGlow.position = new Vector3(hit.point.x, 0f, hit.point.z);
                        
                        fDriveForce = Mathf.Lerp(1000, 6000, direction.magnitude / 10);
                    }
                    
                } else {
                    
                    fDriveForce = 0;
                    touchID = -1;
                }
    
            }
        }
        
        // The active texture shows only while a device touch is held, since the tutorial and mouse
        // paths leave touchID at -1.
        carGlow.GetComponentInChildren<Renderer>().material.mainTexture = touchID != -1 ? carGlowTexture : carGlowInactiveTexture;
        
        // turn wheels
        wheels[0].transform.localRotation = Quaternion.Lerp(wheels[0].transform.localRotation, Quaternion.Euler(0, 0, -30 * fSteerForce), Time.deltaTime * 10);
        wheels[1].transform.localRotation = Quaternion.Lerp(wheels[1].transform.localRotation, Quaternion.Euler(0, 0, -30 * fSteerForce), Time.deltaTime * 10);
        wheels[2].transform.localRotation = Quaternion.Lerp(wheels[2].transform.localRotation, Quaternion.Euler(0, 0, 30 * fSteerForce), Time.deltaTime * 10);
        wheels[3].transform.localRotation = Quaternion.Lerp(wheels[3].transform.localRotation, Quaternion.Euler(0, 0, 30 * fSteerForce), Time.deltaTime * 10);
        
        // rotate alignment of car and accelerate and turn
        GetComponent<Rigidbody>().drag = (4 - GetNumberOfWheelsOnRoad()) * 1f + 2.5f + Mathf.Abs(fSteerForce) * 0.25f + 0.15f * Quaternion.Angle(transform.rotation, newRotation); // is faster braked if few wheels are on road
        // ForceMode.Acceleration ignores mass, and the force is scaled by deltaTime; with
        // fDriveForce at 0 only drag acts.
        GetComponent<Rigidbody>().AddForce(transform.forward * fDriveForce * Time.deltaTime, ForceMode.Acceleration);
        // Without input newRotation equals the current rotation, so the car keeps its heading.
        transform.rotation = Quaternion.Lerp(transform.rotation, newRotation, Time.deltaTime * 10);
	}
	
    void LateUpdate() {
    
        if(SharedFunctions.IsIPAD()) {
        
            // On iPad the glow is drawn at 70 percent size, reapplied every frame.
            carGlow.localScale = Vector3.one * 0.7f;
        }
    }
    
    private int GetNumberOfWheelsOnRoad() {
    
        int number = 0;
        foreach(Transform wheel in wheelColliders) {
        
            Ray ray = new Ray(wheel.position, new Vector3(0, -1, 0));
            // Counts wheels whose straight-down ray hits any collider on layer 11 at any distance,
            // so the result is 0 to 4.
            int layers = (1 << 11);
            if(Physics.Raycast(ray, float.MaxValue, layers) == true) {
                
                number++;
            }
        }
        
        return number;
    }
    
    private int GetTouchIndex(int iTouchID) {
    
        for(var i = 0; i < Input.touchCount; i++) {
            if(Input.touches[i].fingerId == iTouchID) {
            
                return i;
            }
        }
        
        // Returns -1 once the finger is no longer among the current touches.
        return -1;
    }

    private void OnCollisionEnter(Collision collision) {
        
        if(collision.collider.tag == "Car") {
        
            // Car hits play sound sources kept on the race view and shared by both cars, while
            // cube and wall hits use this car's own arrays.
            AudioSource[] carSoundAudioSource = mainController.toyRaceView.carBounceSoundSource;
            int iRandom = Random.Range(0, carSoundAudioSource.Length);
            // Volume is impulse over 75 for cars and walls and over 50 for cubes: an impulse of 30
            // gives 0.4 against a wall or 0.6 against a cube.
            carSoundAudioSource[iRandom].volume = collision.impulse.magnitude / 75f;
            carSoundAudioSource[iRandom].Play();
        
        } else if(collision.collider.tag == "Cube") {
            
            int iRandom = Random.Range(0, cubeBounceAudioSource.Length);
            cubeBounceAudioSource[iRandom].volume = collision.impulse.magnitude / 50f;
            cubeBounceAudioSource[iRandom].Play();
            
        } else if(collision.collider.tag != "Ground") {
            
            int iRandom = Random.Range(0, wallBounceAudioSource.Length);
            wallBounceAudioSource[iRandom].volume = collision.impulse.magnitude / 75f;
            wallBounceAudioSource[iRandom].Play();
        }
    }
}
