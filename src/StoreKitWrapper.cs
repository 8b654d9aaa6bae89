using GoogleMobileAds.Api;

public class StoreKitWrapper : UnityEngine.MonoBehaviour
{
    private static bool created = false;

    public string[] productIdentifiers;

    public bool autoLoadProducts;
    public bool hasConsumables = true;

    void Start ()
    {
        
    }


    //================================================================================
    // Query
    //================================================================================

    public static bool IsPurchased( string iIdentifier )
    {
        // A purchase counts only when the stored flag is exactly 1; a missing key means not
        // purchased.
        return UnityEngine.PlayerPrefs.GetInt( "StoreKitWrapper_Purchased_" + iIdentifier, 0 ) == 1;
    }
    public  bool IsReady()
    {
		return false;
    }
}
