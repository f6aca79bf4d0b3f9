/*
 * Runs the in-game HUD. InitForLevel sets the level label and places the 2- and 3-star markers
 * along the lead slider, and UpdateLeadDisplay turns markers off as the awarded stars drop.
 * Buttons switch DrawingManager between drawing, erasing and locked modes, spend hints, and
 * restart back to level select. An eraser tutorial coroutine freezes time until the player picks
 * the eraser, then sweeps an eraser sprite between two hint points until ClearEraserFtue or the
 * public flag ends it.
 */
#pragma warning disable 0649
using DWTD4;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PNL_HUD : MonoBehaviour
{
    public static PNL_HUD Inst { get; private set; }
    public static bool EraserFtueActive { get; set; }
    public Text countdownText;
    public UILocLabelText levelText;
    public Slider leadSlider;
    public RectTransform leadSliderRt;
    public Animator starMarkerAnim2;
    public RectTransform starMarkerRt2;
    public Animator starMarkerAnim3;
    public RectTransform starMarkerRt3;
    public Animator drawingBtnAnim, erasingBtnAnim, hintButtonAnim;

    [Header("Eraser FTUE")]
    public float eraserPulseScale;
    public float eraserPulseSpeed;
    public float eraserSpeed;
    Vector3 initEraserBtnScale;
    /// <summary>
    /// Last star count seen by UpdateLeadDisplay, so marker animations play only on a change.
    /// </summary>
    private int prevStars = 3;

    IEnumerator eraserFtueIe;
    bool hintNotification;

    private void Awake()
    {
        Inst = this;
        initEraserBtnScale = erasingBtnAnim.transform.localScale;
        AudioController.SetCategoryVolume("SFX_BoulderAudio", 1); // Reset boulder volume in case of level skip
    }

    public void OnEnable()
    {
        AudioController.SetCategoryVolume("SFX_BoulderAudio", 1); // Reset boulder volume in case of level skip
        // Reapplies the stored notification state each time the HUD is enabled.
        SetHintNotification(hintNotification);
    }

    public void SetHintNotification(bool notify)
    {
        hintNotification = notify;
        hintButtonAnim.PlayWhenEnabled(notify ? "Notification" : "OnIdle", Game.Inst);
    }

    public void InitForLevel()
    {
        drawingBtnAnim.Play("PressedState");
        levelText.SetCSVLineNo((int)LocIDs.Level); // Level {0}
        levelText.SetSubstituteStrings(new string[] { (Game.Inst.CurrentSketchbookStartLevel + (Game.Inst.CurrentLevelIndex + 1)).ToString() });
        starMarkerAnim2.Play("On");
        // Marker x is slider width times (1 - m2/m3), moved left by a quarter of the marker width;
        // width 400 with multipliers 1.5 and 2 gives 100 before the shift, and the 3-star marker
        // below gives 200.
        starMarkerRt2.anchoredPosition = starMarkerRt2.anchoredPosition.SetX(leadSliderRt.rect.width * (1 - (Game.Inst.leadMultiplierFor2Stars / Game.Inst.leadMultiplierFor3Stars)) - starMarkerRt2.rect.width / 4);
        starMarkerAnim3.Play("On");
        starMarkerRt3.anchoredPosition = starMarkerRt3.anchoredPosition.SetX(leadSliderRt.rect.width * (1 - (1 / Game.Inst.leadMultiplierFor3Stars)) - starMarkerRt3.rect.width / 4);

        prevStars = 3;
    }

    public void BtnSetLocked(bool locked)
    {
        DrawingManager.Inst.LockedPosition = locked;
        // Locking or unlocking also leaves erase mode and lets drawing resume.
        DrawingManager.Inst.Erasing = false;
        DrawingManager.CanDraw = true;
        erasingBtnAnim.Play("OnIdle");
    }

    public void BtnSetErasing()
    {
        DrawingManager.Inst.Erasing = true;
        drawingBtnAnim.Play("OnIdle");
    }

    public void BtnHint()
    {
        // With unlimited hints, the count is not checked and never decremented.
        if (Game.HintsAvailable > 0 || Store.UnlimitedHintsBought)
        {
            // A press is ignored while this segment's hint is already on or the fader is showing.
            if (!Game.Inst.CurrentLevelSegment.HintEnabled && !Fader.Inst.gameObject.activeSelf)
            {
                if (!Store.UnlimitedHintsBought)
                    Game.HintsAvailable--;
                SetHintNotification(false);
                AnalyticsManager.LogHint();
                Game.Inst.CurrentLevelSegment.SetHintsEnabled(true);
            }
        }
        else
        {
            PanelManager.Instance.popupController.PopupOrQueue(PopupWindowContainer.PopupIDs.HintStore);
        }
    }

    public void HintPrompt()
    {
        PanelManager.Instance.popupController.PopupOrQueue(PopupWindowContainer.PopupIDs.FreeHints);
    }

    public void Restart()
    {
        // Clearing the tutorial first restores time scale and hides its overlay. After that, fades
        // and segment coroutines stop, the level is marked not started, the player is hidden,
        // drawing ends, and the level is removed before level select opens at the current entry.
        ClearEraserFtue();
        Fader.Inst.StopAllCoroutines();
        Game.Inst.CurrentLevelSegment?.StopAllCoroutines();
        Game.LevelStarted = false;
        if (Game.PlayerInstance)
            Game.PlayerInstance.gameObject.SetActive(false);
        DrawingManager.Inst.FinishDrawing(true, false);
        DrawingManager.Inst.enabled = false;
        BtnSetLocked(false);
        Game.Inst.RemoveCurrentLevel();
        PanelManager.Instance.SwitchToScreen(PanelID.HUD, PanelID.LevelSelect);
        PNL_LevelSelect.Inst.GoToCurrent();
    }

    public void ResetLevel()
    {
        if (Game.PlayerInstance)
            Game.PlayerInstance.Kill();
    }

    public void ResetLeadDisplay()
    {
        int currentStars = Game.Inst.CurrentLevelSegment.CurrentStarsAwarded;
        starMarkerAnim3.Play(currentStars == 3 ? "On" : "Off");
        starMarkerAnim2.Play(currentStars >= 2 ? "On" : "Off");
    }

    internal void UpdateLeadDisplay(float _leadPct)
    {
        leadSlider.value = _leadPct;
        int currentStars = Game.Inst.CurrentLevelSegment.CurrentStarsAwarded;
        if (currentStars != prevStars)
        {
            // Markers only turn off here: dropping to one star turns off the 2-star marker, and
            // leaving three turns off the 3-star one; going from 3 straight to 1 turns off both.
            if (currentStars == 1)
                starMarkerAnim2.Play("Off");
            if (currentStars < 3 && prevStars == 3)
                starMarkerAnim3.Play("Off");
        }
        prevStars = currentStars;

    }

    internal void StartEraserFtue(EraserFtue eraserFtue)
    {
        // The enumerator is kept so ClearEraserFtue can stop it.
        StartCoroutine(eraserFtueIe = EraserFtueCr(eraserFtue));
    }

    IEnumerator EraserFtueCr(EraserFtue eraserFtue)
    {
        EraserFtueActive = true;

        // Pulse the eraser
        Time.timeScale = 0;
        // Time scale zero pauses gameplay, so the pulse below uses unscaled time.
        Fader.Inst.Darken(true);
        // Loops until erase mode is chosen, for example through BtnSetErasing.
        while (!DrawingManager.Inst.Erasing)
        {
            // The sine is mapped to 0..1, so scale swings between the original and (1 +
            // eraserPulseScale) times it; 0.2 gives 1.0 to 1.2.
            float sinValue = (Mathf.Sin(Time.unscaledTime * eraserPulseSpeed) + 1) / 2;
            erasingBtnAnim.transform.localScale = initEraserBtnScale * (1 + sinValue * eraserPulseScale);
            yield return null;
        }
        Time.timeScale = 1;
        erasingBtnAnim.transform.localScale = initEraserBtnScale;
        Fader.Inst.Darken(false);

        // Move the eraser over hints
        DrawingManager.Inst.ftueEraserInstance.gameObject.SetActive(true);
        // Runs until EraserFtueActive is cleared by ClearEraserFtue or by other code through the
        // public setter.
        while (EraserFtueActive)
        {
            float sinValue = (Mathf.Sin(Time.unscaledTime * eraserSpeed) + 1) / 2;
            DrawingManager.Inst.ftueEraserInstance.transform.position = Vector3.Lerp(eraserFtue.hintOrigin, eraserFtue.hintTarget, sinValue);
            yield return null;
        }
        DrawingManager.Inst.ftueEraserInstance.gameObject.SetActive(false);
    }

    public void ClearEraserFtue()
    {
        // Resets every value the tutorial may have changed, whichever phase it reached, so it also
        // works when no tutorial ran.
        if (eraserFtueIe != null)
            StopCoroutine(eraserFtueIe);
        Time.timeScale = 1;
        erasingBtnAnim.transform.localScale = initEraserBtnScale;
        Fader.Inst.Darken(false);
        DrawingManager.Inst.ftueEraserInstance.gameObject.SetActive(false);
        EraserFtueActive = false;
    }

    public void OnDisable()
    {
        if (AudioController.IsPlaying("Player_Footstep"))
            AudioController.Stop("Player_Footstep");
    }
}
