/*
 * Wraps an Android Java purchase object behind ICustomInAppPurchase, forwarding product id reads
 * and resolution recording as Java method calls, with the resolution enum passed as its integer
 * value.
 */
using GoogleMobileAds.Api;
using UnityEngine;

namespace GoogleMobileAds.Android
{
    internal class CustomInAppPurchase : ICustomInAppPurchase
    {
        private AndroidJavaObject purchase;

        public CustomInAppPurchase(AndroidJavaObject purchase)
        {
            this.purchase = purchase;
        }

        public string ProductId
        {
            get { return purchase.Call<string>("getProductId"); }
        }

        public void RecordResolution(PurchaseResolutionType resolution)
        {
            purchase.Call("recordResolution", (int) resolution);
        }
    }
}
