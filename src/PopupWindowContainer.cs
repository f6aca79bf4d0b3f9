using System.Collections.Generic;
using UnityEngine;
using DWTD4;

/// <summary>
/// Shows one popup at a time on the popups screen and queues the rest. Its GameObject is active
/// only while a popup shows, so isActiveAndEnabled means a popup is open.
/// </summary>
public class PopupWindowContainer : MonoBehaviour
{
    public enum PopupIDs
    {
        Quit,
        Fpp,
        NoCoins,
        HintStore,
        FreeHints,
        CoinBoost,
        FreeCoins
    }

    public PNL_Popups popupPanel;
    /// <summary>
    /// One window a PopupIDs, in its order, each a child of this GameObject.
    /// </summary>
    public GameObject[] popupWindows;
    /// <summary>
    /// The window that shows a PopupMessageBase.PopupInfo.
    /// </summary>
    public PopupMessageBase messagePopup;

    // Each entry is a PopupIDs or a PopupMessageBase.PopupInfo.
    private readonly Queue<object> queuedPopups = new Queue<object>();
    private GameObject currentWindow;

    public void PopupOrQueue(PopupIDs id)
    {
        ShowOrQueue(id);
    }

    public void PopupOrQueue(PopupMessageBase.PopupInfo info)
    {
        ShowOrQueue(info);
    }

    private void ShowOrQueue(object popup)
    {
        if (currentWindow)
        {
            queuedPopups.Enqueue(popup);
            return;
        }

        if (!PanelManager.Instance.IsScreenEnabled(PanelID.Popups))
            PanelManager.Instance.EnableScreen(PanelID.Popups);
        gameObject.SetActive(true);
        if (popup is PopupMessageBase.PopupInfo info)
        {
            messagePopup.Show(info);
            currentWindow = messagePopup.gameObject;
        }
        else
            currentWindow = popupWindows[(int)(PopupIDs)popup];
        currentWindow.SetActive(true);
    }

    public void PopupConfirmed()
    {
        CloseCurrent();
    }

    public void PopupCancelled()
    {
        CloseCurrent();
    }

    /// <summary>
    /// Shows the next queued popup; with none left the popups screen closes too, unless it shows
    /// the ad-unavailable overlay.
    /// </summary>
    private void CloseCurrent()
    {
        if (!currentWindow)
            return;
        currentWindow.SetActive(false);
        currentWindow = null;
        if (queuedPopups.Count > 0)
        {
            ShowOrQueue(queuedPopups.Dequeue());
            return;
        }

        gameObject.SetActive(false);
        if (!popupPanel.adUnavailableOverlay.activeSelf)
            PanelManager.Instance.DisableScreen(PanelID.Popups);
    }
}
