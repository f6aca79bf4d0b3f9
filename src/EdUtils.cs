using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ZaldeVo.ExtensionMethods;
using UnityEngine.EventSystems;

/// <summary>
/// Shared helpers: coroutines to hand to StartCoroutine, small collection and vector helpers, and
/// Animator helpers. Being in the global namespace, the extension methods need only
/// `using UnityEngine;` at the caller.
/// </summary>
public static class EdUtils
{
    #region Coroutines
    /// <summary>
    /// Calls _action after _delay seconds of scaled time.
    /// </summary>
    public static IEnumerator Delay(float _delay, Action _action)
    {
        yield return new WaitForSeconds(_delay);
        _action?.Invoke();
    }

    /// <summary>
    /// Calls _action on the next frame.
    /// </summary>
    public static IEnumerator NextFrame(Action _action)
    {
        yield return null;
        _action?.Invoke();
    }

    /// <summary>
    /// Calls _action after _frames frames; 0 calls it at once.
    /// </summary>
    public static IEnumerator DelayFrames(int _frames, Action _action)
    {
        for (int i = 0; i < _frames; i++)
        {
            yield return null;
        }
        _action?.Invoke();
    }

    /// <summary>
    /// Calls _action after the next physics step.
    /// </summary>
    public static IEnumerator FixedUpdate(Action _action)
    {
        yield return new WaitForFixedUpdate();
        _action?.Invoke();
    }

    /// <summary>
    /// TimerLoop without a finish callback.
    /// </summary>
    public static IEnumerator TimerLoop(float _duration, Action<float> _onUpdate, bool _fixedUpdate)
    {
        return TimerLoop(_duration, _onUpdate, null, _fixedUpdate);
    }

    /// <summary>
    /// Calls _onUpdate with t running from 0 to 1 over _duration seconds, once a frame (once a
    /// physics step with _fixedUpdate), then _onFinish. The first call, with t = 0, is made at
    /// once and the last is always t = 1; a duration of 0 calls _onUpdate(1) and _onFinish at once.
    /// </summary>
    public static IEnumerator TimerLoop(float _duration, Action<float> _onUpdate, Action _onFinish = null, bool _fixedUpdate = false)
    {
        return ZennoNix.TimerLoopCancellable(_duration, () => false, _onUpdate, _onFinish, null, _fixedUpdate);
    }

    /// <summary>
    /// Like TimerLoop, but time only advances after a frame whose _onUpdate returned true: a
    /// false answer (e.g. a blocked step) makes the next frame try the same t again. t starts at
    /// _startPoint and runs to 1, or down to 0 with _backwards; _onFinish follows the first true
    /// answer at the end. It always takes at least one frame, so a caller that restarts it from
    /// _onFinish cannot recurse without end.
    /// </summary>
    public static IEnumerator TimerLoopWithUpdateCondition(float _duration, Func<float, bool> _onUpdate, Action _onFinish = null, bool _backwards = false, bool _fixedUpdate = false, float _startPoint = 0)
    {
        float end = _backwards ? 0 : 1;
        float t = Mathf.Clamp01(_startPoint);
        bool firstFrame = true;
        while (true)
        {
            bool advance = _onUpdate(t);
            if (advance && t == end && !firstFrame)
            {
                break;
            }
            firstFrame = false;
            yield return _fixedUpdate ? new WaitForFixedUpdate() : null;
            if (advance)
            {
                float step = _duration > 0 ? Time.deltaTime / _duration : 1;
                t = _backwards ? Mathf.Max(0, t - step) : Mathf.Min(1, t + step);
            }
        }
        _onFinish?.Invoke();
    }

    /// <summary>
    /// Checks _condition every frame, starting at once, and calls _onComplete the first time it
    /// holds.
    /// </summary>
    public static IEnumerator WaitForCondition(Func<bool> _condition, Action _onComplete)
    {
        return RepeatTilCondition(_condition, null, _onComplete);
    }

    /// <summary>
    /// As WaitForCondition, but gives up without calling _onComplete once _timeout seconds pass
    /// with the condition still false.
    /// </summary>
    public static IEnumerator WaitForCondition(Func<bool> _condition, Action _onComplete, float _timeout)
    {
        float startTime = Time.time;
        while (!_condition())
        {
            if (Time.time - startTime >= _timeout)
            {
                yield break;
            }
            yield return null;
        }
        _onComplete?.Invoke();
    }

    /// <summary>
    /// Each frame, checks _condition: while it is false _repeat runs; once it holds, _onFinish
    /// runs and the loop ends.
    /// </summary>
    public static IEnumerator RepeatTilCondition(Func<bool> _condition, Action _repeat, Action _onFinish = null)
    {
        while (!_condition())
        {
            _repeat?.Invoke();
            yield return null;
        }
        _onFinish?.Invoke();
    }
    #endregion

    #region Collections
    public static Vector3 Average(List<Vector3> _values)
    {
        Vector3 sum = Vector3.zero;
        for (int i = 0; i < _values.Count; i++)
        {
            sum += _values[i];
        }
        return _values.Count > 0 ? sum / _values.Count : Vector3.zero;
    }

    public static Vector2 Average(PreallocList<Vector2> _values)
    {
        Vector2 sum = Vector2.zero;
        for (int i = 0; i < _values.Count; i++)
        {
            sum += _values[i];
        }
        return _values.Count > 0 ? sum / _values.Count : Vector2.zero;
    }

    public static T Last<T>(this IList<T> _list)
    {
        return _list[_list.Count - 1];
    }

    public static T GetRandom<T>(this IList<T> _list)
    {
        return _list[UnityEngine.Random.Range(0, _list.Count)];
    }

    /// <summary>
    /// Picks an item with a chance proportional to its Probability; items of 0 (or less) are never
    /// picked. The weights need not add up to 1.
    /// </summary>
    public static T GetWeightedRandomItem<T>(IList<T> _items) where T : IProbabilityItem
    {
        float total = 0;
        for (int i = 0; i < _items.Count; i++)
        {
            total += Mathf.Max(0, _items[i].Probability);
        }

        float roll = UnityEngine.Random.Range(0f, total);
        T lastPickable = default(T);
        for (int i = 0; i < _items.Count; i++)
        {
            float probability = Mathf.Max(0, _items[i].Probability);
            if (probability <= 0)
            {
                continue;
            }
            lastPickable = _items[i];
            if (roll < probability)
            {
                return _items[i];
            }
            roll -= probability;
        }
        // A roll of exactly the total lands here.
        return lastPickable;
    }

    public static void AddOrUpdate<TKey, TValue>(Dictionary<TKey, TValue> _dictionary, TKey _key, TValue _value)
    {
        _dictionary[_key] = _value;
    }
    #endregion

    #region Maths
    /// <summary>
    /// The point of the segment from _start to _end that is closest to _point.
    /// </summary>
    public static Vector3 NearestPointOnFiniteLine(Vector3 _point, Vector3 _start, Vector3 _end)
    {
        Vector3 line = _end - _start;
        float length = line.magnitude;
        if (length <= 0)
        {
            return _start;
        }
        line /= length;
        float distance = Mathf.Clamp(Vector3.Dot(_point - _start, line), 0, length);
        return _start + line * distance;
    }

    public static Vector2 SetX(this Vector2 _v, float _x)
    {
        _v.x = _x;
        return _v;
    }

    public static Vector3 SetX(this Vector3 _v, float _x)
    {
        _v.x = _x;
        return _v;
    }

    public static Vector3 SetZ(this Vector3 _v, float _z)
    {
        _v.z = _z;
        return _v;
    }

    public static Vector3 AddX(this Vector3 _v, float _x)
    {
        _v.x += _x;
        return _v;
    }

    public static Color SetAlpha(this Color _color, float _alpha)
    {
        _color.a = _alpha;
        return _color;
    }

    /// <summary>
    /// The vector turned anticlockwise by _degrees, as a Rigidbody2D's rotation turns its local
    /// points.
    /// </summary>
    public static Vector2 Rotated(this Vector2 _v, float _degrees)
    {
        return Quaternion.Euler(0, 0, _degrees) * (Vector3)_v;
    }
    #endregion

    #region UI and animation
    public static bool IsPointerOverUI()
    {
        return EventSystem.current != null && EventSystem.current.IsPointerOverGameObject();
    }

    /// <summary>
    /// Plays _state now if the animator is active and enabled; otherwise _runner waits until it is
    /// and plays it then.
    /// </summary>
    public static void PlayWhenEnabled(this Animator _anim, string _state, MonoBehaviour _runner)
    {
        PlayOnceEnabled(_anim, _runner, () => _anim.Play(_state));
    }

    /// <summary>
    /// Activates the animator's GameObject and plays _state from _normalizedTime, waiting on
    /// _runner when a parent is still inactive.
    /// </summary>
    public static void EnableGameObjectAndPlay(this Animator _anim, string _state, MonoBehaviour _runner, int _layer, float _normalizedTime)
    {
        _anim.gameObject.SetActive(true);
        PlayOnceEnabled(_anim, _runner, () => _anim.Play(_state, _layer, _normalizedTime));
    }

    private static void PlayOnceEnabled(Animator _anim, MonoBehaviour _runner, Action _play)
    {
        if (_anim.isActiveAndEnabled)
        {
            _play();
        }
        // A coroutine can only run on an active object; with none the request is dropped.
        else if (_runner && _runner.gameObject.activeInHierarchy)
        {
            _runner.StartCoroutine(WaitForCondition(() => !_anim || _anim.isActiveAndEnabled, () =>
            {
                if (_anim)
                {
                    _play();
                }
            }));
        }
    }
    #endregion
}
