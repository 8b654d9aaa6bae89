using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Opens the "Main" scene at once, replacing the current scene.
/// </summary>
public class LoadMainScene : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		SceneManager.LoadScene( "Main", LoadSceneMode.Single );
	}
}
