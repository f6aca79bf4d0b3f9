// Stand-in for the Unity engine's player loop (Unity is not available here): the host program
// and the tests drive it frame by frame with a fixed step.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        public static float FixedStep = 1f / 60f;
        // Set by Application.Quit; Run stops when it is set.
        public static bool Quit;

        static readonly List<(Object obj, double time)> pendingDestroys = new List<(Object, double)>();

        // One frame: Time, Input, Start, FixedUpdate, Update, coroutines, engine updates (animators,
        // particles), LateUpdate, OnGUI, end-of-frame coroutines, then the pending Destroys.
        public static void Step()
        {
            Time.Advance(FixedStep);
            Input.NewFrame();
            StartPending();
            // Each Step advances time by exactly FixedStep and runs FixedUpdate once when the time
            // scale is positive, whereas Unity's frames vary in length and run FixedUpdate zero or
            // more times per frame to catch up with fixed time.
            if (Time.timeScale > 0)
            {
                Broadcast("FixedUpdate", true);
                Coroutine.Resume(1);
            }
            StartPending();
            Broadcast("Update", true);
            Coroutine.Resume(0);
            foreach (var go in GameObject.all.ToArray())
                if (!go.destroyed && go.activeInHierarchy)
                    foreach (var c in go.components.ToArray())
                        if (!c.destroyed && (!(c is Behaviour b) || b.enabled)) c.EngineUpdate();
            Broadcast("LateUpdate", true);
            // OnGUI is called once per frame here, while Unity calls it several times per frame,
            // once for each GUI event such as layout and repaint.
            Broadcast("OnGUI", true);
            Coroutine.Resume(2);
            Coroutine.running.RemoveAll(c => c.done);
            // Pending destroys run last here, after the end-of-frame coroutines, while in Unity an
            // object destroyed during the frame is already gone before rendering, and so before
            // WaitForEndOfFrame resumes.
            foreach (var d in pendingDestroys.ToArray())
                if (d.time <= Time.timeDouble + 1e-6) { pendingDestroys.Remove(d); DestroyNow(d.obj); }
        }

        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / FixedStep);
            for (int i = 0; i < frames && !Quit; i++) Step();
        }

        // Destroys every GameObject at once and resets Time, Input, Screen and the platform (from the
        // environment), RemoteSettings and the PlayerPrefs cache (re-read from the file on next use).
        public static void Reset()
        {
            foreach (var go in GameObject.all.ToArray())
                if (!go.destroyed && go.transform.parentTransform == null) DestroyNow(go);
            GameObject.all.Clear();
            Coroutine.running.Clear();
            pendingDestroys.Clear();
            Quit = false;
            Time.Reset();
            Input.Reset();
            Screen.FromEnvironment();
            Application.platform = Application.PlatformFromEnvironment();
            RemoteSettings.Clear();
            PlayerPrefs.cache = null;
        }

        // Sends OnApplicationFocus(focus) and OnApplicationPause(!focus) to every active script.
        public static void SetFocus(bool focus)
        {
            foreach (var mb in Live(false)) CallMessage(mb, "OnApplicationFocus", focus);
            foreach (var mb in Live(false)) CallMessage(mb, "OnApplicationPause", !focus);
        }

        static List<MonoBehaviour> Live(bool startedOnly)
        {
            var list = new List<MonoBehaviour>();
            foreach (var go in GameObject.all.ToArray())
                foreach (var c in go.components)
                    if (c is MonoBehaviour mb && mb.live && (mb.started || !startedOnly)) list.Add(mb);
            return list;
        }
        static void StartPending()
        {
            foreach (var mb in Live(false))
                if (!mb.started && mb.live) { mb.started = true; CallMessage(mb, "Start"); }
        }
        static void Broadcast(string method, bool startedOnly)
        {
            foreach (var mb in Live(startedOnly))
                if (mb.live && FindMethod(mb.GetType(), method, 0) != null) CallMessage(mb, method);
        }

        // ---- hierarchy changes: Awake/OnEnable when a subtree becomes active, OnDisable when not.
        internal static void HierarchyChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now == wasActive) return;
            if (now) Wake(go); else { Sleep(go); Physics2D.EndContacts(); }
        }
        static void Wake(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy) return;
                if (c is MonoBehaviour mb) mb.WakeUp();
            }
            foreach (var t in go.transform.children.ToArray())
                if (t.gameObject.activeSelf && go.activeInHierarchy) Wake(t.gameObject);
        }
        static void Sleep(GameObject go)
        {
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour mb) { Coroutine.StopAll(mb); mb.Sleep(); }
            foreach (var t in go.transform.children.ToArray())
                if (t.gameObject.activeSelf) Sleep(t.gameObject);
        }

        // ---- destruction
        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (obj) pendingDestroys.Add((obj, Time.timeDouble + delay));
        }
        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is Transform) { Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); return; }
            if (obj is GameObject go)
            {
                go.transform.parentTransform?.children.Remove(go.transform);
                go.transform.parentTransform = null;
                Sleep(go);
                DestroyTree(go);
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb) { Coroutine.StopAll(mb); mb.Sleep(); if (mb.awoken) CallMessage(mb, "OnDestroy"); }
                c.gameObject?.components.Remove(c);
                c.destroyed = true;
            }
            else obj.destroyed = true;
            Physics2D.EndContacts();
        }
        static void DestroyTree(GameObject go)
        {
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) { Coroutine.StopAll(mb); mb.live = false; CallMessage(mb, "OnDestroy"); }
            foreach (var t in go.transform.children.ToArray()) DestroyTree(t.gameObject);
            foreach (var c in go.components) c.destroyed = true;
            go.destroyed = true;
            GameObject.all.Remove(go);
        }

        // ---- reflection: Unity's messages reach public and non-public instance methods.
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        internal static MethodInfo FindMethod(Type type, string name, int parameterCount)
        {
            if (methods.TryGetValue((type, name, parameterCount), out var found)) return found;
            for (var t = type; t != null && found == null && t != typeof(MonoBehaviour) && t != typeof(Object); t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length == parameterCount && !m.IsGenericMethodDefinition) { found = m; break; }
            return methods[(type, name, parameterCount)] = found;
        }

        // Calls `method` on obj with args (or with none if it takes none); exceptions are logged as
        // Unity does; a method returning IEnumerator runs as a coroutine.
        internal static void CallMessage(Object obj, string method, params object[] args)
        {
            var m = FindMethod(obj.GetType(), method, args.Length);
            if (m == null && args.Length > 0) { m = FindMethod(obj.GetType(), method, 0); args = new object[0]; }
            if (m == null) return;
            try
            {
                var result = m.Invoke(obj, BindingFlags.DoNotWrapExceptions, null, args, null);
                if (result is IEnumerator routine && obj is MonoBehaviour mb && mb.gameObject.activeInHierarchy) mb.StartCoroutine(routine);
            }
            catch (Exception e) { Debug.LogException(e); }
        }
    }
}
