/*
 * Popup buttons play the click sound, then close the popup, buy the premium item or restore
 * purchases through the store wrapper, which Start finds by tag.
 */
using UnityEngine;
using UnityEngine.UI;

public class PurchasePopup : MonoBehaviour
{
	public AudioSource guiClickAudioSource;
	public Text priceLabel;

	private StoreKitWrapper storeKitWrapper;

	// Use this for initialization
	void Start ()
	{
		storeKitWrapper = GameObject.FindGameObjectWithTag ("StoreKitWrapper").GetComponent<StoreKitWrapper>();
	}

	public void OnClose()
	{
		guiClickAudioSource.Play();
		gameObject.SetActive( false );
	}

	public void OnBuy()
	{
		guiClickAudioSource.Play();
		storeKitWrapper.Purchase( "FingerFights_Premium" );
	}

	public void OnRestorePurchases()
	{
		guiClickAudioSource.Play();
		storeKitWrapper.RestorePurchases();
	}

	private void OnEnable()
	{
	}
}
