/*
 * Runs the sketchbook carousel on a ScrollSnap, with one button per sketchbook plus a trailing
 * coming-soon button. When a snap lands on a newly unlocked book, or on a locked one before the
 * locked sequence has run, SetActiveBook turns buttonScroll off and snaps again. The second
 * landing runs UnlockBookCr, which plays the unlock or marks the locked sequence and then turns
 * buttonScroll back on. buttonScroll.enabled acts as the input lock for this panel's arrows and
 * for PNL_Nav, and Update shows the unlock-now button only when the view rests on a locked book
 * and some stars are earned.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DWTD4;

public class PNL_SketchbookSelect : MonoBehaviour
{
    public static PNL_SketchbookSelect Inst { get; private set; }
    
    public ScrollSnap scroll;

    public UI_SketchbookButton sketchbookButtonPrefab;
    
    public RectTransform buttonHolder;
    
    public GridLayoutGroup gridLayout;
    
    public GameObject leftButton, rightButton;
    
    public GameObject unlockNowButton;

    [Header("Unlock Moment")]
    public float nextBookDelay = 0.5f, unlockDelay = 0.5f;
    
    private List<UI_SketchbookButton> currentButtons = new List<UI_SketchbookButton>();

    /// <summary>
    /// Static, so it is shared by every instance and the locked sequence runs only while it is
    /// false.
    /// </summary>
    private static bool lockedPopupShown;
    
    private int currentIndex;

    private void Awake()
    {
        Inst = this;
    }

    private void Update()
    {
        // The coming-soon slot, a moving scroll and a total of zero stars each hide the button;
        // SetActive is called only on change.
        bool showUnlockNow = currentIndex < Game.Inst.sketchbookDefinitions.Length && 
            !Game.Inst.CurrentSketchbookUnlocked && 
            Game.TotalStars > 0 && 
            !scroll.Moving;
        if (unlockNowButton.activeSelf != showUnlockNow)
            unlockNowButton.SetActive(showUnlockNow);
    }

    private void OnEnable()
    {
        StartCoroutine(EdUtils.WaitForCondition(() => Game.Inst, UpdateBooks));
        
        AudioController.Stop("Music_Splash_Lp");
        AudioController.Stop("Anim_Splash");
        if(!AudioController.IsPlaying("Music_Menu_Lp"))
            AudioController.Play("Music_Menu_Lp");
    }

    /// <summary>
    /// The &lt;= loop adds one extra button for the coming-soon slot: 3 definitions give 4 buttons,
    /// the fourth showing comingSoonState.
    /// </summary>
    public void UpdateBooks()
    {
        //spawn buttons
        for (int i = 0; i <= Game.Inst.sketchbookDefinitions.Length; i++)
        {
            if(i == currentButtons.Count)
                currentButtons.Add(Instantiate(sketchbookButtonPrefab, buttonHolder));

            if(i < Game.Inst.sketchbookDefinitions.Length)
                currentButtons[i].SetFields(i);
            else
                currentButtons[i].comingSoonState.SetActive(true);
        }
        
        //resize holder to fit
        float holderWidth = sketchbookButtonPrefab.GetComponent<RectTransform>().rect.width * currentButtons.Count + gridLayout.spacing.x * (currentButtons.Count - 1) + gridLayout.padding.left + gridLayout.padding.right;
        // The width uses the prefab width, e.g. 4 buttons of 300 with spacing 20 and padding 50 on
        // each side give 1200 + 60 + 100 = 1360.
        buttonHolder.sizeDelta = new Vector2(holderWidth, buttonHolder.rect.height);

        scroll.Refresh(Game.Inst.CurrentSketchbookIndex, SetActiveBook, null);
    }

    public void Refresh()
    {
        scroll.SnapToIndex(Game.Inst.CurrentSketchbookIndex);
    }
    
    

    public void SetActiveBook(int index)
    {
        currentIndex = index;
        
        // Landing on the coming-soon slot changes no game state.
        if (index >= Game.Inst.sketchbookDefinitions.Length)
        {
            unlockNowButton.SetActive(false);
            return;
        }
        
        Game.Inst.CurrentSketchbookIndex = index;
        
        //locked popup sequence
        bool showUnlockSequence = Game.Inst.CurrentSketchbookUnlocked && !Game.Inst.GetSketchbookUnlockShown(index);
        bool showLockedSequence = !Game.Inst.CurrentSketchbookUnlocked && !lockedPopupShown;
        if (showUnlockSequence || showLockedSequence)
        {
            // On the first landing the lock goes on and the snap repeats, so this method runs
            // again with the lock on and starts the coroutine.
            if (scroll.buttonScroll.enabled)
            {
                scroll.buttonScroll.enabled = false;
                scroll.SnapToIndex(index);
            }

            else
                StartCoroutine(UnlockBookCr(showUnlockSequence));
        }
        else
            scroll.buttonScroll.enabled = true;
    }

    internal void NextBook(bool unlockShown)
    {
        StartCoroutine(NextBookCr(unlockShown));
    }

    private IEnumerator NextBookCr(bool unlockShown)
    {
        scroll.buttonScroll.enabled = false;
        
        yield return new WaitForSeconds(nextBookDelay);

        BtnNext(true);
    }

    private IEnumerator UnlockBookCr(bool unlock)
    {
        scroll.buttonScroll.enabled = false;
        
        yield return new WaitForSeconds(unlockDelay);

        if (unlock)
        {
            currentButtons[Game.Inst.CurrentSketchbookIndex].anim.Play("Unlock", 0, 0f);
            
            // Waiting one frame lets the animator enter the Unlock state before its length is
            // read.
            yield return null;
            
            //wait for unlock anim to finish
            yield return new WaitForSeconds(currentButtons[Game.Inst.CurrentSketchbookIndex].anim.GetCurrentAnimatorStateInfo(0).length);
            
            Game.Inst.SetSketchbookUnlockShown(Game.Inst.CurrentSketchbookIndex);

            //go to next level once for first sketchbook, otherwise let the player choose
            if (Game.Inst.CurrentSketchbookIndex == 1)
            {
                yield return new WaitForSeconds(0.5f);
                scroll.buttonScroll.enabled = true;
                // Input is re-enabled before selecting the book, and the pencil badge is lit,
                // matching the condition PNL_Nav.Show checks.
                currentButtons[Game.Inst.CurrentSketchbookIndex].BtnSelect();
                PNL_Nav.Inst.ShowPencilNotification(true);
            }
            else
                scroll.buttonScroll.enabled = true;
        }
        else
        {
            lockedPopupShown = true;
            scroll.buttonScroll.enabled = true;
        }
    }

    public void BtnNext()
    {
        BtnNext(false);
    }

    public void BtnNext(bool force)
    {
        if(!scroll.buttonScroll.enabled && !force)
            return;
        // Clamped to the last real book, so the arrows never reach the coming-soon slot; force
        // lets NextBookCr advance while the lock is on.
        Game.Inst.CurrentSketchbookIndex = Mathf.Min(Game.Inst.CurrentSketchbookIndex + 1, Game.Inst.sketchbookDefinitions.Length - 1);
        scroll.SnapToIndex(Game.Inst.CurrentSketchbookIndex);
    }

    public void BtnPrev()
    {
        if(!scroll.buttonScroll.enabled)
            return;
        Game.Inst.CurrentSketchbookIndex = Mathf.Max(Game.Inst.CurrentSketchbookIndex - 1, 0);
        scroll.SnapToIndex(Game.Inst.CurrentSketchbookIndex);
    }
    
    public void BtnUnlockAll()
    {
        Game.TotalStars = 99999;
        UpdateBooks();
    }
}
