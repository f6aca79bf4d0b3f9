using Spine.Unity;
using UnityEngine;

// Retrieve all refs that you need in OnEnable, and unregister in OnDisable
// Use UpdateField(s) to recieve any changes
public class AnimationField : UiHookup<AnimationField.DataField, Animator, string> {
    public enum DataField {
        Status,
        NewHighScore,
        EorScore,
        GestureTap,
        GestureHold,
        GestureRelease,
        RoundTime
    }

    public DataField type;
    private Animator anim;
    

    void OnEnable() {
        // The null check stops a double registration if OnEnable runs twice without OnDisable.
        if (!anim) {
            anim = GetComponent<Animator>();
            // Registers with the Animator obtained from this object, under this field's type.
            RegisterDisplayField(this, anim, type); // Retrieve any refs that we need to, and register function
        }
    }

    void OnDisable() {
        if (anim) {
            UnRegisterDisplayField(this, anim, type);
            // Clearing anim lets the next OnEnable register again.
            anim = null;
        }
    }

    public override void UpdateField(string trigger) {
        anim.SetTrigger(trigger);
    }

    public override void HideField() {
        gameObject.SetActive(false);
    }

    public override void ShowField() {
        gameObject.SetActive(true);
    }
}
