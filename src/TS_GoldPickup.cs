/*
 * Coin pickup that drifts toward negative z at 3 units per second and destroys itself outside z -5
 * to 15. Init must run before OnTake: it stores the value and shows it on a single-digit or
 * two-digit face. OnTake, called by the ship that touches it, spawns a take effect and pays the
 * value as coins plus three times it as score, e.g. 4 coins add 12 score.
 */
using UnityEngine;

public class TS_GoldPickup : MonoBehaviour {

	public GameObject	modelPrefab ;
	public GameObject	takeFXPrefab;


	private GameObject	model ;
	private int 		coinValue ;

	void Awake () {

		model = SharedFunctions.AttachPrefab ( this.transform, modelPrefab ) ;
		model.transform.localPosition = Vector3.zero ;
	}
	
	public void Init( int iCoinValue ){

		coinValue = iCoinValue ;

		Renderer[]	numberText;
		// Values below 10 use the SingleDigit renderer and hide Digit1 and Digit2; larger values
		// use those two and hide SingleDigit.
		if ( iCoinValue < 10 )
		{
			numberText	= new Renderer[1] ;
			numberText[0]		= model.transform.Find ( "CoinRotate/CoinSilver/SingleDigit" ).GetComponent<Renderer>() ;

			model.transform.Find ( "CoinRotate/CoinSilver/Digit1" ).gameObject.SetActive( false ) ;
			model.transform.Find ( "CoinRotate/CoinSilver/Digit2" ).gameObject.SetActive( false ) ;
		}
		else
		{

			numberText	= new Renderer[2] ;
			numberText[0]		= model.transform.Find ( "CoinRotate/CoinSilver/Digit1" ).GetComponent<Renderer>() ;
			numberText[1]		= model.transform.Find ( "CoinRotate/CoinSilver/Digit2" ).GetComponent<Renderer>() ;

			
			model.transform.Find ( "CoinRotate/CoinSilver/SingleDigit" ).gameObject.SetActive( false ) ;

		}

		SharedFunctions.SplitDigit ( iCoinValue, numberText, true, true ) ;




	}
	
	// Update is called once per frame
	void Update () {

		this.transform.position += new Vector3 ( 0f, 0f, -3f ) * Time.deltaTime;
		if ( this.transform.position.z <= -5f || this.transform.position.z >= 15f )
			GameObject.Destroy ( this.gameObject ) ;
	}

	public void OnTake ( ){
		GameObject.Destroy ( (GameObject.Instantiate ( takeFXPrefab, this.transform.position, this.transform.rotation  ) as GameObject ), 3.5f );

		MainController 	mainController = GameObject.FindGameObjectWithTag("MainController").GetComponent<MainController>();
		mainController.twinStrikeView.GiveScore ( coinValue * 3f ) ;
		mainController.GiveCoins ( coinValue ) ;


	}

	void LateUpdate ( )
	{
		// Runs after Update and animation each frame, so any scale change made earlier in the
		// frame is overridden with 0.2.
		model.transform.localScale = Vector3.one * 0.2f ;
	}
}
