// Stand-in for UnityEngine's Time, Input, KeyCode and Screen (Unity is not available here);
// the host advances Time and sets Input between frames.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        internal static double timeDouble, unscaledDouble, realtimeDouble;
        static float delta, unscaledDelta;

        public static float deltaTime => delta;
        public static float unscaledDeltaTime => unscaledDelta;
        public static float time => (float)timeDouble;
        public static float unscaledTime => (float)unscaledDouble;
        /// <summary>
        /// Grows only by the host's step in Advance, whereas Unity's follows the real clock.
        /// </summary>
        public static float realtimeSinceStartup => (float)realtimeDouble;
        /// <summary>
        /// Read-only here and taken from Host.FixedStep, whereas Unity's fixedDeltaTime can also be
        /// assigned.
        /// </summary>
        public static float fixedDeltaTime => Host.FixedStep;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        internal static void Advance(float step)
        {
            frameCount++;
            unscaledDelta = step;
            delta = step * timeScale;
            timeDouble += delta;
            unscaledDouble += step;
            realtimeDouble += step;
        }
        internal static void Reset()
        {
            timeDouble = unscaledDouble = realtimeDouble = 0;
            delta = unscaledDelta = 0;
            timeScale = 1f;
            frameCount = 0;
        }
    }

    public enum KeyCode { None = 0, Escape = 27, A = 97, D = 100 }

    public static class Input
    {
        static Vector3 mouse;
        static bool mouseHeld, mousePressed, mouseNow, mouseBefore;
        static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>(), keysPressed = new HashSet<KeyCode>();
        static HashSet<KeyCode> keysNow = new HashSet<KeyCode>(), keysBefore = new HashSet<KeyCode>();

        public static Vector3 mousePosition => mouse;
        /// <summary>
        /// Only button 0 is tracked, so buttons 1 and 2 always give false here, unlike Unity, which
        /// reports the right and middle buttons.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && mouseNow; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && mouseNow && !mouseBefore; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && !mouseNow && mouseBefore; }
        public static bool GetKey(KeyCode key) { return keysNow.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return keysNow.Contains(key) && !keysBefore.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return !keysNow.Contains(key) && keysBefore.Contains(key); }

        // Host side. The mouse (button 0) moves at once; held/Down/Up take effect at the next frame.
        // A press and release between two frames still gives one frame held (Down), then Up.
        public static void SetMouse(Vector3 position, bool held)
        {
            mouse = position;
            if (held && !mouseHeld) mousePressed = true;
            mouseHeld = held;
        }
        // Down (and held) during the next frame only.
        public static void PressKey(KeyCode key) { keysPressed.Add(key); }
        public static void SetKey(KeyCode key, bool held) { if (held) keysHeld.Add(key); else keysHeld.Remove(key); }

        internal static void NewFrame()
        {
            mouseBefore = mouseNow;
            mouseNow = mouseHeld || mousePressed;
            mousePressed = false;
            keysBefore = keysNow;
            keysNow = new HashSet<KeyCode>(keysHeld);
            keysNow.UnionWith(keysPressed);
            keysPressed.Clear();
        }
        internal static void Reset()
        {
            mouse = Vector3.zero;
            mouseHeld = mousePressed = mouseNow = mouseBefore = false;
            keysHeld.Clear(); keysPressed.Clear(); keysNow.Clear(); keysBefore.Clear();
        }
    }

    public static class Screen
    {
        // Settable by the host; a landscape phone (1920x1080) by default, or UNITY_SCREEN=WIDTHxHEIGHT.
        public static int width { get; set; }
        public static int height { get; set; }
        static Screen() { FromEnvironment(); }

        internal static void FromEnvironment()
        {
            width = 1920; height = 1080;
            string[] size = (Environment.GetEnvironmentVariable("UNITY_SCREEN") ?? "").Split('x');
            if (size.Length == 2 && int.TryParse(size[0], out int w) && int.TryParse(size[1], out int h)) { width = w; height = h; }
        }

        /// <summary>
        /// Applies the new size at once and ignores fullscreen and preferredRefreshRate, whereas
        /// Unity makes the switch when the current frame ends.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }
}
