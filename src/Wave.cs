/*
 * Counts down waveFrequancy seconds, then plays the wave animation and sound and replaces the junk
 * object with a new random mesh on a random animation. A coroutine then damages every castle 0.1 s
 * later, vibrates, clears the spawned balls and logs an event. The timer then starts again.
 */
using UnityEngine;
using System.Collections;

public class Wave : MonoBehaviour
{
    public GameObject[] junkMesh;
    public GameObject[] junkAnimations;
    public BallSpawner ballSpawner;
    public Castle[] castles; // both castles
	public GameObject		wave;
	public float				waveFrequancy;

    private System.Collections.ArrayList junk;
    private float timeToNextWave;

	void Start ()
	{
        junk = new System.Collections.ArrayList();
        timeToNextWave = waveFrequancy;
	}
	
	void Update ()
	{
        timeToNextWave -= Time.deltaTime;
        if(timeToNextWave <= 0)
        {
            timeToNextWave = waveFrequancy;
            wave.GetComponent<Animation>().Play();
            InstantiateJunk();
            StartCoroutine(DamageCastle());
            if(PlayerPrefs.GetInt("OptionsSound", 1) == 1)
            {
                GetComponent<AudioSource>().Play();
            }
        }
	}

    private IEnumerator DamageCastle()
    {
        // Waits 0.1 s after the wave animation starts before the damage is applied.
        yield return new WaitForSeconds(0.1f);
        foreach(Castle castle in castles)
        {
             castle.GetComponent<Castle>().OnWave();
        }
        if(PlayerPrefs.GetInt("OptionsVibration", 1) == 1)
        {
            Handheld.Vibrate();
        }
        ballSpawner.ClearBalls();
        SharedFunctions.LogFlurryEvent("CastleCrush_OnWave");
    }

    private void InstantiateJunk()
    {
        // Only one junk object exists at a time; the previous one is destroyed first.
        foreach(GameObject junkMeshInstance in junk)
            Destroy(junkMeshInstance);
        junk.Clear();

        float randFactor = Random.value;
        // Truncation picks the index. For example, 0.6 × 5 meshes gives index 3; a draw of exactly
        // 1 takes the last one.
        var idInMesh = Mathf.Min(randFactor * junkMesh.Length, junkMesh.Length - 1);
        randFactor = Random.value;
        var idInAnim = Mathf.Min(randFactor * junkAnimations.Length, junkAnimations.Length - 1);

        GameObject instance;
        instance = Instantiate(junkMesh[(int)idInMesh]) as GameObject;
        instance.transform.parent = junkAnimations[(int)idInAnim].transform;
        instance.transform.localPosition = Vector3.zero;
        instance.transform.localRotation = Quaternion.identity;

        // Stopping before playing restarts the animation from the beginning even if it is still
        // running.
        junkAnimations[(int)idInAnim].GetComponent<Animation>().Stop();
        junkAnimations[(int)idInAnim].GetComponent<Animation>().Play();

        junk.Add(instance);
    }
}
