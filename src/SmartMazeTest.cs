using UnityEngine;

public class SmartMazeTest : MonoBehaviour {

	// Use this for initialization
	void Start () {
		GetComponent<SmartMaze>().SetInstanceMazeGeneration(true);
		StartCoroutine(GetComponent<SmartMaze>().GenerateMaze(25,1,1,false));
		// Runs right after StartCoroutine; only shows a finished maze if instant generation
		// completed it synchronously.
		GetComponent<SmartMaze>().ShowMaze();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
