using UnityEngine;

/// <summary>
/// Asks the player to rate the game, as a message popup.
/// </summary>
public class RateMe : MonoBehaviour
{
    public void ShowRateMe()
    {
        PanelManager.Instance.popupController.PopupOrQueue(new PopupMessageBase.PopupInfo(
            LocIDs.RateUs_Enjoying, null, LocIDs.RateUs_Review, new LocIDs[] { LocIDs.RateUs_Rate, LocIDs.RateUs_Later }));
    }
}
