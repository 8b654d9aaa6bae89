// Stand-in for the Google Mobile Ads plugin (GoogleMobileAds.Api): only the members that AdWrapper and
// CustomInAppPurchase call. No ad network is reached: a banner request is served at once with a blank
// ad, an interstitial one a second later (as a network would take), a shown interstitial is closed
// at once, and each call is written to the log.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Api
{
	public class AdSize
	{
		/// <summary>
		/// SmartBanner carries no size here, while the plugin's sizes the banner to the screen
		/// width.
		/// </summary>
		public static readonly AdSize SmartBanner = new AdSize();
	}

	public class AdRequest
	{
		public readonly List<string> TestDevices = new List<string>();
		public bool ChildDirected;
		public readonly Dictionary<string, string> Extras = new Dictionary<string, string>();

		public class Builder
		{
			readonly AdRequest request = new AdRequest();
			public Builder TagForChildDirectedTreatment(bool value) { request.ChildDirected = value; return this; }
			public Builder AddExtra(string key, string value) { request.Extras[key] = value; return this; }
			public AdRequest Build() { return request; }
		}
	}

	public class AdFailedToLoadEventArgs : EventArgs
	{
		public string Message;
	}

	public class InterstitialAd
	{
		readonly string adUnitId;
		bool loaded;
		float loadedAt;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		public event EventHandler<EventArgs> OnAdClosed;
		public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }
		public void LoadAd(AdRequest request)
		{
			Engine.Out.WriteLine("[Ads] interstitial " + adUnitId + " LoadAd childDirected=" + request.ChildDirected);
			if (adUnitId == "") { if (OnAdFailedToLoad != null) OnAdFailedToLoad(this, new AdFailedToLoadEventArgs { Message = "no ad unit" }); }
			else { loaded = true; loadedAt = Time.realtimeSinceStartup + 1; }
		}
		public bool IsLoaded() { return loaded && Time.realtimeSinceStartup >= loadedAt; }
		public void Show()
		{
			if (!IsLoaded()) return;
			Engine.Out.WriteLine("[Ads] interstitial " + adUnitId + " Show");
			loaded = false;
			if (OnAdClosed != null) OnAdClosed(this, EventArgs.Empty);
		}
		public void Destroy() { Engine.Out.WriteLine("[Ads] interstitial " + adUnitId + " Destroy"); loaded = false; }
	}

	public class BannerView
	{
		readonly string adUnitId;
		readonly AdPosition position;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		public event EventHandler<EventArgs> OnAdClosed;
		public event EventHandler<EventArgs> OnAdLoaded;
		public BannerView(string adUnitId, AdSize size, AdPosition position) { this.adUnitId = adUnitId; this.position = position; }
		public void LoadAd(AdRequest request)
		{
			Engine.Out.WriteLine("[Ads] banner " + adUnitId + " at " + position + " LoadAd childDirected=" + request.ChildDirected);
			if (adUnitId == "") { if (OnAdFailedToLoad != null) OnAdFailedToLoad(this, new AdFailedToLoadEventArgs { Message = "no ad unit" }); }
			else if (OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty);
		}
		/// <summary>
		/// Hide and Destroy only write to the log; the plugin's Hide takes the banner off the
		/// screen and Destroy frees it.
		/// </summary>
		public void Hide() { Engine.Out.WriteLine("[Ads] banner " + adUnitId + " Hide"); }
		public void Destroy() { Engine.Out.WriteLine("[Ads] banner " + adUnitId + " Destroy"); }
	}

	public enum PurchaseResolutionType
	{
		Canceled = 0,
		Failure = 1,
		Invalid = 2,
		Success = 3,
	}

	public interface ICustomInAppPurchase
	{
		string ProductId { get; }
		void RecordResolution(PurchaseResolutionType resolution);
	}
}
