/*
 * Requests both ads on Start, each built by CreateRequest, which adds the "npa" extra once the
 * player has accepted only non-personalised ads. Every close of an ad requests a new ad object, so
 * the next show uses a fresh load. rewardBasedVideoLoaded tracks the video for other code: the
 * load callback sets it, and each request and each play clears it. Awake sets instance and Start
 * fills the ad fields; the show methods dereference those fields, so they throw if called before
 * Start.
 */
using UnityEngine;
using System;
using GoogleMobileAds.Api;
using DigIt;

// Loads an interstitial and a rewarded video, shows them, and hands the video's reward to what
// asked for it: the shop's rewarded-video pack, or else the game view's skip button.
public class AdsManager : MonoBehaviour {
	public static AdsManager instance;
	public string interstitialUnitID = "interstitial";
	public string rewardedVideoUnitID = "rewarded_video";
	[HideInInspector]
	public bool rewardBasedVideoLoaded;

	private InterstitialAd interstitial;
	private RewardedAd rewardedVideo;

	void Awake() {
		instance = this;
	}

	void Start() {
		MobileAds.Initialize(GameGlobals.appID);
		RequestInterstitial();
		RequestRewardedVideo();
	}

	private AdRequest CreateRequest() {
		AdRequest.Builder builder = new AdRequest.Builder();
		// The choice is kept in PlayerPrefs, so it also holds for requests made in later sessions.
		if (PlayerPrefs.GetInt("npa", 0) == 1) {
			builder.AddExtra("npa", "1");
		}
		return builder.Build();
	}

	private void RequestInterstitial() {
		interstitial = new InterstitialAd(interstitialUnitID);
		interstitial.OnAdClosed += (sender, args) => RequestInterstitial();
		interstitial.LoadAd(CreateRequest());
	}

	private void RequestRewardedVideo() {
		rewardBasedVideoLoaded = false;
		rewardedVideo = new RewardedAd(rewardedVideoUnitID);
		rewardedVideo.OnAdLoaded += (sender, args) => rewardBasedVideoLoaded = true;
		rewardedVideo.OnUserEarnedReward += HandleUserEarnedReward;
		rewardedVideo.OnAdClosed += (sender, args) => RequestRewardedVideo();
		rewardedVideo.LoadAd(CreateRequest());
	}

	public void ShowIntersitialOnRestartLevel() {
		if (interstitial.IsLoaded()) {
			Debug.Log("AdsManager: show interstitial");
			interstitial.Show();
		}
	}

	public void PlayRewardedVideo() {
		if (rewardedVideo.IsLoaded()) {
			Debug.Log("AdsManager: play rewarded video");
			// Cleared before Show because closing the video starts a new load, and the flag must
			// stay false until that load completes.
			rewardBasedVideoLoaded = false;
			rewardedVideo.Show();
		}
	}

	private void HandleUserEarnedReward(object sender, Reward reward) {
		// In the shop, every pack slot with rewarded_video 1 is granted through the purchase path
		// with an empty second argument; if pack2 and pack4 are both flagged, both are granted,
		// and empty slots are skipped. In any other state the reward skips the level.
		if (UIManager.state == GameState.shopView) {
			foreach (LocalDB.Product pack in new[] { ShopView.instance.pack1, ShopView.instance.pack2, ShopView.instance.pack3, ShopView.instance.pack4 }) {
				if (pack != null && pack.rewarded_video == 1) {
					IAPManager.OnPurchaseIAPSucceeded(pack.product_id, string.Empty);
				}
			}
		} else {
			GameManager.instance.SkipLevel();
		}
	}

	public void GDPR_OnlyNonPersonalAdsAccepted() {
		// Stored before the requests so that CreateRequest already adds the extra to them; the ads
		// loaded earlier are replaced.
		PlayerPrefs.SetInt("npa", 1);
		RequestInterstitial();
		RequestRewardedVideo();
	}
}
