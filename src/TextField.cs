/*
 * Shows a localized string by pointing the required UILocLabelText at a line chosen by a LocIDs
 * value.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The attribute guarantees that GetComponent in OnEnable finds a label.
/// </summary>
[RequireComponent(typeof(UILocLabelText))]
public class TextField : UiHookup<TextField.DataField, UILocLabelText, LocIDs> {
    public enum DataField { TotalStars};
    public DataField type;
    private UILocLabelText uiLocTextLabel;
    public static void InitValues() {
    }
    private void OnEnable() {
        if (!uiLocTextLabel) {
            uiLocTextLabel = GetComponent<UILocLabelText>();
            RegisterDisplayField(this, uiLocTextLabel, type);
        }
    }

    public override void UpdateField(LocIDs _locId) {
       // BLANK leaves the label's current text unchanged. Any other ID is cast to its line number.
       if(_locId!=LocIDs.BLANK)
            uiLocTextLabel.SetCSVLineNo((int)_locId);
    }

    public override void HideField() {
        uiLocTextLabel.gameObject.SetActive(false);
    }

    public override void ShowField() {
        uiLocTextLabel.gameObject.SetActive(true);
    }
}
