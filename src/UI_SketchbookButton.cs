/*
 * Fills and drives one card in a horizontally scrolling chapter picker. SetFields copies a chapter
 * definition's art, colours, level range and star counts into the UI and plays the locked or
 * unlocked animation state. Update shrinks the card as it moves away from x = 0. BtnSelect either
 * steps the picker toward this card or, for the current unlocked chapter, opens level select.
 * BtnSelect relies on the index stored by SetFields.
 */
using DWTD4;
using UnityEngine;
using UnityEngine.UI;

public class UI_SketchbookButton : MonoBehaviour
{
    public Animator        anim;
    public Transform       scaleTransform;
    public Image           chapterImage;
    public Image           bgImage;
    public Image           shadowImage;
    public Image           frameImage;
    public Text[]          levelTexts;
    public Text            starsEarnedText;
    public Text            starsRequredText;
    public GameObject[]    enableWhenLocked;
    public GameObject[]    disableWhenLocked;
    public GameObject      comingSoonState;
    [Header("Scaling")]
    public float           minScale = 0.75f;
    public float           minScaleDistance = 400f;
    public Transform       scalingTransform;
    int                    sketchbookIndex;

    public void SetFields(int index)
    {
        SketchbookDefinition sketchbook = Game.Inst.sketchbookDefinitions[index];
        int startLevel = 0;
        // Level numbers run on across chapters, so this chapter starts after every level of the
        // chapters before it. With earlier chapters of 10 and 12 levels, index 2 starts after
        // level 22.
        for (int i = 0; i < index; i++) { startLevel += Game.Inst.sketchbookDefinitions[i].levelSegments.Count; }
        chapterImage.sprite = sketchbook.sprite;
        // Shown as a 1-based inclusive range. 15 levels after level 22 read "23-37".
        for (int i = 0; i < levelTexts.Length; i++) { levelTexts[i].text = $"{startLevel + 1}-{startLevel + sketchbook.levelSegments.Count}"; }
        // Each level can give three stars, so 15 levels show as out of 45.
        starsEarnedText.text = $"{sketchbook.StarsEarned}/{sketchbook.levelSegments.Count * 3}";
        starsRequredText.text = $"{Game.TotalStars}/{sketchbook.starsRequired}";
        bgImage.color = sketchbook.bgColor;
        shadowImage.color = sketchbook.shadowColor;
        frameImage.color = sketchbook.frameColor;
        // Playing on layer 0 at time 0 starts the state from its beginning. A chapter that is
        // unlocked but whose unlock has not been shown yet still plays "Locked".
        anim.Play(Game.Inst.GetSketchbookUnlocked(index) && Game.Inst.GetSketchbookUnlockShown(index) ? "Unlocked" : "Locked", 0, 0f);
        comingSoonState.SetActive(false);
        sketchbookIndex = index;
    }
    void Update()
    {
        // Lerp clamps its factor, so with the defaults a card 200 units from x = 0 scales to
        // 0.875, and one past 400 stays at 0.75.
        scaleTransform.localScale = Vector3.one * Mathf.Lerp(1f, minScale, Mathf.Abs(transform.position.x) / minScaleDistance);
    }
    public void BtnSelect()
    {
        // Taps are ignored while the picker's button scrolling is disabled or the card shows its
        // coming-soon state.
        if (!PNL_SketchbookSelect.Inst.scroll.buttonScroll.enabled || comingSoonState.activeSelf) { return; }
        // A side card only moves the picker one step toward itself; only the centred card, when
        // unlocked, opens level select.
        if      (sketchbookIndex < Game.Inst.CurrentSketchbookIndex) { PNL_SketchbookSelect.Inst.BtnPrev(); }
        else if (sketchbookIndex > Game.Inst.CurrentSketchbookIndex) { PNL_SketchbookSelect.Inst.BtnNext(); }
        else
        {
            if (Game.Inst.CurrentSketchbookUnlocked)
            {
                PanelManager.Instance.SwitchToScreen(PanelID.SketchbookSelect, PanelID.LevelSelect);
                PNL_LevelSelect.Inst.GoToNextIncomplete();
            }
        }
    }
}
