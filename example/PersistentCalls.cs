// The listeners that Unity's inspector wires into a prefab's events (its "persistent calls").
// Unity keeps them in the prefab and every instance gets its own; the stand-in's UnityEvent keeps
// only listeners added at run time, which Instantiate leaves behind. So a prefab that has such
// wiring carries this component, which adds the calls to the instance's events when it wakes.
// Instantiate points each call's event and target (a method of a component in the prefab) at the
// instance's own.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class PersistentCalls : MonoBehaviour
{
    [Serializable]
    public class Call
    {
        public UnityEvent unityEvent;
        public UnityAction action;
    }

    public List<Call> calls = new List<Call>();

    void Awake()
    {
        foreach (Call call in calls)
            call.unityEvent.AddListener(call.action);
    }

    /// <summary>Wires unityEvent (of a component under prefabRoot) to action, for every instance.</summary>
    public static void Add(GameObject prefabRoot, UnityEvent unityEvent, UnityAction action)
    {
        PersistentCalls persistent = prefabRoot.GetComponent<PersistentCalls>();
        if (!persistent)
            persistent = prefabRoot.AddComponent<PersistentCalls>();
        persistent.calls.Add(new Call { unityEvent = unityEvent, action = action });
    }
}
