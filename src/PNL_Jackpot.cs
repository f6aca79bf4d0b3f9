/*
 * Runs the jackpot wheel. A rewarded ad gates each spin, which picks a weighted multiplier and one
 * of its wheel angles, then resets the end-of-round jackpot meter. An animation event then locks
 * the wheel to that angle. When the panel is disabled, the multiplied coins minus those already
 * earned are granted through PNL_EOR.AddExtraCoins.
 */
#pragma warning disable 0649
using DWTD4;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PNL_Jackpot : MonoBehaviour
{
    public static PNL_Jackpot Inst { get; private set; }

    [Serializable]
    public class MultiplierSpec : IProbabilityItem
    {
        public float multiplier;
        /// <summary>
        /// Weight used by the weighted random pick.
        /// </summary>
        public float probability;
        /// <summary>
        /// Candidate final z angles, one picked at random per spin.
        /// </summary>
        public float[] wheelRotations;

        public float Probability => probability;
    }

    public MultiplierSpec[] multipliers;

    [Header("Components")]
    public Animator anim;
    public Transform spinTransform;
    public Text coinsCollectedText;
    public Text coinsWonText;

    [Header("Animation")]
    public Animator characterAnim;
    public float spinLerp = 0.1f;

    bool spun = false;
    MultiplierSpec currentMulti;
    float currentRot;
    List<MultiplierSpec> currentMultis;

    private void Awake()
    {
        Inst = this;
    }

    private void OnEnable()
    {
        spun = false;
        spinTransform.rotation = Quaternion.identity;
        characterAnim.Play("Idle");
        coinsCollectedText.text = PNL_EOR.CoinsEarned.ToString();
        currentMultis = new List<MultiplierSpec>(multipliers);
    }

    /// <summary>
    /// Called by the spin button.
    /// </summary>
    public void BtnSpin()
    {
        BtnSpin(false);
    }

    public void BtnSpin(bool respin)
    {
        if (respin)
        {
            // Only the first respin drops an entry: with five specs the first is removed, and
            // later respins see four and remove nothing.
            if (currentMultis.Count == multipliers.Length)
                currentMultis.RemoveAt(0);
        }
        // A false return from the ad call closes the panel without spinning.
        if (!AdManager.ShowRewardedAd(respin ? "JackpotRespin" : "Jackpot", () =>
        {
            // Spin
            currentMulti = EdUtils.GetWeightedRandomItem<MultiplierSpec>(currentMultis);
            currentRot = EdUtils.GetRandom<float>(currentMulti.wheelRotations);

            // Winnings are truncated to an integer: 40 coins at 2.5 shows 100, and 33 at 1.5 shows
            // 49.
            coinsWonText.text = ((int)(PNL_EOR.CoinsEarned * currentMulti.multiplier)).ToString();

            // Reset Jackpot
            PNL_EOR.Inst.ResetJackpot();

            anim.SetTrigger("Spin");
            characterAnim.Play("Anticipation");

            AnalyticsManager.SendGameAnalyticEvent(respin ? "JackpotRespun" : "JackpotSpun");
        }))
        {
            // Ad not available, close this panel
            BtnClose();
        }
    }

    /// <summary>
    /// Event triggered by the "final pose" frame of the spinner animation.
    /// </summary>
    public void ShowSpin()
    {
        characterAnim.Play("Excited");
        spun = true;
    }

    private void Update()
    {
        if (spun)
        {
            // Once ShowSpin has run, the wheel is held at the chosen angle every frame.
            spinTransform.rotation = Quaternion.Euler(0f, 0f, currentRot);
        }
    }

    public void BtnClose()
    {
        PanelManager.Instance.DisableScreen(PanelID.Jackpot);
        // Hacky delay because spine messes up pooling timing (strange jitter for 1-frame)
        Game.Inst.StartCoroutine(EdUtils.Delay(PNL_EOR.Inst.jackpotCharReenableDelay, () =>
        {
            for (int i = 0; i < PNL_EOR.Inst.spineChars.Length; i++)
                PNL_EOR.Inst.spineChars[i].SetActive(true);
        }));
    }

    void OnDisable()
    {
        // Grants only the amount above CoinsEarned, e.g. 100 - 40 = 60; clearing currentMulti
        // keeps a later disable from granting it again.
        if (currentMulti != null)
            PNL_EOR.Inst.AddExtraCoins((int)(PNL_EOR.CoinsEarned * currentMulti.multiplier) - PNL_EOR.CoinsEarned);
        currentMulti = null;
    }
}
