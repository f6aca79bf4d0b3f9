using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows and hides the screens, one GameObject a PanelID, and keeps the history of screens
/// switched to, the current one last. Screens are shown by enabling their GameObject.
/// </summary>
public class PanelManager : MonoBehaviour
{
    public static PanelManager Instance { get; private set; }

    /// <summary>
    /// A component on each screen's GameObject, in PanelID order (panels[(int)PanelID.Settings] is
    /// the settings screen). A NavMenuPanel on the same GameObject sets the nav bar for it.
    /// </summary>
    public MonoBehaviour[] panels;
    public PopupWindowContainer popupController;

    // The game opens on the main menu, so that is where the history starts.
    private readonly List<PanelID> history = new List<PanelID> { PanelID.MainMenu };

    private void Awake()
    {
        Instance = this;
    }

    public void EnableScreen(PanelID id)
    {
        panels[(int)id].gameObject.SetActive(true);
        NavMenuPanel navMenuPanel = panels[(int)id].GetComponent<NavMenuPanel>();
        if (navMenuPanel && PNL_Nav.Inst)
            PNL_Nav.Inst.Show(navMenuPanel);
    }

    /// <summary>
    /// Screens show without a transition here, so this is EnableScreen.
    /// </summary>
    public void EnableScreenInstant(PanelID id)
    {
        EnableScreen(id);
    }

    public void DisableScreen(PanelID id)
    {
        panels[(int)id].gameObject.SetActive(false);
    }

    public bool IsScreenEnabled(PanelID id)
    {
        return panels[(int)id].gameObject.activeSelf;
    }

    /// <summary>
    /// Switching to a screen already in the history goes back to it, dropping the screens after
    /// it, so the history holds one path from the main menu to the current screen.
    /// </summary>
    public void SwitchToScreen(PanelID from, PanelID to)
    {
        DisableScreen(from);
        EnableScreen(to);
        int index = history.LastIndexOf(to);
        if (index >= 0)
            history.RemoveRange(index + 1, history.Count - index - 1);
        else
            history.Add(to);
    }

    /// <summary>
    /// The screen last switched to, which is the one showing.
    /// </summary>
    public PanelID PeekLastScreen()
    {
        return history[history.Count - 1];
    }

    public void NavigateBack()
    {
        if (history.Count > 1)
            SwitchToScreen(history[history.Count - 1], history[history.Count - 2]);
    }
}
