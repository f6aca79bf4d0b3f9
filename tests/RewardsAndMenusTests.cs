/*
 * Checks winning levels, the jackpot wheel, pencils, store purchases, timed offers, ads, settings,
 * popups and navigation, each on a fresh scene. Go writes a "key=value,..." string to PlayerPrefs
 * through Save, runs an optional callback and then a ';'-separated command string. The checks read
 * back prefs through AssertPrefs, the first two lines of the Commands.Screen() dump through
 * Screens and Popup, game statics, and the counters of the ad, purchase and analytics hooks. The
 * ad agent's flags and counters, RemoteSettings and the banner state outlive a scene. Tests that
 * change them either compare against values read first or put them back in finally blocks.
 */
using System;
using System.Linq;
using System.Reflection;
using DWTD4;
using GameAnalyticsSDK;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using static Play;

/// <summary>Complete a level, jackpot, pencils, store, offers, ads, settings, popups and navigation: one test each, then the rules they rest on.</summary>
public class RewardsAndMenusTests
{
    /// <summary>
    /// A second stroke drawn higher than Line; it adds to the ink spent, so a win with both lines
    /// earns fewer stars.
    /// </summary>
    const string Line2 = "draw -3,1 -1,1.2 1,1.2 2.5,1";
    /// <summary>
    /// Draws Line and waits 1 s for the level to start. It then reports the player touching the
    /// goal and waits 8 s, which leaves the end-of-round screen showing.
    /// </summary>
    const string Win = Line + ";wait 1;contact Player Goal enter;wait 8";
    /// <summary>
    /// The first seven levels of book 1 are rated 3, so its eighth and last level is the one left
    /// to play.
    /// </summary>
    const string SevenRated = "StarRating_0_0=3,StarRating_0_1=3,StarRating_0_2=3,StarRating_0_3=3,StarRating_0_4=3,StarRating_0_5=3,StarRating_0_6=3";

    /// <summary>A fresh scene from the saved prefs ("key=value,..."), then the commands (';' between).</summary>
    static Commands Go(string saved, string commands, Action more = null)
    {
        // The extra callback runs after Save inside the same pre-start callback, so it can add
        // prefs or remote settings before the scene reads them.
        var c = Play.Start(() => { Save(saved); more?.Invoke(); });
        Run(c, commands);
        return c;
    }

    /// <summary>
    /// A value that parses as an int is saved with SetInt and anything else with SetString, so
    /// dates such as FppStartTime are saved as strings.
    /// </summary>
    static void Save(string prefs)
    {
        foreach (string kv in (prefs ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries))
        {
            string[] p = kv.Split('=');
            if (int.TryParse(p[1], out int i)) PlayerPrefs.SetInt(p[0], i);
            else PlayerPrefs.SetString(p[0], p[1]);
        }
    }

    /// <summary>
    /// Every pair is read back as an int. A key never saved reads as PlayerPrefs' default 0, so
    /// "UnlockedOrange_Pencil=0" passes when nothing was unlocked. The message gives the actual and
    /// expected values.
    /// </summary>
    static void AssertPrefs(string expected)
    {
        foreach (string kv in expected.Split(','))
        {
            string[] p = kv.Split('=');
            Assert.True(PlayerPrefs.GetInt(p[0]) == int.Parse(p[1]), $"{p[0]} is {PlayerPrefs.GetInt(p[0])}, not {p[1]}");
        }
    }

    /// <summary>
    /// Uses activeInHierarchy, so an object under a hidden parent counts as off.
    /// </summary>
    static bool On(string name) => Commands.Find(name).activeInHierarchy;
    static string Line0(int i) => Commands.Screen().Split('\n')[i].Trim();
    static string Screens => Line0(0);
    /// <summary>
    /// The second dump line with "popup:" cut off and trimmed; the tests compare it with "" when no
    /// popup shows.
    /// </summary>
    static string Popup => Line0(1).Substring("popup:".Length).Trim();
    /// <summary>
    /// The local time that many hours back, in DateTime.ToString form, the same form Save stores
    /// and the game parses.
    /// </summary>
    static string Ago(double hours) => DateTime.Now.AddHours(-hours).ToString();

    // ---------------------------------------------------------------- one test each

    [Fact]
    public void CompleteLevel_ShowsStarsAndCoinsAndSavesTheRating()
    {
        // A first win on level 1 with one line earns 3 stars and 200 coins. The stars count toward
        // both the book total out of 30 and the jackpot's 15.
        Go(null, Level1 + ";" + Win);

        Assert.Equal("screens: EOR, Nav, Currency", Screens);
        Assert.Equal("Level 1 Completed!", Text("LevelCompleteText"));
        Assert.Equal("+200", Text("CoinsEarnedText"));
        Assert.True(On("EOR/Star1") && On("EOR/Star2") && On("EOR/Star3"));
        Assert.Equal("200", Text("Currency/Coins"));
        Assert.Equal("3/30", Text("StarsText"));
        Assert.Equal("3/15", Text("JackpotStars"));
        AssertPrefs("StarRating_0_0=3,TotalCoins=200,JackpotStars=3");
        Assert.Empty(Play.Errors);
    }

    [Fact]
    public void JackpotWheel_SpinMultipliesTheCoinsPaidOnceOnClose()
    {
        // 14 saved jackpot stars plus this win's 3 pass the wheel's 15. The wheel shows this
        // level's 200 coins as the amount to multiply.
        var c = Go("JackpotStars=14", Level1 + ";" + Win + ";tap BtnJackpot");
        Assert.Equal("screens: EOR, Nav, Currency, Jackpot", Screens);
        Assert.Equal("200", Text("CoinsCollected"));

        Run(c, "tap BtnSpin;wait 3.5");
        int won = int.Parse(Text("CoinsWon"));
        // The four outcomes are 200 × 1.5, 2, 3 and 5. After the spin the jackpot meter reads
        // 0/15.
        Assert.Contains(won, new[] { 300, 400, 600, 1000 });
        Assert.Equal("0/15", Text("JackpotStars"));
        Run(c, "tap BtnJackpotClose;wait 7"); // up to 60 coins fly, 0.1 s apart

        Assert.Equal("screens: EOR, Nav, Currency", Screens);
        // The end screen's earned text and the coin total both show the wheel's amount in place of
        // the base 200.
        Assert.Equal("+" + won, Text("CoinsEarnedText"));
        Assert.Equal(won, Game.TotalCoins);
        Run(c, "key Escape;wait 2"); // closing again (leaving the screen) pays nothing more
        Assert.Equal(won, Game.TotalCoins);
        Assert.Empty(Play.Errors);
    }

    [Fact]
    public void Pencils_SortedBuyWithCoinsThenEquip()
    {
        // 600 coins are saved. The pencil names are read from the screen dump lines holding
        // "/Name: ", in the order the screen lists them.
        var c = Go("TotalCoins=600", Menu + ";tap BtnPencils;wait 1");
        string[] names = Commands.Screen().Split('\n').Where(l => l.Contains("/Name: ")).Select(l => l.Split(": ")[1].Trim()).ToArray();
        Assert.Equal(new[] { "Grey Pencil", "Blue Pen", "Pink Pen", "Orange Pencil", "Sunset" }, names);

        // Two steps right reach the fourth pencil, Orange Pencil, which costs 500 coins: 600 - 500
        // = 100. Its cost text is gone from the screen afterwards.
        Run(c, "tap BtnNextPencil;wait 1;tap BtnNextPencil;wait 1;tap BtnBuyPencilCoins");
        Assert.Equal("100", Text("Currency/Coins"));
        Assert.DoesNotContain("CostText: 500", Commands.Screen());
        // Equipping saves the pencil id, spawns its pencil and hides the equip button.
        Run(c, "tap BtnEquip");

        AssertPrefs($"UnlockedOrange_Pencil=1,CurrentPencilId={(int)LocIDs.Orange_Pencil},TotalCoins=100");
        Assert.StartsWith("Pencil_Orange", DrawingManager.Inst.PencilInstance.name);
        Assert.False(On("BtnEquip"));
        Assert.Empty(Play.Errors);
    }

    [Fact]
    public void Store_ShowsRemoteQuantityDeclinesThenAwardsAPaidPack()
    {
        // The remote quantity is set before the scene starts, so pack 2 shows x1500 next to its
        // price.
        var c = Go(null, Menu + ";tap BtnStore", () => RemoteSettings.Set("dw4coins2_qty", 1500));
        Assert.Equal("$0.99", Text("BtnBuyCoinPack2/Price"));
        Assert.Equal("x1500", Text("BtnBuyCoinPack2/Quantity"));

        // The tap alone ends in a Purchase failed message and no coins.
        Run(c, "tap BtnBuyCoinPack2");
        Assert.Equal("MessagePopup", Popup);
        Assert.Equal("Purchase failed", Text("MessageTitle"));
        Assert.Equal(0, Game.TotalCoins);

        Run(c, "tap BtnMessageConfirm");
        // Completing the purchase reaches the game on the next Host.Step. The pack's 1500 coins
        // show with a thousands separator, and no popup is left.
        UnityPurchasing.CompletePurchaseForTest(Store.MediumCoinPackCode);
        Host.Step();
        Assert.Equal("1,500", Text("Currency/Coins"));
        Assert.Equal("", Popup);
    }

    [Fact]
    public void TimedOffers_StarterPackCountdownAndCoinBoostForAnAd()
    {
        var c = Go(null, Menu);
        // A first run starts the 48-hour starter-pack countdown.
        Assert.StartsWith("47:59:", Text("FppTimer"));
        Assert.False(Store.Inst.CoinBoostActive);

        Run(c, "tap BtnCoinBoost");
        Assert.Equal("CoinBoostPopup", Popup);
        // Watching the ad closes the popup and starts a 60-minute boost. The boost button hides,
        // and the saved start time lies within the last 5 s.
        Run(c, "tap BtnWatchCoinBoost;wait 0.5");

        Assert.Equal("", Popup);
        Assert.True(Store.Inst.CoinBoostActive);
        Assert.False(On("BtnCoinBoost"));
        Assert.StartsWith("59:5", Text("Nav/CoinBoost/CoinBoostTimer"));
        Assert.True((DateTime.Now - DateTime.Parse(PlayerPrefs.GetString("CoinBoostStartTime"))).TotalSeconds < 5);
    }

    [Fact]
    public void Ads_InterstitialOnceTheIntervalHasPassed()
    {
        // The interstitial counter is shared by all tests, so it is read first and only its change
        // is checked.
        int shown = IronSource.Agent.InterstitialsShown;
        // The last interstitial is saved 200 s back. By the Interstitial rows below, the interval
        // lies between 100 and 200 s, so entering level 1 shows one.
        var c = Go("LastInterstitital=" + DateTime.Now.AddSeconds(-200), Level1);

        Assert.Equal(shown + 1, IronSource.Agent.InterstitialsShown);
        Assert.Equal("Level 1", Text("LevelText"));
        Assert.Equal(1, Volume("SFX")); // muted while it showed
        Run(c, "key Escape;tap LevelButton#1;wait 2"); // its close restarted the interval
        Assert.Equal(shown + 1, IronSource.Agent.InterstitialsShown);
        Assert.Equal("Level 2", Text("LevelText"));
        Assert.Empty(Play.Errors);
    }

    [Fact]
    public void Settings_TogglesSoundAndMusicSavedAndApplied()
    {
        // Toggling sound saves SoundMuted=1 and zeros the SFX and UI categories while music keeps
        // full volume.
        var c = Go(null, Menu + ";tap BtnSettings;tap BtnSound");
        AssertPrefs("SoundMuted=1,MusicMuted=0");
        Assert.Equal(0, Volume("SFX"));
        Assert.Equal(0, Volume("UI"));
        Assert.Equal(1, Volume("Music"));
        Assert.True(On("SoundOff") && !On("SoundOn"));

        // Music goes off, then sound comes back on, so only music ends muted.
        Run(c, "tap BtnMusic;tap BtnSound");
        AssertPrefs("SoundMuted=0,MusicMuted=1");
        Assert.Equal(1, Volume("SFX"));
        Assert.Equal(0, Volume("Music"));
        Assert.True(On("SoundOn") && On("MusicOff") && !On("MusicOn"));
    }

    [Fact]
    public void Popups_EscapeAsksToQuitAndQuitEndsTheGame()
    {
        // Escape on the main menu opens the quit popup. Its Quit button sets Host.Quit.
        var c = Go(null, "key Escape");
        Assert.Equal("QuitPopup", Popup);
        Assert.Equal("Are you sure you want to quit?", Text("QuitPopupTitle"));

        Run(c, "tap BtnQuit");
        Assert.True(Host.Quit);
        Assert.Empty(Play.Errors);
    }

    // ---------------------------------------------------------------- complete a level

    [Theory]
    [InlineData(0, Line, false, 3, 200)]
    [InlineData(0, Line + ";" + Line2, false, 2, 100)]
    [InlineData(0, Line + ";" + Line2 + ";draw -3,2 -1,2.2 1,2.2 2.5,2", false, 1, 50)]
    [InlineData(2, Line, false, 3, 100)]         // only the improvement over the best pays
    [InlineData(3, Line + ";" + Line2, false, 2, 0)] // worse than the best: nothing, the best kept
    [InlineData(1, Line, true, 3, 300)]          // (200 - 50) plus the boost's x1
    public void Complete_StarsFromInkAndCoinsOnlyForImprovement(int best, string lines, bool boost, int stars, int coins)
    {
        // Coins per rating trace as 1 star 50, 2 stars 100, 3 stars 200, and a win pays only the
        // gain over the saved best. Best 2 to 3 stars gives 200 - 100 = 100, and best 3 to 2 stars
        // gives 0. With an active coin boost started 30 minutes ago, best 1 to 3 stars gives 150
        // plus the boost's ×1 = 300. A second or third line lowers the stars from 3.
        Go("StarRating_0_0=" + best, Level1 + ";" + lines + ";wait 0.5;contact Player Goal enter;wait 8",
            () => { if (boost) PlayerPrefs.SetString("CoinBoostStartTime", Ago(0.5)); });

        Assert.Equal(coins, PNL_EOR.CoinsEarned);
        Assert.Equal(coins, Game.TotalCoins);
        Assert.Equal(coins > 0, On("CoinsEarnedText"));
        Assert.Equal(stars, Enumerable.Range(1, 3).Count(i => On("EOR/Star" + i)));
        // The bonus-star button for the next star shows only below 3 stars. Math.Min keeps the
        // name at BtnBonusStar3 for the 3-star rows, where it must be hidden.
        Assert.Equal(stars < 3, On("BtnBonusStar" + Math.Min(stars + 1, 3)));
        // The saved rating keeps the better of this run and the best, while the jackpot meter gets
        // this run's stars.
        AssertPrefs($"StarRating_0_0={Math.Max(stars, best)},JackpotStars={stars}");
    }

    [Fact]
    public void Complete_TheGoalWinsOnce_RetryPlaysTheLevelAgainToANewWin()
    {
        // Leaving and touching the goal again after the win pays nothing more; the earned text
        // stays +200.
        var c = Go(null, Level1 + ";" + Win + ";contact Player Goal exit;contact Player Goal enter;wait 8");
        Assert.Equal("+200", Text("CoinsEarnedText"));
        Assert.True(On("BtnDoubleCoins"));
        // Retry replays the level, and a second win reaches the end screen again.
        Run(c, "tap BtnRetry;wait 2");
        Assert.StartsWith("screens: HUD", Screens);
        Run(c, Win);
        Assert.Equal("screens: EOR, Nav, Currency", Screens);
        Assert.Equal("Level 1 Completed!", Text("LevelCompleteText"));
    }

    [Fact]
    public void Complete_AdRewards_DoubleCoinsHeldUntilTheRatingEndsThenABonusStar()
    {
        // Two lines earn 2 stars and 100 coins. Double coins is tapped 3 s in, while the rating
        // still plays, and after 6 s more the total is 200 with +200 shown.
        var c = Go(null, Level1 + ";" + Line + ";" + Line2 + ";wait 0.5;contact Player Goal enter;wait 3;tap BtnDoubleCoins;wait 6");
        Assert.Equal(200, Game.TotalCoins);
        Assert.Equal("+200", Text("CoinsEarnedText"));
        Assert.False(On("BtnDoubleCoins"));

        // The bonus star lifts the rating to 3 and the book total to 3/30, and leaves the coins at
        // 200.
        Run(c, "tap BtnBonusStar3;wait 2");
        Assert.True(On("EOR/Star3"));
        Assert.False(On("BtnBonusStar3"));
        Assert.Equal("3/30", Text("StarsText"));
        AssertPrefs("StarRating_0_0=3,JackpotStars=3,TotalCoins=200");
    }

    [Fact]
    public void Complete_LastLevelOfABook_MovesToTheNextBook()
    {
        // Page 2's second button opens level 8. After winning it, Next Level goes to the
        // sketchbook screen first, and 5 s later to book 2's level list starting at 9.
        var c = Go(SevenRated, Menu + ";tap SketchbookButton;wait 1;tap LevelButton#1;wait 2;" + Win);
        Assert.Equal("Level 8 Completed!", Text("LevelCompleteText"));
        Run(c, "tap BtnNextLevel;wait 0.2");
        Assert.StartsWith("screens: SketchbookSelect", Screens);

        Run(c, "wait 5");
        Assert.StartsWith("screens: LevelSelect", Screens);
        Assert.Equal(1, Game.Inst.CurrentSketchbookIndex);
        Assert.Equal("9", Text("LevelButton (Clone)/Number"));
        Assert.Null(Game.Inst.CurrentLevelSegment);
        AssertPrefs("SketchbookUnlockShown_1=1,StarRating_0_7=3");
    }

    [Theory]
    [InlineData(SevenRated, "tap SketchbookButton;wait 1;tap LevelButton#1", true, "FppPopup", "FppShown=1,RateMeShown=0")]
    [InlineData(SevenRated + ",StarRating_0_7=3,SketchbookUnlockShown_1=1,FppShown=1", "tap SketchbookButton#1;wait 1;tap LevelButton", true, "MessagePopup", "RateMeShown=1")]
    [InlineData(SevenRated, "tap SketchbookButton;wait 1;tap LevelButton#1", false, "", "FppShown=0")]
    [InlineData("StarRating_0_0=3,StarRating_0_1=3,StarRating_0_2=3,StarRating_0_3=3,StarRating_0_4=3,StarRating_0_5=3", "tap SketchbookButton;wait 1;tap LevelButton", true, "", "FppShown=0,RateMeShown=0")]
    public void Complete_StarterPackAndRateMePopupsAtTheirLevels(string saved, string open, bool adReady, string popup, string prefs)
    {
        // Winning level 8 with a rewarded ad ready shows the starter-pack popup, and winning book
        // 2's first level shows the rate-me message. Without an ad ready, no popup shows and
        // FppShown stays 0. Winning level 7 shows neither. The finally block restores ad
        // availability for later tests.
        try
        {
            IronSource.Agent.RewardedVideoAvailable = adReady;
            Go(saved, Menu + ";" + open + ";wait 2;" + Win);
        }
        finally { IronSource.Agent.RewardedVideoAvailable = true; }
        Assert.Equal(popup, Popup);
        if (popup == "MessagePopup") Assert.Equal("Enjoying the game?", Text("MessageTitle"));
        AssertPrefs(prefs);
    }

    // ---------------------------------------------------------------- jackpot wheel

    [Fact]
    public void Jackpot_WeightedPick_AndARespinLeavesOutTheFirstEntry()
    {
        // The fixed seed makes the 200 spins repeatable. Each outcome's share must fall within
        // 0.08 of its weight. The 40 respins must never land on the first outcome (300) but must
        // hit the second and third.
        var c = Go("JackpotStars=14", Level1 + ";" + Win + ";tap BtnJackpot");
        UnityEngine.Random.InitState(7);
        var first = new int[4];
        var spins = new[] { "300", "400", "600", "1000" }; // 200 coins x 1.5, 2, 3, 5
        for (int i = 0; i < 200; i++)
        {
            Run(c, "tap BtnSpin;wait 0.25");
            first[Array.IndexOf(spins, Text("CoinsWon"))]++;
        }
        float[] weights = { 0.4f, 0.35f, 0.2f, 0.05f };
        for (int i = 0; i < 4; i++)
            Assert.InRange(first[i] / 200f, weights[i] - 0.08f, weights[i] + 0.08f);

        var respun = new int[4];
        for (int i = 0; i < 40; i++)
        {
            Run(c, "tap BtnRespin;wait 0.25");
            respun[Array.IndexOf(spins, Text("CoinsWon"))]++;
        }
        Assert.Equal(0, respun[0]);
        Assert.True(respun[1] > 0 && respun[2] > 0);
    }

    [Fact]
    public void Jackpot_NoCoinsEarned_GivesAPopupInsteadOfTheWheel()
    {
        // Level 1 already rated 3 pays 0 coins, so double coins hides. The wheel button then gives
        // the no-coins popup instead of opening the wheel.
        var c = Go("StarRating_0_0=3,JackpotStars=15", Level1 + ";" + Win);
        Assert.Equal(0, PNL_EOR.CoinsEarned);
        Assert.False(On("BtnDoubleCoins"));
        Run(c, "tap BtnJackpot");

        Assert.Equal("NoCoinsPopup", Popup);
        Assert.Equal("No coins earned", Text("NoCoinsPopupTitle"));
        Assert.DoesNotContain("Jackpot", Screens);
    }

    // ---------------------------------------------------------------- pencils

    [Fact]
    public void Pencil_TooFewCoins_OpensTheStoreAndUnlocksNothing()
    {
        // 499 coins are one short of the Orange Pencil's 500. Buying opens the store screen and
        // leaves coins and unlock unchanged.
        Go("TotalCoins=499", Menu + ";tap BtnPencils;wait 1;tap BtnNextPencil;wait 1;tap BtnNextPencil;wait 1;tap BtnBuyPencilCoins");
        Assert.Equal("screens: Nav, Currency, Store", Screens);
        AssertPrefs("UnlockedOrange_Pencil=0,TotalCoins=499");
    }

    [Fact]
    public void Pencil_UnlocksOnTheNthAdWatched()
    {
        // One step right reaches Pink Pen, which needs three ads. After two the counter reads 2/3,
        // and the third unlocks it, showing equip. The count, the unlock and AtLeastOneBought are
        // saved.
        var c = Go(null, Menu + ";tap BtnPencils;wait 1;tap BtnNextPencil;wait 1;tap BtnWatchPencilAd;wait 0.5;tap BtnWatchPencilAd;wait 0.5");
        Assert.Equal("2/3", Text("AdsWatched"));
        Assert.False(On("BtnEquip"));

        Run(c, "tap BtnWatchPencilAd;wait 0.5");
        Assert.False(On("BtnWatchPencilAd"));
        Assert.True(On("BtnEquip"));
        AssertPrefs("AdsWatchedPink_Pen=3,UnlockedPink_Pen=1,AtLeastOneBought=1");
    }

    // ---------------------------------------------------------------- store and purchases

    const string Hud = Level1 + ";tap BtnHint";
    /// <summary>
    /// Rows give the saved prefs, the commands that reach the offer, the buy button, a close button
    /// for an offer popup that stays open, the product code and the prefs it awards. Each buy tap
    /// alone ends in Purchase failed. Completing the product then awards it: the large coin pack
    /// takes TotalCoins from 0 to 2500.
    /// </summary>
    [Theory]
    [InlineData(null, Menu + ";tap BtnStore", "BtnBuyCoinPack3", null, Store.LargeCoinPackCode, "TotalCoins=2500")]
    [InlineData(null, Menu + ";tap BtnStore", "BtnBuyNoAds", null, Store.NoAdsCode, "NoAdsBought=1")]
    [InlineData(null, Menu + ";tap BtnFpp", "BtnBuyFpp", "BtnFppClose", Store.FppStarterPackCode, "FppBought=1,NoAdsBought=1,TotalCoins=1000,HintsAvailable=5,UnlockedSunset=1,SketchbookUnlocked_1=1")]
    [InlineData(null, Hud, "BtnBuyHints10", "BtnHintStoreClose", Store.MediumHintPackCode, "HintsAvailable=10")]
    [InlineData(null, Hud, "BtnBuyUnlimitedHints", "BtnHintStoreClose", Store.InfiniteHintpackCode, "UnlimitedHintsBought=1")]
    [InlineData("StarRating_0_0=1", Menu + ";tap BtnNextBook;wait 3", "BtnUnlockNow", null, Store.SketchbookUnlockCode, "SketchbookUnlocked_1=1")]
    [InlineData(null, Menu + ";tap BtnPencils;wait 1;tap BtnNextPencil;wait 1;tap BtnNextPencil;wait 1;tap BtnNextPencil;wait 1", "BtnBuyPencilIap", null, "Sunset", "UnlockedSunset=1,AtLeastOneBought=1")]
    public void Purchase_DeclinedShowsPurchaseFailed_PaidAwardsTheProduct(string saved, string open, string buy, string close, string product, string awarded)
    {
        var c = Go(saved, open + ";tap " + buy + (close == null ? "" : ";tap " + close));
        Assert.Equal("MessagePopup", Popup);
        Assert.Equal("Purchase failed", Text("MessageTitle"));
        // None of the awarded pairs may already hold before the purchase completes.
        Assert.DoesNotContain(awarded.Split(','), kv => PlayerPrefs.GetInt(kv.Split('=')[0]) == int.Parse(kv.Split('=')[1]));

        Run(c, "tap BtnMessageConfirm");
        UnityPurchasing.CompletePurchaseForTest(product);
        // The completed purchase reaches the game on this step.
        Host.Step();
        AssertPrefs(awarded);
        Assert.Empty(Play.Errors);
    }

    /// <summary>
    /// The platform is set after the scene starts and before the tap. On iPhone the restore reports
    /// success and hides its button, and on Android nothing happens and the button stays.
    /// </summary>
    [Theory]
    [InlineData(RuntimePlatform.IPhonePlayer, true)]
    [InlineData(RuntimePlatform.Android, false)]
    public void RestorePurchases_OnlyOnApplePlatforms(RuntimePlatform platform, bool restores)
    {
        var c = Go(null, Menu + ";tap BtnSettings");
        Application.platform = platform;
        Run(c, "tap BtnRestorePurchases");

        Assert.Equal(restores ? "MessagePopup" : "", Popup);
        if (restores) Assert.Equal("Restore successful", Text("MessageTitle"));
        Assert.Equal(restores, Purchaser.S_PurchasesRestored);
        Assert.Equal(!restores, On("BtnRestorePurchases"));
    }

    // ---------------------------------------------------------------- timed offers

    [Theory]
    [InlineData(49, "47:59:", true)]  // ran out: restarts
    [InlineData(1, "46:59:", false)]  // still running: kept
    public void StarterPackTimer_RestartsOnlyWhenItRanOut(double hoursAgo, string shows, bool restarted)
    {
        // 49 hours is past the 48-hour window, so the timer restarts and shows 47:59 with a new
        // saved start. 1 hour leaves the saved start as it was and shows 46:59.
        string start = Ago(hoursAgo);
        Go("FppStartTime=" + start, Menu);

        Assert.StartsWith(shows, Text("FppTimer"));
        Assert.Equal(restarted, PlayerPrefs.GetString("FppStartTime") != start);
        Assert.True(On("BtnFpp"));
    }

    // ---------------------------------------------------------------- ads

    [Theory]
    [InlineData(100, false)] // interval not passed
    [InlineData(200, true)]  // no ads bought
    [InlineData(-1, false)]  // first run: the interval starts now
    public void Interstitial_NotShownBeforeTheIntervalOrWithNoAds(int secondsAgo, bool noAds)
    {
        // Three cases show no interstitial on entering level 1: last one 100 s ago, or 200 s ago
        // with NoAdsBought=1, or none saved. In every row a last-shown time is saved afterwards.
        int shown = IronSource.Agent.InterstitialsShown;
        Go((secondsAgo < 0 ? "" : "LastInterstitital=" + DateTime.Now.AddSeconds(-secondsAgo) + ",") + "NoAdsBought=" + (noAds ? 1 : 0), Level1);

        Assert.Equal(shown, IronSource.Agent.InterstitialsShown);
        Assert.Equal("Level 1", Text("LevelText"));
        Assert.NotEmpty(PlayerPrefs.GetString("LastInterstitital"));
    }

    [Fact]
    public void Banner_ShownAfterTapToPlay_FollowsRemoteSettingsOffAndOn()
    {
        // The banner state outlives the scene, so it is cleared before the menu commands and again
        // at the end.
        var c = Go(null, null);
        AdManager.SetBannerShown(false); // the banner state is static: start from none shown
        Run(c, Menu);
        Assert.True(IronSource.Agent.BannerShown);

        // RaiseUpdated makes the game apply the changed BannerEnabled value, hiding and then
        // showing the banner.
        RemoteSettings.Set("BannerEnabled", false);
        RemoteSettings.RaiseUpdated();
        Assert.False(IronSource.Agent.BannerShown);
        RemoteSettings.Set("BannerEnabled", true);
        RemoteSettings.RaiseUpdated();
        Assert.True(IronSource.Agent.BannerShown);
        AdManager.SetBannerShown(false); // and leave none shown nor requested
    }

    [Fact]
    public void RewardedAd_PaysOnlyOnTheRewardedEvent()
    {
        // 150 free coins are saved as the offer. The rewarded-event delegate is read by reflection
        // and emptied, so the video closes without a reward, and the finally block restores the
        // handlers.
        var c = Go("CurrentFreeCoins=150", Menu + ";tap BtnStore;tap BtnFreeCoins");
        FieldInfo rewarded = typeof(IronSourceEvents).GetField("onRewardedVideoAdRewardedEvent", BindingFlags.NonPublic | BindingFlags.Static);
        object handlers = rewarded.GetValue(null);
        try
        {
            rewarded.SetValue(null, null); // the video closes without the rewarded event (skipped)
            Run(c, "tap BtnWatchFreeCoins;wait 0.5");
        }
        finally { rewarded.SetValue(null, handlers); }
        Assert.Equal(0, Game.TotalCoins);
        Assert.Equal("FreeCoinsPopup", Popup);

        // With the handlers back, the coins arrive only within 0.5 s after the video closes, and
        // the popup then closes.
        Run(c, "tap BtnWatchFreeCoins");
        Assert.Equal(0, Game.TotalCoins); // not before the reward is confirmed after closing
        Run(c, "wait 0.5");
        Assert.Equal(150, Game.TotalCoins);
        Assert.Equal("", Popup);
    }

    [Theory]
    [InlineData(0, 0)]
    [InlineData(1, 0)]
    [InlineData(0, 1)]
    public void RewardedAd_MutesWhileShowingThenRestoresThePlayersMutes(int soundMuted, int musicMuted)
    {
        // The added handler runs at the rewarded event and records both volumes, which must be 0
        // during the ad. Afterwards each volume is 1 unless the player had muted it.
        var c = Go($"SoundMuted={soundMuted},MusicMuted={musicMuted}", Menu + ";tap BtnStore;tap BtnFreeCoins");
        float sfx = -1, music = -1;
        Action<IronSourcePlacement> during = _ => { sfx = Volume("SFX"); music = Volume("Music"); };
        IronSourceEvents.onRewardedVideoAdRewardedEvent += during;
        try { Run(c, "tap BtnWatchFreeCoins;wait 0.5"); }
        finally { IronSourceEvents.onRewardedVideoAdRewardedEvent -= during; }

        Assert.Equal((0f, 0f), (sfx, music));
        Assert.Equal((1f - soundMuted, 1f - musicMuted), (Volume("SFX"), Volume("Music")));
    }

    [Fact]
    public void RewardedAd_NoneAvailable_ShowsTheOverlayAndPaysNothing()
    {
        // With no video available, the overlay explains, no video is counted and no coins are
        // paid. OK then close hide the overlay and the whole popup root.
        var c = Go(null, Menu + ";tap BtnStore;tap BtnFreeCoins");
        int shown = IronSource.Agent.RewardedVideosShown;
        try
        {
            IronSource.Agent.RewardedVideoAvailable = false;
            Run(c, "tap BtnWatchFreeCoins;wait 0.5");
        }
        finally { IronSource.Agent.RewardedVideoAvailable = true; }

        Assert.True(On("AdUnavailable"));
        Assert.Contains("No video available right now", Text("AdUnavailableText"));
        Assert.Equal(shown, IronSource.Agent.RewardedVideosShown);
        Assert.Equal(0, Game.TotalCoins);
        Run(c, "tap BtnAdUnavailableOk;tap BtnFreeCoinsClose");
        Assert.False(On("AdUnavailable"));
        Assert.False(Commands.Find("Popups").activeSelf);
    }

    // ---------------------------------------------------------------- popups and navigation

    [Fact]
    public void Popups_OneAtATimeTheRestQueued()
    {
        // The free-coins popup opens first. The two declined buys queue one Purchase failed
        // message each, and each close brings the next until the popup root hides.
        var c = Go(null, Menu + ";tap BtnStore;tap BtnFreeCoins;tap BtnBuyCoinPack1;tap BtnBuyNoAds");
        Assert.Equal("FreeCoinsPopup", Popup);

        Run(c, "tap BtnFreeCoinsClose");
        Assert.Equal("MessagePopup", Popup);
        Run(c, "tap BtnMessageConfirm");
        Assert.Equal("MessagePopup", Popup);
        Run(c, "tap BtnMessageConfirm");
        Assert.Equal("", Popup);
        Assert.False(Commands.Find("Popups").activeSelf);
    }

    [Theory]
    [InlineData(null, "key Escape", "screens: MainMenu", "QuitPopup")]
    [InlineData(null, "key Escape;key Escape", "screens: MainMenu", "")]
    [InlineData(null, Menu + ";key Escape", "screens: SketchbookSelect, Nav, Currency", "QuitPopup")]
    [InlineData(null, Menu + ";tap BtnSettings;key Escape", "screens: SketchbookSelect, Nav, Currency", "")]
    [InlineData(null, Menu + ";tap BtnPencils;tap BtnStore;key Escape", "screens: PencilSelect, Nav, Currency", "")]
    [InlineData(null, Level1 + ";" + Win + ";key Escape", "screens: LevelSelect, Nav, Currency", "")]
    [InlineData("JackpotStars=14", Level1 + ";" + Win + ";tap BtnJackpot;key Escape", "screens: EOR, Nav, Currency", "")]
    public void Escape_ClosesPopupOrWheel_LeavesTheEndScreen_AsksToQuitAtMenus_GoesBack(string saved, string commands, string screens, string popup)
    {
        // Escape at the main menu asks to quit, and a second Escape closes the quit popup. On the
        // sketchbook screen Escape asks to quit. It closes settings and a store opened over
        // pencils. It takes the end screen back to the level list, ending the level. With the
        // wheel open it closes only the wheel.
        Go(saved, commands);
        Assert.Equal(screens, Screens);
        Assert.Equal(popup, Popup);
        if (screens.Contains("LevelSelect")) Assert.Null(Game.Inst.CurrentLevelSegment);
    }

    [Fact]
    public void Navigation_BackRetracesTheHistory_SettingsOverlayGivesTheNavBarBack()
    {
        // Opening the store hides the pencils nav button. Each Back retraces one screen until Back
        // itself hides on the sketchbook screen.
        var c = Go(null, Menu + ";tap BtnPencils;wait 1;tap BtnStore");
        Assert.False(On("BtnPencils"));
        Run(c, "tap BtnBack");
        Assert.Equal("screens: PencilSelect, Nav, Currency", Screens);
        Run(c, "tap BtnBack");
        Assert.Equal("screens: SketchbookSelect, Nav, Currency", Screens);
        Assert.False(On("BtnBack"));

        // Settings opens as an overlay showing Back and hiding pencils. Closing it restores the
        // full nav bar.
        Run(c, "tap BtnSettings");
        Assert.True(On("BtnBack") && !On("BtnPencils"));
        Run(c, "tap BtnSettingsClose");
        Assert.Equal("screens: SketchbookSelect, Nav, Currency", Screens);
        Assert.True(On("BtnPencils") && On("BtnStore") && On("BtnCoinBoost") && !On("BtnBack"));
    }

    [Theory]
    [InlineData("BtnFeedbackTooEasy", "TooEasy")]
    [InlineData("BtnFeedbackTooHard", "TooHard")]
    [InlineData("BtnFeedbackTooManyAds", "TooManyAds")]
    [InlineData("BtnFeedbackNotEnoughVariety", "NotEnoughVariety")]
    public void QuitPopupFeedbackButtons_SendTheirEvent(string button, string feedback)
    {
        // Events sent before the tap are cleared. Each feedback button must send exactly its one
        // design event and must not quit.
        var c = Go(null, "key Escape");
        GameAnalytics.Sent.Clear();
        Run(c, "tap " + button);
        Assert.Equal(new[] { "NewDesignEvent Feedback:" + feedback }, GameAnalytics.Sent);
        Assert.False(Host.Quit);
    }

    [Fact]
    public void FreeCoins_ARandomAmountKeptUntilTaken()
    {
        // The first open picks an offer between 100 and 200 coins and saves it. Closing and
        // reopening keeps the same amount on screen. Taking it pays that amount and saves 0 as the
        // offer.
        var c = Go(null, Menu + ";tap BtnStore;tap BtnFreeCoins;tap BtnFreeCoinsClose;wait 0.1;tap BtnFreeCoins");
        int offered = PlayerPrefs.GetInt("CurrentFreeCoins");
        Assert.InRange(offered, 100, 200);
        Run(c, "tap BtnFreeCoinsClose;wait 0.1;tap BtnFreeCoins");
        Assert.Equal(offered, PlayerPrefs.GetInt("CurrentFreeCoins"));
        Assert.Contains($"FreeCoinsAmount: +{offered} free coins", Commands.Screen());

        Run(c, "tap BtnWatchFreeCoins;wait 0.5");
        Assert.Equal(offered, Game.TotalCoins);
        Assert.Equal("", Popup);
        Assert.Equal(0, PlayerPrefs.GetInt("CurrentFreeCoins"));
    }
}
