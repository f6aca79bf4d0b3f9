/*
 * Pushes rigidbodies through a box area along its right axis. Start works out the box corners once
 * and spreads ten ray origins along the box's left edge. On each physics step, while the trigger
 * counter is above zero, a ray from every origin crosses the box. Each body hit gets an equal
 * share of the force, so a body struck by more rays is pushed harder.
 */
using UnityEngine;

public class WindArea : MonoBehaviour
{
    public const int NumRaycasts = 10;

    public LayerMask affectedLayers;
    public float windForce;
    public BoxCollider2D boxCollider;

    private Vector2[,] bounds = new Vector2[2,2];
    private Vector2[] rcOrigins = new Vector2[NumRaycasts];
    private Vector2 rcDir;
    private float rcLen;
    private RaycastHit2D[] rcHits = new RaycastHit2D[NumRaycasts];
    private int numAffectedRigidbodies;


    void OnValidate()
    {
        if (!boxCollider)
            boxCollider = GetComponent<BoxCollider2D>();
    }

    void Start()
    {
        numAffectedRigidbodies = 0;
        CalculateBounds();
        AudioController.Play("Space_Whoosh_Lp");
    }

    void FixedUpdate()
    {
        if (numAffectedRigidbodies > 0)
        {
            CastRays();
            ApplyForces();
        }
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        // Counts any collider entering the trigger, whatever its layer; the count only decides
        // whether rays are cast.
        numAffectedRigidbodies++;
    }

    void OnTriggerExit2D(Collider2D collision)
    {
        numAffectedRigidbodies--;
    }

    private void CalculateBounds()
    {
        for (int i = 0; i < 2; i++)
        {
            for (int j = 0; j < 2; j++)
            {
                // i and j pick the corner, since i-0.5 is -0.5 or 0.5. With size (4,2), unit scale
                // and no offset, bounds[0,0] is (-2,-1) and bounds[0,1] is (-2,1) from the
                // position, so the origins sit 2/9 apart and the rays run 4 along (4,0).
                Vector2 relEdge = new Vector2(transform.lossyScale.x * (i - 0.5f), transform.lossyScale.y * (j - 0.5f));
                bounds[i, j] = transform.localPosition + transform.rotation * (Vector2.Scale(relEdge, boxCollider.size) + Vector2.Scale(boxCollider.offset, transform.lossyScale));
            }
        }

        for (int i = 0; i < NumRaycasts; i++)
        {
            rcOrigins[i] = Vector2.Lerp(bounds[0, 0], bounds[0, 1], i / (float)(rcOrigins.Length - 1));
        }

        rcDir = bounds[1, 0] - bounds[0, 0];
        rcLen = transform.lossyScale.x * boxCollider.size.x;
    }

    private void CastRays()
    {
        // rcOrigins are relative to the parent, so after Start only a move of the parent shifts
        // the rays.
        Vector2 parentPos = transform.parent ? (Vector2)transform.parent.position : Vector2.zero;

        for (int i = 0; i < NumRaycasts; i++)
        {
            rcHits[i] = Physics2D.Raycast(parentPos + rcOrigins[i], rcDir, rcLen, affectedLayers);
        }
    }

    private void ApplyForces()
    {
        for (int i = 0; i < NumRaycasts; i++)
        {
            if (rcHits[i].collider && rcHits[i].collider.attachedRigidbody)
            {
                rcHits[i].collider.attachedRigidbody.AddForce(transform.right * windForce * Time.deltaTime / NumRaycasts);
            }
        }
    }
}
