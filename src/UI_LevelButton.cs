/*
 * Shows one level of the current sketchbook and starts it when pressed, using the sketchbook-local
 * index passed to Init.
 */
using UnityEngine;
using UnityEngine.UI;
using DWTD4;

public class UI_LevelButton : MonoBehaviour
{
    public Text buttonText;

    public Image screenshotImage, characterImage;

    public GameObject[] starFills;

    private int levelIndex;

    public void Init(int _levelIndex)
    {
        levelIndex = _levelIndex;
        // Shown numbers are 1-based and continue across sketchbooks: start level 20 with index 3
        // shows 24.
        buttonText.text = (Game.Inst.CurrentSketchbookStartLevel + levelIndex + 1).ToString();
        
        //set images/stars
        if (AnalyticsManager.LevelProgressionGroup == 0)
        {
            // Outside progression group 0 the images and stars are left as they were.
            screenshotImage.sprite = Game.Inst.CurrentSketchbook.levelSegments[_levelIndex].screenshotSprite;
            characterImage.sprite = Game.Inst.CurrentSketchbook.levelSegments[_levelIndex].CharacterArt.sprite;

            int stars = Game.Inst.GetStarRating(Game.Inst.CurrentSketchbookIndex, _levelIndex);
            for (int i = 0; i < starFills.Length; i++)
            {
                // With 2 stars and 3 fills, fills 0 and 1 turn on.
                starFills[i].SetActive(i<stars);
            }
        }
    }

    public void BtnPlayLevel()
    {
        Game.Inst.StartRound(levelIndex);
    }
}
