using UnityEngine;

public class CrossPromotionManager : MonoBehaviour {
	
	/// <summary> Your AppID. </summary>
	public string	appID;

}
