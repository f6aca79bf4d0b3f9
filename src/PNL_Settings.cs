/*
 * Forwards settings buttons to Settings and Purchaser, and on enable sets the RestorePurchases
 * switch to true while purchases haven't been restored.
 */
using UnityEngine;
using DWTD4;

public class PNL_Settings : MonoBehaviour
{
    private void OnEnable()
    {
        UiHookup<EnableSwitch.DataField, GameObject, bool>.UpdateUiElement(EnableSwitch.DataField.RestorePurchases,
            !Purchaser.S_PurchasesRestored);
    }

    public void BtnToggleSoundMute()
    {
        Settings.Inst.ToggleSoundMute();
    }

    public void BtnToggleMusicMute()
    {
        Settings.Inst.ToggleMusicMute();
    }

    public void RestorePurchases()
    {
        Purchaser.Inst.RestorePurchases();
    }
}
