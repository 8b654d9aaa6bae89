/*
 * Runs a trace-the-path minigame. Init builds the start, end and drag objects under a prefixed
 * root. Each frame, a single tracked touch turns the ray hit on the path mesh into
 * progressNormalized. That value drives the path texture offset, the eye animation, the sounds and
 * the state that BoilerStart, BoilerDrag and BoilerEnd poll. A touch that leaves the start, path
 * and end resets progress, and counts a failure only if it had gone far enough.
 */
using UnityEngine;

public class Boiler : MonoBehaviour 
{
	public Camera mainCamera;
	public Texture2D idleEffectTexture;
	public GameObject dragPrefab;
	public Texture2D dragEffectTexture;
    public AudioSource dragLostSoundSource;
    public AudioSource dragCompleteSoundSource;
    public AudioSource dragStartSoundSource;
    public AudioSource dragSoundSource;
    public AudioSource dragCompleteIdleSoundSource;
    public GameObject pathStartPrefab;
	public GameObject pathEndPrefab;
	public Texture2D trailEffectTexture;
	public Texture2D eyeTexture;

    private PritaVanView pritaVanView;
    public GameObject root;
	private GameObject path;
	private GameObject pathStart;
	private GameObject pathEnd;
	private GameObject drag;

	private Transform dragPositionDummy;

	/// <summary>
	/// Progress along the path, from 0 to 1. It is 1 only after the end marker is touched.
	/// </summary>
	private float progressNormalized;

	private int numFailures;

	private string prefix;
    /// <summary>
    /// Holds the id of the touch being tracked, or -1 when no finger drags; IsActive is just this
    /// value not being -1.
    /// </summary>
    private int fingerID = -1;

	private bool isTutorialEnabled;

	void Start()
	{
        pritaVanView = ((GameObject.FindObjectOfType(typeof(MainController)) as MainController).pritaVanView);
	}

	/// <summary>
	/// Clears any previous root first. The child lookups need the root to contain prefix+"Start",
	/// "Finish", "Eye", "Path" or "PathIPAD", and an animation clip named prefix+"Eye".
	/// </summary>
	public void Init(GameObject iRoot, string iPrefix)
	{
		Destroy();

		root = iRoot;
		prefix = iPrefix;

		//instantiate game object
		pathStart = SharedFunctions.AttachPrefab(iRoot.transform.Find(iPrefix + "Start"), pathStartPrefab);
		pathEnd = SharedFunctions.AttachPrefab(iRoot.transform.Find(iPrefix + "Finish"), pathEndPrefab);

		//init start
		pathStart.GetComponent<BoilerStart>().Init(this, idleEffectTexture, eyeTexture);

		//init end
		pathEnd.GetComponent<BoilerEnd>().Init(this);

		//get dummy that holds drag position and path
		dragPositionDummy = iRoot.transform.Find(iPrefix + "Eye");
		path = iRoot.transform.Find(SharedFunctions.IsIPAD() ? iPrefix + "PathIPAD" : iPrefix + "Path").gameObject;
		// Raycasts below read textureCoord, which Unity fills only for hits on a MeshCollider.
		path.gameObject.AddComponent<MeshCollider>();

		//attach eye dummy to animation
		iRoot.GetComponent<Animation>()[iPrefix + "Eye"].AddMixingTransform(dragPositionDummy);
		// The eye clip, restricted to the eye dummy, is blended in at full weight with no fade, so
		// LateUpdate can scrub it by normalizedTime.
		iRoot.GetComponent<Animation>().Blend(iPrefix + "Eye", 1, 0);

		//instantiate and init drag
		drag = SharedFunctions.AttachPrefab(iRoot.transform, dragPrefab);
		drag.GetComponent<BoilerDrag>().Init(this, dragEffectTexture, trailEffectTexture, eyeTexture);
		// The drag follows the dummy only in x and z and keeps its own height.
		drag.transform.position = new Vector3(dragPositionDummy.position.x, drag.transform.position.y, dragPositionDummy.position.z);

		//init parameters
        fingerID = -1;
		progressNormalized = 0;
		numFailures = 0;
	}

    /// <summary>
    /// A touch is claimed only if it begins on the start marker while no other finger is tracked;
    /// later touches are ignored until it is lost.
    /// </summary>
    private void ProcessFingerTouch(Camera iMainCamera)
    {
        for (int i = 0; i < InputTouchWrapper.GetTouchCount(); i++)
        {
            TouchPhase phase = InputTouchWrapper.GetPhase(i);
            Ray ray = iMainCamera.ScreenPointToRay((Vector3)InputTouchWrapper.GetPosition(i));

            if (phase == TouchPhase.Began && fingerID == -1)
            {
                if (pathStart.GetComponent<Collider>().bounds.IntersectRay(ray))
                {
                    fingerID = InputTouchWrapper.GetFingerID(i);
                    if (!dragStartSoundSource.isPlaying)
                    {
                        dragStartSoundSource.Play();
                    }
                }
            }

            // OnFingerLost resets fingerID to -1, so an ended touch no longer matches the move
            // check that follows.
            if (InputTouchWrapper.GetFingerID(i) == fingerID)
            {
                if (phase == TouchPhase.Ended || phase == TouchPhase.Canceled)
                {
                    OnFingerLost();
                }
            }
            if (InputTouchWrapper.GetFingerID(i) == fingerID)
            {
                if (phase == TouchPhase.Moved || phase == TouchPhase.Stationary)
                {
                    RaycastHit hitInfo;
                    // The finger is lost only when the ray misses all three: the start bounds, the
                    // path mesh and the end bounds.
                    if (!pathStart.GetComponent<Collider>().bounds.IntersectRay(ray) && !
                          path.GetComponent<Collider>().Raycast(ray, out hitInfo, Mathf.Infinity))
                    {
                        if (!pathEnd.GetComponent<Collider>().bounds.IntersectRay(ray))
                        {
                            OnFingerLost();
                        }
                    }

                    if (path.GetComponent<Collider>().Raycast(ray, out hitInfo, Mathf.Infinity))
                    {
                        // Progress is the v texture coordinate of the hit, so it can also go back
                        // down when the finger moves back.
                        progressNormalized = hitInfo.textureCoord.y;
                    }

                    // The end marker completes the path only after 0.75 of it is covered. For
                    // example, at 0.8 over the end, progress snaps to 1; at 0.5 it stays 0.5.
                    if (pathEnd.GetComponent<Collider>().bounds.IntersectRay(ray) && progressNormalized >= 0.75f)
                    {
                        progressNormalized = 1;
                    }
                }
            }
        }
    }

    /// <summary>
    /// wasReached is sampled before input is processed, so the complete sound plays once, on the
    /// frame progress first crosses 0.95.
    /// </summary>
    public void Update()
	{
		if (root == null)
		{
			return;
		}

		bool wasReached = IsEndReached();
		
		if (!isTutorialEnabled)
		{
			ProcessFingerTouch(mainCamera);
		}

		//play hit sound
		if (IsEndReached() && (wasReached != IsEndReached()))
		{
            dragCompleteSoundSource.Play();
		}

		// When idle, the texture v offset eases back toward 0 at a rate of deltaTime*6; while
		// dragging it is set to -0.5 times progress, for example -0.3 at 0.6.
		if (fingerID == -1)
		{
			path.GetComponent<Renderer>().material.mainTextureOffset = new Vector2(path.GetComponent<Renderer>().material.mainTextureOffset.x, Mathf.Lerp(path.GetComponent<Renderer>().material.mainTextureOffset.y, 0, Time.deltaTime * 6));
		}
		else
		{
			path.GetComponent<Renderer>().material.mainTextureOffset = new Vector2(path.GetComponent<Renderer>().material.mainTextureOffset.x, progressNormalized * -0.5f);
		}

		// The drag loop sounds only while a finger is active and the path is unfinished; the
		// idle-complete loop replaces it once finished.
		if (IsActive() && !IsFinished())
		{
			if (!dragSoundSource.isPlaying)
			{
				dragSoundSource.Play();
			}
		}
		else
		{
            dragSoundSource.Stop();
		}
		
		if (IsFinished())
		{
			if (!dragCompleteIdleSoundSource.isPlaying)
			{
				dragCompleteIdleSoundSource.Play();
			}
		}
		else
		{
			dragCompleteIdleSoundSource.Stop();
		}
	}

	/// <summary>
	/// Runs after Update, so the eye animation is scrubbed to this frame's progress and sampled
	/// before the drag copies the dummy position.
	/// </summary>
	void LateUpdate()
	{
		if (root == null)
		{
			return;
		}

		//move finger geometry
		root.GetComponent<Animation>()[prefix + "Eye"].normalizedTime = progressNormalized;
		root.GetComponent<Animation>().Sample();

		drag.transform.position=new Vector3(dragPositionDummy.position.x,drag.transform.position.y,dragPositionDummy.position.z);

	}

	/// <summary>
	/// With no root, the boiler reports finished.
	/// </summary>
	public bool IsFinished()
	{
		if (root == null)
		{
			return true;
		}

		return (progressNormalized >= 1);
	}

	public bool IsEndReached()
	{
		return (progressNormalized >= 0.95f);
	}

	public int GetNumFailures()
	{
		return numFailures;
	}
	
	/// <summary>
	/// Only clears root; Update and LateUpdate then return early.
	/// </summary>
	public void Destroy()
	{
		if (root != null)
		{
			root = null;
		}
	}
	
	/// <summary>
	/// Progress below 0.1 counts as no real attempt, so only later losses call OnFailure and add to
	/// numFailures.
	/// </summary>
	private void OnFingerLost()
	{
		if (progressNormalized >= 0.1f)
		{
			pritaVanView.OnFailure();
			++numFailures;
		}

		fingerID = -1;
		progressNormalized = 0.0f;
		path.GetComponent<Renderer>().material.SetFloat("_BlendValue", 0.0f);
        dragLostSoundSource.Play();
	}

	public bool IsActive()
	{
		return !(fingerID == -1);
	}

	public void SetTutorialEnabled(bool iValue)
	{
		isTutorialEnabled = iValue;
	}

	public void Tutorial_SetProgressNormalized(float iProgress)
	{
		//start wand drag animation
		progressNormalized = iProgress;
	}

	/// <summary>
	/// Touch input is skipped while the tutorial is enabled; any id other than -1 makes IsActive
	/// true.
	/// </summary>
	public void Tutorial_OnDragStart()
	{
		fingerID = 1;	//reset active state of wand
	    //start sounds
        dragStartSoundSource.Play();
	}
	
	/// <summary>
	/// Marks the drag active, then runs the normal loss path; a failure is counted if the tutorial
	/// progress reached 0.1.
	/// </summary>
	public void Tutorial_OnDragEnd()
	{
		fingerID = 1;	//reset active state of wand
		OnFingerLost();
	}
}
