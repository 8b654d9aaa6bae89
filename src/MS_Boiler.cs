/*
 * Tracks one finger dragging an eye along a path mesh, from a start marker to a finish marker, as
 * a progress value from 0 to 1. Init binds to children of a path object named with a prefix, and
 * attaches start, finish and drag helpers that poll IsActive, IsEndReached and IsFinished each
 * frame. Update reads touches unless tutorial mode is on, in which case the Tutorial_ methods set
 * the state. LateUpdate samples the Eye animation at that progress and moves the drag object onto
 * it. Releasing or leaving the path after 10% progress reports a failure to the view found in
 * Start, so Start and Init must run before input arrives.
 */
using UnityEngine;

public class MS_Boiler : MonoBehaviour
{
	/// <summary>
	/// Looked up in Start from the object tagged MainController; OnFingerLost calls OnFailure on
	/// it.
	/// </summary>
	PritaVanView pritaVanView;	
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
	
	public GameObject root;
	
	GameObject path;	
	GameObject pathStart;	
	GameObject pathEnd;	
	GameObject drag;
	
	/// <summary>
	/// -1 means no finger is holding the eye; any other value is the tracked touch's ID, and the
	/// tutorial uses 1 to mark a drag without a touch.
	/// </summary>
	int fingerID =  -1;	
	
	/// <summary>
	/// Child transform moved by the Eye clip; the drag object copies its x and z each LateUpdate.
	/// </summary>
	Transform dragPositionDummy;
	/// <summary>
	/// Position along the path, taken from the V texture coordinate of the path hit; 0.95 counts as
	/// end reached and 1 as finished.
	/// </summary>
	float progressNormalized;
	

	int numFailures;
	string prefix;

	
	bool isTutorialEnabled;
	
	void Start()
	{
		pritaVanView = GameObject.FindGameObjectWithTag("MainController").GetComponent<MainController>().pritaVanView;
	}
	
	public void Init(GameObject iRoot, string iPrefix)
	{
		// Destroy only clears root, so calling Init again simply rebinds every reference to the
		// new path object.
		Destroy();
		
		root = iRoot;
		prefix = iPrefix;
		
		pathStart = SharedFunctions.AttachPrefab(iRoot.transform.Find(iPrefix + "Start"), pathStartPrefab);
		pathStart.GetComponent<MS_BoilerStart>().Init(this, idleEffectTexture, eyeTexture);

		pathEnd = SharedFunctions.AttachPrefab(iRoot.transform.Find(iPrefix + "Finish"), pathEndPrefab);
		pathEnd.GetComponent<MS_BoilerEnd>().Init(this);
		
		dragPositionDummy = iRoot.transform.Find(iPrefix + "Eye");		
		// A MeshCollider is added because RaycastHit.textureCoord is only filled for mesh
		// colliders, and progress is read from it.
		path = iRoot.transform.Find(SharedFunctions.IsIPAD() ? iPrefix + "PathIPAD" : iPrefix + "Path").gameObject;
		path.gameObject.AddComponent<MeshCollider>();

		// The mixing transform limits the Eye clip to the dummy, and a blend to weight 1 over 0 s
		// enables it at once; LateUpdate then drives its time by hand.
		root.GetComponent<Animation>()[iPrefix + "Eye"].AddMixingTransform(dragPositionDummy);
		root.GetComponent<Animation>().Blend(iPrefix + "Eye", 1.0f, 0.0f);

		drag = SharedFunctions.AttachPrefab(iRoot.transform, dragPrefab);
		drag.GetComponent<MS_BoilerDrag>().Init(this, dragEffectTexture, trailEffectTexture, eyeTexture);	
		// Only x and z follow the dummy; the drag object keeps its own height.
		drag.transform.position = new Vector3(dragPositionDummy.position.x, drag.transform.position.y, dragPositionDummy.position.z);	

		fingerID = -1;
		progressNormalized = 0;
		numFailures = 0;		
	}
	

	void ProcessFingerTouch(Camera iMainCamera)
	{		
		for(int i = 0; i < InputTouchWrapper.GetTouchCount(); i ++)
		{
			TouchPhase touchPhase = InputTouchWrapper.GetPhase(i);	
			Ray ray = iMainCamera.ScreenPointToRay(InputTouchWrapper.GetPosition(i));
			RaycastHit raycast;
			
			// Only a touch that begins inside the start collider's bounds, while no finger is
			// held, is captured, so one finger drives the eye at a time.
			if(touchPhase == TouchPhase.Began && fingerID == -1)
			{
				if(pathStart.GetComponent<Collider>().bounds.IntersectRay(ray))
				{
					fingerID = InputTouchWrapper.GetFingerID(i);
					if(!dragStartSoundSource.isPlaying)
						dragStartSoundSource.Play();
				}					
			}

			// After OnFingerLost fingerID is -1, so the movement block below is skipped for this
			// touch.
			if(InputTouchWrapper.GetFingerID(i) == fingerID)
			{
				if(touchPhase == TouchPhase.Ended || touchPhase == TouchPhase.Canceled)
					OnFingerLost();
			}

			if(InputTouchWrapper.GetFingerID(i) == fingerID)
			{
				if(touchPhase == TouchPhase.Moved || touchPhase == TouchPhase.Stationary)
				{
					// The finger is lost only when the ray misses the start bounds, the path mesh
					// and the finish bounds together, so resting on either marker is allowed.
					if(!pathStart.GetComponent<Collider>().bounds.IntersectRay(ray) && !path.GetComponent<Collider>().Raycast(ray, out raycast, Mathf.Infinity))			
						if(!pathEnd.GetComponent<Collider>().bounds.IntersectRay(ray))
							OnFingerLost();
							
					// Progress becomes the hit's V coordinate, e.g. a hit at V 0.4 sets 0.4.
					if(path.GetComponent<Collider>().Raycast(ray, out raycast, Mathf.Infinity))				
						progressNormalized = raycast.textureCoord.y;

					// Finishing needs at least 0.75 progress: touching the finish at 0.8 sets 1,
					// at 0.5 it stays 0.5.
					if(pathEnd.GetComponent<Collider>().bounds.IntersectRay(ray) && progressNormalized >= .75f)
						progressNormalized = 1;
				}
			}	
		}
	}

	
	public void Update()
	{
		if(root == null)
			return;

		// Sampled before input is processed, so the check below plays the complete sound only on
		// the frame progress first crosses 0.95.
		bool endReached = IsEndReached ();

		if(!isTutorialEnabled)
			ProcessFingerTouch(mainCamera);
		
		if(IsEndReached () && endReached != IsEndReached ())
			dragCompleteSoundSource.Play();

		// With no finger the V offset eases back to 0 at rate 6 per second; while dragging it is
		// -0.5 × progress, e.g. 0.6 gives -0.3.
		if(fingerID == -1)
			path.GetComponent<Renderer>().material.mainTextureOffset = new Vector2(path.GetComponent<Renderer>().material.mainTextureOffset.x, Mathf.Lerp(path.GetComponent<Renderer>().material.mainTextureOffset.y, 0, Time.deltaTime*6));
		else
			path.GetComponent<Renderer>().material.mainTextureOffset = new Vector2(path.GetComponent<Renderer>().material.mainTextureOffset.x, progressNormalized * -.5f);
		
		if(IsActive() && !IsFinished())
		{
			if(!dragSoundSource.isPlaying)
				dragSoundSource.Play();
		}
		else
		{
			dragSoundSource.Stop();
		}
		
		if(IsFinished())
		{
			if(!dragCompleteIdleSoundSource.isPlaying)
				dragCompleteIdleSoundSource.Play();
		}
		else
		{
			dragCompleteIdleSoundSource.Stop();
		}
	}

	void LateUpdate()
	{
		if(root == null)
			return;

		// Done in LateUpdate so the eye pose and drag position use the progress set by this
		// frame's Update.
		root.GetComponent<Animation>()[prefix + "Eye"].normalizedTime = progressNormalized;
		root.GetComponent<Animation>().Sample();

		drag.transform.position = new Vector3(dragPositionDummy.position.x, drag.transform.position.y, dragPositionDummy.position.z);
	}	
	
	public bool IsFinished()
	{
		// With no path bound the boiler counts as finished.
		if(root == null)	
			return true;

		return progressNormalized >= 1;
	}
	
	public bool IsEndReached()
	{
		return progressNormalized >= .95f;
	}
	
	public int GetNumFailures()
	{
		return numFailures;
	}
	
	/// <summary>
	/// Only drops root; Update and LateUpdate then return early and IsFinished returns true.
	/// </summary>
	public void Destroy()
	{
		if(root != null)
		{	
			root = null;
		}
	}
	
	void OnFingerLost()
	{
		// Slips before 10% progress reset quietly; later ones cost the view's multiplier and count
		// as a failure.
		if(progressNormalized >= .1f)
		{
			pritaVanView.OnFailure();
			numFailures ++;
		}
		
		fingerID = -1;
		progressNormalized = 0;		
		path.GetComponent<Renderer>().material.SetFloat("_BlendValue", 0);

		dragLostSoundSource.Play();
	}
	
	public bool IsActive()
	{
		return !(fingerID == - 1);
	}	
	
	public void SetTutorialEnabled(bool iValue)
	{
		isTutorialEnabled = iValue;	
	}
	
	public void Tutorial_SetProgressNormalized(float iProgress)
	{
		progressNormalized = iProgress;
	}
	
	/// <summary>
	/// Marks the boiler active with no touch; Tutorial_SetProgressNormalized then moves the eye.
	/// </summary>
	public void Tutorial_OnDragStart()
	{
		fingerID = 1;
		dragStartSoundSource.Play();
	}
	
	public void Tutorial_OnDragEnd()
	{
		// The ID is set first so OnFingerLost runs as if a drag were held, then clears it and
		// counts a failure if progress is at least 0.1.
		fingerID = 1;		
		OnFingerLost();
	}
	
}
