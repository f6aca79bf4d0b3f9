using System.Collections.Generic;
using Facebook.Unity;
using GameAnalyticsSDK;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Purchasing;

/// <summary>
/// Forwards the game's events to GameAnalytics, Tenjin, Facebook and Unity Analytics, and keeps
/// the running counts that the events carry in PlayerPrefs.
/// </summary>
public static class AnalyticsManager
{
    private const string TenjinApiKey = "TENJIN_API_KEY";

    public static int PurchasesMade
    {
        get => PlayerPrefs.GetInt(nameof(PurchasesMade), 0);
        set => PlayerPrefs.SetInt(nameof(PurchasesMade), value);
    }

    /// <summary>
    /// The A/B group of the level progression, set by Remote Settings: group 0 sees level
    /// screenshots and stars on the level buttons. Progression events carry the group in their
    /// name unless it is 0.
    /// </summary>
    public static int LevelProgressionGroup => RemoteSettings.GetInt("LevelProgressionGroup", 0);

    public static void SendGameAnalyticEvent(string eventName)
    {
        GameAnalytics.NewDesignEvent(eventName);
    }

    public static void SendProgressionEvent(GAProgressionStatus status, string progression01, string progression02 = "", string progression03 = "", int score = 0)
    {
        if (LevelProgressionGroup != 0)
            progression01 = $"Group{LevelProgressionGroup}_{progression01}";
        GameAnalytics.NewProgressionEvent(status, progression01, progression02, progression03, score);
    }

    public static void SendTenjinEvent(string eventName)
    {
        Tenjin.getInstance(TenjinApiKey).SendEvent(eventName);
    }

    public static void SendFacebookEvent(string eventName)
    {
        FB.LogAppEvent(eventName);
    }

    /// <summary>
    /// Sent once per install, on the first tap to play.
    /// </summary>
    public static void CheckFirstInteraction()
    {
        if (PlayerPrefs.GetInt("FirstInteractionSent", 0) == 1)
            return;
        PlayerPrefs.SetInt("FirstInteractionSent", 1);
        SendGameAnalyticEvent("FirstInteraction");
        SendTenjinEvent("first_interaction");
        SendFacebookEvent("first_interaction");
    }

    public static void LogDeath()
    {
        LogCount("Deaths", "death");
    }

    public static void LogHint()
    {
        LogCount("HintsUsed", "hint_used");
    }

    private static void LogCount(string key, string eventName)
    {
        int count = PlayerPrefs.GetInt(key, 0) + 1;
        PlayerPrefs.SetInt(key, count);
        Analytics.CustomEvent(eventName, new Dictionary<string, object>
        {
            { "total", count },
            { "play_time", PlayTimeTracker.GlobalPlayTime.TotalMinutes }
        });
    }

    /// <summary>
    /// No receipt validator (the store's signing keys) is available, so a receipt is accepted as
    /// it is: logged and reported. A purchase without a receipt is only logged.
    /// </summary>
    public static void ValidateRecipt(Product product)
    {
        if (!product.hasReceipt)
        {
            Debug.Log("No receipt for " + product.definition.id);
            return;
        }
        Debug.Log("Receipt accepted without validation: " + product.definition.id);
        SendGameAnalyticEvent("Purchase:" + product.definition.id);
    }
}
