/*
 * Watches straight down for an object with a listed tag and, once it sees one, lowers itself to
 * the hit point and rises back, carrying tagged objects that are inside its trigger at the bottom.
 * Update supplies the target point, the trigger callbacks keep the list of contained transforms,
 * and TriggerMovement runs the drop. While empty-handed it is tagged Kill. After a catch it is
 * retagged Untagged, stays triggered and does not drop again until Init restores it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Grabber : ResettableObject
{
    public const float RaycastDist = 15f;

    public List<string> effectedTags = new List<string> { "Player", "OnDraw" };
    public LayerMask raycastLayers;
    public float downMovementTime;
    public AnimationCurve downMovementCurve;
    public float upMovementTime;
    public AnimationCurve upMovementCurve;

    private Vector2 targetPoint;
    private Vector2 initPos;
    private bool triggered;
    private bool grabbed;

    private new Collider2D collider;
    private List<Transform> transformsInGrabber = new List<Transform>();


    private void Awake()
    {
        initPos = transform.position;
        collider = GetComponent<Collider2D>();
    }

    public override void Init(LevelSegment ls)
    {
        tag = "Kill";
        StopAllCoroutines();
        transformsInGrabber.Clear();
        transform.position = initPos;
        triggered = false;
        grabbed = false;
    }

    private void Update()
    {
        // This runs every frame, even mid-drop, so targetPoint keeps following the target. The
        // descent lambda reads the field on each step and so tracks it.
        var hit = Physics2D.Raycast(transform.position, -transform.up, RaycastDist, raycastLayers);
        if (hit.collider && effectedTags.Contains(hit.collider.tag))
        {
            targetPoint = hit.point;
            if (!triggered)
                StartCoroutine(TriggerMovement());
        }
    }

    private IEnumerator TriggerMovement()
    {
        triggered = true;
        yield return StartCoroutine(EdUtils.TimerLoop(downMovementTime, (t) => transform.position = Vector2.Lerp(initPos, targetPoint, downMovementCurve.Evaluate(t)), false));
        yield return null;
        Vector2 grabPoint = transform.position;
        if (transformsInGrabber.Count > 0)
        {
            tag = "Untagged";
            grabbed = true;
            for (int i = 0; i < transformsInGrabber.Count; i++)
            {
                var rb = transformsInGrabber[i].GetComponent<Rigidbody2D>();
                rb.isKinematic = true;
                rb.velocity = Vector2.zero;
                rb.angularVelocity = 0;
                transformsInGrabber[i].SetParent(transform);
            }
        }
        yield return StartCoroutine(EdUtils.TimerLoop(upMovementTime, (t) => transform.position = Vector2.Lerp(grabPoint, initPos, upMovementCurve.Evaluate(t)), false));
        // An empty drop clears triggered so the grabber can drop again; a catch leaves it set.
        if (!grabbed)
            triggered = false;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (effectedTags.Contains(collision.tag))
            transformsInGrabber.Add(collision.transform);
    }
    private void OnTriggerExit2D(Collider2D collision)
    {
        if (effectedTags.Contains(collision.tag))
            transformsInGrabber.Remove(collision.transform);
    }
}
