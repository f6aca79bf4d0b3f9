using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a line of the localisation table in textLabel, its {0}, {1}... filled from the substitute
/// strings. The text is set while enabled, when the line or fillers change, and on enable.
/// </summary>
public class UILocLabelText : MonoBehaviour
{
    public Text textLabel;
    /// <summary>
    /// The LocIDs value of the line; 0 (LocIDs.None) leaves textLabel's text as it is.
    /// </summary>
    public LocalisedIndex csvLine;

    private string[] substituteStrings;

    private void OnEnable()
    {
        UpdateText();
    }

    public void SetCSVLineNo(int lineNo)
    {
        csvLine.index = lineNo;
        if (isActiveAndEnabled)
            UpdateText();
    }

    /// <summary>
    /// forceUpdate sets the text even while the label is not enabled yet.
    /// </summary>
    public void SetSubstituteStrings(string[] strings, bool forceUpdate = false)
    {
        substituteStrings = strings;
        if (forceUpdate || isActiveAndEnabled)
            UpdateText();
    }

    private void UpdateText()
    {
        if (csvLine.index == 0)
            return;
        string text = LocManager.instance.Get((LocIDs)csvLine.index);
        textLabel.text = substituteStrings == null || substituteStrings.Length == 0 ? text : string.Format(text, substituteStrings);
    }
}
