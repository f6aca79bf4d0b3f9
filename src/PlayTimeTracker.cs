/*
 * Keeps a running play time: seconds saved in PlayerPrefs plus time since focus was last gained.
 * Gaining focus restarts the session clock, and losing it saves the total.
 */
using System;
using UnityEngine;

public class PlayTimeTracker : MonoBehaviour
{
    public static DateTime sessionStart;

    public static TimeSpan GlobalPlayTime => StoredGlobalPlayTime + (DateTime.Now - sessionStart);
    
    static TimeSpan StoredGlobalPlayTime
    {
        get => TimeSpan.FromSeconds(double.Parse(PlayerPrefs.GetString(nameof(StoredGlobalPlayTime), "0")));
        set => PlayerPrefs.SetString(nameof(StoredGlobalPlayTime), value.TotalSeconds.ToString());
    }

    private void OnApplicationFocus(bool focus)
    {
        if (focus)
        {
            sessionStart = DateTime.Now;
            return;
        }

        // Folds this session into the saved total; the next focus gain resets sessionStart to now.
        StoredGlobalPlayTime = GlobalPlayTime;
    }
}
