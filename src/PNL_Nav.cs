/*
 * Drives the shared navigation bar: Show applies a NavMenuPanel's flags to each nav button and
 * remembers the panel it replaced. The button handlers open screens through PanelManager or run
 * the panel's own back action. Each Btn handler first checks the sketchbook scroll's buttonScroll,
 * which PNL_SketchbookSelect turns off during its unlock sequences, so nav input is ignored while
 * it is off.
 */
using UnityEngine;
using DWTD4;

public class PNL_Nav : MonoBehaviour
{
    public static PNL_Nav Inst { get; private set; }
    
    public GameObject pencilsButton;
    public GameObject[] pencilsNotificationObjects;
    public GameObject storeButton, fppButton, settingsButton, coinBoostButton, backButton;

    private NavMenuPanel currentNavMenuPanel, prevNavMenuPanel;

    private Animator pencilsButtonAnim;

    private void Awake()
    {
        Inst = this;

        // Awake needs pencilsButton assigned, because its Animator is cached here for
        // ShowPencilNotification.
        pencilsButtonAnim = pencilsButton.GetComponent<Animator>();
    }

    public void Show(NavMenuPanel navMenuPanel)
    {
        prevNavMenuPanel = currentNavMenuPanel;
        currentNavMenuPanel = navMenuPanel;

        pencilsButton?.SetActive(navMenuPanel.showPencilsButton);
        storeButton?.SetActive(navMenuPanel.showStoreButton);
        fppButton?.SetActive(navMenuPanel.showFppButton);
        settingsButton?.SetActive(navMenuPanel.showSettingsButton);
        coinBoostButton?.SetActive(navMenuPanel.showCoinBoostButton);
        backButton?.SetActive(navMenuPanel.showBackButton);
        
        // The pencil badge shows once the unlock of sketchbook 1 has been shown and no pencil has
        // been bought yet.
        ShowPencilNotification(Game.Inst.GetSketchbookUnlockShown(1) && !Pencil.AtLeastOneBought);
    }

    public void BtnPencils()
    {
        if(!PNL_SketchbookSelect.Inst.scroll.buttonScroll.enabled)
            return;
        
        var previousScreen = PanelManager.Instance.PeekLastScreen();
        PanelManager.Instance.SwitchToScreen(previousScreen,PanelID.PencilSelect);
    }
    
    public void BtnStore()
    {
        if(!PNL_SketchbookSelect.Inst.scroll.buttonScroll.enabled)
            return;

        var previousScreen = PanelManager.Instance.PeekLastScreen();
        PanelManager.Instance.SwitchToScreen(previousScreen,PanelID.Store);
    }
    
    public void BtnSettings()
    {
        if(!PNL_SketchbookSelect.Inst.scroll.buttonScroll.enabled)
            return;

        PanelManager.Instance.EnableScreen(PanelID.Settings);
    }
    
    public void BtnBack()
    {
        if(!PNL_SketchbookSelect.Inst.scroll.buttonScroll.enabled)
            return;
        
        if (currentNavMenuPanel.overrideBackButton)
        {
            currentNavMenuPanel.backButtonEvent?.Invoke();
            if (currentNavMenuPanel.usePrevNavPanelOnBack)
            {
                // Show moves the current panel into prevNavMenuPanel, so repeated back presses
                // with this flag switch between the same two panels.
                Show(prevNavMenuPanel);
                return;
            }
        }
        else
            PanelManager.Instance.NavigateBack();
    }
    public void ShowPencilNotification(bool notify)
    {
        // The animator plays Notification or OnIdle, and every notification object follows the
        // same flag.
        EdUtils.PlayWhenEnabled(pencilsButtonAnim,notify?"Notification":"OnIdle",this);
        foreach (GameObject notificationObject in pencilsNotificationObjects)
        {
            notificationObject.SetActive(notify);
        }
    }
}
