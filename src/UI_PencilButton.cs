/*
 * Shows one pencil's sprite, rarity, name and cost, shrinks with its distance from world x 0, and
 * snaps the pencil picker's scroll to itself when tapped.
 */
using UnityEngine;
using UnityEngine.UI;
using DWTD4;

public class UI_PencilButton : MonoBehaviour
{
    public Image buttonImage, bgImage;

    public GameObject[] equippedIcons, rarityBackgrounds;

    public GameObject costObject, adCostObject;

    public Text buttonText, costText, adWatchRequirement;

    public Pencil pencil { get; private set; }
    private int pencilIndex;

    [Header("Scaling")]
    public float minScale = 0.75f;
    public float minScaleDistance = 400;
    public Transform scalingTransform;
    
    public void Init(int _pencilIndex)
    {
        pencil = Game.Inst.Pencils[_pencilIndex];
        pencilIndex = _pencilIndex;

        // Without a menu sprite the image keeps its current sprite.
        if (pencil.menuSprite)
            buttonImage.sprite = pencil.menuSprite;

        bgImage.color = Game.Inst.rarityColors[(int) pencil.rarity];

        for (int i = 0; i < rarityBackgrounds.Length; i++)
            rarityBackgrounds[i].SetActive(i == (int) pencil.rarity);
        
        buttonText.text = LocManager.instance.Get(pencil.nameId);
        // The coin tag and the ad tag exclude each other through adCost; free pencils show the
        // localised Free text.
        costObject.SetActive(!pencil.Unlocked && pencil.adCost == 0);
        costText.text = pencil.free?LocManager.instance.Get(LocIDs.Free):pencil.coinCost.ToString();

        adCostObject.SetActive(!pencil.Unlocked && pencil.adCost > 0);
        adWatchRequirement.text = $"{pencil.AdsWatched}/{pencil.adCost}";
    }

    private void Update()
    {
        // Lerp clamps its factor, so scale falls from 1 at x 0 to 0.875 at 200 and stays at
        // minScale from 400 on.
        transform.localScale = Vector3.one * Mathf.Lerp(1, minScale, Mathf.Abs(transform.position.x) / minScaleDistance);
    }

    public void BtnSelectPencil()
    {
        PNL_PencilSelect.Inst.scroll.SnapToIndex(pencilIndex);
    }
}
