/*
 * Registers an array of GameObjects under one key. An update carries an action that is run on each
 * object, so code elsewhere can change every registered object without holding references to them.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class GenericField : UiHookup<GenericField.DataField, GameObject[], Action<GameObject>> {
    public enum DataField { FreeCoinsButtonPfx};
    public DataField type;
    public GameObject[] gameObjects;
    private bool registered;

    public static void InitValues() {
    }
    void OnEnable() {
        if (!registered) {
            // The array itself is the registry entry, so SendAction for this key passes the whole
            // array to its action.
            RegisterDisplayField(this, gameObjects, type);
            registered = true;
        }
    }

    public override void UpdateField(Action<GameObject> value) {
        for (int i = 0; i < gameObjects.Length; i++) {
            value(gameObjects[i]);
        }
    }
    public override void HideField() {
        for (int i = 0; i < gameObjects.Length; i++) {
            gameObjects[i].SetActive(false);
        }
    }
    public override void ShowField() {
        for (int i = 0; i < gameObjects.Length; i++) {
            gameObjects[i].SetActive(true);
        }
    }
}
