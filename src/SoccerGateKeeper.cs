/// <summary>
/// Moves a goalkeeper sideways toward the nearest loose ball. Start creates the keeper mesh as a
/// child at the origin with unit scale. Each frame the keeper eases toward a target that uses the x
/// of the ball closest along z, clamped to a small range, while keeping its own y and z.
/// </summary>
public class SoccerGateKeeper : UnityEngine.MonoBehaviour
{
	const float kMovementOffset = 0.4f;
	const float kMovementSpeed = 0.75f;

	public UnityEngine.GameObject meshPrefab;
	UnityEngine.GameObject mesh;
	// Use this for initialization
	void Start ()
	{
		mesh = UnityEngine.Object.Instantiate(meshPrefab) as UnityEngine.GameObject;
		mesh.transform.parent = transform;
		mesh.transform.localPosition = UnityEngine.Vector3.zero;
		mesh.transform.localScale = UnityEngine.Vector3.one;
	}
	
	// Update is called once per frame
	void Update ()
	{
		UpdateMovement();
	}

	void UpdateMovement()
	{
		// Lerp covers a fraction of the remaining gap each frame; at 60 frames per second, about
		// 1.25%, so the keeper eases in rather than snapping.
		transform.position = UnityEngine.Vector3.Lerp(transform.position, GetTargetPosition(), UnityEngine.Time.deltaTime * kMovementSpeed);
	}

	UnityEngine.Vector3 GetTargetPosition()
	{
		float minLength = UnityEngine.Mathf.Infinity;
		int objIndex = -1;
		UnityEngine.GameObject[] soccerBalls = UnityEngine.GameObject.FindGameObjectsWithTag("SoccerBall");
		if (soccerBalls != null)
		{
			for (int i = 0; i < soccerBalls.Length; ++i)
			{
				// Balls that have a parent are skipped, so only unparented balls are tracked.
				if (soccerBalls[i].transform.parent == null)
				{
					float length = UnityEngine.Mathf.Abs(transform.position.z - soccerBalls[i].transform.position.z);
					if (length < minLength)
					{
						objIndex = i;
						minLength = length;
					}
				}
			}
		}
		
		float targetXPos = 0;
		if (objIndex != -1)
		{
			targetXPos = soccerBalls[objIndex].transform.position.x;
		}
		
		// With no loose ball the target is the centre, x 0; otherwise the ball's x is clamped, so
		// a ball at x 1.2 gives a target of 0.4.
		return new UnityEngine.Vector3(UnityEngine.Mathf.Clamp(targetXPos, -kMovementOffset, kMovementOffset), transform.position.y, transform.position.z);
	}	
}
