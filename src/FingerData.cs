/*
 * Tracks one touch finger: its latest world hit position, the object under it, and an optional
 * attached object that follows it on x and z. SetPosition queues each previous position with a
 * timestamp. Update moves the attached object and drops samples older than the window. Release
 * turns the movement over that window into an impulse on the attached rigidbody and then clears
 * the finger.
 */
using UnityEngine;
using System.Collections;

public class FingerData {
	
	private class PositionData {
		public PositionData (Vector3 iPosition) {
			position = iPosition;
			time = Time.time;
		}
		
		public Vector3	position;
		public float		time;
	};
	
	public int 					fingerID = -1;
	public TouchPhase 		touchPhase;

	public GameObject 		hits = null;	
	public GameObject 		attachedGO = null;

	Vector3 					position;
	
	Queue 						positionData = null;
	/// <summary>
	/// Length of the velocity sampling window, in seconds.
	/// </summary>
	float 						kMaxPositionIterpolationTime = 0.1f;  

	public void 			Attach (GameObject iAttachedGO) {
		attachedGO = iAttachedGO;
	}
	
	public void 	Release (float iMaxForce = Mathf.Infinity) {
		if (attachedGO != null) {
			// The velocity is in world units per second on the x/z plane, with y always 0. For
			// example, 0.5 units of x movement over 0.1 seconds gives an x force of 5.
			Vector3 force = new Vector3(FingerMovementForce().x, 0.0f, FingerMovementForce().y);
			if (force.magnitude > iMaxForce) {
				force = force.normalized * iMaxForce;
			}
			// Existing motion is cleared first, so the throw depends only on the finger's
			// movement.
			attachedGO.GetComponent<Rigidbody>().velocity = Vector3.zero;
			attachedGO.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
			attachedGO.GetComponent<Rigidbody>().AddForce(force, ForceMode.Impulse);
			attachedGO = null;
		}
		
		hits = null;
		fingerID = -1;

		if (positionData != null) {
			positionData.Clear();
		}
	}
	
	public void Update () {
		if (attachedGO != null)
			attachedGO.transform.position = new Vector3(position.x, attachedGO.transform.position.y, position.z);
		
		if (positionData != null) {
			if(positionData.Count > 1) {
				// At least one sample is always kept, so FingerMovementForce still has an anchor.
				while(Time.time - ((PositionData)positionData.Peek()).time > kMaxPositionIterpolationTime && positionData.Count > 1) {
					positionData.Dequeue();
				} 
			}
		} 		
	}

	public Vector2 		FingerMovementForce () {
		if (positionData != null && positionData.Count > 0) {
			PositionData positionAnchor = (PositionData)(positionData.Peek());
			Vector2 distance = new Vector2(position.x, position.z) - new Vector2(positionAnchor.position.x, positionAnchor.position.z);
			// Divides the displacement since the oldest kept sample by the time elapsed since that
			// sample.
			return distance / (Time.time - positionAnchor.time);
		} 
		else {
			return Vector2.zero;
		}
	}
	
	public void 			OnTouchBegan () {
		if (positionData != null) {
			positionData.Clear();
		}
	}
	
	public void 			SetPosition (Vector3 iNewPosition) {
		if (positionData == null)
			positionData = new Queue();
		
		// The old position is queued rather than the new one, so the queue holds where the finger
		// has been.
		positionData.Enqueue(new PositionData(position));
		position = iNewPosition;
	}
	
	public Vector3 		GetPosition () {
		return position;
	}
}
