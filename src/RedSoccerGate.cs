/*
 * A ball hitting this gate counts as a blue score and destroys the ball's parent object, which
 * holds the colliding child.
 */
using UnityEngine;
public class RedSoccerGate : MonoBehaviour {
	private MainController mainController;
	
	// Use this for initialization
	void Start () {
		mainController = GameObject.Find("MainController").GetComponent<MainController>();
	}
	
	void OnCollisionEnter(Collision collision) {
		if(collision.collider.gameObject.tag == "SoccerBall")
		{
			mainController.fingerSoccerView.OnBlueScore();
			Destroy(collision.collider.transform.parent.gameObject);
		}
	}
}
