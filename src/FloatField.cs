/*
 * Shows a float between an inspector-set prefix and suffix on a Text component, for example "x"
 * and 1.5 giving "x1.5". A null fieldText marks the first enable, which is when the field
 * registers.
 */
using UnityEngine;
using UnityEngine.UI;

public class FloatField : UiHookup<FloatField.DataField, Text, float> {
    public enum DataField { SelectedCharMulti, SelectedBoatMulti};
    public DataField type;
    [TextArea(3, 20)]
    public string prefix;
    [TextArea(3, 20)]
    public string suffix;
    private Text fieldText;

    public static void InitValues() {
    }
    private void OnEnable() {
        if (!fieldText) {
            fieldText = GetComponent<Text>();
            RegisterDisplayField(this, fieldText, type);
        }
    }

    public override void UpdateField(float data) {
        // The float uses its default ToString, so the decimals follow the current culture.
        fieldText.text = prefix + data + suffix;
    }

    public override void HideField() {
        fieldText.gameObject.SetActive(false);
    }

    public override void ShowField() {
        fieldText.gameObject.SetActive(true);
    }
}
