using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a localized label chosen by LocIDs; the label component must sit on the same object.
/// </summary>
[RequireComponent(typeof(UILocLabelText))]
public class TextField : UiHookup<TextField.DataField, UILocLabelText, LocIDs> {
    public enum DataField { TotalStars};
    public DataField type;
    private UILocLabelText uiLoctextlabel;
    public static void InitValues() {
    }
    private void OnEnable() {
        if (!uiLoctextlabel) {
            uiLoctextlabel = GetComponent<UILocLabelText>();
            RegisterDisplayField(this, uiLoctextlabel, type);
        }
    }

    public override void UpdateField(LocIDs _locId) {
       // BLANK leaves the current label unchanged rather than clearing it.
       if(_locId!=LocIDs.BLANK)
            uiLoctextlabel.SetCSVLineNo((int)_locId);
    }

    public override void HideField() {
        uiLoctextlabel.gameObject.SetActive(false);
    }

    public override void ShowField() {
        uiLoctextlabel.gameObject.SetActive(true);
    }
}
