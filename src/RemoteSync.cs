/*
 * Publishes tuning values as static properties, each read from Unity RemoteSettings by key, with
 * the serialized field as the fallback. Awake applies them once at once and subscribes, so every
 * later remote update reapplies all of them and refreshes the banner. OnDestroy unsubscribes. Inst
 * points to the most recent instance to wake.
 */
using ZaldeVo;
using UnityEngine;

public class RemoteSync : MonoBehaviour
{
    public static RemoteSync Inst { get; private set; }

    #region Values
    /// <summary>
    /// Inspector defaults, used for any key RemoteSettings doesn't provide.
    /// </summary>
    [Header("Defaults")]
    [SerializeField] bool bannerEnabled;
    [SerializeField] float interstitialInterval;
    [SerializeField] float coinBoostDurationHrs;
    [SerializeField] float coinBoostDurationMultiplier;
    [SerializeField] int jackpotStarsRequired = 15;
    [SerializeField] int freeAdHints = 2;
    [SerializeField] int rateMeLevel = 8;
    [SerializeField] int fppLevel = 7;
    [SerializeField] int adCoinsMin = 100;
    [SerializeField] int adCoinsMax = 200;

    public static bool BannerEnabled { get; private set; }
    public static float InterstitialInterval { get; private set; }
    public static float CoinBoostDurationHrs { get; private set; }
    public static float CoinBoostDurationMultiplier { get; private set; }
    public static int JackpotStarsRequired { get; private set; }
    public static int FreeAdHints { get; private set; }
    public static int RateMeLevel { get; private set; }
    public static int FppLevel { get; internal set; }
    public static int AdCoinsMin { get; internal set; }
    public static int AdCoinsMax { get; internal set; }
    #endregion Values

    private void Awake()
    {
        Inst = this;
        // Calling once before subscribing means the statics hold values before the first Updated
        // event arrives.
        OnRemoteSettingsUpdated();
        RemoteSettings.Updated += OnRemoteSettingsUpdated;
    }

    private void OnRemoteSettingsUpdated()
    {
        BannerEnabled = RemoteSettings.GetBool("BannerEnabled", bannerEnabled);
        InterstitialInterval = RemoteSettings.GetFloat("InterstitialInterval", interstitialInterval);
        CoinBoostDurationHrs = RemoteSettings.GetFloat("CoinBoostDurationHrs", coinBoostDurationHrs);
        CoinBoostDurationMultiplier = RemoteSettings.GetFloat("CoinBoostDurationMultiplier", coinBoostDurationMultiplier);
        JackpotStarsRequired = RemoteSettings.GetInt("JackpotStarsRequired", jackpotStarsRequired);
        FreeAdHints = RemoteSettings.GetInt("FreeAdHints", freeAdHints);
        RateMeLevel = RemoteSettings.GetInt("RateMeLevel", rateMeLevel);
        FppLevel = RemoteSettings.GetInt("FppLevel", fppLevel);
        AdCoinsMin = RemoteSettings.GetInt("AdCoinsMin", adCoinsMin);
        AdCoinsMax = RemoteSettings.GetInt("AdCoinsMax", adCoinsMax);

        // BannerEnabled may have changed, so the banner is refreshed after every update.
        AdManager.UpdateBanner();
    }

    private void OnDestroy()
    {
        // RemoteSettings.Updated is a static event, so without this it would keep calling a
        // destroyed component.
        RemoteSettings.Updated -= OnRemoteSettingsUpdated;
    }
}
