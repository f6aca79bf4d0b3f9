/*
 * Shows an integer on a Text component with a prefix and suffix, shortening large values. The
 * first enable, detected by a null fieldText, registers the field.
 */
using UnityEngine;
using UnityEngine.UI;

public class IntField : UiHookup<IntField.DataField, Text, int> {
    public enum DataField { TotalCoins, HintsAvailable};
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

    public override void UpdateField(int data) {
        // For example, 2,500,000 shows as "2.50M" and 25,000 as "25.00k". 9,999 stays in full as
        // "9,999", with the separator taken from the current culture.
        if (data >= 1000000) {
            fieldText.text = prefix + ((float)data / 1000000).ToString("N2") + "M" + suffix;
            return;
        }
        if (data >= 10000) {
            fieldText.text = prefix + ((float)data / 1000).ToString("N2") + "k" + suffix;
            return;
        }
        fieldText.text = prefix + data.ToString("N0") + suffix;
    }

    public override void HideField() {
        if(fieldText)
            fieldText.gameObject.SetActive(false);
    }

    public override void ShowField() {
        if (fieldText)
            fieldText.gameObject.SetActive(true);
    }
}
