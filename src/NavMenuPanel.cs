using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Per-screen settings the navigation bar reads to decide which buttons to show.
/// </summary>
public class NavMenuPanel : MonoBehaviour
{
    public bool showPencilsButton;
    public bool showStoreButton;
    public bool showFppButton;
    public bool showSettingsButton;
    public bool showCoinBoostButton;
    public bool showBackButton;
    public bool overrideBackButton;
    [HideInInspector]
    public bool usePrevNavPanelOnBack; //let the navbar decide to use previous nav panel on back. Use this when you are switching between regular screens and nav panel screens
    [HideInInspector]
    public UnityEvent backButtonEvent; // only called if overrideBackButton is checked
}
