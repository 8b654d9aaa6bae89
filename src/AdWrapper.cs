/*
 * Keeps one scene-surviving instance that handles AdMob interstitial and banner ads. Start
 * preloads an interstitial, or a banner if fullscreen ads are off. ShowBanner shows whatever is
 * ready and requests whatever is missing. The ad event handlers destroy failed or closed ads,
 * request replacements and keep adMobBannerVisible in step with the banner view; every request is
 * tagged child-directed.
 */
using UnityEngine;
using System;
using GoogleMobileAds;
using GoogleMobileAds.Api;

public class AdWrapper : MonoBehaviour 
{
	private InterstitialAd adMobInterstitial;
	private BannerView adMobBannerView;

	private bool adMobBannerVisible = false;
	/// <summary>
	/// Shared by all instances, so only the first AdWrapper survives and later copies destroy their
	/// own GameObject in Awake.
	/// </summary>
	private static bool created = false;

	public bool hasBottomBanner = true;
	public bool hasTopBanner = true;
	public bool hasFullscreenBanner = true;

	public string flurryID = string.Empty;
	public string kChartboostAppID = string.Empty;
	public string kChartboostAppSignature = string.Empty;
	public string kAdMobInterstitialID = string.Empty;
	public string kAdMobBannerID = string.Empty;
	public string kAdMobInterstitialAndroidID = string.Empty;
	public string kAdMobBannerAndroidID = string.Empty;

	void Awake ()
	{
		if (created) {
			Destroy (gameObject);
			return;
		}

		DontDestroyOnLoad (this);
		created = true;
	}

	// Use this for initialization
	void Start () 
	{
		// The interstitial takes priority: when hasFullscreenBanner is set, no banner is preloaded
		// here even if the banner flags are also set.
		if (hasFullscreenBanner) {
			RequestAdMobInterstitial ();
		}
		else if (hasBottomBanner || hasTopBanner) {
			RequestAdMobBanner ();
		}
	}

	/// <summary>
	/// Returns true only when an ad is on screen: a visible banner, or a loaded interstitial that
	/// was just shown. Otherwise it starts loading what is missing so a later call can succeed, and
	/// returns false.
	/// </summary>
	public bool ShowBanner()
	{
		if (IsDisplayingSmallBanner () == true) {
			return true;
		}
		else {
			if (hasFullscreenBanner && GetAdMobInterstitialID() != string.Empty) {
				if (adMobInterstitial != null && adMobInterstitial.IsLoaded()) {
					adMobInterstitial.Show ();
					return true;
				}
				else if (adMobInterstitial != null) {
					adMobInterstitial.Destroy ();
				}

				RequestAdMobInterstitial();
			}

			if (hasTopBanner || hasBottomBanner) {
				if( GetAdMobBannerID() != string.Empty ){
					// A banner view that exists but is still loading is not requested again.
					if( adMobBannerView == null ){
						RequestAdMobBanner();
						return false;
					}
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Only acts on a visible banner; the view is destroyed and cleared so the next ShowBanner
	/// requests a fresh one.
	/// </summary>
	public void HideBanner()
	{
		if (adMobBannerView != null && adMobBannerVisible == true ) {
			if ( adMobBannerVisible == true ) {
				adMobBannerView.Hide ();
			}
			adMobBannerView.Destroy ();
			adMobBannerView = null;
			adMobBannerVisible = false;
		}
	}

	void AdMobInterstitialAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
	{
		Debug.Log ("AdMob Interstitial Failed to load!");
		// With the field null, ShowBanner skips Show and Destroy and requests a new interstitial.
		adMobInterstitial.Destroy ();
		adMobInterstitial = null;
	}

	void AdMobInterstitialDidFinishInterstitial(object sender, EventArgs args)
	{
		Debug.Log ("AdMob Interstitial Did Finish!");
		// The closed interstitial is replaced at once so the next ShowBanner finds one preloaded.
		adMobInterstitial.Destroy ();
		RequestAdMobInterstitial ();
	}

	void AdMobBannerAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
	{
		Debug.Log ("AdMob Banner Failed to load!");
		adMobBannerVisible = false;
		adMobBannerView.Destroy();
		adMobBannerView = null;
	}

	void AdMobBannerDidFinish(object sender, EventArgs args)
	{
		Debug.Log ("AdMob Banner Did Finish!");
		adMobBannerVisible = false;
		adMobBannerView.Destroy();
		RequestAdMobBanner ();
	}

	void AdMobBannerAdLoaded(object sender, EventArgs args)
	{
		Debug.Log ("AdMob Banner Loaded!");

		// Visibility is only set while a banner view is still held.
		if( adMobBannerView != null ){
			adMobBannerVisible = true;
		}
	}

	string GetAdMobInterstitialID()
	{
		return kAdMobInterstitialAndroidID;
	}

	string GetAdMobBannerID()
	{
		return kAdMobBannerAndroidID;
	}

	void RequestAdMobInterstitial()
	{
		adMobInterstitial = new InterstitialAd (GetAdMobInterstitialID ());
		adMobInterstitial.OnAdFailedToLoad += AdMobInterstitialAdFailedToLoad;
		adMobInterstitial.OnAdClosed += AdMobInterstitialDidFinishInterstitial;

		AdRequest request = new AdRequest.Builder ()
			.TagForChildDirectedTreatment( true )
			.AddExtra("is_designed_for_families", "true")
			.Build ();

		request.TestDevices.Add ("TEST_DEVICE_ID_PLACEHOLDER");


		adMobInterstitial.LoadAd ( request );
	}

	void RequestAdMobBanner() 
	{
		// Top wins when both banner flags are set.
		adMobBannerView = new BannerView (GetAdMobBannerID(), AdSize.SmartBanner, hasTopBanner ? AdPosition.Top : AdPosition.Bottom);
		adMobBannerView.OnAdFailedToLoad += AdMobBannerAdFailedToLoad;
		adMobBannerView.OnAdClosed += AdMobBannerDidFinish;
		adMobBannerView.OnAdLoaded += AdMobBannerAdLoaded;

		AdRequest request = new AdRequest.Builder ()
			.TagForChildDirectedTreatment( true )
			.AddExtra("is_designed_for_families", "true")
			.Build ();

		request.TestDevices.Add ("TEST_DEVICE_ID_PLACEHOLDER");

		adMobBannerView.LoadAd ( request );
	}

	public bool IsDisplayingSmallBanner()
	{
		return adMobBannerVisible;
	}

	public static bool IsChildDirected()
	{
		// A missing key defaults to 1, so this reads true until SetIsChildDirected(false) stores
		// 0.
		return PlayerPrefs.GetInt( "IsChildDirected", 1 ) == 1;
	}

	public static void SetIsChildDirected( bool iChildDirected )
	{
		PlayerPrefs.SetInt( "IsChildDirected", iChildDirected?1:0 );
	}
}
