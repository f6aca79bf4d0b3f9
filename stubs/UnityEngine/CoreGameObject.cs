// Stand-in for UnityEngine's GameObject, Component and Behaviour (Unity is not available here).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        // Every live GameObject, in creation order (the player loop and other stand-ins walk it).
        internal static List<GameObject> all = new List<GameObject>();
        [NonSerialized] internal List<Component> components = new List<Component>();
        [NonSerialized] internal bool activeSelfField = true;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] components)
        {
            objectName = name;
            bool rect = Array.Exists(components, t => typeof(RectTransform).IsAssignableFrom(t));
            this.components.Add(rect ? new RectTransform { gameObject = this } : new Transform { gameObject = this });
            all.Add(this);
            foreach (var t in components) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }
        // Used by Instantiate: no Transform yet, components are added by the cloner.
        internal GameObject(string name, Transform none) { objectName = name; all.Add(this); }

        /// <summary>
        /// Any tag string is stored here, unlike Unity, which raises an error when a tag is set
        /// that is not defined in the tag manager.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => activeSelfField;
        public bool activeInHierarchy
        {
            get
            {
                for (var t = transform; t != null; t = t.parentTransform) if (!t.gameObject.activeSelfField) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfField == value || destroyed) return;
            bool before = activeInHierarchy;
            activeSelfField = value;
            Host.HierarchyChanged(this, before);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type.IsInstanceOfType(transform)) return null;
                return transform.ReplaceWith((Transform)Activator.CreateInstance(type, true));
            }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var r in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (r != null && GetComponent(r) == null) AddComponent(r);
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour mb && activeInHierarchy) mb.WakeUp();
            return c;
        }

        public T GetComponent<T>() { foreach (var c in components) if (c is T t) return t; return default; }
        public Component GetComponent(Type type) { foreach (var c in components) if (type.IsInstanceOfType(c)) return c; return null; }
        public T[] GetComponents<T>() { var l = new List<T>(); foreach (var c in components) if (c is T t) l.Add(t); return l.ToArray(); }
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var l = GetComponentsInChildren<T>(includeInactive);
            return l.Length > 0 ? l[0] : default;
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var l = new List<T>();
            if (includeInactive || activeInHierarchy) Collect(this, l, includeInactive);
            return l.ToArray();
        }
        static void Collect<T>(GameObject go, List<T> l, bool includeInactive)
        {
            foreach (var c in go.components) if (c is T t) l.Add(t);
            foreach (var child in go.transform.children)
                if (includeInactive || child.gameObject.activeSelfField) Collect(child.gameObject, l, includeInactive);
        }
        /// <summary>
        /// The parent walk here also returns components on inactive GameObjects, while Unity's
        /// parameterless GetComponentInParent only finds components on active ones.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parentTransform) { var c = t.gameObject.GetComponent<T>(); if (c != null) return c; }
            return default;
        }

        // Sends a message like Unity's SendMessage: every MonoBehaviour declaring `method` (public or
        // not) with args.Length parameters, or with none, is called. Disabled scripts receive it too.
        internal void Message(string method, params object[] args)
        {
            if (destroyed) return;
            if (args == null) args = new object[] { null };
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed) Host.CallMessage(mb, method, args);
        }
    }

    public class Component : Object
    {
        [NonSerialized] GameObject owner;
        public GameObject gameObject { get => owner; internal set => owner = value; }
        public Transform transform => owner?.transform;
        public string tag { get => owner.tag; set => owner.tag = value; }

        public T GetComponent<T>() { return owner.GetComponent<T>(); }
        public Component GetComponent(Type type) { return owner.GetComponent(type); }
        public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return owner.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return owner.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return owner.GetComponentInParent<T>(); }

        // Called by the player loop once per frame, after Update and the coroutines, for every
        // component whose GameObject is active in hierarchy (Behaviours: only when enabled).
        internal virtual void EngineUpdate() { }
    }

    public class Behaviour : Component
    {
        bool m_Enabled = true;
        public bool enabled
        {
            get => m_Enabled;
            set { if (m_Enabled == value) return; m_Enabled = value; if (this is MonoBehaviour mb) mb.EnabledChanged(); if (!value) Physics2D.EndContacts(); }
        }
        public bool isActiveAndEnabled => m_Enabled && gameObject != null && gameObject.activeInHierarchy;
    }
}
