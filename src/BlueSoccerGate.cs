/*
 * A ball hitting this gate counts as a red score; the ball's parent object is destroyed, since the
 * tagged collider is a child of the ball root.
 */
using UnityEngine;
public class BlueSoccerGate : MonoBehaviour {
	private MainController mainController;

	// Use this for initialization
	void Start () {
		mainController = GameObject.Find("MainController").GetComponent<MainController>();
	}
	
	void OnCollisionEnter(Collision collision) {
		if(collision.collider.gameObject.tag == "SoccerBall")
		{
			mainController.fingerSoccerView.OnRedScore();
			Destroy(collision.collider.transform.parent.gameObject);
		}
	}
}
