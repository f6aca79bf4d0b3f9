using System;
using System.Collections;
using UnityEngine;

namespace ZaldeVo.ExtensionMethods
{
    /// <summary>
    /// Coroutines that a condition can cancel; the plain timers are EdUtils'.
    /// </summary>
    public static class ZennoNix
    {
        /// <summary>
        /// Calls _onComplete once _condition has held without a break for _duration seconds; a
        /// frame where it fails starts the count again. Ends without calling anything as soon as
        /// _cancelCondition holds.
        /// </summary>
        public static IEnumerator WaitForConditionForDurationCancellable(Func<bool> _condition, float _duration, Func<bool> _cancelCondition, Action _onComplete)
        {
            float heldSince = -1;
            while (true)
            {
                if (_cancelCondition())
                {
                    yield break;
                }
                if (_condition())
                {
                    if (heldSince < 0)
                    {
                        heldSince = Time.time;
                    }
                    if (Time.time - heldSince >= _duration)
                    {
                        break;
                    }
                }
                else
                {
                    heldSince = -1;
                }
                yield return null;
            }
            _onComplete?.Invoke();
        }

        /// <summary>
        /// EdUtils.TimerLoop that checks _cancelCondition before each update: once it holds, the
        /// loop ends with _onCancel instead of _onFinish. With _fixedUpdate it steps once a physics
        /// step instead of once a frame.
        /// </summary>
        public static IEnumerator TimerLoopCancellable(float _duration, Func<bool> _cancelCondition, Action<float> _onUpdate, Action _onFinish = null, Action _onCancel = null, bool _fixedUpdate = false)
        {
            float time = 0;
            while (true)
            {
                if (_cancelCondition())
                {
                    _onCancel?.Invoke();
                    yield break;
                }
                float t = _duration > 0 ? Mathf.Clamp01(time / _duration) : 1;
                _onUpdate?.Invoke(t);
                if (t >= 1)
                {
                    break;
                }
                yield return _fixedUpdate ? new WaitForFixedUpdate() : null;
                time += Time.deltaTime;
            }
            _onFinish?.Invoke();
        }
    }
}
