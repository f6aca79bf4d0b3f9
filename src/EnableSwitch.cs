/*
 * Drives GameObjects, Behaviours and Animators from a boolean keyed by DataField, so screens can
 * show or hide items such as purchase offers as store state changes. The first switch to be
 * enabled seeds the shared values from Store, then each switch registers itself once. Registration
 * replays the stored value, which calls SetEnabled and applies the state. Later enables only
 * restart the animations that match the last applied state.
 */
using System;
using DWTD4;
using UnityEngine;
using UnityEngine.UI;

public class EnableSwitch : UiHookup<EnableSwitch.DataField, GameObject, bool> {
    /// <summary>
    /// Runs before the first registration so the values are already stored when a switch registers.
    /// Purchase buttons take the inverse of the bought flag, so an offer shows only until it is
    /// bought.
    /// </summary>
    public static void Init()
    {
        UpdateUiElement(DataField.FppButton, !Store.FppBought);
        UpdateUiElement(DataField.NoAdsButton, !Store.NoAdsBought);
        UpdateUiElement(DataField.UnlimitedHints, Store.UnlimitedHintsBought);
        UpdateUiElement(DataField.CoinBoostActive, Store.Inst.CoinBoostActive);
    }

    public enum DataField { MuteSoundButton, MuteMusicButton, FppButton, RestorePurchases, UnlimitedHints, NoAdsButton,CoinBoostActive};
    [Serializable]
    public struct AnimSwitchSpec {
        public Animator animator;
        public string animName;
    }
    public DataField type;
    [Header("GameObject Switches")]
    public GameObject[] enabledStateObjects;
    [HideInInspector]
    public Behaviour[] enabledStateComponents;
    public GameObject[] disabledStateObjects;
    [Header("GameObject Switches")]
    public AnimSwitchSpec[] enabledStateAnimations;
    public AnimSwitchSpec[] disabledStateAnimations;

    private bool registered = false;
    static bool initialised = false;
    /// <summary>
    /// Makes the first SetEnabled apply even when the value matches fieldEnabled's default false.
    /// For example, a MuteSoundButton switch that was never updated still gets false replayed and
    /// activates its disabledStateObjects.
    /// </summary>
    bool firstSwitch = true;
    private bool fieldEnabled;
    private float nextAdCheck;
    private void OnEnable() {
        if(!initialised) Init();
            initialised = true;
        if (!registered) {
            RegisterDisplayField(this, null, type);
            registered = true;
            return;
        }
        // This is a re-enable after registration. The objects keep their last state, so only the
        // animations for that state are started again.
        if (fieldEnabled) {
            for (int i = 0; i < enabledStateAnimations.Length; i++) {
                enabledStateAnimations[i].animator.PlayWhenEnabled(enabledStateAnimations[i].animName, this);
            }
        } else {
            for (int i = 0; i < disabledStateAnimations.Length; i++) {
                disabledStateAnimations[i].animator.PlayWhenEnabled(disabledStateAnimations[i].animName, this);
            }
        }
    }

    public void SetEnabled(bool enabled) {
        // Repeated values are ignored after the first call, so the animations play only when the
        // state actually flips.
        if (enabled == fieldEnabled && !firstSwitch){
            return;
        } 
        for (int i = 0; i < enabledStateObjects.Length; i++) {
            enabledStateObjects[i].SetActive(enabled);
        }
        for (int i = 0; i < enabledStateComponents.Length; i++) {
            enabledStateComponents[i].enabled = enabled;
        }
        for (int i = 0; i < disabledStateObjects.Length; i++) {
            disabledStateObjects[i].SetActive(!enabled);
        }
        if (enabled) {
            for (int i = 0; i < enabledStateAnimations.Length; i++) {
                enabledStateAnimations[i].animator.PlayWhenEnabled(enabledStateAnimations[i].animName, this);
            }
        } else {
            for (int i = 0; i < disabledStateAnimations.Length; i++) {
                disabledStateAnimations[i].animator.PlayWhenEnabled(disabledStateAnimations[i].animName, this);
            }
        }
        fieldEnabled = enabled;
        firstSwitch = false;
    }
    public override void UpdateField(bool enabled) {
        SetEnabled(enabled);
    }
    public override void HideField() {
    }
    public override void ShowField() {
    }
}
