using ZaldeVo.ExtensionMethods;
using DWTD4;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Data-driven colour field. Whichever of the graphic, outline, shadow and particle references are
/// set receive the colour.
/// </summary>
public class ColourField : UiHookup<ColourField.DataField, Graphic, Color?> {
    public enum DataField {
        Popup
    }

    public enum FieldType {
        Image,
        Text,
        TextOutline,
        TextShadow,
        Pfx
    }

    public DataField type;
    public FieldType fieldType;

    // UI Refs
    [Header("Optional manual assignment:")]
    public Graphic fieldGraphic;
    public Outline fieldOutline;
    public Shadow fieldShadow;
    public ParticleSystem fieldPfx;

    private bool registered = false;

    void OnEnable() {
        // Registers once, whether the reference was assigned manually or is found here.
        if (registered) {
            return;
        }
        registered = true;
        switch (fieldType) {
            case FieldType.Image:
            case FieldType.Text:
                if (!fieldGraphic) {
                    fieldGraphic = GetComponent<Graphic>();
                }
                RegisterDisplayField(this, null, type); // Retrieve any refs that we need to, and register function
                break;
            case FieldType.TextOutline:
                if (!fieldOutline) {
                    fieldOutline = GetComponent<Outline>();
                }
                RegisterDisplayField(this, null, type); // Retrieve any refs that we need to, and register function
                break;
            case FieldType.TextShadow:
                if (!fieldShadow) {
                    fieldShadow = GetComponent<Shadow>();
                }
                RegisterDisplayField(this, null, type); // Retrieve any refs that we need to, and register function
                break;
            case FieldType.Pfx:
                if (!fieldPfx) {
                    fieldPfx = GetComponent<ParticleSystem>();
                }
                RegisterDisplayField(this, null, type); // Retrieve any refs that we need to, and register function
                break;
            default:
                break;
        }
    }

    public override void UpdateField(Color? color) {
        // Value throws if a null colour is sent. The coroutine runs on Game, so it survives this
        // object being disabled.
        Game.Inst.StartCoroutine(UpdateFieldCr(color.Value));
    }

    private IEnumerator UpdateFieldCr(Color color) {
        if (fieldGraphic) {
            fieldGraphic.color = color;
        }
        if (fieldOutline) {
            fieldOutline.effectColor = color;
        }
        if (fieldShadow) {
            fieldShadow.effectColor = color;
        }
        if (fieldPfx) {
            fieldPfx.startColor = color;
        }
        yield return null;
    }

    public override void HideField() {
        // Outline, shadow and particle fields may have no graphic; they hide this object.
        (fieldGraphic ? fieldGraphic.gameObject : gameObject).SetActive(false);
    }

    public override void ShowField() {
        (fieldGraphic ? fieldGraphic.gameObject : gameObject).SetActive(true);
    }

    private void OnDestroy() {
        StopAllCoroutines();
    }
}
