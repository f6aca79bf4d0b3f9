// Stand-in for UnityEngine's Object (Unity is not available here): lifetime, null semantics, Destroy and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
#pragma warning disable SYSLIB0050 // [Serializable]/[NonSerialized] decide what Instantiate copies, as in Unity

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] internal string objectName;

        public string name
        {
            get { return this is Component c ? c.gameObject?.objectName : objectName; }
            set { if (this is Component c) { if (c.gameObject != null) c.gameObject.objectName = value; } else objectName = value; }
        }

        // A destroyed Object compares equal to null and converts to false, as in Unity.
        public static implicit operator bool(Object o) { return !(o is null) && !o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !a, bNull = !b;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }
        public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static void Destroy(Object obj, float t = 0f) { Host.ScheduleDestroy(obj, t); }
        public static void DestroyImmediate(Object obj) { Host.DestroyNow(obj); }

        public static Object Instantiate(Object original) { return Clone(original, null, false, default, default); }
        public static Object Instantiate(Object original, Transform parent) { return Clone(original, parent, false, default, default); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, null, true, position, rotation); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return Clone(original, parent, true, position, rotation); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, false, default, default); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent, false, default, default); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Clone(original, null, true, position, rotation); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Clone(original, parent, true, position, rotation); }

        // ---- cloning: copy every instance field not marked [NonSerialized]; references into the
        // cloned hierarchy are re-pointed at the clone's counterparts (arrays, lists, dictionaries,
        // [Serializable] plain classes/structs and delegate targets included).
        static Object Clone(Object original, Transform parent, bool place, Vector3 position, Quaternion rotation)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject src = original is GameObject g ? g : (original as Component)?.gameObject;
            if (src == null)
            {
                var copy = (Object)Create(original.GetType());
                map[original] = copy;
                CopyFields(original, copy, map);
                copy.objectName = original.objectName + " (Clone)";
                return copy;
            }
            GameObject root = CloneTree(src, map);
            foreach (var pair in new List<KeyValuePair<object, object>>(map))
                if (pair.Key is Component c) CopyFields(c, pair.Value, map);
            root.objectName = src.objectName + " (Clone)";
            root.activeSelfField = false;
            if (parent != null) root.transform.SetParent(parent, false);
            if (place) { root.transform.position = position; root.transform.rotation = rotation; }
            root.SetActive(src.activeSelfField);
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.objectName, (Transform)null);
            go.tag = src.tag; go.layer = src.layer; go.activeSelfField = src.activeSelfField;
            map[src] = go;
            foreach (var c in src.components)
            {
                var cc = (Component)Create(c.GetType());
                cc.gameObject = go;
                go.components.Add(cc);
                map[c] = cc;
            }
            foreach (var child in src.transform.children)
            {
                var cg = CloneTree(child.gameObject, map);
                cg.transform.parentTransform = go.transform;
                go.transform.children.Add(cg.transform);
            }
            return go;
        }

        static object Create(Type t)
        {
            return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
        }

        static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();
        static List<FieldInfo> Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var list)) return list;
            list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsNotSerialized) list.Add(f);
            return fieldCache[type] = list;
        }

        /// <summary>
        /// Every instance field not marked [NonSerialized] is copied here, including private fields
        /// without [SerializeField] and readonly fields, while Unity's Instantiate copies only
        /// fields its serializer handles, so in a Unity clone such fields keep their initial
        /// values.
        /// </summary>
        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            foreach (var f in Fields(from.GetType()))
            {
                object value = CloneValue(f.GetValue(from), map);
                if (value != Keep) f.SetValue(to, value);
            }
        }

        static readonly Dictionary<Type, bool> deepCache = new Dictionary<Type, bool>();
        // Whether a value of this type may hold references that need re-pointing or copying.
        static bool NeedsDeep(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return false;
            if (!t.IsValueType) return true;
            if (deepCache.TryGetValue(t, out bool deep)) return deep;
            deepCache[t] = false;
            foreach (var f in Fields(t)) if (NeedsDeep(f.FieldType)) deep = true;
            return deepCache[t] = deep;
        }

        static readonly object Keep = new object();
        static object Element(object v, Dictionary<object, object> map) { var c = CloneValue(v, map); return c == Keep ? v : c; }
        static object CloneValue(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
            Type t = v.GetType();
            if (!NeedsDeep(t)) return v;
            if (!t.IsValueType && map.TryGetValue(v, out var done)) return done;
            // Unity does not serialize plain delegate fields, so a Unity clone does not carry them
            // over as this copy does.
            if (v is Delegate d)
            {
                Delegate result = null;
                foreach (var part in d.GetInvocationList())
                    result = Delegate.Combine(result, part.Target is Object target && map.TryGetValue(target, out var nt)
                        ? Delegate.CreateDelegate(t, nt, part.Method) : part);
                return result;
            }
            if (v is Array a && a.Rank == 1)
            {
                var copy = (Array)a.Clone();
                map[v] = copy;
                if (NeedsDeep(t.GetElementType()))
                    for (int i = 0; i < a.Length; i++) copy.SetValue(Element(a.GetValue(i), map), i);
                return copy;
            }
            if (t.IsArray) return Keep; // multi-dimensional: not serialized by Unity
            if (v is IList list && t.IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(t);
                map[v] = copy;
                foreach (var item in list) copy.Add(Element(item, map));
                return copy;
            }
            // Unity does not serialize dictionaries, so a Unity clone would not receive this copy.
            if (v is IDictionary dict && t.IsGenericType)
            {
                var copy = (IDictionary)Activator.CreateInstance(t);
                map[v] = copy;
                foreach (DictionaryEntry e in dict) copy[Element(e.Key, map)] = Element(e.Value, map);
                return copy;
            }
            // Other collections (HashSet, Queue, ...) are not serialized by Unity: the clone keeps its own.
            if ((t.Namespace ?? "").StartsWith("System.Collections")) return Keep;
            bool serializable = (t.Attributes & TypeAttributes.Serializable) != 0 && !(t.Namespace ?? "").StartsWith("System");
            // Because the map gives one copy per original, two fields sharing one [Serializable]
            // object still share one copy here, while Unity's serializer stores such objects
            // inline (without [SerializeReference]), so each field gets its own.
            if (t.IsValueType || serializable)
            {
                object copy = t.IsValueType ? RuntimeHelpers.GetUninitializedObject(t) : Create(t);
                if (!t.IsValueType) map[v] = copy;
                CopyFields(v, copy, map);
                return copy;
            }
            return v;
        }
    }

    // Stand-in for UnityEngine's ScriptableObject: a data asset created in code.
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            var so = (T)Activator.CreateInstance(typeof(T), true);
            so.objectName = "";
            Host.CallMessage(so, "Awake");
            Host.CallMessage(so, "OnEnable");
            return so;
        }
    }

    // Stand-in for UnityEngine's TextAsset: text loaded by Resources.Load.
    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    // Stand-in for UnityEngine's Resources: loads <app dir>/Resources/<path>.* as a TextAsset.
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            string dir = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", System.IO.Path.GetDirectoryName(path) ?? "");
            string file = System.IO.Path.GetFileName(path);
            // Only TextAsset or Object can be loaded here, and any other type gives null, while
            // Unity's Resources.Load can return any asset type.
            if (typeof(T) != typeof(TextAsset) && typeof(T) != typeof(Object) || !System.IO.Directory.Exists(dir)) return null;
            foreach (var f in System.IO.Directory.GetFiles(dir, file + ".*"))
                if (!f.EndsWith(".meta")) return (T)(Object)new TextAsset(System.IO.File.ReadAllText(f)) { objectName = file };
            return null;
        }
    }
}
