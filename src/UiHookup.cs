/*
 * Keeps static registries, one set per closed generic type, keyed by a DataField value, so other
 * code can update, hide or show every field under a key without holding references. Fields call
 * RegisterDisplayField when enabled, which subscribes their handlers to per-key events. Because
 * UpdateEvent remembers the last value, a field that registers late is shown that value at once.
 * Subclasses with different generic arguments get separate dictionaries, even when they share an
 * enum.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UpdateEvent<T> : UnityEvent<T> {
    public T currentValue;
    /// <summary>
    /// This hides rather than overrides the base method, so the value is recorded only when called
    /// through an UpdateEvent reference, as UpdateUiElement does.
    /// </summary>
    new public void Invoke(T currentValue) {
        this.currentValue = currentValue;
        base.Invoke(currentValue);
    }
}
public abstract class UiHookup<DataField, FieldType, DataType> : MonoBehaviour where DataField : IConvertible {
    public static Dictionary<DataField, UpdateEvent<DataType>> fieldUpdaters;
    public static Dictionary<DataField, UnityEvent> fieldHiders;
    public static Dictionary<DataField, UnityEvent> fieldShowers;
    public static Dictionary<DataField, HashSet<FieldType>> registeredFields;
    public abstract void UpdateField(DataType value);
    public abstract void HideField();
    public abstract void ShowField();
    static UpdateEvent<DataType> updateEvent;
    static UnityEvent hideEvent;
    static UnityEvent showEvent;
    /// <summary>
    /// Callers guard this so it runs once per field. A second call would add the listeners again,
    /// and every update would then reach the field twice.
    /// </summary>
    public static void RegisterDisplayField(UiHookup<DataField, FieldType, DataType> field, FieldType fieldType, DataField type) {
        updateEvent=GetUpdateEvent(type);
        updateEvent.AddListener(field.UpdateField);
        // For value-type data such as int, float or bool, the null test always passes. A field
        // that registers before any update therefore receives the default, for example 0 coins.
        if (updateEvent.currentValue!=null||type is bool) {
            field.UpdateField(updateEvent.currentValue);
        }
        hideEvent = GetHideEvent(type);
        hideEvent.AddListener(field.HideField);
        showEvent = GetShowEvent(type);
        showEvent.AddListener(field.ShowField);
        if (registeredFields == null) {
            registeredFields = new Dictionary<DataField, HashSet<FieldType>>();
        }
        if (!registeredFields.ContainsKey(type)) {
            registeredFields.Add(type, new HashSet<FieldType>());
        }
        registeredFields[type].Add(fieldType);
    }

    public static void UnRegisterDisplayField(UiHookup<DataField, FieldType, DataType> field, FieldType fieldType, DataField type) {
        GetUpdateEvent(type).RemoveListener(field.UpdateField);
        GetHideEvent(type).RemoveListener(field.HideField);
        GetShowEvent(type).RemoveListener(field.ShowField);
        GetUiElement(type).Remove(fieldType);
    }

    public static void UpdateUiElement(DataField type, DataType value) {
        GetUpdateEvent(type).Invoke(value);
    }

    static HashSet<FieldType> fieldSet;
    /// <summary>
    /// A set made for an unknown key is not stored, so removing from it has no lasting effect.
    /// </summary>
    public static HashSet<FieldType> GetUiElement(DataField type) {
        // A type nobody registered gets an empty set.
        return registeredFields==null || !registeredFields.ContainsKey(type) ? new HashSet<FieldType>() : registeredFields[type];
    }
    public static void SendAction(DataField type, Action<FieldType> action) {
        if((fieldSet=GetUiElement(type))!=null) {
            foreach(FieldType fieldType in fieldSet) {
                if(fieldType!=null)
                    action(fieldType);
            }
        }
    }

    public static void HideUiElement(DataField type) {
        GetHideEvent(type).Invoke();
    }

    public static void ShowUiElement(DataField type) {
        GetShowEvent(type).Invoke();
    }

   /// <summary>
   /// The dictionary and the key's event are created on first use, so a value sent before any field
   /// registers is still kept as currentValue.
   /// </summary>
   static UpdateEvent<DataType> GetUpdateEvent(DataField type) {
        if (fieldUpdaters == null) {
            fieldUpdaters = new Dictionary<DataField, UpdateEvent<DataType>>();
        }
        if (!fieldUpdaters.ContainsKey(type)) {
            fieldUpdaters.Add(type, new UpdateEvent<DataType>());
        }
        return fieldUpdaters[type];
    }

    static UnityEvent GetHideEvent(DataField type) {
        if (fieldHiders == null) {
            fieldHiders = new Dictionary<DataField, UnityEvent>();
        }
        if (!fieldHiders.ContainsKey(type)) {
            fieldHiders.Add(type, new UnityEvent());
        }
        return fieldHiders[type];
    }

     static UnityEvent GetShowEvent(DataField type) {
        if (fieldShowers == null) {
            fieldShowers = new Dictionary<DataField, UnityEvent>();
        }
        if (!fieldShowers.ContainsKey(type)) {
            fieldShowers.Add(type, new UnityEvent());
        }
        return fieldShowers[type];
    }
}
