using UnityEngine;

/// <summary>
/// The message popup: a title, a description and its buttons, the texts being lines of the
/// localisation table. The scene wires the first button to PopupWindowContainer.PopupConfirmed and
/// the others to PopupCancelled.
/// </summary>
public class PopupMessageBase : MonoBehaviour
{
    public class PopupInfo
    {
        public LocIDs title;
        // No caller passes an icon, and the message window has no image to show one in.
        public Sprite icon;
        public LocIDs description;
        public LocIDs[] buttons;

        public PopupInfo(LocIDs _title, Sprite _icon, LocIDs _description, LocIDs[] _buttons)
        {
            title = _title;
            icon = _icon;
            description = _description;
            buttons = _buttons;
        }
    }

    public UILocLabelText titleText, descriptionText;
    /// <summary>
    /// Each on its button's GameObject; buttons beyond the popup's own are hidden.
    /// </summary>
    public UILocLabelText[] buttonTexts;

    public void Show(PopupInfo info)
    {
        titleText.SetCSVLineNo((int)info.title);
        descriptionText.SetCSVLineNo((int)info.description);
        for (int i = 0; i < buttonTexts.Length; i++)
        {
            buttonTexts[i].gameObject.SetActive(i < info.buttons.Length);
            if (i < info.buttons.Length)
                buttonTexts[i].SetCSVLineNo((int)info.buttons[i]);
        }
    }
}
