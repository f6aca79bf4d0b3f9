/*
 * Shows the current sketchbook's levels one page at a time, reusing a pool of UI_LevelButton
 * instances under levelButtonHolder. Each paging method only sets currentPage and then calls
 * UpdateLevels. UpdateLevels maps page slots to level indices, initialises or hides buttons,
 * toggles the arrows and writes the star total. The page size is read from the screen aspect on
 * every access, so all page maths uses the ratio at the moment of the call.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DWTD4;


public class PNL_LevelSelect : MonoBehaviour
{
    public static PNL_LevelSelect Inst { get; private set; }

    private const int NumButtonsDefault = 6;
    private const int NumButtonsIpad = 4;

    /// <summary>
    /// Narrower screens get fewer buttons: 2048x1536 gives 1.33, which is under 1.5, so 4 per page;
    /// 1920x1080 gives 1.78, so 6.
    /// </summary>
    private int NumButtons => (float)Screen.width / Screen.height < 1.5f ? NumButtonsIpad : NumButtonsDefault;

    public UI_LevelButton levelButtonPrefab;
    
    public Transform levelButtonHolder;
    
    public GameObject leftButton, rightButton;

    public Text totalStarsText;

    private int currentPage;

    private List<UI_LevelButton> levelButtonInstances = new List<UI_LevelButton>();

    private void Awake()
    {
        Inst = this;
        
        AudioController.StopCategory("Looped_SFX");
        AudioController.StopCategory("SFX_BoulderAudio");
    }

    private void OnEnable()
    {
        if (!AudioController.IsPlaying("Music_Menu_Lp"))
            AudioController.Play("Music_Menu_Lp");

        AudioController.StopCategory("Looped_SFX");
        AudioController.StopCategory("SFX_BoulderAudio");
        
        UpdateLevels();
    }

    public void GoToNextIncomplete()
    {
        for (int i = 0; i < Game.Inst.CurrentSketchbook.levelSegments.Count; i++)
        {
            if (Game.Inst.GetStarRating(Game.Inst.CurrentSketchbookIndex, i) == 0)
            {
                // Integer division picks the page holding that level, so level 7 with 6 per page
                // lands on page 1.
                currentPage = i / NumButtons;
                UpdateLevels();
                return;
            }
        }
        //if none found, go to first page
        currentPage = 0;
        UpdateLevels();
    }

    public void GoToCurrent()
    {
        currentPage = Game.Inst.CurrentLevelIndex / NumButtons;
        UpdateLevels();
    }

    public void PageUp()
    {
        int numLevels = Game.Inst.CurrentSketchbook.levelSegments.Count;
        // The last page is (numLevels - 1) / NumButtons: 14 levels at 6 per page gives page 2, and
        // with no levels -1 / 6 truncates to 0.
        currentPage = Mathf.Min(currentPage + 1, (numLevels - 1) / NumButtons);
        UpdateLevels();
    }

    public void PageDown()
    {
        currentPage = Mathf.Max(currentPage - 1, 0);
        UpdateLevels();
    }

    private void UpdateLevels()
    {
        int firstLevelIndex = currentPage * NumButtons;
        int numLevels = Game.Inst.CurrentSketchbook.levelSegments.Count;
        //populate all the buttons

        for (int i = firstLevelIndex; i < firstLevelIndex + NumButtons; i++)
        {
            // Pool slot is i - firstLevelIndex; a new button is made only when that slot equals
            // the pool size, which holds because slots are filled from 0 upward.
            if (i < numLevels)
            {
                //create instance if required
                if (i - firstLevelIndex == levelButtonInstances.Count)
                    levelButtonInstances.Add(Instantiate(levelButtonPrefab, levelButtonHolder));
                else
                    levelButtonInstances[i - firstLevelIndex].gameObject.SetActive(true);
                //init button
                levelButtonInstances[i - firstLevelIndex].Init(i);
            }
            //disable extra buttons
            else if (i - firstLevelIndex < levelButtonInstances.Count)
            {
                // On page 2 of 14 levels at 6 per page, slots 0 and 1 show levels 12 and 13 and
                // slots 2 to 5 are hidden here.
                levelButtonInstances[i - firstLevelIndex].gameObject.SetActive(false);
            }
        }
        
        //enable/disable buttons
        leftButton.SetActive(currentPage > 0);
		rightButton.SetActive(currentPage < (numLevels - 1) / NumButtons); 
        
        // The Unity object check skips the label when none is assigned.
        if (totalStarsText)
            totalStarsText.text = string.Format("{0}/{1}",Game.TotalStars,Game.TotalPossibleStars);
    }

}
