/*
 * Moves an object between its authored pose and an offset pose (position plus target, rotation
 * targetRotation), eased by travelCurve, and can be blocked by drawn lines. Init restores the
 * starting pose from initCurvePos and may start motion. Move and MoveBack replace any running
 * movement. Each leg is a coroutine run on the LevelSegment. Its update step can refuse a step,
 * and its completion either starts the next leg or fires the matching completion event.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class MovingObject : ResettableObject
{
    public enum InteractionWithLine { Push, DontCross }

    public InteractionWithLine interactionWithLine;
    public Vector3 target;
    public Vector3 targetRotation;
    public float travelTime;
    public AnimationCurve travelCurve;
    public float initCurvePos;
    public float currentPos;
    public bool loop = true;
    public bool startOnAwake = true;
    public string sfxLoop;
    public string sfxBump;

    public UnityEvent onCompleteMove;
    public UnityEvent onCompleteMoveBack;

    /// <summary>
    /// Captured in the editor by OnValidate and serialized, so every leg is measured from the pose
    /// authored in the scene and not from wherever the object is at runtime.
    /// </summary>
    [SerializeField, HideInInspector] private Vector3 initPos;
    [SerializeField, HideInInspector] private Quaternion initRot;

    private LevelSegment segment;
    public bool IsMoving { get; private set; }
    public float LastMovedTime { get; private set; }
    private new Collider2D collider;

    /// <summary>
    /// The coroutine currently running on segment; it has to be stopped through the same segment
    /// that started it.
    /// </summary>
    private IEnumerator movementIe;
    private bool blocked;
    private bool audioPlaying = false;

    /// <summary>
    /// Cast buffer: only the first 10 contacts of each step are examined.
    /// </summary>
    private RaycastHit2D[] hits = new RaycastHit2D[10];


    void OnValidate()
    {
        initPos = transform.localPosition;
        initRot = transform.localRotation;
    }

    public override void Init(LevelSegment _segment)
    {
        // The old run is stopped before segment is replaced, because that coroutine belongs to the
        // old segment.
        if (movementIe != null)
        {
            segment.StopCoroutine(movementIe);
            movementIe = null;
        }

        segment = _segment;
        collider = GetComponent<Collider2D>();
        transform.localPosition = Vector3.Lerp(initPos, initPos + target, travelCurve.Evaluate(initCurvePos));
        transform.localRotation = Quaternion.Lerp(initRot, Quaternion.Euler(targetRotation), travelCurve.Evaluate(initCurvePos));
        currentPos = initCurvePos;
        blocked = false;

        if (startOnAwake)
            Move();
    }

    public void Move()
    {
        Move(false);
    }

    public void MoveBack()
    {
        Move(true);
    }

    public void Move(bool _backwards)
    {
        if (movementIe != null)
            segment.StopCoroutine(movementIe);

        segment.StartCoroutine(movementIe = MovementCr(currentPos, _backwards));
    }


    /// <summary>
    /// This is not an iterator, so IsMoving becomes true as soon as Move calls it, before the
    /// coroutine starts.
    /// </summary>
    private IEnumerator MovementCr(float _initCurvePos, bool _backwards)
    {
        IsMoving = true;

        float lastT = 0;

        return EdUtils.TimerLoopWithUpdateCondition(travelTime, (t) =>
        {
            lastT = t;
            var pos = Vector3.Lerp(initPos, initPos + target, currentPos = travelCurve.Evaluate(t));
            var rot = Quaternion.Lerp(initRot, Quaternion.Euler(targetRotation), currentPos = travelCurve.Evaluate(t));

            if (interactionWithLine == InteractionWithLine.DontCross)
            {
                // Casts the collider along this step's displacement. Any Drawn hit leaves the
                // transform unchanged and returns false to the timer loop. The bump sound plays
                // only on the first blocked step.
                var dir = pos - transform.localPosition;
                int count = collider.Cast(dir.normalized, hits, dir.magnitude);
                for (int i = 0; i < count; i++)
                {
                    if (hits[i].collider.tag == "Drawn")
                    {
                        StopLoopSound();
                        if (!blocked && !string.IsNullOrEmpty(sfxBump))
                        {
                            AudioController.Play(sfxBump);
                        }
                        blocked = true;
                        return false;
                    }
                }
            }

            // Cleared on a free step so that a later block bumps again.
            blocked = false;
            transform.localPosition = pos;
            transform.localRotation = rot;

            if (!string.IsNullOrEmpty(sfxLoop) && !audioPlaying)
            {
                AudioController.Play(sfxLoop);
                audioPlaying = true;
            }

            return true;
        }, () =>
        {
            if (loop)
            {
                // Restarts from 0 after a full run (lastT 1), or otherwise from the last t
                // reached, in the same direction.
                segment.StartCoroutine(movementIe = MovementCr(lastT >= 1 ? 0 : lastT, _backwards));
            }
            else
            {
                IsMoving = false;
                LastMovedTime = Time.time;
                StopLoopSound();
                if (_backwards)
                    onCompleteMoveBack?.Invoke();
                else
                    onCompleteMove?.Invoke();
            }
        }, _backwards, false, _initCurvePos);
    }

    private void OnDisable()
    {
        StopLoopSound();
    }

    private void StopLoopSound()
    {
        if (!string.IsNullOrEmpty(sfxLoop) && audioPlaying)
        {
            AudioController.Stop(sfxLoop);
            audioPlaying = false;
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        if(travelCurve != null)
        Gizmos.DrawSphere(Vector3.Lerp(transform.position, transform.position + target, travelCurve.Evaluate(initCurvePos)), 0.05f);

        Gizmos.color = Color.red;
        Gizmos.DrawSphere(transform.position + target, 0.05f);
    }
}
