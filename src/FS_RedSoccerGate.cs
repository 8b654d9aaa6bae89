using UnityEngine;

/// <summary>
/// A ball that hits the red gate is a point for blue.
/// </summary>
public class FS_RedSoccerGate : MonoBehaviour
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
			// Increase blue player points.
			mainController.fingerSoccerView.OnBlueScore();
				
			// Destroy ball.
			Destroy(collision.collider.transform.parent.gameObject);
		}
	}
}
