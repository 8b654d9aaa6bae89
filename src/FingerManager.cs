/*
 * Reads touches each frame through InputTouchWrapper and casts a ray from mainCamera for each
 * active touch. The hit point and hit object go into the FingerData slot indexed by finger ID, and
 * every slot is then updated. A touch that ends or is canceled releases its finger with the
 * configured force cap. lastTouchTime counts the seconds since any touch last began, moved or
 * stayed stationary.
 */
using UnityEngine;

public class FingerManager : MonoBehaviour {
	
	public const int				kMaxFingers = 5;
	
	[HideInInspector]
	public FingerData[]			fingersData;
	public Camera					mainCamera = null;
	
	private float					lastTouchTime = 0.0f;
	private float					maxReleaseForce = Mathf.Infinity;

	void Awake () {
		fingersData = new FingerData[kMaxFingers];
		for (int i = 0; i < fingersData.Length; i++) {
			fingersData[i] = new FingerData();
		}
	}

	public void Update () {
		ProcessFingerTouch();
		
		for (int i = 0; i < fingersData.Length; i++) {
			if (fingersData[i] != null)
				fingersData[i].Update();
		}
	}
	
	void ProcessFingerTouch () {
		lastTouchTime += Time.deltaTime;

		for (int i = 0; i < InputTouchWrapper.GetTouchCount(); i++) {
			int id = InputTouchWrapper.GetFingerID(i);
			
			// Finger IDs outside 0 to kMaxFingers-1 have no slot and are ignored.
			if (id < 0 || id >= fingersData.Length)
				continue;
			
			fingersData[id].touchPhase = InputTouchWrapper.GetPhase(i);
			// Cleared every frame, so hits holds an object only while this frame's ray hits
			// something.
			fingersData[id].hits = null;
			
			if(fingersData[id].touchPhase == TouchPhase.Ended || fingersData[id].touchPhase == TouchPhase.Canceled) {
				if (fingersData[id] != null) {
					fingersData[id].Release(maxReleaseForce);
				}
			}

			if(fingersData[id].touchPhase == TouchPhase.Began || fingersData[id].touchPhase == TouchPhase.Moved || fingersData[id].touchPhase == TouchPhase.Stationary) {
				lastTouchTime = 0.0f;

				Ray ray = mainCamera.ScreenPointToRay(InputTouchWrapper.GetPosition(i));
				RaycastHit raycastHit = new RaycastHit();
				bool isRaycasting = Physics.Raycast(ray, out raycastHit);

				if (isRaycasting) {
					fingersData[id].SetPosition(raycastHit.point);
					fingersData[id].hits = raycastHit.collider.gameObject;
					fingersData[id].fingerID = id;
					
					if (fingersData[id].touchPhase == TouchPhase.Began) {
						// Runs after SetPosition, so the clear also drops the stale position just
						// queued, and velocity sampling starts from the touch point.
						fingersData[id].OnTouchBegan();
					}
				}
			}
		}
	}
	
	public float 	LastTouchTime () {
		return lastTouchTime;
	}
	
	public void 	SetMaxReleaseForce (float iMaxReleaseForce) {
		maxReleaseForce = iMaxReleaseForce;
	}

	public void 	ReleaseAll () {
		if (fingersData != null) {
			for (int i = 0; i < fingersData.Length; i++) {
				if (fingersData[i] != null)
					fingersData[i].Release(0.0f);
			}
		}
	}
}
