using UnityEngine;

/// <summary>
/// A ball that hits the blue gate is a point for red.
/// </summary>
public class FS_BlueSoccerGate : MonoBehaviour
{
	// Fingersoccer game main controller.
	private MainController mainController;

	// Use this for initialization
	private void Start()
	{
		// Find MainController in the scene.
		mainController = GameObject.Find("MainController").GetComponent<MainController>();
	}
	
	// This event is sent by the PhysX when a collider attached to this object is hit.
	private void OnCollisionEnter(Collision collision)
	{
		// Stop if event sender is not a soccer ball.
		if (collision.collider.gameObject.tag == "SoccerBall")
		{
			// Increase red player points.
			mainController.fingerSoccerView.OnRedScore();
	
			// Destroy ball.
			Destroy(collision.collider.transform.parent.gameObject);
		}
	}
}
