/*
 * A grid tile keeps a rubble amount clamped to 0–100 and a coin count, both saved in PlayerPrefs
 * under keys built from its rounded X and Z position. Lowering rubble turns the removed amount
 * into coins while canProduceData is true. Models are only spawned once Init has run. Rubble then
 * shows as a small, medium or large prefab chosen by tier, and a data block shows the coin count
 * as one or two digits.
 */
using UnityEngine;
using System;

public class SA_Tile {
	
	private GameObject[] rubbleModelSmallPrefab;
	private GameObject[] rubbleModelMediumPrefab;
	private GameObject[] rubbleModelLargePrefab;
	private GameObject dataBlockPrefab;

	
	private float rubble = 25;
	private GameObject rubbleModel;
	
	private GameObject coinModel;	
	private Renderer[] coinModelTwoDigits;
	private Renderer[] coinModelOneDigit;
	private float coins;
	
	public bool canProduceData = true;
	
	private bool isInited;
	
	private Transform rootNode;
	private int positionX;
	private int positionZ;
	
	/// <summary>
	/// -1 means no rubble model exists; otherwise it is the tier (0–3) the current model was built
	/// for.
	/// </summary>
	private int initedRubbleModelTier = -1;

	public SA_Tile(Transform iRootNode, GameObject[] iRubbleModelSmallPrefab, GameObject[] iRubbleModelMediumPrefab, GameObject[] iRubbleModelLargePrefab, GameObject iDataBlockPrefab) {
		rubbleModelSmallPrefab = iRubbleModelSmallPrefab;
		rubbleModelMediumPrefab = iRubbleModelMediumPrefab;
		rubbleModelLargePrefab = iRubbleModelLargePrefab;
		
		dataBlockPrefab = iDataBlockPrefab;
		
		rootNode = iRootNode;
		
		positionX = Mathf.RoundToInt(rootNode.position.x);
		positionZ = Mathf.RoundToInt(rootNode.position.z);
		
		// With no saved value, a tile starts with 0 rubble about 75% of the time, else a random
		// integer from 0 to 9. Coins credited by this drop from the starting 25 are overwritten by
		// SetCoins on the next line.
		SetRubble(PlayerPrefs.GetFloat("SA_WorldTile_Rubble_"+positionX+"_"+positionZ, UnityEngine.Random.value <= 0.75f ? 0 : UnityEngine.Random.Range(0,10)), true);
		SetCoins(PlayerPrefs.GetFloat("SA_WorldTile_Coins_"+positionX+"_"+positionZ, 0));
	}
	
	public Vector3 GetPosition() {
		return rootNode.position;
	}
	
	public int GetPositionX() {
		return positionX;
	}
	
	public int GetPositionZ() {
		return positionZ;
	}
	
	public void Init() {
		isInited = true;
		// Replays the loaded values through the setters so the models are built now that isInited
		// is set; setting rubble to its own value adds no coins.
		SetRubble(rubble);
		SetCoins(coins);
	}
	
	public float GetRubble() {
		return rubble;
	}
	
	public void SetRubble(float iValue, bool iIsInitialSet = false) {
		
		iValue = Mathf.Clamp(iValue, 0, 100);
		
		// Only decreases pay out: rubble going from 40 to 15 adds 25 coins.
		if(iValue < rubble && canProduceData) {
			coins += rubble-iValue;
		}

		rubble = iValue;
		
		if(isInited) {
			// For example, 5 gives tier 0 (small), 15 gives tier 1 (medium), and 25 or more gives
			// tier 2 or 3, which both use the large prefabs.
			int iRubbleModelTier = Mathf.Clamp(Mathf.FloorToInt(rubble/10f), 0,3);

			if(rubble <= 0) {
				if(rubbleModel != null) {
					GameObject.Destroy(rubbleModel);
					
					rubbleModel = null;
					
					initedRubbleModelTier = -1;
				}
			} else {					
				// The model is rebuilt only on a tier change, so changes within a tier keep the
				// same randomly picked model.
				if(rubbleModel != null && iRubbleModelTier != initedRubbleModelTier) {
					GameObject.Destroy(rubbleModel);
					
					rubbleModel = null;
				}
				
				if(rubbleModel == null) {
	
					InitRubbleModel(iRubbleModelTier == 0 ? rubbleModelSmallPrefab : (iRubbleModelTier == 1 ? rubbleModelMediumPrefab : rubbleModelLargePrefab));
					
					initedRubbleModelTier = iRubbleModelTier;
				}
				

			}
			
			UpdateCoin();
		}
	}
	
	public float GetCoins() {
		return coins;
	}
	
	public void SetCoins(float iValue) {
		coins = iValue;
		
		if(isInited) {
			UpdateCoin();
		}
	}
	
	private void UpdateCoin() {
		if(Mathf.FloorToInt(coins) >= 1) {
			if(coinModel == null) {
				InitCoinModel();
			}
			coinModel.SetActive(Mathf.FloorToInt(coins) >= 1);
			
			if(coinModel.activeSelf) {
				
				// Premium doubles only the shown count, not the stored coins. For example, 7.6
				// coins shows as 15 in the two-digit layout, and shown values above 99 are capped
				// at 99.
				int iCoins = Mathf.FloorToInt(coins * (MainController.IsPremium() ? 2f : 1f));
				
				coinModelTwoDigits[0].gameObject.SetActive(iCoins >= 10);
				coinModelTwoDigits[1].gameObject.SetActive(iCoins >= 10);
				coinModelOneDigit[0].gameObject.SetActive(iCoins < 10);

				if(iCoins < 10) {
					SharedFunctions.SplitDigit(iCoins, coinModelOneDigit, true, true);
				} else {
					SharedFunctions.SplitDigit(Mathf.FloorToInt(Mathf.Min(99,iCoins)), coinModelTwoDigits, true, true);
				}

			}
		} else if(coinModel != null) {
			GameObject.Destroy(coinModel);
			
			coinModel = null;
		}
	}
	
	public void SaveData() {
		// These keys match the ones the constructor reads.
		PlayerPrefs.SetFloat("SA_WorldTile_Rubble_" + GetPositionX() + "_" + GetPositionZ(), GetRubble());
		PlayerPrefs.SetFloat("SA_WorldTile_Coins_" + GetPositionX() + "_" + GetPositionZ(), GetCoins());
	}
	
	private void InitCoinModel() {
		if(coinModel != null) {
			return;
		}
		
		coinModel = SharedFunctions.AttachPrefab(rootNode, dataBlockPrefab);

		coinModel.transform.localRotation = Quaternion.Euler(new Vector3(90,0,0));
		
		coinModelOneDigit = new Renderer[1];
		coinModelOneDigit[0] = coinModel.transform.Find("Coin/CoinSingleDigit").GetComponent<Renderer>();

		coinModelTwoDigits = new Renderer[2];
		coinModelTwoDigits[0] = coinModel.transform.Find("Coin/CoinDigit1").GetComponent<Renderer>();
		coinModelTwoDigits[1] = coinModel.transform.Find("Coin/CoinDigit2").GetComponent<Renderer>();
	}

	private void InitRubbleModel(GameObject[] iAvailablePrefabs) {
		if(rubbleModel != null) {
			return;
		}
		
		// The integer Random.Range excludes its upper bound, so any prefab in the array can be
		// picked. The rotation is 1 to 9 quarter turns around Z.
		rubbleModel = SharedFunctions.AttachPrefab(rootNode, iAvailablePrefabs[UnityEngine.Random.Range(0,iAvailablePrefabs.Length)]);
		
		rubbleModel.transform.localRotation = Quaternion.Euler(new Vector3(0,0,90 * UnityEngine.Random.Range(1,10)));
	}
	
}
