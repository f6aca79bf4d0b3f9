/*
 * Runs a frame-rate readout and an on-screen log console for a Unity scene. Each Update averages
 * per-frame rates over fpsUpdateInterval, publishes the result through the static FPS, and caches
 * the label text and colour for drawing. Log messages reach HandleLog through the callback
 * registered in Awake and are kept as LogEntry values whose display text is built once. OnGUI then
 * draws the FPS label and the stored entries, filtered and coloured by log type.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class App : MonoBehaviour
{
    /// <summary>
    /// Smoothed frame rate, refreshed once per fpsUpdateInterval; Awake sets it to 60 until the
    /// first interval ends.
    /// </summary>
    public static float FPS { get; private set; }
    public static App Inst { get; private set; }
    public int    targetFrameRate    = 60;

    public bool   showFPS = false;
    public float  fpsUpdateInterval = 0.5f;
    string        m_fpsFormat = "";
    Color         m_color     = Color.green;
    float         m_accum     = 0;
    int           m_frames    = 0;
    float         m_timeLeft  = 0.0f;

    public int    maxLogs = 20;
    public int    stackTraceLines = 3;
    public bool   logErrors = true;
    public Color  errorColor = Color.red;
    public bool   logWarnings = true;
    public Color  warningColor = Color.yellow;
    public bool   logLogs = true;
    public Color  logColor = Color.white;

    List<LogEntry> m_log = new List<LogEntry>();
    GUIStyle       m_fpsLabelStyle;
    
    void Awake()
    {
        // Inst is set before the log callback is registered because every LogEntry built in
        // HandleLog reads App.Inst.stackTraceLines.
        Inst = this;
        Application.targetFrameRate = targetFrameRate;
        FPS = 60f;
        Application.RegisterLogCallback(HandleLog);
    }

    static         bool resolutionLowered = false;
    static Vector2 OldRes, NewRes;
    /// <summary>
    /// Applies the stored size in fullscreen with a preferred refresh rate of 60.
    /// </summary>
    public static  void SetNewRes() { Screen.SetResolution((int)NewRes.x, (int)NewRes.y, true, 60); }
    public static  void SetOldRes() { Screen.SetResolution((int)OldRes.x, (int)OldRes.y, true, 60); }

    void Update() => UpdateFPS();
    void UpdateFPS()
    {
        // The interval timer runs on scaled time, while the rate sum below uses unscaled time.
        m_timeLeft -= Time.deltaTime;
        // Sums the real frame rate of each frame, so a zero timeScale adds no NaN. The average
        // over the interval is this sum divided by the frame count.
        m_accum += 1f / Time.unscaledDeltaTime;
        ++m_frames;
        if (m_timeLeft <= 0.0)
        {
            // Fps
            float fps = m_accum / m_frames;
            // Text and colour are rebuilt only when the average changes: below 10 is red, 10 up to
            // 30 is yellow, and anything else is green.
            if (FPS != fps)
            {
                m_fpsFormat = string.Format("{0:F2} FPS", fps);
                if (fps < 10) { m_color = Color.red;    }
                else if (fps < 30) { m_color = Color.yellow; }
                else               { m_color = Color.green;  }
                FPS = fps;
            }
            // Reset timer
            m_timeLeft = fpsUpdateInterval;
            m_accum = 0;
            m_frames = 0;
        }
    }
    void HandleLog(string logString, string stackTrace, LogType type)
    {
        if (!Application.isPlaying)         { return; }
        // Once the list passes maxLogs the oldest entry is dropped before each add, so with
        // maxLogs 20 it holds at most 21 entries.
        if (m_log.Count > maxLogs) m_log.RemoveAt(0);
        m_log.Add(new LogEntry(logString, stackTrace, type));
    }
    void OnGUI()
    {
        // FPS
        if (showFPS)
        {
            if (m_fpsLabelStyle == null)
            {
                // GUI.skin can only be read inside OnGUI, so the larger label style is built on
                // the first draw.
                m_fpsLabelStyle = new GUIStyle(GUI.skin.label);
                m_fpsLabelStyle.fontSize = 20;
            }
            // GUI.color stays in effect for later controls, so each log entry below sets its own
            // colour before drawing.
            GUI.color = m_color;
            GUILayout.Label(m_fpsFormat, m_fpsLabelStyle, GUILayout.MaxWidth(float.MaxValue));
        }
        // Debug logs
        if (m_log.Count == 0) { return; }
        foreach (LogEntry log in m_log)
        {
            switch (log.type)
            {
                // Errors, asserts and exceptions share one toggle and one colour.
                case LogType.Error:
                case LogType.Assert:
                case LogType.Exception:
                    if (logErrors)
                    {
                        GUI.color = errorColor;
                        GUILayout.Label(log.guiString);
                    }
                    break;
                case LogType.Warning:
                    if (logWarnings)
                    {
                        GUI.color = warningColor;
                        GUILayout.Label(log.guiString);
                    }
                    break;
                case LogType.Log:
                    if (logLogs)
                    {
                        GUI.color = logColor;
                        GUILayout.Label(log.guiString);
                    }
                    break;
            }
        }
    }
    struct LogEntry
    {
        public readonly string  logString;
        public readonly string  stackTrace;
        public readonly LogType type;
        public readonly string  guiString;
        
        public LogEntry(string logString, string stackTrace, LogType type)
        {
            this.logString = logString;
            this.stackTrace = stackTrace;
            this.type = type;
            // The display string is built once here rather than on every OnGUI call. For
            // exceptions, the first stackTraceLines lines of the trace are appended, so a setting
            // of 3 keeps 3 lines of a 5-line trace.
            this.guiString = type + ": " + logString;
            if (type == LogType.Exception && App.Inst.stackTraceLines > 0)
            {
                var lines = stackTrace.Split('\n');
                for (int i = 0; i < App.Inst.stackTraceLines && i < lines.Length; ++i)
                    this.guiString += "\n" + lines[i];
            }
        }
    }
}
