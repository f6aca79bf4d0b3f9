using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Puts raw strings into a Text component. It uses the TextField keys but has its own registry,
/// because its generic arguments differ from TextField's.
/// </summary>
public class TextFieldNoLoc : UiHookup<TextField.DataField, Text, string> {
    public TextField.DataField type;
    private Text uiText;

    public static void InitValues() {
    }
    private void OnEnable() {
        if (!uiText) {
            uiText = GetComponent<Text>();
            RegisterDisplayField(this, uiText, type);
        }
    }

    /// <summary>
    /// Null updates are not replayed at registration, but ones sent later are assigned here as they
    /// are.
    /// </summary>
    public override void UpdateField(string text) {
        uiText.text = text;
    }

    public override void HideField() {
        uiText.gameObject.SetActive(false);
    }

    public override void ShowField() {
        uiText.gameObject.SetActive(true);
    }
}
