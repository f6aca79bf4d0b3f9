/*
 * Runs the end-of-round panel. PrepareEor sets art, labels and jackpot state, and it saves the
 * round's new stars to the stored jackpot count. SpawnWinAnim shows the character celebration, and
 * StartEor starts a coroutine that reveals stars, flies coins to the currency icon and tweens the
 * jackpot meter, then offers at most one popup. Taps and buttons set the phase and skip flags, and
 * every running coroutine reads them to shorten or drop its waits. The double-coins and bonus-star
 * rewards wait until the flow is Finished, and PNL_Jackpot returns its winnings through
 * AddExtraCoins.
 */
#pragma warning disable 0649 // 'field' is never assigned to, and will always have its default value
using DWTD4;
using Spine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PNL_EOR : MonoBehaviour
{
    /// <summary>
    /// Coins represented by one flyout; with 125 coins and 10 per flyout, 12 coins fly.
    /// </summary>
    public int flyoutPerCoins = 10;
    /// <summary>
    /// Upper bound on flyouts per ShowCoins call; 1000 coins at 10 per flyout would give 100,
    /// capped to 60.
    /// </summary>
    public int maxFlyoutCoins = 60;
    public float flyoutFlyDuration = 0.333f;
    public float flyoutInterval = 0.1f;
    public float flyoutMinStrayX = 2f;
    public float flyoutMaxStrayX = 5f;
    /// <summary>
    /// Read by PNL_Jackpot.BtnClose before it re-enables spineChars.
    /// </summary>
    public float jackpotCharReenableDelay = 0.15f;

    public static PNL_EOR Inst { get; private set; }
    public static int CoinsEarned { get; private set; }
    /// <summary>
    /// Stored in PlayerPrefs so the jackpot count outlasts the session; every write in this class
    /// is either zero or clamped to RemoteSync.JackpotStarsRequired.
    /// </summary>
    public int JackpotStars
    {
        get { return PlayerPrefs.GetInt("JackpotStars", 0); }
        set { PlayerPrefs.SetInt("JackpotStars", value); }
    }

    public UILocLabelText levelNumtext;
    public Image[] eorBgImages;
    public Image eorTitleImage;
    public Image characterImage;
    public Transform animHolder;
    public GameObject animPlaceHolder;
    public GameObject[] spineChars;

    [Header("Stars")]
    public GameObject[] bonusStarButtons;
    public Animator[] starFillAnims;
    public float starShowDelay;
    public float starShowInterval;

    [Header("Coins")]
    public GameObject doubleCoinsButton;
    public Text coinsEarnedText;
    public GameObject coinBonusDisplay;
    public PooledObject flyoutPrefab;
    public RectTransform flyoutOrigin;
    /// <summary>
    /// Live flyout coins, kept so a tap or OnDisable can recycle them early.
    /// </summary>
    List<PooledObject> coinInstances = new List<PooledObject>();

    [Header("Jackpot")]
    public Animator jackpotSliderAnim;
    public Animator jackpotButtonAnim;
    public Slider jackpotSlider;
    public GameObject starDisplay;
    public Text starDisplayText;
    public Text starsCollectedDisplayText;
    public GameObject[] jackpotFx;
    public Image jackpotBg;

    private PooledObject currentWinAnim;
    private enum EorPhase { Animations, Rating, Finished }
    /// <summary>
    /// Starts as Finished, so taps before PrepareEor have no effect in Update.
    /// </summary>
    private EorPhase eorPhase = EorPhase.Finished;
    private int currentStars, targetCoins;
    private bool skipStars;
    private Animator panelAnim;
    private bool coinsMultiplied;
    private Vector3 jackpotTokenInitPos;
    private bool jackpotOverrideDoubleCoins, jackpotFull, popupShownThisRound;
    /// <summary>
    /// How many stars and coins this screen has already shown; when PrepareEor runs with reset
    /// false, only the difference beyond these is animated and added.
    /// </summary>
    private int starsShown, coinsShown;
    private bool adAvailable;

    private void Awake()
    {
        Inst = this;
        panelAnim = GetComponent<Animator>();
    }

    void Update()
    {
        // On tap, skip to idle loop
        if (Input.GetMouseButtonDown(0))
        {
            switch (eorPhase)
            {
                case EorPhase.Animations:
                    // Jumps the panel's intro animation to a fixed normalized time instead of
                    // waiting it out.
                    panelAnim.Play("On", 0, 0.787f);
                    break;
                case EorPhase.Rating:
                    // Removes the remaining star and coin waits; unless coins were doubled, coins
                    // in flight are recycled at once, and ShowCoins still sets the exact total
                    // through targetCoins.
                    skipStars = true;
                    if (!coinsMultiplied)
                        ClearCoins();
                    break;
            }
        }
        // Polled each frame so the double-coins button follows ad availability; it stays hidden
        // once coins were doubled or while the jackpot meter is full.
        adAvailable = IronSource.Agent.isRewardedVideoAvailable();
        bool showDoubleCoins = CoinsEarned > 0 && !coinsMultiplied && !jackpotOverrideDoubleCoins && (adAvailable || Application.isEditor);
        if (doubleCoinsButton.activeSelf != showDoubleCoins)
            doubleCoinsButton.SetActive(showDoubleCoins);
    }

    public void PrepareEor(int _stars, int _coins, bool reset = true)
    {
        // Resetting zeroes the shown progress so the full star and coin counts are presented.
        if (reset)
            starsShown = coinsShown = 0;

        eorPhase = EorPhase.Animations;
        skipStars = coinsMultiplied = popupShownThisRound = false;

        #region Art Assets
        for (int i = 0; i < eorBgImages.Length; i++)
            eorBgImages[i].color = Game.Inst.CurrentLevelSegment.CharacterArt.eorBgColor;
        eorTitleImage.color = Game.Inst.CurrentLevelSegment.CharacterArt.eorTitleColor;
        levelNumtext.SetCSVLineNo((int)LocIDs.LevelComplete); // Level {0} Completed!
        // The shown level is sketchbook start plus zero-based index plus one, so start 20 and
        // index 4 displays 25.
        levelNumtext.SetSubstituteStrings(new string[] { (Game.Inst.CurrentSketchbookStartLevel + (Game.Inst.CurrentLevelIndex + 1)).ToString() });
        characterImage.sprite = Game.Inst.CurrentLevelSegment.CharacterArt.eorSprite;
        jackpotBg.color = Game.Inst.CurrentLevelSegment.CharacterArt.eorJackpotColor;
        #endregion // #Art Assets

        #region Stars UI
        // Index 0 is left untouched here; ShowStars later enables only the button at the first
        // unawarded slot.
        for (int i = 1; i < bonusStarButtons.Length; i++)
            bonusStarButtons[i].SetActive(false);
        currentStars = _stars;
        #endregion // #Stars UI

        #region Coins UI
        coinBonusDisplay.SetActive(false);
        coinsEarnedText.transform.parent.gameObject.SetActive(_coins > 0);
        coinsEarnedText.text = "+" + _coins; // animate to proper value when appropriate
        CoinsEarned = _coins;
        // The exact total the coin flyouts must end at; integer splitting in ShowCoins can leave a
        // remainder, which is settled by assigning this value at the end.
        targetCoins = Game.TotalCoins + CoinsEarned - coinsShown;
        coinInstances.Clear();
        #endregion // #Coins UI

        #region Jackpot UI
        // The slider starts at the stored count from before this round, so ShowJackpotBar can
        // tween up to the new value.
        jackpotSlider.value = (float)JackpotStars / RemoteSync.JackpotStarsRequired;
        starDisplay.SetActive(false);
        starDisplayText.text = "+" + (currentStars - starsShown);
        starsCollectedDisplayText.text = string.Format("{0}/{1}", JackpotStars, RemoteSync.JackpotStarsRequired);
        // Checked before this round's stars are added, so it means the meter was already full when
        // the screen opened.
        jackpotFull = JackpotStars == RemoteSync.JackpotStarsRequired;
        jackpotSliderAnim.gameObject.SetActive(!jackpotFull);
        jackpotButtonAnim.gameObject.SetActive(jackpotFull);
        for (int i = 0; i < jackpotFx.Length; i++)
            jackpotFx[i].SetActive(jackpotFull);
        // Saves the new stars at once, clamped; with 10 required, 8 stored and 3 new stars the
        // count becomes 10, not 11.
        JackpotStars = Mathf.Min(JackpotStars + (currentStars - starsShown), RemoteSync.JackpotStarsRequired);
        // A full meter hides the double-coins button in Update.
        jackpotOverrideDoubleCoins = JackpotStars == RemoteSync.JackpotStarsRequired;
        #endregion // #Jackpot UI
    }

    public void SpawnWinAnim()
    {
        // A segment without a win animation falls back to the static placeholder object.
        if (Game.Inst.CurrentLevelSegment.CharacterArt.winAnim)
        {
            currentWinAnim = Game.Inst.CurrentLevelSegment.CharacterArt.winAnim.gameObject.Spawn(animHolder);
            AudioController.Play(Game.Inst.CurrentLevelSegment.CharacterArt.winAudioId);
        }
        else
        {
            animPlaceHolder.SetActive(true);
        }
    }

    public void StartEor()
    {
        // The pooled win animation is returned only while still in use, so an already recycled
        // instance is left alone.
        if (currentWinAnim && currentWinAnim.InUse)
            currentWinAnim.Recycle();
        animPlaceHolder.SetActive(false);
        // The coroutine reads the stars, coins and jackpot count that PrepareEor set, so
        // PrepareEor must run first.
        StartCoroutine(EorCoroutine());
        AudioController.Stop("UI_EOR_Cheering");
        PanelManager.Instance.EnableScreen(PanelID.Nav);
    }

    IEnumerator EorCoroutine()
    {
        eorPhase = EorPhase.Rating;
        // The steps run strictly in order: stars, then the remaining coins, then the meter.
        yield return StartCoroutine(ShowStars());
        yield return StartCoroutine(ShowCoins(CoinsEarned - coinsShown));
        // Recording coins as shown keeps a later PrepareEor with reset false from flying them
        // again.
        coinsShown = CoinsEarned;
        yield return StartCoroutine(ShowJackpotBar());

        // Show remaining stars if skipping
        if (skipStars)
        {
            // Puts every awarded star into its Idle state after a skipped reveal.
            for (int i = 0; i < starFillAnims.Length; i++)
                if (i < currentStars)
                    starFillAnims[i].Play("Idle", 0, 0);
        }

        eorPhase = EorPhase.Finished;

        // Check for rate me/FPP
        CheckPopups();
    }

    IEnumerator ShowStars()
    {
        // Only slots from starsShown onward are hidden and rebuilt, so stars revealed earlier stay
        // visible.
        for (int i = starsShown; i < starFillAnims.Length; i++)
            starFillAnims[i].gameObject.SetActive(false);

        if (!skipStars)
            yield return new WaitForSeconds(starShowDelay);
        for (int i = starsShown; i < starFillAnims.Length; i++)
        {
            bool starIsAwarded = i < currentStars;
            starFillAnims[i].gameObject.SetActive(starIsAwarded);
            if (starIsAwarded)
            {
                starsShown++;
                // Clip names are numbered from one, so the first star plays Seq_01 and the third
                // Seq_03.
                AudioController.Play("UI_EOR_Stars_Seq_0" + (i + 1));
                if (!skipStars)
                    yield return new WaitForSeconds(starShowInterval);
            }
            else if (i == currentStars)
            {
                bonusStarButtons[i].SetActive(true);
            }
        }
    }

    IEnumerator ShowCoins(int coins)
    {
        // Zero flyouts when coins are fewer than flyoutPerCoins; the loop and its division are
        // then skipped and only the final total assignment adds them.
        int flyouts = Mathf.Min(coins / flyoutPerCoins, maxFlyoutCoins);
        for (int i = 0; i < flyouts; i++)
        {
            // Each flyout carries the truncated share; 125 coins over 12 flyouts gives 10 each,
            // 120 in all, leaving 5 to the final assignment.
            CoinFlyout(coins / flyouts);
            // Waits are dropped after a skip tap unless these are doubled coins, which keep their
            // timing.
            if (!skipStars || coinsMultiplied)
                yield return new WaitForSeconds(flyoutInterval);
        }
        if (!skipStars || coinsMultiplied)
            yield return new WaitForSeconds(flyoutFlyDuration);

        // Make sure correct coins are added
        Game.TotalCoins = targetCoins;
    }

    IEnumerator ShowJackpotBar()
    {
        float prevValue = jackpotSlider.value;
        // The meter tweens from its current value to the stored ratio over flyoutFlyDuration.
        float targetValue = (float)JackpotStars / RemoteSync.JackpotStarsRequired;
        starDisplay.SetActive(true);
        AudioController.Play("UI_Jackpot_StarMeterAnim");
        starsCollectedDisplayText.text = string.Format("{0}/{1}", JackpotStars, RemoteSync.JackpotStarsRequired);
        yield return StartCoroutine(EdUtils.TimerLoop(flyoutFlyDuration, (t) =>
        {
            jackpotSlider.value = Mathf.Lerp(prevValue, targetValue, t);
        }));
        // Effects play only on the transition to full. They do not play if the meter was already
        // full when the screen opened, or became full earlier on this screen.
        if (!jackpotFull && JackpotStars == RemoteSync.JackpotStarsRequired)
        {
            jackpotFull = true;
            AudioController.Play("UI_Jackpot_Available");
            jackpotSliderAnim.Play("Off", 0, 0);
            jackpotButtonAnim.EnableGameObjectAndPlay("On", this, 0, 0);
            for (int i = 0; i < jackpotFx.Length; i++)
                jackpotFx[i].SetActive(true);
        }
    }

    bool CheckPopups()
    {
        // At most one popup per round; PrepareEor clears the flag. A true result tells button
        // handlers to drop their own action for that press.
        if (popupShownThisRound)
            return false;

        // Popups are offered only when a rewarded video is ready or in the editor, and the Fpp
        // offer takes priority over the rate prompt.
        if (((IronSource.Agent.isRewardedVideoAvailable() || Application.isEditor)))
        {
            if (Game.Inst.OverallLevelIndex >= RemoteSync.FppLevel && !PNL_Popups.FppShown && !Store.FppBought)
            {
                PanelManager.Instance.popupController.PopupOrQueue(PopupWindowContainer.PopupIDs.Fpp);
                PNL_Popups.FppShown = true;
                popupShownThisRound = true;
                return true;
            }
            else if (Game.Inst.OverallLevelIndex >= RemoteSync.RateMeLevel && !PNL_Popups.RateMeShown)
            {
                PanelManager.Instance.popupController.popupPanel.ShowRateMe();
                PNL_Popups.RateMeShown = true;
                popupShownThisRound = true;
                return true;
            }
        }

        return false;
    }

    public void ResetJackpot()
    {
        // Called by PNL_Jackpot when a spin is granted; empties the stored count and restores the
        // empty meter look.
        JackpotStars = 0;
        jackpotSlider.value = 0;
        starsCollectedDisplayText.text = string.Format("0/{0}", RemoteSync.JackpotStarsRequired);
        jackpotSliderAnim.EnableGameObjectAndPlay("Idle", this, 0, 0);
        jackpotButtonAnim.gameObject.SetActive(false);
        for (int i = 0; i < jackpotFx.Length; i++)
            jackpotFx[i].SetActive(false);
    }

    public void CoinFlyout(int value)
    {
        // The coin follows a quadratic curve from the origin, through a control point moved along
        // x by a random stray, to the currency icon.
        Vector3 origin = flyoutOrigin.position;
        Vector3 strayedOrigin = origin.AddX(UnityEngine.Random.Range(flyoutMinStrayX, flyoutMaxStrayX));
        PooledObject coin = flyoutPrefab.gameObject.Spawn(PNL_Currency.Inst.flyoutContainer, origin);
        coinInstances.Add(coin);
        // Duration is zero when skipping and coins are not doubled, so the coin lands at once.
        coin.StartCoroutine(EdUtils.TimerLoop(skipStars && !coinsMultiplied ? 0 : flyoutFlyDuration, (t) =>
        {
            // The nested lerps form a quadratic Bezier; the icon position is read every frame, so
            // the coin follows it if it moves.
            coin.transform.position = Vector3.Lerp(Vector3.Lerp(origin, strayedOrigin, t), Vector3.Lerp(strayedOrigin, PNL_Currency.Inst.coinIcon.position, t), t);
        }, () =>
        {
            // Coins are credited only when a flyout completes, one share per coin.
            Game.TotalCoins += value;
            AudioController.Play("UI_Coin_CountUp");
            coin.Recycle();
        }));
    }

    public void BtnDoubleCoins()
    {
        // A popup shown here uses up the press, and no ad is started.
        if (CheckPopups())
            return;
        AdManager.ShowRewardedAd("DoubleCoins", DoubleCoins);
    }

    void DoubleCoins()
    {
        // Clears the skip so the doubled coins fly with full timing, and waits for the main flow
        // to finish before adding them.
        skipStars = false;
        StartCoroutine(EdUtils.WaitForCondition(() => eorPhase == EorPhase.Finished, () =>
        {
            AddExtraCoins(CoinsEarned);
            AnalyticsManager.SendGameAnalyticEvent("CoinsDoubled");
        }));
    }

    public void AddExtraCoins(int _coins)
    {
        // The label shows the combined reward, e.g. 50 earned plus 50 extra shows +100.
        coinsEarnedText.text = "+" + (CoinsEarned + _coins);
        targetCoins = Game.TotalCoins + _coins;
        StartCoroutine(ShowCoins(_coins));
        // Marks coins as doubled, which hides the double-coins button and stops taps from clearing
        // these flyouts.
        coinsMultiplied = true;
    }

    public void Btn3Stars()
    {
        if (CheckPopups())
            return;
        AdManager.ShowRewardedAd("BonusStar", AddLastStar);
    }

    void AddLastStar()
    {
        skipStars = false;

        StartCoroutine(EdUtils.WaitForCondition(() => eorPhase == EorPhase.Finished, () =>
        {
            // Before the increment, currentStars is the index of the first unawarded slot, so that
            // slot is filled.
            starFillAnims[currentStars].gameObject.SetActive(true);
            currentStars++;
            Game.Inst.SetStarRating(currentStars);
            // The bonus star also counts toward the jackpot, clamped as in PrepareEor, and the
            // meter is tweened again.
            JackpotStars = Mathf.Min(JackpotStars + 1, RemoteSync.JackpotStarsRequired);
            jackpotOverrideDoubleCoins = JackpotStars == RemoteSync.JackpotStarsRequired;
            starDisplayText.text = "+1";
            starDisplay.SetActive(false);
            StartCoroutine(ShowJackpotBar());

            // From index 1 up, only the button matching the new star count stays visible.
            for (int i = 1; i < bonusStarButtons.Length; i++)
                bonusStarButtons[i].SetActive(currentStars == i);
            AnalyticsManager.SendGameAnalyticEvent("BonusStar");
        }));
    }

    void OnDisable()
    {
        // Recycles any coins still in flight when the panel closes.
        ClearCoins();

        AudioController.SetCategoryVolume("SFX_BoulderAudio", 1); // Reset boulder volume in case of level skip
    }

    void ClearCoins()
    {
        for (int i = 0; i < coinInstances.Count; i++)
            if (coinInstances[i] && coinInstances[i].InUse)
                coinInstances[i].Recycle();
    }

    public void BtnNextLevel()
    {
        if (CheckPopups())
            return;
        PanelManager.Instance.SwitchToScreen(PanelID.EOR, PanelID.HUD);
        // Setting skip makes any still-running reveal finish without waits.
        skipStars = true;
        Game.Inst.SegmentTransition(true, false, true);
    }

    public void BtnRetry()
    {
        if (CheckPopups())
            return;
        PanelManager.Instance.SwitchToScreen(PanelID.EOR, PanelID.HUD);
        skipStars = true;
        Game.Inst.SegmentTransition(false, false, true);
    }

    public void BtnBack()
    {
        if (CheckPopups())
            return;
        PanelManager.Instance.SwitchToScreen(PanelID.EOR, PanelID.LevelSelect);
        RemoveCurrentLevel();
    }

    public void BtnJackpot()
    {
        // The jackpot opens only with a full meter, when no popup was shown and the jackpot screen
        // is not already open.
        if (CheckPopups() || JackpotStars != RemoteSync.JackpotStarsRequired || PanelManager.Instance.IsScreenEnabled(PanelID.Jackpot))
            return;
        // With nothing earned there is nothing to multiply, so the no-coins popup is shown
        // instead.
        if (CoinsEarned == 0)
        {
            PanelManager.Instance.popupController.PopupOrQueue(PopupWindowContainer.PopupIDs.NoCoins);
            return;
        }
        PanelManager.Instance.EnableScreen(PanelID.Jackpot);
        // Characters stay hidden while the jackpot is open; PNL_Jackpot.BtnClose enables them
        // again after a delay.
        for (int i = 0; i < spineChars.Length; i++)
            spineChars[i].SetActive(false);
    }

    public void RemoveCurrentLevel()
    {
        if (CheckPopups())
            return;
        Game.Inst.RemoveCurrentLevel();
        PNL_Currency.Inst.starDisplay.SetActive(true);
    }
}
