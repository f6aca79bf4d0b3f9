/*
 * Keeps the last-awakened currency panel reachable through Inst. It hides the star display while
 * the EOR screen is enabled.
 */
using DWTD4;
using UnityEngine;

public class PNL_Currency : MonoBehaviour {
    public static PNL_Currency Inst { get; private set; }
    public Transform coinIcon;
    public GameObject starDisplay;
    public Transform flyoutContainer;
    void Awake() {
        Inst = this;
    }

    void OnEnable()
    {
        starDisplay.SetActive(!PanelManager.Instance.IsScreenEnabled(PanelID.EOR));
    }

    public void BtnAddCurrency()
    {
        // Adds 1000 coins on each press.
        Game.TotalCoins += 1000;
    }
}
