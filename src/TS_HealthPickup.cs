/*
 * Health pickup that drifts toward negative z at 3 units per second and destroys itself outside z
 * -5 to 15. When a ship takes it, it adds scoreBonus to the score and healthBonus to health
 * through the main controller's twinStrikeView.
 */
using UnityEngine;

public class TS_HealthPickup : MonoBehaviour {

	public GameObject	modelPrefab ;

	public float		healthBonus		= 100f ;
	public float		scoreBonus		= 10f ;


	private GameObject	model ;
	// Use this for initialization
	void Awake () {
		
		model = SharedFunctions.AttachPrefab ( this.transform, modelPrefab ) ;
		model.transform.localPosition = Vector3.zero ;
	}
	
	// Update is called once per frame
	void Update () {
		
		this.transform.position += new Vector3 ( 0f, 0f, -3f ) * Time.deltaTime;
		if ( this.transform.position.z <= -5f || this.transform.position.z >= 15f )
			GameObject.Destroy ( this.gameObject ) ;
	}

	public void OnTake ( ){
		
		MainController 	mainController = GameObject.FindGameObjectWithTag("MainController").GetComponent<MainController>();
		mainController.twinStrikeView.GiveScore ( scoreBonus ) ;
		mainController.twinStrikeView.GiveHealth ( healthBonus ) ;
		
	}
	
}
