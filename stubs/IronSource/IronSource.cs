// Stand-in for the IronSource ads SDK: a blank ad; no ad network here. Shown ads are counted for the host.
using System;

public class IronSource
{
    public static IronSource Agent { get; } = new IronSource();

    // Set by the host: whether a rewarded video is ready (default true).
    public bool RewardedVideoAvailable = true;
    // Read by the host: what was shown.
    public int RewardedVideosShown;
    public int InterstitialsShown;
    public bool BannerShown;
    bool interstitialLoaded;

    public void init(string appKey) { }
    public void validateIntegration() { }
    public void onApplicationPause(bool isPaused) { }

    public bool isRewardedVideoAvailable() => RewardedVideoAvailable;

    // The blank video opens, rewards and closes at once.
    public void showRewardedVideo(string placementName)
    {
        if (!RewardedVideoAvailable) return;
        RewardedVideosShown++;
        IronSourceEvents.RewardedVideoPlayed();
    }

    public bool isInterstitialReady() => interstitialLoaded;
    public void loadInterstitial() => interstitialLoaded = true;

    // The blank interstitial opens and closes at once.
    public void showInterstitial()
    {
        InterstitialsShown++;
        interstitialLoaded = false;
        IronSourceEvents.InterstitialPlayed();
    }

    // The position is src/'s IronSourceBannerPosition, which this assembly cannot name (src/ references it).
    public void loadBanner(IronSourceBannerSize size, Enum position) => BannerShown = true;
    public void hideBanner() => BannerShown = false;
}

public static class IronSourceEvents
{
    public static event Action onRewardedVideoAdOpenedEvent;
    public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
    public static event Action onRewardedVideoAdClosedEvent;
    public static event Action onInterstitialAdOpenedEvent;
    public static event Action onInterstitialAdClosedEvent;

    internal static void RewardedVideoPlayed()
    {
        Raise(onRewardedVideoAdOpenedEvent);
        Raise(onRewardedVideoAdRewardedEvent, new IronSourcePlacement());
        Raise(onRewardedVideoAdClosedEvent);
    }

    internal static void InterstitialPlayed()
    {
        Raise(onInterstitialAdOpenedEvent);
        Raise(onInterstitialAdClosedEvent);
    }

    // Handlers of destroyed objects (left from a scene the host tore down) are skipped.
    static void Raise(Action e)
    {
        if (e == null) return;
        foreach (Action handler in e.GetInvocationList())
            if (!(handler.Target is UnityEngine.Object o) || o != null) handler();
    }

    static void Raise<T>(Action<T> e, T arg)
    {
        if (e == null) return;
        foreach (Action<T> handler in e.GetInvocationList())
            if (!(handler.Target is UnityEngine.Object o) || o != null) handler(arg);
    }
}

// The game reads nothing from the placement.
public class IronSourcePlacement { }

public class IronSourceBannerSize
{
    public static readonly IronSourceBannerSize BANNER = new IronSourceBannerSize();

    IronSourceBannerSize() { }
}
