/*
 * Drives a full-screen fade through this object's CanvasGroup. StartFade raises the alpha over
 * half the duration, runs the midpoint callback, then lowers the alpha over the other half, runs
 * the finish callback and deactivates the object. Darken instead holds a fixed partial alpha.
 */
using ZaldeVo.ExtensionMethods;
using UnityEngine;

public class Fader : MonoBehaviour
{
    public static Fader Inst { get; private set; }

    public float ftueDarkenAlpha = 0.5f;

    private CanvasGroup canvasGroup;

    private void Awake()
    {
        // Inst is set in Awake, which runs before the object is deactivated, so the fader can be
        // reached while hidden.
        Inst = this;
        canvasGroup = GetComponent<CanvasGroup>();
        gameObject.SetActive(false);
    }

    public void StartFade(float _duration, System.Action _onMidpoint = null, System.Action _onFinish = null)
    {
        // The object is inactive between fades, and Unity can't start a coroutine on an inactive
        // object, so it is activated first.
        gameObject.SetActive(true);
        FadeOut(_duration, _onMidpoint, _onFinish);
    }

    private void FadeOut(float _duration, System.Action _onMidpoint = null, System.Action _onFinish = null)
    {
        // Each half gets _duration / 2, so a 2-second fade spends 1 second darkening and 1 second
        // clearing.
        StartCoroutine(EdUtils.TimerLoop(_duration / 2, (t) =>
        {
            canvasGroup.alpha = t;
        }, () =>
        {
            _onMidpoint?.Invoke();
            FadeIn(_duration, _onFinish);
        }));
    }

    private void FadeIn(float _duration, System.Action _onFinish)
    {
        StartCoroutine(EdUtils.TimerLoop(_duration / 2, (t) =>
        {
            canvasGroup.alpha = 1 - t;
        }, () =>
        {
            _onFinish?.Invoke();
            gameObject.SetActive(false);
        }));
    }

    internal void Darken(bool darken)
    {
        gameObject.SetActive(darken);
        // Deactivating sets alpha to 0, so a later StartFade begins from clear.
        canvasGroup.alpha = darken ? ftueDarkenAlpha : 0;
    }
}
