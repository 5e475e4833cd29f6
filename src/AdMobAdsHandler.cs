/*
 * Runs AdMob banner, interstitial and rewarded video ads for a Unity scene. Start builds all three
 * ads. The banner loads at once and shows itself from its loaded callback. The interstitial and
 * the rewarded video load only when REQ_InterstitialAd or REQ_RewardBasedVideoAd is called, and
 * each shows itself once loaded. The rewarded callbacks share isAdRewarded and
 * rewardedAdRequestModeIs: in coin mode a reward adds coins and saves the profile, while in play
 * mode the gameplay scene starts after a reward, a close without reward, a failed load, or a
 * 5-second wait with no load result.
 */
using GoogleMobileAds.Api;
using UnityEngine;

public class AdMobAdsHandler : MonoBehaviour
{
    /// <summary>
    /// TO_GET_COINS makes a reward add coins; TO_PLAY_GAME makes the rewarded flow end by loading
    /// the gameplay scene.
    /// </summary>
    public enum RewardedAdRequestMode { TO_GET_COINS, TO_PLAY_GAME }

    private BannerView bannerView;
    private InterstitialAd interstitialAd;
    private RewardBasedVideoAd rewardBasedVideoAd;

    private string interstitialAdUnitId;
    private string bannerAdUnitId;
    private string rewardBasedVideoAdUnitId;

    UI_Handler uI_HandlerRef;
    PTP_GAMEHANDLER.GameHandler PTP_GameHandlerRef;

    /// <summary>
    /// Reset to false by each rewarded request and set true by the reward callback, so the close
    /// callback that follows a reward does not start the game a second time.
    /// </summary>
    bool isAdRewarded;
    /// <summary>
    /// Set by REQ_RewardBasedVideoAd before loading, then read by the load step, the reward
    /// callback and StartGameAfterAdRewarded to pick coin or play behaviour.
    /// </summary>
    RewardedAdRequestMode rewardedAdRequestModeIs;

    private void Awake()
    {
        isAdRewarded = false;
        // Looked up once here; StartGameAfterAdRewarded calls into uI_HandlerRef, so a UI_Handler
        // must exist in the scene.
        uI_HandlerRef = FindObjectOfType<UI_Handler>();
        PTP_GameHandlerRef = FindObjectOfType<PTP_GAMEHANDLER.GameHandler>();
    }

    private void Start()
    {
        // Cleared here, then each Initialize method fills in its own id through its Set method
        // before creating the ad object.
        this.interstitialAdUnitId = string.Empty;
        this.bannerAdUnitId = string.Empty;
        this.rewardBasedVideoAdUnitId = string.Empty;


        // MobileAds.Initialize is called inside the banner setup, so it runs before the
        // interstitial and rewarded objects are built.
        InitializeBannerAdsEventsAndId();
        InitializeInterstitialAdEventsAndId();
        InitializeRewardBasedVideoAdEventsAndId();
    }

    #region Banner

    private void SetBannerAdUnitId()
    {
        bannerAdUnitId = "YOUR_BANNER_AD_UNIT_ID";
    }

    // Please visit for more info -> https://developers.google.com/admob/unity/banner
    private void InitializeBannerAdsEventsAndId()
    {
        SetBannerAdUnitId();
        MobileAds.Initialize(this.bannerAdUnitId);
        bannerView = new BannerView(bannerAdUnitId, AdSize.Banner, AdPosition.Top);


        // Handlers are attached before LoadBannerAds so that the loaded callback can show the
        // banner.
        bannerView.OnAdLoaded += this.HandleOnBannerAdLoaded;
        bannerView.OnAdFailedToLoad += this.HandleOnBannerAdFailedToLoad;

        LoadBannerAds();
    }

    private void LoadBannerAds()
    {
        // Request loading..
        AdRequest request = new AdRequest.Builder().Build();
        bannerView.LoadAd(request);
    }

    private void ShowBannerAds()
    {
        bannerView.Show();
    }

    // Callback functions..
    private void HandleOnBannerAdLoaded(object sender, System.EventArgs args)
    {
        Debug.Log("Banner Ads loaded.. Show Ads!");
        ShowBannerAds();
    }

    void HandleOnBannerAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        // A failed banner load is only logged; nothing retries it.
        Debug.Log("Banner Ads failed to load.. " + args.Message);
    }

    #endregion


    #region Interstitial

    private void SetInterstitialAdUnitId()
    {
        interstitialAdUnitId = "ca-app-pub-3940256099942544/1033173712";
    }

    private void InitializeInterstitialAdEventsAndId()
    {
        SetInterstitialAdUnitId();

        // The interstitial is created here but requested only through REQ_InterstitialAd.
        this.interstitialAd = new InterstitialAd(interstitialAdUnitId);

        this.interstitialAd.OnAdLoaded += this.HandleOninterstitialAdLoaded;
        this.interstitialAd.OnAdFailedToLoad += this.HandleOninterstitialAdFailedToLoad;
    }

    /// <summary>
    /// Each call builds a fresh AdRequest, and HandleOninterstitialAdLoaded displays the ad once it
    /// arrives.
    /// </summary>
    private void LoadInterstitialAd()
    {
        // Request loading..
            AdRequest request = new AdRequest.Builder().Build();

            interstitialAd.LoadAd(request);
    }

    private void ShowInterstitialAd()
    {
        // Show is reached only when IsLoaded is true; otherwise the call just logs.
        if (interstitialAd.IsLoaded())
        {
            interstitialAd.Show();
        }
        else
        {
            Debug.Log("No ad loaded yet.. ");
        }
    }

    void HandleOninterstitialAdLoaded(object sender, System.EventArgs args)
    {
        Debug.Log("Rewarded Ads loaded.. Show Ads!");
        // Showing from the loaded callback means a single REQ_InterstitialAd call leads straight
        // to display.
        ShowInterstitialAd();
    }

    void HandleOninterstitialAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        Debug.Log("Rewarded Ads failed to load.." + args.Message);
    }

    #endregion


    #region RewardBasedVideo

    private void SetRewardBasedVideoAdUnitId()
    {
        rewardBasedVideoAdUnitId = "YOUR_REWARDED_AD_UNIT_ID";
    }

    private void InitializeRewardBasedVideoAdEventsAndId()
    {
        SetRewardBasedVideoAdUnitId();

        // Get singleton reward based video ad reference.
        this.rewardBasedVideoAd = RewardBasedVideoAd.Instance;

        // Called when an ad request has successfully loaded.
        this.rewardBasedVideoAd.OnAdLoaded += this.HandleOnRewardBasedVideoAdLoaded;
        // Called when an ad request failed to load.
        this.rewardBasedVideoAd.OnAdFailedToLoad += this.HandleOnRewardBasedVideoAdFailedToLoad;
        // Called when the user should be rewarded for watching a video.
        this.rewardBasedVideoAd.OnAdRewarded += this.HandleRewardBasedVideoRewarded;
        // Called when the ad is closed.
        this.rewardBasedVideoAd.OnAdClosed += this.HandleRewardBasedVideoClosed;
    }

    private void LoadRewardBasedVideoAd()
    {
        // Fallback timer: in play mode, if neither the loaded nor the failed callback cancels it
        // within 5 seconds, StartGameAfterAdRewarded runs and the game starts without an ad.
        if (rewardedAdRequestModeIs == RewardedAdRequestMode.TO_PLAY_GAME)
        {
            //Timer 
            Invoke("StartGameAfterAdRewarded", 5.0f);
        }

        // Load the rewarded video ad with the request.
        this.rewardBasedVideoAd.LoadAd(new AdRequest.Builder().Build(), rewardBasedVideoAdUnitId);
    }

    private void ShowRewardBasedVideoAd()
    {
        if (this.rewardBasedVideoAd.IsLoaded())
        {
            this.rewardBasedVideoAd.Show();
        }
        else
        {
            Debug.Log("No ad loaded yet.. ");
        }
    }

    void HandleOnRewardBasedVideoAdLoaded(object sender, System.EventArgs args)
    {
        Debug.Log("RewardBased Video Ads loaded.. Show Ads!");
        // Cancel Function..
        CancelInvoke("StartGameAfterAdRewarded");

        // The timer is cancelled just before showing, so the scene cannot start loading while the
        // video plays.
        ShowRewardBasedVideoAd();
    }

    /// <summary>
    /// A failed load cancels the 5-second fallback and starts the game at once; in coin mode
    /// StartGameAfterAdRewarded does nothing.
    /// </summary>
    void HandleOnRewardBasedVideoAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        Debug.Log("RewardBased Video Ads failed to load.." + args.Message);
        CancelInvoke("StartGameAfterAdRewarded");
        StartGameAfterAdRewarded();
    }

    void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        // Set before anything else so the close callback sees that this viewing already paid out.
        isAdRewarded = true;

        if (rewardedAdRequestModeIs == RewardedAdRequestMode.TO_GET_COINS)
        {
            // Reward.Amount is a double, so the cast truncates: an amount of 2.9 adds 2 coins.
            Globals.profileDetails.Coins += (int)args.Amount;
            // The updated profile is written to the local table first and then submitted, with
            // both components found fresh on each reward.
            FindObjectOfType<DatabaseManager>().UpdateTable<PlayerProfile>(Globals.profileDetails);
            FindObjectOfType<ProfilePlayer>().SubmitPlayerProfile();

        }
        else
        {
            StartGameAfterAdRewarded();
        }
    }

    void HandleRewardBasedVideoClosed(object sender, System.EventArgs args)
    {
        // In play mode, closing early still starts the game; in coin mode StartGameAfterAdRewarded
        // does nothing, so no coins are given.
        if (!isAdRewarded)
        {
            StartGameAfterAdRewarded();
        }
    }
    #endregion

    private void StartGameAfterAdRewarded()
    {
        // Coin mode never loads the scene, which lets every rewarded callback call this method
        // whatever the mode.
        if (rewardedAdRequestModeIs == RewardedAdRequestMode.TO_PLAY_GAME)
        {
            uI_HandlerRef.StartLoadGameplaySceneCoroutine();
        }
    }

    public void REQ_InterstitialAd()
    {
        LoadInterstitialAd();
    }

    public void REQ_RewardBasedVideoAd(RewardedAdRequestMode requestMode)
    {
        // Mode and flag are reset before loading so the callbacks for this request act on it
        // rather than on the previous one.
        rewardedAdRequestModeIs = requestMode;
        isAdRewarded = false;
        LoadRewardBasedVideoAd();
    }

    #region MonoBehaviours Destroy Functions

    public void DestroyBannerAd()
    {
        // Only the banner is destroyed here; the interstitial and rewarded objects are left as
        // they are.
        if (bannerView != null)
            bannerView.Destroy();
    }

    // The rewarded video ad is one shared instance that outlives this scene's handler.
    private void OnDestroy()
    {
        this.rewardBasedVideoAd.OnAdLoaded -= this.HandleOnRewardBasedVideoAdLoaded;
        this.rewardBasedVideoAd.OnAdFailedToLoad -= this.HandleOnRewardBasedVideoAdFailedToLoad;
        this.rewardBasedVideoAd.OnAdRewarded -= this.HandleRewardBasedVideoRewarded;
        this.rewardBasedVideoAd.OnAdClosed -= this.HandleRewardBasedVideoClosed;
    }
    #endregion
}
