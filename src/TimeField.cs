/*
 * Shows a countdown TimeSpan as text, using shorter formats as the time gets smaller.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class TimeField : UiHookup<TimeField.DataField, Text, TimeSpan> {
    public enum DataField { FppTimer, CoinBoostTimer };
    public DataField type;
    private Text fieldText;
   
    public static void InitValues() {
    }
    private void OnEnable() {
        if (!fieldText) {
            fieldText = GetComponent<Text>();
            RegisterDisplayField(this, fieldText, type);
        }
    }
    
    public override void UpdateField(TimeSpan time) {
        // TotalHours lets the hours exceed 23. For example, 25h 4m 7s shows "25:04:07", 4m 7s
        // shows "04:07", and 42s shows just "42".
        if ((int)time.TotalHours > 0) {
            fieldText.text=string.Format("{0}:{1:D2}:{2:D2}", (int)time.TotalHours, time.Minutes, time.Seconds);
            return;
        }
        if ((int)time.TotalMinutes > 0) {
            fieldText.text = string.Format("{0:D2}:{1:D2}", time.Minutes, time.Seconds);
            return;
        }
        fieldText.text = time.Seconds.ToString();
    }

    public override void HideField() {
        fieldText.gameObject.SetActive(false);
    }

    public override void ShowField() {
        fieldText.gameObject.SetActive(true);
    }
}
