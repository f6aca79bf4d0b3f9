/*
 * Draws a rope hanging from one or two bodies held by DistanceJoint2D joints, whose connected
 * anchors are offsets from this object's position. It can also shift rope length between the two
 * sides. Update redraws each hanging section as a catenary sized by its slack. FixedUpdate, once
 * Simulate is set and an end joint exists, moves length toward the side that pulls harder, keeping
 * the sum of both joint distances.
 */
using UnityEngine;

public class Rope : MonoBehaviour
{
    private const int NumRopeSectionsPerDistanceX = 10;
    private const string ExtraTransformName = "Extra Rope Transform";

    /// <summary>
    /// Set false in Awake; the length exchange in FixedUpdate waits until other code sets it.
    /// </summary>
    public bool Simulate { get; internal set; }
    public Material ropeMaterial;
    public float ropeWidth = 0.1f;
    public float slackSmoothing = 0.3f;
    public DistanceJoint2D startJoint;
    public float startMinDist;
    public DistanceJoint2D endJoint;
    public float endMinDist;
    public float ropeWeight;
    
    /// <summary>
    /// Body velocities from the end of the last physics step, used to re-speed the opposite body
    /// after a length correction.
    /// </summary>
    private Vector2 prevStartVelocity;
    private Vector2 prevEndVelocity;
    private LineRenderer lr;
    private LineRenderer lr1;
    private LineRenderer lr2;
    private float prevStartSlack;
    private float prevEndSlack;


    void Awake()
    {
        // Without a start joint nothing can be drawn, so the component removes itself.
        if (!startJoint)
        {
            Destroy(this);
            return;
        }

        Vector2 anc1Wp = startJoint.anchor.Rotated(startJoint.attachedRigidbody.rotation);
        lr1 = AddLineRenderer(startJoint.gameObject, new Vector3[] { startJoint.attachedRigidbody.position + anc1Wp, startJoint.connectedAnchor });
        // Slack is the joint distance minus the actual anchor-to-anchor span; e.g. a distance of 3
        // over a span of 2.5 gives 0.5.
        prevStartSlack = startJoint.distance - ((startJoint.attachedRigidbody.position + anc1Wp) - ((Vector2)transform.position + startJoint.connectedAnchor)).magnitude;

        if (endJoint)
        {
            Vector2 anc2Wp = endJoint.anchor.Rotated(endJoint.attachedRigidbody.rotation);
            lr = AddLineRenderer(gameObject, new Vector3[] { startJoint.connectedAnchor, endJoint.connectedAnchor });
            lr2 = AddLineRenderer(endJoint.gameObject, new Vector3[] { endJoint.attachedRigidbody.position + anc2Wp, endJoint.connectedAnchor });
            prevEndSlack = endJoint.distance - ((endJoint.attachedRigidbody.position + anc2Wp) - ((Vector2)transform.position + endJoint.connectedAnchor)).magnitude;
        }

        Simulate = false;
    }

    void Update()
    {
        Vector2 anc1Wp = startJoint.anchor.Rotated(startJoint.attachedRigidbody.rotation);
        float st1 = startJoint.distance - ((startJoint.attachedRigidbody.position + anc1Wp) - ((Vector2)transform.position + startJoint.connectedAnchor)).magnitude;
        // Moves the drawn slack a slackSmoothing fraction toward the measured value each frame:
        // with 0.3, going from 0 toward 1 it reads 0.3, then 0.51. Negative slack is raised to
        // zero in GetCatenaryPoints.
        float slack1 = Mathf.Lerp(prevStartSlack, st1, slackSmoothing);
        Vector3[] points = GetCatenaryPoints(startJoint.attachedRigidbody.position + anc1Wp, transform.position + (Vector3)startJoint.connectedAnchor, slack1);
        lr1.positionCount = points.Length;
        lr1.SetPositions(points);
        prevStartSlack = slack1;

        if (endJoint)
        {
            lr.SetPositions(new Vector3[] { transform.position + (Vector3)startJoint.connectedAnchor, transform.position + (Vector3)endJoint.connectedAnchor });

            Vector2 anc2Wp = endJoint.anchor.Rotated(endJoint.attachedRigidbody.rotation);
            float st2 = endJoint.distance - ((endJoint.attachedRigidbody.position + anc2Wp) - ((Vector2)transform.position + endJoint.connectedAnchor)).magnitude;
            float slack2 = Mathf.Lerp(prevEndSlack, st2, slackSmoothing);
            points = GetCatenaryPoints(endJoint.attachedRigidbody.position + anc2Wp, transform.position + (Vector3)endJoint.connectedAnchor, slack2);
            lr2.positionCount = points.Length;
            lr2.SetPositions(points);
            prevEndSlack = slack2;
        }
    }

    void FixedUpdate()
    {
        if (!Simulate || !endJoint)
            return;

        #region move anchors:
        Vector2 anc1Wp = startJoint.anchor.Rotated(startJoint.attachedRigidbody.rotation);
        var point1 = startJoint.attachedRigidbody.position + anc1Wp;
        Vector2 toAc1Wp = point1 - ((Vector2)transform.position + startJoint.connectedAnchor);
        // r1 and r2 are each joint's reaction force projected onto its own rope, the pull along
        // that side.
        float r1 = Vector3.Project(startJoint.reactionForce, toAc1Wp).magnitude;

        Vector2 anc2Wp = endJoint.anchor.Rotated(endJoint.attachedRigidbody.rotation);
        var point2 = endJoint.attachedRigidbody.position + anc2Wp;
        Vector2 toAc2Wp = point2 - ((Vector2)transform.position + endJoint.connectedAnchor);
        float r2 = Vector3.Project(endJoint.reactionForce, toAc2Wp).magnitude;

        // r is positive when the start side pulls harder. The clamp below keeps either distance
        // from passing its minimum this step; e.g. r 3, ropeWeight 0.1 and a 0.02 s step move
        // 0.006 of length from the end side to the start side.
        float r = r1 - r2;

        // lengthen / shorten ropes
        float distanceChange = Mathf.Clamp(r * ropeWeight, (startMinDist - startJoint.distance) / Time.deltaTime, (endJoint.distance - endMinDist) / Time.deltaTime);
        startJoint.distance += distanceChange * Time.deltaTime;
        endJoint.distance -= distanceChange * Time.deltaTime;

        // raise objects when ropes are set down
        if (r > 0)
        {
            // The end body is farther out than its joint allows. It is pushed toward its anchor
            // and its joint is set to the real span, with the difference taken from the start
            // side. The start body's velocity is cut to its mass share of the last step's value.
            if (endJoint.distance < toAc2Wp.magnitude)
            {
                endJoint.attachedRigidbody.AddForce(-toAc2Wp.normalized * r * Time.deltaTime);

                float diff = toAc2Wp.magnitude - endJoint.distance;
                endJoint.distance += diff;
                startJoint.distance -= diff;

                startJoint.attachedRigidbody.velocity = prevStartVelocity * (startJoint.attachedRigidbody.mass / (startJoint.attachedRigidbody.mass + endJoint.attachedRigidbody.mass));
            }
        }
        else
        {
            if (startJoint.distance < toAc1Wp.magnitude)
            {
                startJoint.attachedRigidbody.AddForce(-toAc1Wp.normalized * -r * Time.deltaTime);

                var diff = toAc1Wp.magnitude - startJoint.distance;
                endJoint.distance -= diff;
                startJoint.distance += diff;

                endJoint.attachedRigidbody.velocity = prevEndVelocity * (endJoint.attachedRigidbody.mass / (startJoint.attachedRigidbody.mass + endJoint.attachedRigidbody.mass));
            }
        }

        prevStartVelocity = startJoint.attachedRigidbody.velocity;
        prevEndVelocity = endJoint.attachedRigidbody.velocity;
        #endregion
    }

    private Vector3[] GetCatenaryPoints(Vector3 p1, Vector3 p2, float slack)
    {
        // The catenary is fitted so that its length, as GetCatenaryLength gives it, equals the
        // span plus the slack.
        slack = Mathf.Max(slack, 0);
        float dist = (p1 - p2).magnitude;
        var targetLength = dist + slack;

        var epsilon = 0.001f;
        float left = 1;
        float right = 1;

        // GetCatenaryLength falls as a grows. left shrinks tenfold until the length reaches the
        // target, and right grows until it drops to it, bracketing the parameter.
        do
        {
            left /= 10f;
        } while (GetCatenaryLength(dist, left) < targetLength);

        do
        {
            right *= 10f;
        } while (GetCatenaryLength(dist, right) > targetLength);

        float mid;
        float length;

        // Bisection: a curve that is too short means a is too large, so the upper bound moves
        // down. It stops once the length is within 0.1% of the target.
        do
        {
            mid = Mathf.Lerp(left, right, .5f);
            length = GetCatenaryLength(dist, mid);
            if (length < targetLength)
            {
                right = mid;
            }
            else
            {
                left = mid;
            }
        } while (Mathf.Abs((length / targetLength) - 1) > epsilon);

        float a = mid;

        Vector3[] points = new Vector3[NumRopeSectionsPerDistanceX];
        float minY = 0;

        // The first sample's curve value is the reference, so both ends land on p1 and p2, and the
        // middle points, where cosh is lower, drop straight down by the difference whatever the
        // chord's slope.
        for (int i = 0; i < NumRopeSectionsPerDistanceX; i++)
        {
            float t = i / (NumRopeSectionsPerDistanceX - 1f);
            float yVal = GetCatenaryPoint(t, dist, a);
            if (i == 0)
            {
                minY = yVal;
            }

            points[i] = Vector3.Lerp(p1, p2, t) - Vector3.down * (yVal - minY);
            points[i] = points[i].SetZ(-1);
        }

        return points;
    }

    private float GetCatenaryLength(float dist, float a)
    {
        return (float)(a * System.Math.Sinh(dist / a));
    }

    private float GetCatenaryPoint(float t, float dist, float a)
    {
        float x = t * dist - dist / 2f;
        return (float)(a * System.Math.Cosh(x / a));
    }

    private LineRenderer AddLineRenderer(GameObject go, Vector3[] positions)
    {
        // A GameObject holds only one LineRenderer, so if the target already has one, a child at
        // the same position takes the new one.
        if (go.GetComponent<LineRenderer>())
        {
            GameObject newGo = new GameObject(ExtraTransformName);
            newGo.transform.SetParent(go.transform);
            newGo.transform.localPosition = Vector3.zero;
            go = newGo;
        }

        LineRenderer lineRenderer = go.AddComponent<LineRenderer>();
        lineRenderer.positionCount = positions.Length;
        lineRenderer.startWidth = ropeWidth;
        lineRenderer.endWidth = ropeWidth;
        lineRenderer.material = ropeMaterial != null ? ropeMaterial : DWTD4.Game.Inst.defaultRopeMaterial;
        lineRenderer.SetPositions(positions);
        return lineRenderer;
    }
}
