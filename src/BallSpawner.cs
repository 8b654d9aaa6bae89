/*
 * Spawns ball prefabs at spawn points over time. Each Update advances a local clock. Once the next
 * spawn time has passed and fewer than maxBalls unparented ball-tagged objects exist, it picks a
 * spawn point, favouring points far from existing balls and objects with avoidable tags. It then
 * picks a ball type by normalized chance, instantiates it and schedules the next spawn. Chances
 * are normalized in Start and again whenever SetLocalChance changes a weight. ClearBalls destroys
 * the unparented balls and restarts the clock.
 */
using UnityEngine;

public class BallSpawner : MonoBehaviour {
	
	[System.Serializable]
	public class BallInfo {
		public string			name = null;
		public GameObject 	prefab = null;
		public float 			chance = 0.0f;
		public float			localChance = 1.0f;
		public int 				maxBalls = -1;
		private float			normalizedChance;
		
		public float 	GetNormalizedChance() {
			return normalizedChance;
		}
		public void 	SetNormalizedChance(float iNormalizedChance) {
			normalizedChance = iNormalizedChance;
		}
	}	
	
	public string[]		avoidableTags = null;
	public BallInfo[]		ballInfo = null;
	public Transform[]  	ballSpawnPoint = null;
	public int				maxBalls = 100;
	
	public float 		initialBallAppearTime = 3.0f;
	public float		finalBallAppearTime = 3.0f;
	public float		initialToFinalTime = 0.0f;
	/// <summary>
	/// Grows with elapsed time until it reaches initialToFinalTime, and sets how far the spawn
	/// interval has moved from its initial value toward its final value.
	/// </summary>
	private float		currentInitialToFinalTime = 0.0f;
	public float		minBallAppearTime = 0.25f;	
	
	private float		nextSpawnTime = 0.0f;
	private float 		time = 0.0f;
	
	public bool			randomAppearTime = false;
	
	void Start () {
		NormalizeChances();
	}
	
	void Update () {
		time += Time.deltaTime;
		
		currentInitialToFinalTime = Mathf.Min(currentInitialToFinalTime + Time.deltaTime, initialToFinalTime);
		
		// Counts are taken by tag search every frame a spawn is due, and only objects without a
		// parent count.
		if (nextSpawnTime <= time && NumBalls() < maxBalls) {
			Transform spawnPoint = 	GetSpawnPoint();
			// nextSpawnTime is left unchanged here, so the spawner retries on the next frame.
			if (spawnPoint == null) return;
				
			float randomValue = Random.value;
			float chance = 1.0f;
			// Walks the cumulative odds downward from 1. With normalized chances 0.5 and 0.5, a
			// draw of 0.7 picks the first type and 0.3 picks the second. If the picked type is at
			// its cap, later types are tried instead, but never one whose chance is 0.
			for (int i = 0; i < ballInfo.Length; i++) {
				chance -= ballInfo[i].GetNormalizedChance();
				if (randomValue >= chance && ballInfo[i].GetNormalizedChance() > 0) {
					if (ballInfo[i].maxBalls == -1 || NumBalls(ballInfo[i].prefab.tag) < ballInfo[i].maxBalls) {
						Instantiate(ballInfo[i].prefab, spawnPoint.position, ballInfo[i].prefab.transform.rotation);
						break;
					}
				}
			}
			
			// next spawn time
			if (randomAppearTime) {
				nextSpawnTime = time + Random.Range(initialBallAppearTime, finalBallAppearTime);
			}
			else {
				// Example: initial 3, final 1, initialToFinalTime 10 and 5 seconds elapsed give a
				// lerp factor of 0.5, so the next ball comes 2 seconds later. With
				// initialToFinalTime 0, the final interval applies at once.
				nextSpawnTime = time + Mathf.Lerp(initialBallAppearTime, finalBallAppearTime, initialToFinalTime== 0.0f ? 1.0f : currentInitialToFinalTime / initialToFinalTime);
			}
		}
	}
	
	/// <summary>
	/// Counts per BallInfo entry, so if two entries share a tag, that tag's objects are counted
	/// once for each entry.
	/// </summary>
	int 	NumBalls () {
		int numBalls = 0;
		
		foreach (BallInfo ball in ballInfo) {
			foreach (GameObject item in GameObject.FindGameObjectsWithTag(ball.prefab.tag)) {
				if (item.transform.parent == null)
					++numBalls;
			}
		}

		return numBalls;
	}
	/// <summary>
	/// Sums the unparented objects for each entry whose prefab has the given tag.
	/// </summary>
	int 	NumBalls (string iTag) {
		int numBalls = 0;
		
		foreach (BallInfo ball in ballInfo) {
			if (ball.prefab.tag == iTag) {
				foreach (GameObject item in GameObject.FindGameObjectsWithTag(ball.prefab.tag)) {
					if (item.transform.parent == null)
						++numBalls;
				}
			}
		}

		return numBalls;
	}

	///////////////////////////////////////////////////////////////////////
	// ClearBalls():
	///////////////////////////////////////////////////////////////////////
	public void ClearBalls () {
		foreach (BallInfo ball in ballInfo) {
			foreach (GameObject item in GameObject.FindGameObjectsWithTag(ball.prefab.tag)) {
				if (item.transform.parent == null)
					Destroy(item);
			}
		}
		Reset ();
	}
	
	/// <summary>
	/// Example: chances 2 and 1 with localChance 1 and 0.5 give weights 2 and 0.5, so the
	/// normalized chances are 0.8 and 0.2.
	/// </summary>
	void 	NormalizeChances () {
		float normalizer = 0.0f;
		
		foreach (BallInfo ball in ballInfo) {
			normalizer += ball.chance * ball.localChance;
		} 
		
		foreach (BallInfo ball in ballInfo) {
			ball.SetNormalizedChance((ball.chance * ball.localChance) / normalizer);
		} 		
	}
	
	/// <summary>
	/// Every entry with a matching name is updated, and then all chances are normalized again so
	/// they keep summing to 1.
	/// </summary>
	public void 	SetLocalChance (string iBallName, float iNewLocalChance) {
		foreach (BallInfo ball in ballInfo) {
			if (ball.name == iBallName) {
				ball.localChance = iNewLocalChance;
			}
		} 
		
		NormalizeChances ();
	}
	
	public void 	Reset () {
	    currentInitialToFinalTime = 0.0f;
	    nextSpawnTime = 0.0f;
	    time = 0.0f;
	}

	/// <summary>
	/// Returns the distance from the point to the nearest unparented ball or avoidable-tagged
	/// object. The large starting value makes every point equal when nothing is in the scene.
	/// </summary>
	float 	GetMinimumDistanceToSpawnPoint (Vector3 iSpawnPoint) {
		float leastDistance = 100000.0f;
	
		// balls
		foreach (BallInfo ball in ballInfo) {
			foreach (GameObject item in GameObject.FindGameObjectsWithTag(ball.prefab.tag)) {
				if (item.transform.parent == null) {			
					float distance = Vector3.Distance(iSpawnPoint, item.transform.position);
					if (distance <= leastDistance) {
						leastDistance = distance;
					}
				}
			}
		}
		
		// avoidable tags
		foreach (string avoidableTag in avoidableTags) {
			foreach (GameObject avoidableGo in GameObject.FindGameObjectsWithTag(avoidableTag)) {
				float distance = Vector3.Distance(iSpawnPoint, avoidableGo.transform.position);
				if (distance <= leastDistance) {
					leastDistance = distance;
				}				
			}
		}
		
		return leastDistance;
	}
	
	/// <summary>
	/// Raising the distance to the fourth power biases spawning strongly toward open points.
	/// Distances 1 and 2 become 1 and 16, which normalize to 1/17 and 16/17.
	/// </summary>
	float[]	GetNormalizedSpawnPointChance () {
		if (ballSpawnPoint.Length == 0)
			return null;
		
		float[] rawChance = new float[ballSpawnPoint.Length];
		
		for (int i = 0; i < ballSpawnPoint.Length; i++) {
			rawChance[i] =  Mathf.Pow(GetMinimumDistanceToSpawnPoint(ballSpawnPoint[i].position), 4.0f);
		}
		
		float sum = 0.0f;
		foreach (float chance in rawChance) {
			sum += chance;
		}
		
		for (int i = 0; i < rawChance.Length; i++) {
			rawChance[i] = rawChance[i] / sum;
		}
		
		return rawChance;
	}
	
	/// <summary>
	/// Walks the cumulative chances upward until they pass the random draw. The nonzero check skips
	/// leading points whose weight is 0. If rounding keeps the running sum below the draw, it
	/// returns null.
	/// </summary>
	Transform 	GetSpawnPoint () {
		float 		randomValue = Random.value;
		float[]	normalizedSpawnPointChances = GetNormalizedSpawnPointChance();
		float		chance = 0.0f;
		
		if (normalizedSpawnPointChances == null)
			return null;
		
		for (int i = 0; i < normalizedSpawnPointChances.Length; i++) {
			chance += normalizedSpawnPointChances[i];
			if (randomValue <= chance && chance != 0.0f) {
				return ballSpawnPoint[i];
			}
		}
		
		return null;
	}
}
