/*
 * Models one coin spot in the web. It spawns the coin and glow models under its scene transform,
 * holds the coin value and whether the node is still in play, and adds a sphere collider that the
 * view raycasts against to pick moves. Reset rerolls the value, shows the coin and disables the
 * collider. Update then enables the collider only while the node is a reachable destination, so
 * taps can only land on valid moves. The view finds a hit node by the collider object's name,
 * which is the root's name stored here.
 */
using UnityEngine;

public class SB_Node {
	private string name;
	private bool isStartNode;
	private int coinValue;
	private Transform root;
	private GameObject coinModel;
	private Renderer[] coinModelDigits;
	private Renderer coinGlowModel;
	private SphereCollider collider;
	private bool isActive = true;
	
	public SB_Node(string iName, Transform iRoot, GameObject iCoinPrefab, Material iCoinPrefabMaterialBody, Material iCoinPrefabMaterialDigits, GameObject iCoinGlowPrefab) {
		name = iName;
		root = iRoot;
		coinModel = SharedFunctions.AttachPrefab(root, iCoinPrefab);
		coinGlowModel = SharedFunctions.AttachPrefab(root, iCoinGlowPrefab).GetComponent<Renderer>();
		coinModel.GetComponent<Animation>().enabled = false;
		coinModel.transform.rotation = Quaternion.identity;
		coinGlowModel.transform.rotation = Quaternion.identity;
		coinModelDigits = new Renderer[1];
		coinModelDigits[0] = coinModel.transform.Find("CoinRotate/CoinSilver/SingleDigit").GetComponent<Renderer>();
		coinModelDigits[0].material = iCoinPrefabMaterialDigits;
		coinModel.transform.Find("CoinRotate/CoinSilver").GetComponent<Renderer>().material = iCoinPrefabMaterialBody;
		collider = root.gameObject.AddComponent<SphereCollider>();
		collider.radius = 2;
	}
	
	public void SetCoinValue(int iCoinValue) {
		coinValue = iCoinValue;
		SharedFunctions.SplitDigit(coinValue, coinModelDigits, true, true);
	}
	
	public void SetIsStartNode(bool iValue) {
		isStartNode = iValue;
		coinModel.SetActive(false);
	}
	
	public bool IsStartNode() {
		return isStartNode;
	}
	
	public string GetName() {
		return name;
	}
	
	public void SetActive(bool iValue) {
		isActive = iValue;
		coinModel.SetActive(iValue);
	}
	
	public bool IsActive() {
		return isActive;
	}
	
	public Vector3 GetPosition() {
		return root.position;
	}
	
	public int OnCollectCoin() {
		coinModel.SetActive(false);
		coinGlowModel.gameObject.SetActive(false);
		return coinValue;
	}
	
	public void LateUpdate() {
		// Forces the coin back to identity local rotation each frame after animation, so it keeps
		// a fixed orientation.
		coinModel.transform.localRotation = Quaternion.identity;
	}
	
	public void Reset() {
		isStartNode = false;
		coinModel.SetActive(true);
		SetCoinValue(GetRandomCoinValue());
		SharedFunctions.SetAlpha(coinGlowModel, 0);
		// The collider starts off and is enabled only by Update for current destinations.
		collider.enabled = false;
		isActive = true;
		coinGlowModel.gameObject.SetActive(true);
	}
	
	public void Update(bool iIsDestination, Color iGlowColor) {
		// Update glow.
		SharedFunctions.SetAlpha(coinGlowModel, Mathf.Lerp(coinGlowModel.material.color.a, iIsDestination ? 1 : 0, Time.deltaTime * 7));
		// Enable/disable the collider so only reachable destinations can be picked.
		collider.enabled = iIsDestination;
		
		if(coinGlowModel.GetComponent<Renderer>().enabled) {
			coinGlowModel.GetComponent<Renderer>().material.mainTextureOffset += new Vector2(Time.deltaTime * 0.5f, 0);
			coinGlowModel.GetComponent<Renderer>().material.color = new Color(iGlowColor.r, iGlowColor.g, iGlowColor.b, coinGlowModel.GetComponent<Renderer>().material.color.a);
		}
	}
	
	/// <summary>
	/// Maps one uniform roll to a weighted value: 1 at 50%, 2 at 25%, 3 at 15%, 4 at 9% and 5 at
	/// 1%. For example, 0.8 falls in [0.75, 0.9) and gives 3.
	/// </summary>
	private int GetRandomCoinValue() {
		float val = Random.value;
		if(val < 0.5f) {
			return 1;
		}
		else if (val < 0.75f) {
			return 2;
		}
		else if (val < 0.9f) {
			return 3;
		}
		else if (val < 0.99f) {
			return 4;
		}
		return 5;
	}
}
