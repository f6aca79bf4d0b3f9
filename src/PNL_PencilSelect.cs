/*
 * Runs the pencil picker: UpdatePencils builds or reuses one UI_PencilButton per pencil, sizes the
 * holder for the grid and hands ScrollSnap a start index with SetActivePencil as its select
 * callback. When a snap lands on a pencil, SetActivePencil records currentIndex, and UpdateButtons
 * then decides which equip, buy and ad buttons fit that pencil. The equip, buy and ad handlers
 * change the pencil through Game or Pencil, then refresh the buttons and the matching
 * UI_PencilButton.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DWTD4;

public class PNL_PencilSelect : MonoBehaviour
{
    public static PNL_PencilSelect Inst { get; private set; }
    
    public ScrollSnap scroll;
    
    public UI_PencilButton pencilButtonPrefab;
    
    public RectTransform buttonHolder;
    
    public GridLayoutGroup gridLayout;

    public GameObject leftButton, rightButton;
    
    public GameObject equippedButton, equipButton;
    
    public GameObject buyCoinsButton, watchAdsButton, buyIapButton;

    public Text textCoinPrice, textIapPrice;

    private List<UI_PencilButton> currentButtons = new List<UI_PencilButton>();
    
    private int currentIndex;

    private void Awake()
    {
        Inst = this;
    }

    private void OnEnable()
    {
        // All action buttons start hidden until a pencil is selected; UpdatePencils is passed to
        // EdUtils.WaitForCondition with a check on Game.Inst.
        equippedButton.SetActive(false);
        equipButton.SetActive(false);
        buyCoinsButton.SetActive(false);
        watchAdsButton.SetActive(false);
        buyIapButton.SetActive(false);
        StartCoroutine(EdUtils.WaitForCondition(() => Game.Inst, UpdatePencils));
    }

    public void UpdatePencils()
    {
        //update pencil instances
        for (int i = 0; i < Game.Inst.Pencils.Count; i++)
        {
            // A button is created only when the pool is exactly one short, so existing ones are
            // reused on later calls.
            if (i == currentButtons.Count)
                currentButtons.Add(Instantiate(pencilButtonPrefab, buttonHolder));

            currentButtons[i].Init(i);
            for (int j = 0; j < currentButtons[i].equippedIcons.Length; j++)
                currentButtons[i].equippedIcons[j].SetActive(i == Game.Inst.CurrentPencilIndex);
        }

        //resize holder to fit
        float holderWidth = gridLayout.cellSize.x * currentButtons.Count + gridLayout.spacing.x * (currentButtons.Count - 1) + gridLayout.padding.left + gridLayout.padding.right;
        // The width fits every cell plus the gaps between them: 5 pencils with 200 cells, spacing
        // 10 and padding 20 on each side give 1000 + 40 + 40 = 1080.
        buttonHolder.sizeDelta = new Vector2(holderWidth, buttonHolder.rect.height);

        //scroll to equipped, or first free
        int startIndex = Game.Inst.CurrentPencilIndex;
        // Until a pencil is bought the picker opens on the first free one, otherwise on the
        // equipped one.
        if (!Pencil.AtLeastOneBought)
        {
            for (int i = 0; i < currentButtons.Count; i++)
            {
                if (currentButtons[i].pencil.free)
                {
                    startIndex = i;
                    break;
                }
            }
        }
        scroll.Refresh(startIndex, SetActivePencil, null);
    }

    public void UpdateButtons()
    {
        var selectedPencil = Game.Inst.Pencils[currentIndex];

        //equip/equipped button
        bool isEquipped = Game.Inst.CurrentPencilIndex == currentIndex;
        equipButton.SetActive(!isEquipped && selectedPencil.Unlocked);
        equippedButton.SetActive(isEquipped);

        //buy coins button
        bool availableForCoins = !selectedPencil.Unlocked && selectedPencil.coinCost > 0 && selectedPencil.adCost == 0;
        // A locked pencil with an ad cost shows only the ad button even if it also has a coin
        // cost; one with neither cost and no canIap shows no purchase button.
        buyCoinsButton.SetActive(availableForCoins);
        
        //watch ads button
        bool availableForAds = !selectedPencil.Unlocked && selectedPencil.adCost > 0;
        watchAdsButton.SetActive(availableForAds);
        
        //buy iap button
        bool availableForIap = !selectedPencil.Unlocked && selectedPencil.canIap;
        if (availableForIap)
            textIapPrice.text = Purchaser.Inst.GetPrice(selectedPencil.nameId.ToString());
        buyIapButton.SetActive(availableForIap);
    }

    public void SetActivePencil(int index)
    {
        currentIndex = index;
        
        leftButton.SetActive(index > 0);
        rightButton.SetActive(index < Game.Inst.Pencils.Count - 1);

        UpdateButtons();
    }

    public void BtnNext()
    {
        // The clamped snap ends by calling SetActivePencil through the scroll's select callback,
        // which updates the arrows and buttons.
        scroll.SnapToIndex(Mathf.Min(currentIndex + 1, Game.Inst.Pencils.Count - 1));
    }

    public void BtnPrev()
    {
        scroll.SnapToIndex(Mathf.Max(currentIndex - 1, 0));
    }

    /// <summary>
    /// The old icons are cleared using CurrentPencilIndex before CurrentPencilId is reassigned;
    /// then the new pencil is spawned and the buttons refreshed so equipped shows.
    /// </summary>
    public void BtnEquip()
    {
        //unequip current pencil
        for (int i = 0; i < currentButtons[Game.Inst.CurrentPencilIndex].equippedIcons.Length; i++)
            currentButtons[Game.Inst.CurrentPencilIndex].equippedIcons[i].SetActive(false);
        
        //equip pencil
        for (int i = 0; i < currentButtons[currentIndex].equippedIcons.Length; i++)
            currentButtons[currentIndex].equippedIcons[i].SetActive(true);
        
        //spawn
        Game.Inst.CurrentPencilId = Game.Inst.Pencils[currentIndex].nameId;
        DrawingManager.Inst.SpawnPencil(Game.Inst.CurrentPencilPrefab);
        
        UpdateButtons();
        AudioController.Play("UI_Equip_Pencil");
    }

    public void BtnBuyCoins()
    {
        // The cost tag is hidden only when CoinPurchase returns true; the buttons refresh either
        // way.
        if(Game.Inst.Pencils[currentIndex].CoinPurchase())
            currentButtons[currentIndex].costObject.SetActive(false);
        
        UpdateButtons();
    }

    public void BtnWatchAd()
    {
        AdManager.ShowRewardedAd("PencilUnlock", ()=>
        {
            AnalyticsManager.SendGameAnalyticEvent("PencilUnlockAd");
            if(Game.Inst.Pencils[currentIndex].AdWatched())
            {
                currentButtons[currentIndex].costObject.SetActive(false);
                UpdateButtons();
            }

            // Re-initialising the button updates its watched/cost counter even while the pencil is
            // still locked.
            currentButtons[currentIndex].Init(currentIndex);
        });
    }
    
    public void BtnBuyIap()
    {
        Game.Inst.Pencils[currentIndex].IapPurchase();
        UpdateButtons();
    }
}
