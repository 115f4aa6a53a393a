/*
 * Picks and shows ads from Unity Ads, Chartboost and AdMob through one MonoBehaviour singleton.
 * Start initializes Unity Ads, caches Chartboost ads, loads an AdMob interstitial, and starts a
 * download that can replace the provider rotation lists. The public show methods choose a provider
 * from a rotating index and start a coroutine that stores the caller's int callback in a
 * per-provider field. That provider's event handlers later log an analytics event, call the
 * callback once with the reward (0 on failure), clear it, and usually restore the screen
 * orientation. PlayerPrefs holds the ads-disabled flag and the timestamps and counters that limit
 * rewarded videos.
 */
using UnityEngine;
using System.Collections;
using ChartboostSDK;
using System;

public class AdsControllerNew : MonoBehaviour {
	
	public static AdsControllerNew instance;
	
	[SerializeField]
	private string unityAndroidGameId = "YOUR_UNITY_ANDROID_GAME_ID";
	[SerializeField]
	private string unityIosGameId = "YOUR_UNITY_IOS_GAME_ID";
	public string adConfigURL = "https://config.example/supportfiles/adconfig.txt";
	
	private bool testMode = false;
	/// <summary>
	/// Captured in Start and put back by RestoreOrientation after ads end.
	/// </summary>
	private ScreenOrientation originalOrientation;
	
	private void Awake ()
	{
		instance = this;
	}
	
	private void Start ()
	{
		string gameId = null;
		originalOrientation = Screen.orientation;
		gameId = unityAndroidGameId;
		// Test mode is on whenever AnalyticsController.IsLiveVersion is false.
		testMode = !AnalyticsController.IsLiveVersion;
		// Initialize runs only on supported platforms and only if no earlier call already
		// initialized the SDK.
		if (UnityEngine.Advertisements.Advertisement.isSupported && !UnityEngine.Advertisements.Advertisement.isInitialized) {
			UnityEngine.Advertisements.Advertisement.Initialize(gameId, testMode);
		}
		// The download runs as a coroutine, so until it finishes the default rotation lists below
		// are used.
		StartCoroutine (UpdateServices ());
		ChartboostSetup ();
		AdMobSetup ();
	}
		
	/// <summary>
	/// Called from the ad result handlers, so the game returns to the orientation it had at Start.
	/// </summary>
	private void RestoreOrientation ()
	{
		Screen.orientation = originalOrientation;
	}

	#region DisableAds
	/// <summary>
	/// A missing key reads as 0, so ads count as enabled until DisableAds stores 1. ShowBanner and
	/// ShowInterstitial check this; the rewarded video methods do not.
	/// </summary>
	public bool AdsEnabled ()
	{
		return PlayerPrefs.GetInt ("AdsDisabled", 0) == 0;
	}

	/// <summary>
	/// The flag is saved first, then any visible banner is hidden, then the backend is asked to
	/// save preferences.
	/// </summary>
	public void DisableAds ()
	{
		PlayerPrefs.SetInt ("AdsDisabled", 1);
		HideBanner();
		BackendController.instance.SavePreferences();
	}
	#endregion

	#region Unity Ads
	/// <summary>
	/// Both fields hold one pending Unity video request; a new request overwrites them, and the
	/// result callback clears only the callback.
	/// </summary>
	private int UnityAdsResultReward;
	private Actions.VoidInt UnityAdsResultOnEnd;
	
	/// <summary>
	/// True only if the SDK is supported, initialized and reports its default placement ready.
	/// </summary>
	private bool IsUnitySupportedAndReady ()
	{
		if (UnityEngine.Advertisements.Advertisement.isSupported && UnityEngine.Advertisements.Advertisement.isInitialized && UnityEngine.Advertisements.Advertisement.IsReady ()) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Waits in 0.1 second steps until Unity Ads is initialized and ready. When the accumulated
	/// timer passes 2 seconds (about twenty polls), it logs a failed event and calls onEnd(0).
	/// Otherwise it mutes audio, stores the request, and shows the "video" placement. The result
	/// arrives in UnityAdsResultCallback.
	/// </summary>
	private IEnumerator UnityShowRewardedVideoTask (int reward, Actions.VoidInt onEnd)
	{
		// On unsupported platforms the callback gets 0 at once and no analytics event is logged.
		if (!UnityEngine.Advertisements.Advertisement.isSupported) {
			Debug.Log ("(Unity) Ads not supported.");
			if (onEnd != null) {
				onEnd (0);
			}
			yield break;
		}
		float timer = 0;
		while (!UnityEngine.Advertisements.Advertisement.isInitialized || !UnityEngine.Advertisements.Advertisement.IsReady ()) {
			yield return new WaitForSeconds (0.1f);
			timer += 0.1f;
			if (timer > 2f) {
				AnalyticsController.instance.ResetEvent("adVideo");//web analytics
				AnalyticsController.instance.BuildEvent("adVideo", "provider", "unity");
				AnalyticsController.instance.BuildEvent("adVideo", "success", false);
				AnalyticsController.instance.BuildEvent("adVideo", "rewardable", false);
				AnalyticsController.instance.LogEvent("adVideo");
				if (onEnd != null) {
					onEnd (0);
				}
				yield break;
			}
		}
		// Muted before showing; UnityAdsResultCallback unmutes only the channels that Settings has
		// enabled.
		AudioController.instance.MuteMusic ();
		AudioController.instance.MuteSounds ();
		UnityAdsResultOnEnd = onEnd;
		UnityAdsResultReward = reward;
		UnityEngine.Advertisements.ShowOptions options = new UnityEngine.Advertisements.ShowOptions();
		options.resultCallback += UnityAdsResultCallback;
		UnityEngine.Advertisements.Advertisement.Show("video", options);
	}
	
	/// <summary>
	/// Skipped counts as a success but not as rewardable; only Finished passes the stored reward.
	/// For example, with reward 10, Finished gives onEnd(10) and Skipped gives onEnd(0). The
	/// callback is cleared after use, so a later result cannot pay twice.
	/// </summary>
	private void UnityAdsResultCallback (UnityEngine.Advertisements.ShowResult result)
	{
		if (Settings.music) {
			AudioController.instance.UnMuteMusic ();
		}
		if (Settings.sounds) {
			AudioController.instance.UnMuteSounds ();
		}
		AnalyticsController.instance.ResetEvent("adVideo");//web analytics
		AnalyticsController.instance.BuildEvent("adVideo", "provider", "unity");
		AnalyticsController.instance.BuildEvent("adVideo", "success", result != UnityEngine.Advertisements.ShowResult.Failed);
		AnalyticsController.instance.BuildEvent("adVideo", "rewardable", result == UnityEngine.Advertisements.ShowResult.Finished);
		AnalyticsController.instance.LogEvent("adVideo");
		int reward = 0;
		if (result == UnityEngine.Advertisements.ShowResult.Finished) {
			reward = UnityAdsResultReward;
		}
		if (UnityAdsResultOnEnd != null) {
			UnityAdsResultOnEnd (reward);
			UnityAdsResultOnEnd = null;
		}
		RestoreOrientation();
	}
	#endregion

	#region Chartboost Ads
	/// <summary>
	/// Caches an interstitial and a rewarded video at the default location unless one is already
	/// cached, then subscribes every handler. Start is the only caller shown, so each handler is
	/// subscribed once.
	/// </summary>
	private void ChartboostSetup ()
	{
		if (!Chartboost.hasInterstitial (CBLocation.Default)) {
			Chartboost.cacheInterstitial (CBLocation.Default);
		}
		if (!Chartboost.hasRewardedVideo (CBLocation.Default)) {
			Chartboost.cacheRewardedVideo (CBLocation.Default);
		}
		Chartboost.didCloseInterstitial += Chartboost_didCloseInterstitial;
		Chartboost.didDismissInterstitial += Chartboost_didDismissInterstitial;
		Chartboost.didFailToLoadInterstitial += Chartboost_didFailToLoadInterstitial;
		Chartboost.didDisplayInterstitial += Chartboost_didDisplayInterstitial;
		Chartboost.didClickInterstitial += Chartboost_didClickInterstitial;
		Chartboost.didClickRewardedVideo += Chartboost_didClickRewardedVideo;
		Chartboost.didCloseRewardedVideo += Chartboost_didCloseRewardedVideo;
		Chartboost.didCompleteRewardedVideo += Chartboost_didCompleteRewardedVideo;
		Chartboost.didDismissRewardedVideo += Chartboost_didDismissRewardedVideo;
		Chartboost.didDisplayRewardedVideo += Chartboost_didDisplayRewardedVideo;
		Chartboost.didFailToLoadRewardedVideo += Chartboost_didFailToLoadRewardedVideo;
	}
	
	/// <summary>
	/// Each Chartboost interstitial handler pays only while a callback is pending and then clears
	/// it. Whichever of click, display, dismiss or close fires first delivers the value 1, and the
	/// rest find null.
	/// </summary>
	private void Chartboost_didClickInterstitial (CBLocation obj)
	{
		if (chartboostInterstitialOnEnd != null) {
			AnalyticsController.instance.ResetEvent("adInterstitial");//web analytics
			AnalyticsController.instance.BuildEvent("adInterstitial", "provider", "chartboost");
			AnalyticsController.instance.BuildEvent("adInterstitial", "success", true);
			AnalyticsController.instance.LogEvent("adInterstitial");
			chartboostInterstitialOnEnd (chartboostInterstitialValue);
			chartboostInterstitialOnEnd = null;
		}
	}
	
	/// <summary>
	/// A failed load delivers 0. Orientation is not restored here, unlike in dismiss and close.
	/// </summary>
	private void Chartboost_didFailToLoadInterstitial (CBLocation arg1, CBImpressionError arg2)
	{
		if (chartboostInterstitialOnEnd != null) {
			AnalyticsController.instance.ResetEvent("adInterstitial");//web analytics
			AnalyticsController.instance.BuildEvent("adInterstitial", "provider", "chartboost");
			AnalyticsController.instance.BuildEvent("adInterstitial", "success", false);
			AnalyticsController.instance.LogEvent("adInterstitial");
			chartboostInterstitialOnEnd (0);
			chartboostInterstitialOnEnd = null;
		}
	}
	
	/// <summary>
	/// Orientation is restored even when no callback is pending.
	/// </summary>
	private void Chartboost_didDismissInterstitial (CBLocation obj)
	{
		if (chartboostInterstitialOnEnd != null) {
			AnalyticsController.instance.ResetEvent("adInterstitial");//web analytics
			AnalyticsController.instance.BuildEvent("adInterstitial", "provider", "chartboost");
			AnalyticsController.instance.BuildEvent("adInterstitial", "success", true);
			AnalyticsController.instance.LogEvent("adInterstitial");
			chartboostInterstitialOnEnd (chartboostInterstitialValue);
			chartboostInterstitialOnEnd = null;
		}
		RestoreOrientation();
	}
	
	private void Chartboost_didCloseInterstitial (CBLocation obj)
	{
		if (chartboostInterstitialOnEnd != null) {
			AnalyticsController.instance.ResetEvent("adInterstitial");//web analytics
			AnalyticsController.instance.BuildEvent("adInterstitial", "provider", "chartboost");
			AnalyticsController.instance.BuildEvent("adInterstitial", "success", true);
			AnalyticsController.instance.LogEvent("adInterstitial");
			chartboostInterstitialOnEnd (chartboostInterstitialValue);
			chartboostInterstitialOnEnd = null;
		}
		RestoreOrientation();
	}
	
	private void Chartboost_didDisplayInterstitial (CBLocation obj)
	{
		if (chartboostInterstitialOnEnd != null) {
			AnalyticsController.instance.ResetEvent("adInterstitial");//web analytics
			AnalyticsController.instance.BuildEvent("adInterstitial", "provider", "chartboost");
			AnalyticsController.instance.BuildEvent("adInterstitial", "success", true);
			AnalyticsController.instance.LogEvent("adInterstitial");
			chartboostInterstitialOnEnd (chartboostInterstitialValue);
			chartboostInterstitialOnEnd = null;
		}
	}
	
	/// <summary>
	/// Pays 0 and restores orientation only when a rewarded request is pending.
	/// </summary>
	private void Chartboost_didFailToLoadRewardedVideo (CBLocation arg1, CBImpressionError arg2)
	{
		if (chartboostRewardedVideoOnEnd != null) {
			AnalyticsController.instance.ResetEvent("adVideo");//web analytics
			AnalyticsController.instance.BuildEvent("adVideo", "provider", "chartboost");
			AnalyticsController.instance.BuildEvent("adVideo", "rewardable", false);
			AnalyticsController.instance.BuildEvent("adVideo", "success", false);
			AnalyticsController.instance.LogEvent("adVideo");
			chartboostRewardedVideoOnEnd (0);
			chartboostRewardedVideoOnEnd = null;
			RestoreOrientation();
		}
	}
	
	/// <summary>
	/// Display already delivers the full reward, so dismiss, complete, close or click arriving
	/// later find the callback cleared.
	/// </summary>
	private void Chartboost_didDisplayRewardedVideo (CBLocation obj)
	{
		if (chartboostRewardedVideoOnEnd != null) {
			AnalyticsController.instance.ResetEvent("adVideo");//web analytics
			AnalyticsController.instance.BuildEvent("adVideo", "provider", "chartboost");
			AnalyticsController.instance.BuildEvent("adVideo", "rewardable", true);
			AnalyticsController.instance.BuildEvent("adVideo", "success", true);
			AnalyticsController.instance.LogEvent("adVideo");
			chartboostRewardedVideoOnEnd (chartboostRewardedVideoValue);
			chartboostRewardedVideoOnEnd = null;
		}
	}
	
	private void Chartboost_didDismissRewardedVideo (CBLocation obj)
	{
		if (chartboostRewardedVideoOnEnd != null) {
			AnalyticsController.instance.ResetEvent("adVideo");//web analytics
			AnalyticsController.instance.BuildEvent("adVideo", "provider", "chartboost");
			AnalyticsController.instance.BuildEvent("adVideo", "rewardable", true);
			AnalyticsController.instance.BuildEvent("adVideo", "success", true);
			AnalyticsController.instance.LogEvent("adVideo");
			chartboostRewardedVideoOnEnd (chartboostRewardedVideoValue);
			chartboostRewardedVideoOnEnd = null;
		}
		RestoreOrientation();
	}
	
	/// <summary>
	/// arg2 is not used; the payout is the value stored when the video was requested.
	/// </summary>
	private void Chartboost_didCompleteRewardedVideo (CBLocation arg1, int arg2)
	{
		if (chartboostRewardedVideoOnEnd != null) {
			AnalyticsController.instance.ResetEvent("adVideo");//web analytics
			AnalyticsController.instance.BuildEvent("adVideo", "provider", "chartboost");
			AnalyticsController.instance.BuildEvent("adVideo", "rewardable", true);
			AnalyticsController.instance.BuildEvent("adVideo", "success", true);
			AnalyticsController.instance.LogEvent("adVideo");
			chartboostRewardedVideoOnEnd (chartboostRewardedVideoValue);
			chartboostRewardedVideoOnEnd = null;
		}
		RestoreOrientation();
	}
	
	/// <summary>
	/// Logs rewardable as false, but still passes the stored reward value to the callback.
	/// </summary>
	private void Chartboost_didCloseRewardedVideo (CBLocation obj)
	{
		if (chartboostRewardedVideoOnEnd != null) {
			AnalyticsController.instance.ResetEvent("adVideo");//web analytics
			AnalyticsController.instance.BuildEvent("adVideo", "provider", "chartboost");
			AnalyticsController.instance.BuildEvent("adVideo", "rewardable", false);
			AnalyticsController.instance.BuildEvent("adVideo", "success", true);
			AnalyticsController.instance.LogEvent("adVideo");
			chartboostRewardedVideoOnEnd (chartboostRewardedVideoValue);
			chartboostRewardedVideoOnEnd = null;
		}
		RestoreOrientation();
	}
	
	private void Chartboost_didClickRewardedVideo (CBLocation obj)
	{
		if (chartboostRewardedVideoOnEnd != null) {
			AnalyticsController.instance.ResetEvent("adVideo");//web analytics
			AnalyticsController.instance.BuildEvent("adVideo", "provider", "chartboost");
			AnalyticsController.instance.BuildEvent("adVideo", "rewardable", true);
			AnalyticsController.instance.BuildEvent("adVideo", "success", true);
			AnalyticsController.instance.LogEvent("adVideo");
			chartboostRewardedVideoOnEnd (chartboostRewardedVideoValue);
			chartboostRewardedVideoOnEnd = null;
		}
	}
	
	/// <summary>
	/// Pending Chartboost callbacks and the values they receive on success; the interstitial value
	/// is set to 1 on each request.
	/// </summary>
	private Actions.VoidInt chartboostInterstitialOnEnd;
	private int chartboostInterstitialValue;
	private Actions.VoidInt chartboostRewardedVideoOnEnd;
	private int chartboostRewardedVideoValue;
	
	/// <summary>
	/// Records the request and asks Chartboost to show at once without checking the cache; the
	/// coroutine ends immediately and the result comes through the interstitial handlers.
	/// </summary>
	private IEnumerator ChartboostShowInterstitial (Actions.VoidInt onEnd)
	{
		chartboostInterstitialOnEnd = onEnd;
		chartboostInterstitialValue = 1;
		Chartboost.showInterstitial (CBLocation.Default);
		yield break;
	}
	
	/// <summary>
	/// Same pattern as the interstitial: stores the caller's reward and callback, asks for the
	/// video, and leaves payment to the rewarded video handlers.
	/// </summary>
	private IEnumerator ChartboostShowRewardedVideoTask (int reward, Actions.VoidInt onEnd)
	{
		chartboostRewardedVideoOnEnd = onEnd;
		chartboostRewardedVideoValue = reward;
		Chartboost.showRewardedVideo (CBLocation.Default);
		yield break;
	}
	#endregion

	#region AdMob
	/// <summary>
	/// The current interstitial and banner are replaced, never reused, after each show or banner
	/// request.
	/// </summary>
	private GoogleMobileAds.Api.InterstitialAd adMobInterstitial;
	private GoogleMobileAds.Api.BannerView adMobBannerView;
	/// <summary>
	/// Set only when AdMobShowInterstitial actually shows an ad, and cleared by the first handler
	/// that pays.
	/// </summary>
	private Actions.VoidInt adMobInterstitialOnEnd;
	private string adUnitIdInterstitial = "YOUR_ADMOB_INTERSTITIAL_AD_UNIT_ID";
	private string adUnitIdBanner = "YOUR_ADMOB_BANNER_AD_UNIT_ID";
	
	private void AdMobSetup ()
	{
		PrepareAdMobInterstitial();
	}
	
	/// <summary>
	/// Unsubscribes from the old interstitial before destroying it, so its events no longer reach
	/// these handlers. It then creates a new one, loads it with a default request, and subscribes
	/// the handlers. Each shown interstitial leads back here, so a fresh one is loading for the
	/// next call.
	/// </summary>
	private void PrepareAdMobInterstitial ()
	{
		if (adMobInterstitial != null) {
			adMobInterstitial.OnAdFailedToLoad -= AdMobInterstitial_OnAdFailedToLoad;
			adMobInterstitial.OnAdLoaded -= AdMobInterstitial_OnAdLoaded;
			adMobInterstitial.OnAdClosed -= AdMobInterstitial_OnAdClosed;
			adMobInterstitial.OnAdLeavingApplication -= AdMobInterstitial_OnAdLeavingApplication;
			adMobInterstitial.Destroy ();
			adMobInterstitial = null;
		}
		adMobInterstitial = new GoogleMobileAds.Api.InterstitialAd (adUnitIdInterstitial);
		GoogleMobileAds.Api.AdRequest.Builder b = new GoogleMobileAds.Api.AdRequest.Builder ();
		GoogleMobileAds.Api.AdRequest request = b.Build ();
		adMobInterstitial.LoadAd (request);
		adMobInterstitial.OnAdFailedToLoad += AdMobInterstitial_OnAdFailedToLoad;
		adMobInterstitial.OnAdLoaded += AdMobInterstitial_OnAdLoaded;
		adMobInterstitial.OnAdClosed += AdMobInterstitial_OnAdClosed;
		adMobInterstitial.OnAdLeavingApplication += AdMobInterstitial_OnAdLeavingApplication;
	}
	
	/// <summary>
	/// Leaving the app through the ad counts as success with value 1, and a new interstitial is
	/// prepared.
	/// </summary>
	private void AdMobInterstitial_OnAdLeavingApplication (object sender, System.EventArgs e)
	{
		if (adMobInterstitialOnEnd != null) {
			AnalyticsController.instance.ResetEvent("adInterstitial");//web analytics
			AnalyticsController.instance.BuildEvent("adInterstitial", "provider", "admob");
			AnalyticsController.instance.BuildEvent("adInterstitial", "success", true);
			AnalyticsController.instance.LogEvent("adInterstitial");
			adMobInterstitialOnEnd (1);
			adMobInterstitialOnEnd = null;
			PrepareAdMobInterstitial ();
		}
	}
	
	/// <summary>
	/// Closing pays 1 and prepares the next interstitial if a callback was pending; orientation is
	/// restored either way.
	/// </summary>
	private void AdMobInterstitial_OnAdClosed (object sender, System.EventArgs e)
	{
		if (adMobInterstitialOnEnd != null) {
			AnalyticsController.instance.ResetEvent("adInterstitial");//web analytics
			AnalyticsController.instance.BuildEvent("adInterstitial", "provider", "admob");
			AnalyticsController.instance.BuildEvent("adInterstitial", "success", true);
			AnalyticsController.instance.LogEvent("adInterstitial");
			adMobInterstitialOnEnd (1);
			adMobInterstitialOnEnd = null;
			PrepareAdMobInterstitial ();
		}
		RestoreOrientation();
	}
	
	private void AdMobInterstitial_OnAdLoaded (object sender, System.EventArgs e)
	{
		
	}
	
	/// <summary>
	/// Reloads only when a callback was pending. If the load at startup fails, nothing retries
	/// here, so IsAdMobInterstitialReady stays false and ShowInterstitial falls back to Chartboost.
	/// </summary>
	private void AdMobInterstitial_OnAdFailedToLoad (object sender, GoogleMobileAds.Api.AdFailedToLoadEventArgs e)
	{
		if (adMobInterstitialOnEnd != null) {
			AnalyticsController.instance.ResetEvent("adInterstitial");//web analytics
			AnalyticsController.instance.BuildEvent("adInterstitial", "provider", "admob");
			AnalyticsController.instance.BuildEvent("adInterstitial", "success", false);
			AnalyticsController.instance.LogEvent("adInterstitial");
			adMobInterstitialOnEnd (0);
			adMobInterstitialOnEnd = null;
			PrepareAdMobInterstitial ();
		}
		RestoreOrientation();
	}
	
	/// <summary>
	/// Destroys any previous banner before creating a standard-size banner at the bottom and
	/// loading it. Repeated ShowBanner calls therefore keep only one banner alive.
	/// </summary>
	private IEnumerator AdMobShowBannerTask ()
	{
		if (adMobBannerView != null) {
			adMobBannerView.OnAdLoaded -= AdMobBannerView_OnAdLoaded;
			adMobBannerView.OnAdFailedToLoad -= AdMobBannerView_OnAdFailedToLoad;
			adMobBannerView.Destroy ();
			adMobBannerView = null;
		}
		adMobBannerView = new GoogleMobileAds.Api.BannerView (adUnitIdBanner, GoogleMobileAds.Api.AdSize.Banner, GoogleMobileAds.Api.AdPosition.Bottom);
		adMobBannerView.OnAdLoaded += AdMobBannerView_OnAdLoaded;
		adMobBannerView.OnAdFailedToLoad += AdMobBannerView_OnAdFailedToLoad;
		GoogleMobileAds.Api.AdRequest.Builder b = new GoogleMobileAds.Api.AdRequest.Builder ();
		GoogleMobileAds.Api.AdRequest request = b.Build ();
		adMobBannerView.LoadAd (request);
		yield break;
	}
	
	/// <summary>
	/// Banner events only log analytics; no caller callback is involved.
	/// </summary>
	private void AdMobBannerView_OnAdFailedToLoad (object sender, GoogleMobileAds.Api.AdFailedToLoadEventArgs e)
	{
		AnalyticsController.instance.ResetEvent("adBanner");//web analytics
		AnalyticsController.instance.BuildEvent("adBanner", "provider", "admob");
		AnalyticsController.instance.BuildEvent("adBanner", "success", false);
		AnalyticsController.instance.LogEvent("adBanner");
	}
	
	private void AdMobBannerView_OnAdLoaded (object sender, System.EventArgs e)
	{
		AnalyticsController.instance.ResetEvent("adBanner");//web analytics
		AnalyticsController.instance.BuildEvent("adBanner", "provider", "admob");
		AnalyticsController.instance.BuildEvent("adBanner", "success", true);
		AnalyticsController.instance.LogEvent("adBanner");
	}
	
	/// <summary>
	/// Hides without destroying; the next AdMobShowBannerTask destroys this view and builds a new
	/// one.
	/// </summary>
	private IEnumerator AdMobHideBannerTask ()
	{
		if (adMobBannerView != null) {
			adMobBannerView.Hide ();
		}
		yield break;
	}
	
	/// <summary>
	/// False before any interstitial exists or while the current one is still loading.
	/// </summary>
	private bool IsAdMobInterstitialReady ()
	{
		if (adMobInterstitial == null) {
			return false;
		}
		return adMobInterstitial.IsLoaded ();
	}
	
	/// <summary>
	/// The callback is stored only when an ad is really shown. A missing or unloaded interstitial
	/// answers 0 right away, so the caller is never left waiting.
	/// </summary>
	private IEnumerator AdMobShowInterstitial (Actions.VoidInt onEnd)
	{
		if (adMobInterstitial == null) {
			if (onEnd != null) {
				onEnd (0);
			}
			yield break;
		}
		if (adMobInterstitial.IsLoaded ()) {
			adMobInterstitialOnEnd = onEnd;
			adMobInterstitial.Show ();
		}
		else {
			if (onEnd != null) {
				onEnd (0);
			}
		}
		yield break;
	}
	#endregion

	#region Supported Ads and Services
	/// <summary>
	/// Defaults until UpdateServices replaces them. Names are compared exactly with "chartboost";
	/// for interstitials any other name means AdMob when it is loaded, and for videos any other
	/// name means Unity Ads when it is ready.
	/// </summary>
	private string[] interstitialServices = {"chartboost", "admob"};
	private string[] videoServices = {"chartboost"};

	public void ShowBanner ()
	{
		if (AdsEnabled ()) {
			StartCoroutine (AdMobShowBannerTask ());
		}
	}
	
	/// <summary>
	/// Hides regardless of the ads-disabled flag, so DisableAds can use it.
	/// </summary>
	public void HideBanner ()
	{
		StartCoroutine (AdMobHideBannerTask ());
	}
	
	/// <summary>
	/// Index into interstitialServices. It advances on every enabled call, even when the chosen
	/// provider falls back to Chartboost. With {"chartboost","admob"}: call 1 uses Chartboost, call
	/// 2 uses AdMob if loaded (otherwise Chartboost), and call 3 wraps back to index 0.
	/// </summary>
	private int interstitialService = 0;
	
	public void ShowInterstitial (Actions.VoidInt onEnd)
	{
		if (AdsEnabled ()) {
			string service = interstitialServices [interstitialService];
			if (service.Equals ("chartboost") || !IsAdMobInterstitialReady ()) {
				UnityEngine.Debug.Log ("Showing interstitial from Chartboost");
				StartCoroutine (ChartboostShowInterstitial (onEnd));
			}
			else {
				UnityEngine.Debug.Log ("Showing interstitial from AdMob");
				StartCoroutine (AdMobShowInterstitial (onEnd));
			}
			
			interstitialService++;
			if (interstitialService >= interstitialServices.Length) {
				interstitialService = 0;
			}
		}
		else {
			// With ads disabled the callback still runs, with 0, so callers can continue.
			if (onEnd != null) {
				onEnd (0);
			}
		}
	}
	
	private int videoService = 0;
	
	/// <summary>
	/// True when more than 3600 seconds have passed since the stored time. For example, with a last
	/// time of 10000, 13601 gives 3601 and true, while 13600 gives false.
	/// </summary>
	public bool CanShowCoinsVideo ()
	{
		int currentTime = AnalyticsController.GetUTCSecondsSinceNotSoLongAgo ();
		int lastTime = PlayerPrefs.GetInt ("LastCoinsVideoTime", 0);
		return currentTime - lastTime > 3600;
	}

	/// <summary>
	/// The timestamp is written before the ad is shown, so the one-hour wait starts even if the
	/// video fails. This method does not check CanShowCoinsVideo itself, and the reward is fixed at
	/// 10.
	/// </summary>
	public void ShowCoinsVideo (Actions.VoidInt onEnd)
	{
		int currentTime = AnalyticsController.GetUTCSecondsSinceNotSoLongAgo ();
		PlayerPrefs.SetInt ("LastCoinsVideoTime", currentTime);
		string service = videoServices [videoService];
		if (service.Equals ("chartboost") || !IsUnitySupportedAndReady ()) {
			UnityEngine.Debug.Log ("Showing Chartboost Rewarded Video for coins...");
			StartCoroutine (ChartboostShowRewardedVideoTask(10, onEnd));
		}
		else {
			UnityEngine.Debug.Log ("Showing Unity Rewarded Video for coins...");
			StartCoroutine (UnityShowRewardedVideoTask(10, onEnd));
		}
		
		videoService++;
		if (videoService >= videoServices.Length) {
			videoService = 0;
		}
	}

	/// <summary>
	/// The window is 14400 seconds and starts at the first video in it. Once the window has passed,
	/// the count is reset and the answer is true; inside it, fewer than 4 videos are allowed. For
	/// example, with four videos starting at time 1000, time 15400 gives a difference of 14400,
	/// which is not greater, so the answer is false; time 15401 gives true.
	/// </summary>
	public bool CanShow2ndChanceVideo ()
	{
		int currentTime = AnalyticsController.GetUTCSecondsSinceNotSoLongAgo ();
		int videoCount = PlayerPrefs.GetInt ("SecondChanceVideoCount", 0);
		int lastTime = PlayerPrefs.GetInt ("LastSecondChanceVideoTime", 0);
		if (currentTime - lastTime > 4 * 3600) {	// cap is 4 per 4 hours
			PlayerPrefs.SetInt ("SecondChanceVideoCount", 0);
			return true;
		}
		return videoCount < 4;
	}
	
	/// <summary>
	/// Does the same window reset as CanShow2ndChanceVideo, then counts this request before the ad
	/// result is known, so failed or unfinished videos still use one of the four.
	/// </summary>
	public void Show2ndChanceVideo (Actions.VoidInt onEnd)
	{
		int currentTime = AnalyticsController.GetUTCSecondsSinceNotSoLongAgo ();
		int lastTime = PlayerPrefs.GetInt ("LastSecondChanceVideoTime", 0);
		if (currentTime - lastTime > 4 * 3600) {	// reset counter if 4 hours were passed
			PlayerPrefs.SetInt ("SecondChanceVideoCount", 0);
		}
		int videoCount = PlayerPrefs.GetInt ("SecondChanceVideoCount", 0);
		if (videoCount == 0) {	// first time this time , store last time
			PlayerPrefs.SetInt ("LastSecondChanceVideoTime", currentTime);
		}
		videoCount++;
		PlayerPrefs.SetInt ("SecondChanceVideoCount", videoCount); // increase counter
		string service = videoServices [videoService];
		if (service.Equals ("chartboost") || !IsUnitySupportedAndReady ()) {
			StartCoroutine (ChartboostShowRewardedVideoTask(10, onEnd));
		}
		else {
			StartCoroutine (UnityShowRewardedVideoTask(10, onEnd));
		}
		videoService++;
		if (videoService >= videoServices.Length) {
			videoService = 0;
		}
	}
	#endregion
	#region Custom Service Manager (stored on the server)
	private IEnumerator UpdateServices ()
	{
		WWW www = new WWW (adConfigURL);
		yield return www;
		string configuration = www.text;
		try {
			string[] lines = configuration.Split('\n');
			// If the text has only one line, the interstitial list and index are already replaced
			// when reading lines[1] throws, and the video list keeps its old value.
			interstitialServices = lines[0].Split(',');
			interstitialService = 0;
			videoServices = lines[1].Split(',');
			videoService = 0;
			Debug.LogWarning("Loaded ads configuration: ");
			for (int i =  0; i < interstitialServices.Length; i++) {
				Debug.LogWarning("Interstitial: " + interstitialServices[i]);
			}
			for (int i = 0; i < videoServices.Length; i++) {
				Debug.LogWarning("Video: " + videoServices[i]);
			}
		} catch (Exception e) {
			Debug.LogError("Could not parse Ad services configuration: " + e.Message);
		}
	}
	#endregion
}
