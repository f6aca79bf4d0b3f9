/*
 * Handles popup buttons: rewarded ads that grant a coin boost, free coins or hints, feedback
 * buttons that only report analytics events, and quit. It also keeps flags in PlayerPrefs stored
 * as 0 or 1. The free coin amount is rolled once, saved, shown by OnEnable and cleared when
 * claimed.
 */
using System;
using UnityEngine;
using DWTD4;

public class PNL_Popups : MonoBehaviour
{
    public RateMe rateMe;

    public GameObject adUnavailableOverlay;

    public UILocLabelText coinQtyLabel;

    public static bool RateMeShown
    {
        get => PlayerPrefs.GetInt("RateMeShown", 0) == 1;
        set => PlayerPrefs.SetInt("RateMeShown",value?1:0);
    }
    
    public static bool FppShown
    {
        get => PlayerPrefs.GetInt("FppShown", 0) == 1;
        set => PlayerPrefs.SetInt("FppShown",value?1:0);
    }

    public int CurrentFreeCoins
    {
        get
        {
            // A stored 0 means no amount is pending, so a new one is rolled and saved;
            // Random.Range's int max is exclusive, so the +1 lets AdCoinsMax come up, e.g. 10 and
            // 20 give 10 to 20.
            var currentCoins = PlayerPrefs.GetInt("CurrentFreeCoins", 0);
            if (currentCoins == 0)
            {
                CurrentFreeCoins = currentCoins = UnityEngine.Random.Range(RemoteSync.AdCoinsMin, RemoteSync.AdCoinsMax + 1);
            }
            return currentCoins;
        }
        set => PlayerPrefs.SetInt("CurrentFreeCoins", value);
    }
    
    void OnEnable()
    {
        // Reading CurrentFreeCoins here may roll and save the amount, so the label and the later
        // reward use the same number.
        coinQtyLabel.SetSubstituteStrings(new string[]{CurrentFreeCoins.ToString()}, true);
    }

    public void BtnCoinBoostAd()
    {
        AdManager.ShowRewardedAd("CoinBoost",()=>
        {
            // The boost start is stamped with local time when the reward callback runs.
            Store.Inst.CoinBoostStartTime = DateTime.Now;
            AnalyticsManager.SendGameAnalyticEvent("CoinBoost");
            AudioController.Play("UI_Buy_CoinBoost");
        });
    }

    public void BtnFreeCoins()
    {
        AdManager.ShowRewardedAd("FreeCoins",()=>
        {
            Game.TotalCoins += CurrentFreeCoins;
            // Clearing to 0 makes the next read roll a fresh amount.
            CurrentFreeCoins = 0;
            PanelManager.Instance.popupController.PopupConfirmed();
            
            AnalyticsManager.SendGameAnalyticEvent("FreeCoins");
            AudioController.Play("UI_Buy_CoinBoost");
        });
    }

    public void ShowRateMe()
    {
        rateMe.ShowRateMe();
    }

    public void GetFreeHints()
    {
        AdManager.ShowRewardedAd("FreeHInts", ()=>
        {
            Game.HintsAvailable += RemoteSync.FreeAdHints;
            AnalyticsManager.SendGameAnalyticEvent("FreeHInts");
        });
    }

    public void BtnFeedbackTooEasy()
    {
        AnalyticsManager.SendGameAnalyticEvent("Feedback:TooEasy");
    }

    public void BtnFeedbackTooHard()
    {
        AnalyticsManager.SendGameAnalyticEvent("Feedback:TooHard");
    }

    public void BtnFeedbackTooManyAds()
    {
        AnalyticsManager.SendGameAnalyticEvent("Feedback:TooManyAds");
    }

    public void BtnFeedbackNotEnoughVariety()
    {
        AnalyticsManager.SendGameAnalyticEvent("Feedback:NotEnoughVariety");
    }

    public void BtnQuit()
    {
        Application.Quit();
    }
}
