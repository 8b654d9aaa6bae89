/*
 * Connects the game to StoreBilling for in-app purchases. Products can be requested at Start, and
 * purchase events are handled only while the component is enabled. Each success is recorded in
 * PlayerPrefs under a key built from the product identifier, and then three views on
 * MainController are notified. IsPurchased reads that same key, so ownership is remembered locally
 * across launches.
 */
using GoogleMobileAds.Api;

public class StoreKitWrapper : UnityEngine.MonoBehaviour
{
    private static bool created = false;

    public string[] productIdentifiers;

    public bool autoLoadProducts;
    public bool hasConsumables = true;

    void Start ()
    {
        if ( autoLoadProducts )
        {
            StoreBilling.RequestProducts( productIdentifiers );
        }
    }

    void OnEnable()
    {
        // Subscribing here and unsubscribing in OnDisable keeps handlers from firing on a disabled
        // component and prevents double subscription when it is re-enabled.
        StoreBilling.purchaseSucceededEvent += OnPurchaseSucceeded;
        StoreBilling.purchaseFailedEvent += OnPurchaseFailed;
    }

    void OnDisable()
    {
        StoreBilling.purchaseSucceededEvent -= OnPurchaseSucceeded;
        StoreBilling.purchaseFailedEvent -= OnPurchaseFailed;
    }

    public void Purchase( string iIdentifier )
    {
        StoreBilling.Purchase( iIdentifier );
    }

    public void RestorePurchases()
    {
        StoreBilling.RestoreCompletedTransactions();
    }

    void OnPurchaseSucceeded( string iIdentifier )
    {
        // Example: product id X is stored as key StoreKitWrapper_Purchased_X with value 1, the
        // exact form IsPurchased checks.
        UnityEngine.PlayerPrefs.SetInt( "StoreKitWrapper_Purchased_" + iIdentifier, 1 );

        // The purchase flag is already saved before this lookup; if no object is tagged
        // MainController, the views are not notified and this call throws.
        MainController mainController = UnityEngine.GameObject.FindGameObjectWithTag( "MainController" ).GetComponent<MainController>();
        mainController.mainMenuView.OnPurchaseSuccessful( iIdentifier );
        mainController.babyEggView.OnPurchaseSuccessful( iIdentifier );
        mainController.smartApplesView.OnPurchaseSuccessful( iIdentifier );
    }

    void OnPurchaseFailed( string iIdentifier, string iError )
    {
        UnityEngine.Debug.Log( "Purchase failed: " + iIdentifier + " " + iError );
    }


    //================================================================================
    // Query
    //================================================================================

    public static bool IsPurchased( string iIdentifier )
    {
        // Unpurchased or unknown identifiers read the default 0 and return false.
        return UnityEngine.PlayerPrefs.GetInt( "StoreKitWrapper_Purchased_" + iIdentifier, 0 ) == 1;
    }
    public  bool IsReady()
    {
		return StoreBilling.IsBillingSupported();
    }
}
