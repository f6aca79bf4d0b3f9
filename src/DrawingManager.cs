/*
 * Turns left-mouse input into physics lines. While the button is held, pointer samples become
 * vertices of a pooled DrawnLine, and each vertex spends ink from Game.LeadLeft; on release the
 * line is kept in LineInstances if it has at least three vertices and is recycled otherwise. In
 * eraser mode, the same input instead removes vertices near the path the pointer swept since the
 * last frame, splits lines cut in the middle into separate pooled pieces, and drains weight from
 * nearby balls. State carries across frames in the static Drawing and CanDraw flags, the current
 * line, posCount and the vertex buffers; StartPrefab resets these at the start of a stroke and
 * FinishDrawing clears them at its end. Awake publishes Inst and disables the component, so Update
 * does not run until something enables it.
 */
using System;
using System.Collections.Generic;
using DWTD4;
using DWTD4.Extensions;
using UnityEngine;

// externally instantiated
public class DrawingManager : MonoBehaviour
{
    public float lineWidth = 0.05f;
    /// <summary>
    /// World-unit spacing between sampled vertices, and also the ink charged for each vertex added.
    /// </summary>
    public const float VerticesDistance = 0.05f;

    [Header("Pointer")]
    public GameObject mousePointer;
    public TrailRenderer eraserTrailPrefab;

    [Header("Line Object")]
    public GameObject defaultLinePrefab;

    public GameObject massCenter;
    public LayerMask layerMask;


    [Header("Line Settings")]
    public Shader shader;
    public PhysicsMaterial2D material;
    public bool forceEqualVertDistance;
    public bool isPermanent;
    public float lifeTime;
    public bool showMassCenter;
    public int massCenterPrecision;

    /// <summary>
    /// Finished lines. Erase rewrites, splits or removes entries here, and DestroyLines recycles
    /// all of them.
    /// </summary>
    public PreallocList<DrawnLine> LineInstances { get; private set; } = new PreallocList<DrawnLine>(32);
    public PreallocList<DrawnBall> BallInstances { get; private set; } = new PreallocList<DrawnBall>(32);
    public bool dynamicMass;
    [Range(0f, 10f)] public float massScale;
    [Range(-10f, 10f)] public float gravityScale;
    public overlapHandlingChoices overlapHandling;
    public bool freezeWhileDrawing;
    GameObject massCenterClone;
    const int LinePoolSize = 32;
    /// <summary>
    /// Any line with fewer vertices than this is recycled, both when a stroke ends and after
    /// erasing.
    /// </summary>
    const int MinVertsPerLine = 3;

    /// <summary>
    /// Line-local vertices of the stroke in progress, passed to UpdateLine and UpdateCollider.
    /// </summary>
    PreallocList<Vector3> newVerticies = new PreallocList<Vector3>(512);
    PreallocList<Vector2> newVerticies2 = new PreallocList<Vector2>(512);

    /// <summary>
    /// Mirrors newVerticies during a stroke; a count of zero marks that no vertex has been placed
    /// yet, and posCount indexes into it.
    /// </summary>
    PreallocList<Vector2> newVerticies_ = new PreallocList<Vector2>(512);
    /// <summary>
    /// Holds the first samples of a stroke, whose running average becomes the start vertex.
    /// </summary>
    PreallocList<Vector2> initialVerts = new PreallocList<Vector2>(512);
    public int initialVertsToAverage = 3;

    /// <summary>
    /// Holds 32 reusable buffers of 512 vertices; Erase uses buffer i for line i and the next free
    /// buffers for split-off pieces.
    /// </summary>
    PreallocListPool<Vector3> vertArrayPool = new PreallocListPool<Vector3>(32, 512);

    DrawnLine line;
    RaycastHit2D mouseRay;
    private Collider2D[] mouseContacts = new Collider2D[10];
    Collider2D mouseCollider;
    EdgeCollider2D pathEdgeCollider;
    PolygonCollider2D pathPolygonCollider;
    Rigidbody2D pathRigidbody;
    Color c1;
    Color c2;
    /// <summary>
    /// Index of the newest vertex in the renderers; zero while only the start vertex exists.
    /// </summary>
    int posCount;
    float destroyCounter;
    float colliderAngle;
    string[] tagsCantdraw;

    public static bool Drawing { get; private set; } = false;
    public static bool CanDraw { get; set; } = true;
    public bool LockedPosition { get; internal set; }

    public bool Erasing { get; internal set; }

    [Header("Eraser Settings")]
    public Pencil eraserInstance;
    public Pencil ftueEraserInstance;

    public Pencil PencilInstance { get; private set; }
    public float eraseRadius;
    public float ballMassEraseRate;
    private Vector3 lastMousePos;

    [Header("Ball Settings")]
    public GameObject ballPrefab;
    public float maxBallRadiusVariance;
    public int minVertsForStrictestVariance;
    public float ballSpawnTime;
    public float ballMassMultiplier;
    public float minExternalCircleAngle;
    public float minEndDistancePerRadius;
    public float maxInvalidVertPct;

    [Header("Ex.: Wall,Groung,RedArea")]
    [Header("Tags divided by comma ',' where you can't draw.")]
    public string tagCantDraw = "";
    TargetJoint2D mousePointerTargetJoint;
    TrailRenderer currentEraserTrail;

    /// <summary>
    /// Counts frames at the start of a stroke in which the pointer touched a disallowed collider;
    /// each one lowers the number of samples averaged into the start vertex.
    /// </summary>
    int trimmedVerts = 0;

    /// <summary>
    /// Snapshot of a line's vertices and pose, which Erase uses to test vertices in world space and
    /// to place split-off pieces.
    /// </summary>
    private struct LineSpec
    {
        public PreallocList<Vector3> verts;
        public Vector3 pos;
        public Quaternion rot;

        public LineSpec(PreallocList<Vector3> _verts, Vector3 _position, Quaternion _rotation)
        {
            verts = _verts;
            pos = _position;
            rot = _rotation;
        }
    }

    List<LineSpec> lines = new List<LineSpec>();

    public static int cloneNumber = 0;

    public static DrawingManager Inst { get; private set; }

    void Awake()
    {
        Inst = this;
        enabled = false;
        mouseCollider = mousePointer.GetComponent<Collider2D>();
    }

    /// <summary>
    /// Objects on the "OnDraw" layer do not collide with one another, and the pointer is scaled to
    /// the line width.
    /// </summary>
    void Start()
    {
        Pooling.AddPool(defaultLinePrefab, LinePoolSize);
        Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("OnDraw"), LayerMask.NameToLayer("OnDraw"));
        mousePointerTargetJoint = mousePointer.GetComponent<TargetJoint2D>();
        mousePointer.transform.localScale = new Vector3(lineWidth, lineWidth, lineWidth);
        cloneNumber = 0;
        tagsCantdraw = tagCantDraw.Split(',');
        posCount = 0;
    }

    void FixedUpdate()
    {
        // Runs in the physics step: the TargetJoint2D pulls the pointer body toward the mouse, and
        // DrawVisibleLine reads the pointer's position, so vertices follow the physically
        // constrained pointer rather than the raw mouse.
        mousePointerTargetJoint.target = Camera.main.ScreenToWorldPoint(Input.mousePosition);
    }

    void Update()
    {
        // While the fader is shown, a stroke in progress is closed and all input is ignored.
        if (Fader.Inst.gameObject.activeSelf)
        {
            if (Drawing)
            {
                FinishDrawing();
            }

            return;
        }

        // The eraser trail exists only while erasing with the button held, and is spawned once the
        // level has started.
        if (Erasing && Input.GetMouseButton(0))
        {
            if (!currentEraserTrail && DWTD4.Game.LevelStarted)
            {
                SpawnEraserTrail();
            }
        }
        else if (currentEraserTrail)
        {
            RemoveEraserTrail();
        }

        if (Input.GetMouseButtonDown(0))
            // if we're erasing, the line used for the eraser's FTUE should not be deleted. No need to call StartPrefab()
        {
            // Seeding lastMousePos here makes the first Erase of a press sweep from the press
            // point instead of the previous frame's position.
            if (Erasing)
            {
                lastMousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition).SetZ(0);
            }
            else
            {
                FreezeMoving.freeze = true;
                // With no ink left, this press cannot draw. A press once ink is back can.
                CanDraw = DWTD4.Game.LeadLeft > 0;

                if (!EdUtils.IsPointerOverUI() && CanDraw)
                {
                    if (DWTD4.Game.CurrentDeathScene == null || DWTD4.Game.CurrentDeathScene.gameObject.activeSelf == false)
                    {
                        // The pointer is moved to the mouse before StartPrefab reads its position;
                        // returning skips the held-button branch, so the first vertex is placed on
                        // a later frame.
                        mousePointer.transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                        EnablePencil(true);
                        StartPrefab(true);
                        Drawing = true;
                        return;
                    }
                }
            }
        }

        if (Input.GetMouseButton(0))
        {
            if (Erasing)
            {
                if (DWTD4.Game.LevelStarted)
                {
                    Erase();
                }
            }
            else if (Drawing && CanDraw && DWTD4.Game.LeadLeft > 0)
            {
                DrawVisibleLine();
            }
        }

        if (Input.GetMouseButtonUp(0))
        {
            if (!Erasing)
            {
                FinishDrawing();
            }
        }

        // Stored at the end of every frame, so the next Erase sweeps the segment from the previous
        // pointer position to the current one.
        lastMousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition).SetZ(0);
    }

    private void SpawnEraserTrail()
    {
        currentEraserTrail = Pooling.Spawn(eraserTrailPrefab.gameObject, transform, Camera.main.ScreenToWorldPoint(Input.mousePosition).SetZ(0), Quaternion.identity, overflowAction: Pooling.OverflowAction.GrowPool).GetComponent<TrailRenderer>();
        currentEraserTrail.startWidth = eraseRadius * 2;
        currentEraserTrail.endWidth = 0;
        AudioController.Play("Line_Erase_Start");
        AudioController.Play("Line_Erase_Lp");
        EnableEraser(true);
    }
    private void RemoveEraserTrail()
    {
        // The trail is destroyed after its own trail time, so the drawn trail fades out before
        // removal.
        currentEraserTrail.GetComponent<TimedDestroy>().Destroy(currentEraserTrail.time);
        currentEraserTrail = null;
        AudioController.Stop("Line_Erase_Lp");
        AudioController.Play("Line_Erase_End");
        EnableEraser(false);
    }

    /// <summary>
    /// With checkForGameStart false the line is still kept, but line.Finish is not called;
    /// hidePencilImmediately is passed on to the pencil fade.
    /// </summary>
    public void FinishDrawing(bool checkForGameStart = true, bool hidePencilImmediately = false)
    {
        if (Drawing && line)
        {
            mouseCollider.isTrigger = true;
            EnablePencil(false, hidePencilImmediately);

            if (CanDraw && newVerticies.Count > MinVertsPerLine - 1 && lineWidth > 0) // > 2 means: >= 3
            {
                // And if it is not a circle
                if (!DetectCircle())
                {
                    line.LockedPosition = LockedPosition;
                    line.UpdateLine(newVerticies);
                    if (checkForGameStart)
                    {
                        line.Finish();
                    }
                    LineInstances.Add(line);
                    DWTD4.Game.Inst.CurrentLevelSegment?.SetHintsEnabled(false);
                }
            }
            else
            {
                Pooling.Recycle(line);
            }
            // Runs for both kept and recycled lines, so the next press starts from empty buffers
            // with CanDraw back to true.
            posCount = 0;
            newVerticies.Clear();
            FreezeMoving.freeze = false;
            CanDraw = true;
            Drawing = false;
        }
        else if (Erasing)
        {
            eraserInstance.FadeOut(null, hidePencilImmediately);
            if (currentEraserTrail)
            {
                RemoveEraserTrail();
            }
        }

    }

    public void SpawnPencil(Pencil prefab)
    {
        // A previous pencil that is still in use is recycled first; the new one is a child of the
        // pointer and starts disabled.
        if (PencilInstance && PencilInstance.InUse)
        {
            Pooling.Recycle(PencilInstance);
        }

        PencilInstance = Pooling.Spawn(prefab.gameObject, mousePointer.transform, overflowAction: Pooling.OverflowAction.GrowPool) as Pencil;
        // force disable, no fade
        PencilInstance.Disable();
    }

    private void EnablePencil(bool _enable, bool hidePencilImmediately = false)
    {
        if (_enable)
        {
            // A z of -1 draws the pencil in front, and the scale is computed from the parent's
            // lossy scale, which Start set to lineWidth.
            PencilInstance.transform.position = PencilInstance.transform.position.SetZ(-1);
            PencilInstance.transform.localScale = Vector3.one.InverseScale(PencilInstance.transform.parent.lossyScale);
            PencilInstance.Enable();
        }
        else
        {
            PencilInstance.FadeOut(null, hidePencilImmediately);
        }
    }

    private void EnableEraser(bool _enable)
    {
        if (_enable)
        {
            eraserInstance.Enable();
        }
        else
        {
            eraserInstance.FadeOut();
        }
    }

    private void Erase()
    {
        Vector3 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition).SetZ(0);

        if (currentEraserTrail)
        {
            currentEraserTrail.transform.position = mousePos;
        }

        if (eraserInstance)
        {
            eraserInstance.transform.position = mousePos;
        }

        // Copy each line's renderer points into pool buffer i. If a line has several
        // renderers, the buffer ends up holding the last renderer's points.
        lines.Clear();

        for (int i = 0; i < LineInstances.Count; i++)
        {
            try
            {
                // Each entry's vertices are in the line's local space; the pose stored with them
                // is needed to test them in world space.
                lines.Add(new LineSpec(vertArrayPool[i], LineInstances[i].transform.position, LineInstances[i].transform.rotation));
                for (int j = 0; j < LineInstances[i].lineRenderers.Length; j++)
                {
                    lines[i].verts.SetCount(LineInstances[i].lineRenderers[j].positionCount);
                    for (int k = 0; k < LineInstances[i].lineRenderers[j].positionCount; k++)
                    {
                        lines[i].verts[k] = LineInstances[i].lineRenderers[j].GetPosition(k);
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        for (int i = 0; i < lines.Count; i++)
        {
            for (int k = 0; k < lines[i].verts.Count; k++)
            {
                var transformedV = lines[i].rot * lines[i].verts[k] + lines[i].pos;

                // Tests distance to the swept segment rather than to the current point, so a fast
                // swipe erases everything along its path; with eraseRadius 0.1, a vertex 0.05 from
                // that segment is removed.
                if ((EdUtils.NearestPointOnFiniteLine(transformedV, lastMousePos, mousePos) - transformedV).magnitude < eraseRadius)
                {
                    lines[i].verts.RemoveAt(k);
                    // A cut counts as interior only if at least three vertices remain and k is
                    // neither the first nor past the end; the next free pool buffer is handed to
                    // SplitInto at k and added as a new entry at the same pose when it holds at
                    // least three vertices.
                    if (lines[i].verts.Count >= MinVertsPerLine && k > 0 && k < lines[i].verts.Count)
                    {
                        lines[i].verts.SplitInto(k, vertArrayPool[lines.Count]);
                        if (vertArrayPool[lines.Count].Count >= MinVertsPerLine)
                        {
                            // Appended entries are also visited by the outer loop, because
                            // lines.Count grows, so later vertices of a split-off piece are still
                            // tested this frame.
                            lines.Add(new LineSpec(vertArrayPool[lines.Count], lines[i].pos, lines[i].rot));
                        }
                    }
                    // Steps back so the loop tests index k again after the removal.
                    k--;
                }
            }
        }

        // The first entries of lines match LineInstances one to one. recycleOffset counts
        // removals so that i - recycleOffset stays the live index; for example, after line 0 is
        // recycled, old line 1 sits at index 0. Entries past that range are split-off pieces.
        int recycleOffset = 0;
        for (int i = 0; i < lines.Count; i++)
        {
            if (i - recycleOffset < LineInstances.Count)
            {
                // An original line left with fewer than three vertices is recycled, and
                // recycleOffset shifts the remaining indices.
                if (lines[i].verts.Count < MinVertsPerLine)
                {
                    Pooling.Recycle(LineInstances[i - recycleOffset]);
                    LineInstances.RemoveAt(i - recycleOffset);
                    recycleOffset++;
                }
                else if (LineInstances[i - recycleOffset].lineRenderers[0].positionCount > lines[i].verts.Count)
                {
                    LineInstances[i - recycleOffset].UpdateLine(lines[i].verts);
                }
            }
            else if (lines[i].verts.Count >= MinVertsPerLine)
            {
                // Split-off pieces take the original line's pose; StartPrefab(false) leaves the
                // drawing buffers alone, but it does store the piece in the line field.
                LineInstances.Add(StartPrefab(false));
                LineInstances.Last.transform.position = lines[i].pos;
                LineInstances.Last.transform.rotation = lines[i].rot;
                LineInstances.Last.UpdateLine(lines[i].verts);
            }
        }

        for (int i = 0; i < BallInstances.Count; i++)
        {
            float dist = (BallInstances[i].transform.position - mousePos).magnitude;

            if (dist < BallInstances[i].Radius + eraseRadius)
            {
                // The drain scales from 0 at the edge of reach to 1 at the ball's rim; with Radius
                // 0.5, eraseRadius 0.2 and dist 0.6, InverseLerp(0.7, 0.5, 0.6) is 0.5, so half of
                // ballMassEraseRate per second.
                BallInstances[i].Weight -= ballMassEraseRate * Time.deltaTime * Mathf.InverseLerp(eraseRadius + BallInstances[i].Radius, BallInstances[i].Radius, dist);
            }
        }
    }

    // Line Detection Circle
    private bool DetectCircle()
    {
        // Returns false, so FinishDrawing keeps every line with enough vertices as a line.
        return false;
    }

    DrawnLine StartPrefab(bool initVerts = true)
    {
        Vector3 pos = mousePointer.transform.position.SetZ(0); // we use z as draw priority!!!!
        // Uses the current pencil's line prefab when it has one, and defaultLinePrefab otherwise.
        GameObject curPrefab = DWTD4.Game.Inst.CurrentPencilPrefab.linePrefab ? DWTD4.Game.Inst.CurrentPencilPrefab.linePrefab.gameObject : defaultLinePrefab;
        line = Pooling.Spawn(curPrefab, DWTD4.Game.Inst.CurrentLevelSegment.transform, pos, Quaternion.identity, overflowAction: Pooling.OverflowAction.GrowPool) as DrawnLine;
        line.transform.SetParent(DWTD4.Game.Inst.CurrentLevelSegment.transform);

        // Only a new stroke resets trimmedVerts, the vertex buffers and the renderer counts; erase
        // pieces pass false and fill their vertices afterward.
        if (initVerts)
        {
            trimmedVerts = 0;
            newVerticies.Clear();
            newVerticies_.Clear();
            initialVerts.Clear();
            for (int j = 0; j < line.lineRenderers.Length; j++)
            {
                line.lineRenderers[j].positionCount = 0;
            }
        }
        // cloneNumber increases by one for every spawn, including erase pieces, and Start resets
        // it to 0.
        return line.Init(cloneNumber++);
    }

    void DrawVisibleLine()
    {
        Vector3 mousePos = mousePointer.transform.position.SetZ(0); // we use z as draw priority!!!!

        // don't mess things up by contacting the line when it's the first vertex
        int count;
        // Only before the first vertex, a pointer touching anything not tagged Anchor or
        // DrawableCollider skips this frame's sample and counts it in trimmedVerts.
        if ((count = mouseCollider.GetContacts(mouseContacts)) > 0 && newVerticies_.Count == 0)
        {
            int allowedContacts = 0;
            for (int i = 0; i < count; i++)
            {
                if (mouseContacts[i].tag == "Anchor" || mouseContacts[i].tag == "DrawableCollider")
                    allowedContacts++;
            }

            if (allowedContacts != count)
            {
                trimmedVerts++;
                return;
            }
        }

        // The first vertex sets every renderer to one point, is stored relative to the line's
        // transform, and makes the pointer collider solid.
        if (newVerticies_.Count == 0) // start of a line
        {
            for (int i = 0; i < line.lineRenderers.Length; i++)
            {
                line.lineRenderers[i].positionCount = 1;
                line.lineRenderers[i].SetPosition(0, mousePos);
            }
            newVerticies_.Add(mousePos - line.transform.position);
            newVerticies.Add(mousePos - line.transform.position);
            mouseCollider.isTrigger = false; // you can now bounce
            return;
        }

        if (!(line.lineRenderers[0])) { return; }
        // Can add several vertices in one frame when the pointer moved far; with
        // forceEqualVertDistance, each step moves VerticesDistance from the last renderer point
        // toward the mouse instead of jumping to it.
        while (Vector2.Distance(mousePos, newVerticies_[posCount]) > VerticesDistance && newVerticies_.Count < DrawnLine.MaxVerts)
        {
            Vector3 pos =
            forceEqualVertDistance ?
                Vector3.MoveTowards(line.lineRenderers[0].GetPosition(posCount), mousePos, VerticesDistance)
                : mousePos;
            // These early samples do not extend the line or spend ink; with the default of 3 and
            // no trimmed frames, the first three samples only move vertex 0 to their running
            // average.
            if (initialVerts.Count < initialVertsToAverage - trimmedVerts)
            {
                initialVerts.Add(pos - line.transform.position);
                pos = EdUtils.Average(initialVerts);
                for (int i = 0; i < line.lineRenderers.Length; i++)
                {
                    line.lineRenderers[i].SetPosition(0, pos);
                }
                newVerticies_[0] = pos;
                newVerticies[0] = pos;
            }
            else
            {
                // Each added vertex moves VerticesDistance of ink from LeadLeft to line.LeadUsed,
                // so 20 vertices cost 1.0 at 0.05.
                DWTD4.Game.LeadLeft -= VerticesDistance;
                line.LeadUsed += VerticesDistance;
                posCount++;
                for (int i = 0; i < line.lineRenderers.Length; i++)
                {
                    line.lineRenderers[i].positionCount = posCount + 1;
                    line.lineRenderers[i].SetPosition(posCount, pos);
                }
                newVerticies_.Add(pos - line.transform.position);
                newVerticies.Add(pos - line.transform.position);
            }
        }

        // The collider is rebuilt every frame once the stroke has three vertices.
        if (newVerticies.Count > MinVertsPerLine - 1)
        {
            line.UpdateCollider(newVerticies, false);
        }
    }

    public void DestroyLines()
    {
        for (int i = 0; i < LineInstances.Count; i++)
        {
            Pooling.Recycle(LineInstances[i]);
        }
        LineInstances.Clear();
        // The stroke in progress is recycled only if it is still in use and the button is held;
        // its drawing state is then cleared so FinishDrawing ignores it.
        if (line && line.InUse && Input.GetMouseButton(0))
        {
            Pooling.Recycle(line);
            newVerticies.Clear();
            posCount = 0;
            Drawing = false;
        }

        for (int i = 0; i < BallInstances.Count; i++)
        {
            Pooling.Recycle(BallInstances[i]);
        }
        BallInstances.Clear();
    }
}
