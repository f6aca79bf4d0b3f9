/*
 * A pooled, player-drawn stroke that becomes a physics body. Init resets it from DrawingManager
 * settings. Each UpdateLine builds a closed outline of width lineWidth around the vertices for the
 * PolygonCollider2D and the particle emission mesh, sets mass and centre of mass, copies the
 * points into every LineRenderer and makes the body dynamic. Finish keeps the collider a trigger
 * for three frames; overlapping a non-wall rigidbody then refunds the lead and fades the line out
 * before recycling it. A dynamic line touching an Anchor within two frames of an update is frozen
 * where it was drawn.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DWTD4;

/// <summary>
/// Represents a line drawn by the player.
/// </summary>
public class DrawnLine : PooledObject
{
	public const int MaxVerts = 512;

	/// <summary>
	/// Only when set does OnValidate rebuild the collider and particle mesh from the first
	/// LineRenderer in the editor.
	/// </summary>
	public bool editMode;

	[Header("Components")]
	public LineRenderer[] lineRenderers;
	public ParticleSystem[] particleSystems;
	public PolygonCollider2D polygonCollider;
	public Rigidbody2D rigidbody;

	public bool LockedPosition { get; set; } = false;

	private Vector2 centerOfMass = Vector2.zero;
	private int centerOfMassCount = 0; // This variable is used for verts with no mass (new division of 0) 

	private float lineWidth;
	private PhysicsMaterial2D physicsMaterial;
	private bool dynamicMass;
	private float massScale;
	
	public float LeadUsed { get; set; }

	/// <summary>
	/// Frame of the last Finish call; triggers entered within two frames of it mark the line as
	/// drawn into a body.
	/// </summary>
	private int finishFrame;

	private Vector3 initPos;
	private Quaternion initRot;

	/// <summary>
	/// Seconds the red fade-out lasts before an invalid line is recycled.
	/// </summary>
	private float invalidLineRemovalTime = 1f;

	/// <summary>
	/// Running fade-out; while it is set, further overlaps do not refund the lead again.
	/// </summary>
	private IEnumerator destroyIe;
	/// <summary>
	/// Delayed start from Finish, kept so an invalid line can cancel it.
	/// </summary>
	private IEnumerator startLevelIe;

	/// <summary>
	/// Frame of the last UpdateLine; anchoring only counts within two frames of it.
	/// </summary>
	private int lastUpdateFrame;

	/// <summary>
	/// Emission shape mesh owned by this line, destroyed and replaced on each UpdateMesh.
	/// </summary>
	private Mesh particleMesh;

	private void OnValidate()
	{
		if (editMode && lineRenderers != null && lineRenderers.Length > 0 && particleSystems != null && particleSystems.Length > 0)
		{
			// Fixed width for the editor, where Init has not read the DrawingManager width.
			lineWidth = .05f;
			Vector3[] verts = new Vector3[lineRenderers[0].positionCount];
			lineRenderers[0].GetPositions(verts);
			UpdateCollider(new PreallocList<Vector3>(verts), true);
		}
	}

	/// <summary>
	/// Called when taken from the pool: clears lead and centre-of-mass state, reads width,
	/// material, mass settings and gravity from DrawingManager, and makes the body kinematic at the
	/// origin with its collider off until the first UpdateLine. Pencils without a line prefab style
	/// every LineRenderer with the width and their gradient here. Returns this for chaining.
	/// </summary>
	public DrawnLine Init(int _num)
	{
		LeadUsed = 0;

		centerOfMassCount = 0;
		centerOfMass = Vector2.zero;

		lineWidth = DrawingManager.Inst.lineWidth;
		physicsMaterial = DrawingManager.Inst.material;
		dynamicMass = DrawingManager.Inst.dynamicMass;
		massScale = DrawingManager.Inst.massScale;

		polygonCollider = gameObject.GetComponent<PolygonCollider2D>();
		polygonCollider.sharedMaterial = physicsMaterial;
		polygonCollider.enabled = false;

		rigidbody = gameObject.GetComponent<Rigidbody2D>();
		rigidbody.bodyType = RigidbodyType2D.Kinematic;
		rigidbody.gravityScale = DrawingManager.Inst.gravityScale;

		// With position and rotation reset, the collider's local points coincide with world
		// coordinates.
		transform.position = Vector3.zero;
		transform.rotation = Quaternion.identity;

		rigidbody.centerOfMass = Vector2.zero;

		if (!Game.Inst.CurrentPencilPrefab.linePrefab)
		{
			for (int i = 0; i < lineRenderers.Length; i++)
			{
				lineRenderers[i].startWidth = lineWidth;
				lineRenderers[i].endWidth = lineWidth;
				lineRenderers[i].colorGradient = Game.Inst.CurrentPencilPrefab.gradient;
			}
		}

		return this;
	}

	public void Finish()
	{
		finishFrame = Time.frameCount;
		// Until the callback three frames later the collider is a trigger, so a line drawn through
		// a body reports the overlap in OnTriggerEnter2D instead of pushing the body.
		polygonCollider.isTrigger = true;
		StartCoroutine(startLevelIe = EdUtils.DelayFrames(3, () =>
		{
			if (!Game.Inst.CurrentLevelSegment.PhysicsEnabled)
				Game.Inst.StartLevel();

			polygonCollider.isTrigger = false;
		}));
	}

	/// <summary>
	/// Rebuilds everything from the current stroke, then makes the body dynamic and records its
	/// pose for later snapping back; stamps lastUpdateFrame for the anchor check.
	/// </summary>
	public void UpdateLine(PreallocList<Vector3> _verts)
	{
		lastUpdateFrame = Time.frameCount;

		UpdateCollider(_verts, true);

		gameObject.layer = LayerMask.NameToLayer("Drawing");
		CalculateCenterOfMassAndMass(_verts);

		for (int i = 0; i < lineRenderers.Length; i++)
		{
			lineRenderers[i].positionCount = _verts.Count;
			for (int j = 0; j < _verts.Count; j++)
			{
				lineRenderers[i].SetPosition(j, _verts[j]);
			}
		}

		// With dynamicMass, the mass of Count - 1 set by CalculateCenterOfMassAndMass is scaled:
		// 11 vertices and massScale 0.2 give 10 × 0.2 = 2. Otherwise massScale is the whole mass.
		if (dynamicMass)
			rigidbody.mass *= massScale;
		else
			rigidbody.mass = massScale;

		// Turns the summed midpoints into their mean.
		centerOfMass /= centerOfMassCount;

		// Applied only with more than two vertices, where the sampling loop adds at least one
		// midpoint, and with a non-zero width.
		if (_verts.Count > 2 && lineWidth != 0)
			rigidbody.centerOfMass = centerOfMass;

		rigidbody.bodyType = RigidbodyType2D.Dynamic;
		rigidbody.simulated = true;

		// Anchoring and invalid-line removal put the line back to this pose.
		initPos = transform.position;
		initRot = transform.rotation;
	}

	/// <summary>
	/// Builds a closed outline of 2n + 1 points for n vertices: each vertex is offset by half of
	/// lineWidth along its segment's perpendicular, the minus side stored backwards in the first n
	/// slots and the plus side forwards in the next n, and the last slot repeats the first. The
	/// collider gets the path only when enable is set; the particle mesh is rebuilt with the
	/// stroke's summed segment length.
	/// </summary>
	public void UpdateCollider(PreallocList<Vector3> _verts, bool enable)
	{
		int vertex_count = _verts.Count;

		Vector2[] colliderPath = new Vector2[vertex_count * 2 + 1];

		float angle = 0;
		for (int i = 0; i < vertex_count; i++)
		{
			// The last vertex has no next point, so it keeps the angle of the segment before it
			// (0, an offset along the x axis, for a single vertex).
			if (i < vertex_count - 1)
			{
				// Atan2 of the vector from the next vertex to this one, plus a quarter turn, gives
				// the normal. Example: (0,0) to (1,0) gives π + π/2, so cos 0 and sin -1 with
				// width 0.1 put (0,0.05) in slot 1 and (0,-0.05) in slot 2.
				angle = Mathf.Atan2(_verts[i].y - _verts[i + 1].y, _verts[i].x - _verts[i + 1].x);
				angle += Mathf.PI / 2.0f;
			}

			float cos = Mathf.Cos(angle);
			float sin = Mathf.Sin(angle);

			colliderPath[vertex_count - 1 - i] = new Vector2(_verts[i].x - lineWidth / 2 * cos, _verts[i].y - lineWidth / 2 * sin);
			colliderPath[i + vertex_count] = new Vector2(_verts[i].x + lineWidth / 2 * cos, _verts[i].y + lineWidth / 2 * sin);
		}

		// Closes the loop; for that example the path is (1,0.05), (0,0.05), (0,-0.05), (1,-0.05),
		// (1,0.05).
		colliderPath[vertex_count * 2] = colliderPath[0];

		if (enable)
		{
			polygonCollider.points = colliderPath;
			polygonCollider.enabled = true;
		}

		if (particleSystems != null && particleSystems.Length > 0)
		{
			float totalDist = 0f;
			for (int i = 0; i < _verts.Count - 1; i++)
			{
				totalDist += (_verts[i] - _verts[i + 1]).magnitude;
			}
			UpdateMesh(colliderPath, totalDist);
		}
	}

	/// <summary>
	/// Triangulates the outline into the shape mesh of every particle system and, in play mode,
	/// sets each system's emission so the density per unit length matches the pencil's line prefab.
	/// </summary>
	public void UpdateMesh(Vector2[] colliderVerts, float len)
	{
		if (particleSystems != null && particleSystems.Length > 0)
		{
			// For L = 2n + 1 outline points there are n - 1 quads of two triangles, (L - 3) × 3 =
			// 6(n - 1) indices. Slots k and L - 2 - k are the two sides of the same vertex, so
			// each quad spans neighbouring vertices; n = 2 gives triangles 3,1,0 and 1,3,2.
			int[] triangles = new int[(colliderVerts.Length - 3) * 3];
			int limit = colliderVerts.Length / 2;
			for (int i = 0; i < limit - 1; i++)
			{
				triangles[i * 6] = (colliderVerts.Length - 2) - i;
				triangles[i * 6 + 1] = i + 1;
				triangles[i * 6 + 2] = i;

				triangles[i * 6 + 3] = i + 1;
				triangles[i * 6 + 4] = (colliderVerts.Length - 2) - i;
				triangles[i * 6 + 5] = (colliderVerts.Length - 3) - i;
			}

			// The mesh of the previous update is no longer used.
			if (particleMesh)
				Destroy(particleMesh);
			Mesh tmpMesh = particleMesh = new Mesh();
			// The duplicate closing point is left out of the mesh vertices.
			Vector3[] vertices = new Vector3[colliderVerts.Length - 1];
			for (int i = 0; i < vertices.Length; i++)
			{
				vertices[i] = colliderVerts[i];
			}

			tmpMesh.vertices = vertices;
			tmpMesh.triangles = triangles;
			tmpMesh.RecalculateBounds();

			float prefabLineLength = 0f;
			if (Application.isPlaying)
			{
				var prefabLineRenderer = Game.Inst.CurrentPencilPrefab.linePrefab.lineRenderers[0];
				for (int i = 0; i < prefabLineRenderer.positionCount - 1; i++)
				{
					prefabLineLength += (prefabLineRenderer.GetPosition(i) - prefabLineRenderer.GetPosition(i + 1)).magnitude;
				}
			}

			for (int i = 0; i < particleSystems.Length; i++)
			{
				if (Application.isPlaying)
				{
					var emissionModule = particleSystems[i].emission;
					// A prefab emitting 20 per second over 4 units gives 5 per unit, so a 3-unit
					// line emits 15.
					float prefabEmission = Game.Inst.CurrentPencilPrefab.linePrefab.particleSystems[i].emission.rateOverTime.constant / prefabLineLength;
					emissionModule.rateOverTime = new ParticleSystem.MinMaxCurve(prefabEmission * len);
				}

				var shapeModule = particleSystems[i].shape;
				shapeModule.shapeType = ParticleSystemShapeType.Mesh;
				shapeModule.mesh = tmpMesh;

				if (!particleSystems[i].isPlaying)
					particleSystems[i].Play();
			}
		}
	}

	/// <summary>
	/// COM is calculated by taking the areas and putting them into segments, calculating the COM in those segments and then adding them all together and dividing by the number of counts.
	/// </summary>
	/// <param name="_verts"></param>
	private void CalculateCenterOfMassAndMass(PreallocList<Vector3> _verts)
	{
		centerOfMass = Vector2.zero;
		centerOfMassCount = 0;

		// With fewer than three vertices the loop does not run and the count stays 0.
		for (int i = 0; i <= _verts.Count - 3; i++)
		{
			// Each segment adds its midpoint floor(length × massCenterPrecision) + 1 times,
			// weighting the mean by length: a 0.5 segment at precision 10 counts 6 times.
			float sampleCount = Vector2.Distance(_verts[i], _verts[i + 1]) * DrawingManager.Inst.massCenterPrecision;
			for (int j = 0; j <= sampleCount; j++)
			{
				centerOfMass += Vector2.Lerp(_verts[i], _verts[i + 1], .5f);
				centerOfMassCount++;
			}
		}

		// One unit per segment, set afresh each update, so a reused or erased line doesn't add to
		// its earlier mass.
		if (DrawingManager.Inst.dynamicMass)
			if (_verts.Count > 2)
				rigidbody.mass = _verts.Count - 1;
	}

	/// <summary>
	/// A trigger entered within two frames of Finish by a rigidbody outside the Wall layer makes
	/// the line invalid: it leaves LineInstances, cancels the pending level start, refunds
	/// LeadUsed, stops simulating, returns to its recorded pose and fades from red to clear. When
	/// the fade ends, the saved colours and the collider are restored before the line goes back to
	/// the pool.
	/// </summary>
	void OnTriggerEnter2D(Collider2D collision)
	{
		CheckForAnchor(collision);

		if (collision.GetComponent<Rigidbody2D>() && collision.gameObject.layer != LayerMask.NameToLayer("Wall") && Time.frameCount - finishFrame <= 2)
		{
			DrawingManager.Inst.LineInstances.Remove(this);

			if (startLevelIe != null)
				StopCoroutine(startLevelIe);
			startLevelIe = null;

			// A set destroyIe means removal is already under way, so the lead is refunded once.
			if (destroyIe == null)
			{
				Game.Inst.ResetLead(LeadUsed);

				rigidbody.simulated = false;
				polygonCollider.enabled = false;

				transform.position = initPos;
				transform.rotation = initRot;

				// Saved because the fade overwrites the colours and the pooled object must get
				// them back.
				Color[] prevStartColor = new Color[lineRenderers.Length];
				Color[] prevEndColor = new Color[lineRenderers.Length];
				for (int i = 0; i < lineRenderers.Length; i++)
				{
					prevStartColor[i] = lineRenderers[i].startColor;
					prevEndColor[i] = lineRenderers[i].endColor;
				}

				Game.Inst.StartCoroutine(
				destroyIe = EdUtils.TimerLoop(invalidLineRemovalTime,
				(t) =>
				{
					for (int i = 0; i < lineRenderers.Length; i++)
					{
						if (lineRenderers[i])
						{
							lineRenderers[i].startColor = Color.Lerp(Color.red, Color.clear, t);
							lineRenderers[i].endColor = Color.Lerp(Color.red, Color.clear, t);
						}
					}
				},
				() =>
				{
					// Unity's null check on this covers the line being destroyed during the fade.
					if (!this)
						return;

					for (int i = 0; i < lineRenderers.Length; i++)
					{
						if (lineRenderers[i])
						{
							lineRenderers[i].startColor = prevStartColor[i];
							lineRenderers[i].endColor = prevEndColor[i];
						}
					}

					if (polygonCollider)
						polygonCollider.enabled = true;

					Pooling.Recycle(this);

					destroyIe = null;
				}));
			}
		}
	}

	private void OnTriggerStay2D(Collider2D collision)
	{
		CheckForAnchor(collision);
	}

	/// <summary>
	/// Only a dynamic line that touches a collider tagged Anchor within two frames of its last
	/// UpdateLine is anchored; later contacts are ignored here.
	/// </summary>
	private void CheckForAnchor(Collider2D collision)
	{
		if (Time.frameCount - lastUpdateFrame <= 2 && rigidbody.bodyType == RigidbodyType2D.Dynamic && collision.tag == "Anchor")
			AnchorLine();
	}

	/// <summary>
	/// Makes the body static and snaps it back to the pose from UpdateLine, undoing any motion
	/// since.
	/// </summary>
	private void AnchorLine()
	{
		rigidbody.bodyType = RigidbodyType2D.Static;
		transform.position = initPos;
		transform.rotation = initRot;
	}

	/// <summary>
	/// After recycling, the current segment runs CheckForRelease on each of its buttons.
	/// </summary>
	public override void OnRecycle()
	{
		base.OnRecycle();
		Game.Inst.CurrentLevelSegment.CheckForButtonReleases();
	}

	/// <summary>
	/// Draws the world centre of mass in green and each LineRenderer point, transformed to world
	/// space, in cyan.
	/// </summary>
	private void OnDrawGizmos()
	{
		Gizmos.color = Color.green;
		Gizmos.DrawSphere(rigidbody.worldCenterOfMass, 0.05f);

		Gizmos.color = Color.cyan;
		for (int i = 0; i < lineRenderers.Length; i++)
		{
			for (int j = 0; j < lineRenderers[i].positionCount; j++)
			{
				Gizmos.DrawSphere(transform.TransformPoint(lineRenderers[i].GetPosition(j)), 0.005f);
			}
		}
	}
}
