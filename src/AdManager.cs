/*
 * Wraps the IronSource SDK for rewarded videos, interstitials and a bottom banner, and mutes game
 * audio while a full-screen ad is open. A rewarded request stores its callback in static state.
 * The SDK's reward event sets a flag, and AdEnd checks that flag after a short delay before paying
 * out. Interstitials are spaced by a last-close time kept in PlayerPrefs, and the banner state
 * lives in static fields so UpdateBanner can reapply it.
 */
using UnityEngine;

public class AdManager : MonoBehaviour
{
    private const string IronSourceAppKeyIOS = "IRONSOURCE_APP_KEY_IOS";
    private const string IronSourceAppKeyAndroid = "IRONSOURCE_APP_KEY_ANDROID";
    
    public static AdManager Inst { get; private set; }
    public bool debugForceBannerOn;
    
    /// <summary>
    /// Time of the last full-screen ad close, kept in PlayerPrefs as a string. When nothing is
    /// stored, the getter saves and returns the current time, so the first interval counts from the
    /// first read.
    /// </summary>
    private static System.DateTime LastInterstitital 
    {
        get
        {
            string storedTime = PlayerPrefs.GetString("LastInterstitital", null);
            if (string.IsNullOrEmpty(storedTime))
            {
                var dateTime = System.DateTime.Now;
                LastInterstitital = dateTime;
                return dateTime;
            }
            return System.DateTime.Parse(storedTime);
        }
        set => PlayerPrefs.SetString("LastInterstitital", value.ToString());
    }


    /// <summary>
    /// Waits 0.2 s after a close, so a reward event arriving within that time still counts, then
    /// invokes the stored callback only if giveReward is set.
    /// </summary>
    private System.Collections.IEnumerator CheckRewardCr()
    {
        yield return rewardDelay;
        if (giveReward)
        {
            onRewardedAdSuccess?.Invoke();
        }
    }


    private WaitForSeconds rewardDelay = new WaitForSeconds(0.2f);

    /// <summary>
    /// Nothing clears this after paying out, so the resets before each rewarded or interstitial
    /// attempt keep an old true from paying out again on a later close.
    /// </summary>
    private static bool giveReward;
    private static bool bannerShowing, bannerRequested;
    private static System.Action onRewardedAdSuccess;
    
    void Awake()
    {
        // Static methods such as SetBannerShown read Inst, so this must have run before they are
        // called.
        Inst = this;
    }    
    
    void Start()
    {
        // Uses the Android key on Android and the iOS key on every other platform.
        IronSource.Agent.init(Application.platform == RuntimePlatform.Android ? IronSourceAppKeyAndroid : IronSourceAppKeyIOS);
        IronSource.Agent.validateIntegration();
        //Rewarded Video
        IronSourceEvents.onRewardedVideoAdRewardedEvent += RewardedAdSuccessful;
        IronSourceEvents.onRewardedVideoAdOpenedEvent += AdStart;
        IronSourceEvents.onInterstitialAdOpenedEvent += AdStart;
        IronSourceEvents.onRewardedVideoAdClosedEvent += AdEnd;
        IronSourceEvents.onInterstitialAdClosedEvent += AdEnd;
    }
    private void AdStart()
    {
        DWTD4.Settings.Inst.SetSoundMute(true);
        DWTD4.Settings.Inst.SetMusicMute(true);
    }
    private void AdEnd()
    {
        // Unmutes only the channels whose muted setting is false; AdStart muted both.
        if (!DWTD4.Settings.Inst.SoundMuted)
            DWTD4.Settings.Inst.SetSoundMute(false);
        if (!DWTD4.Settings.Inst.MusicMuted)
            DWTD4.Settings.Inst.SetMusicMute(false);

        StartCoroutine(CheckRewardCr());
        // Every close, rewarded or interstitial, restarts the interstitial interval.
        LastInterstitital = System.DateTime.Now;
    }

    void OnApplicationPause(bool isPaused)
    {
        IronSource.Agent.onApplicationPause(isPaused);
    }
    internal static bool ShowRewardedAd(string placement, System.Action _onSuccess)
    {
        // In the editor the reward is granted at once without the SDK.
        if (Application.isEditor)
        {
            _onSuccess?.Invoke();
            return true;
        }
        // With no video ready, shows the ad-unavailable overlay on the Popups screen and returns
        // false without storing the callback.
        if (!IronSource.Agent.isRewardedVideoAvailable())
        {
            if (!PanelManager.Instance.IsScreenEnabled(PanelID.Popups))
            {
                PanelManager.Instance.EnableScreen(PanelID.Popups);
            }
            PanelManager.Instance.popupController.popupPanel.adUnavailableOverlay.SetActive(true);
            return false;
        }
        // Replaces any earlier callback, so only the latest request can be paid out.
        giveReward = false;
        onRewardedAdSuccess = _onSuccess;
        Debug.Log("Rewarded Ad: " + IronSource.Agent.isRewardedVideoAvailable().ToString());
        IronSource.Agent.showRewardedVideo(placement);
        return true;
    }
    private void RewardedAdSuccessful(IronSourcePlacement _ironSourcePlacement)
    {
        Debug.Log("Rewarded Ad Success");
        giveReward = true;
    }

    public static void SetBannerShown(bool shown)
    {
        // A requested banner shows only while remote settings (or the debug switch) allow it.
        bool show = shown && (RemoteSync.BannerEnabled || Inst.debugForceBannerOn);
        // Acts only on a change between shown and hidden, so repeated calls with the same result
        // do nothing.
        if (!show && bannerShowing)
        {
            if (Application.isEditor)
            {
                BannerPlaceholder.Inst.gameObject.SetActive(false);
            }
            else
            {
                IronSource.Agent.hideBanner();
            }
        }
        else if (show && !bannerShowing)
        {
            if (Application.isEditor)
            {
                BannerPlaceholder.Inst.gameObject.SetActive(true);
            }
            else
            {
                IronSource.Agent.loadBanner(IronSourceBannerSize.BANNER, IronSourceBannerPosition.BOTTOM);
            }
        }
        // Stores the requested state, and whether a banner is now shown, whichever branch ran.
        bannerRequested = shown;
        bannerShowing = show;
    }
    public static void UpdateBanner()
    {
        // Reapplies the last request, so a change to RemoteSync.BannerEnabled or the debug switch
        // takes effect.
        SetBannerShown(bannerRequested);
    }
    public static void CheckForInterstitial()
    {
        giveReward = false;
        // giveReward is cleared even when no-ads was bought.
        if (DWTD4.Store.NoAdsBought)
        {
            return;
        }
        if (!IronSource.Agent.isInterstitialReady())
        {
            IronSource.Agent.loadInterstitial();
        }
        // Shows only after the interval has fully passed: with a last close at t and an interval
        // of 60, it shows only once now is later than t + 60 s.
        if (!(LastInterstitital.AddSeconds(RemoteSync.InterstitialInterval) >= System.DateTime.Now))
        {
            IronSource.Agent.showInterstitial();
        }
    }
}
