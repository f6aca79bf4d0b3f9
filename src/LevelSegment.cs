/*
 * Drives one level segment. In the editor, OnValidate gathers its ropes, undrawables, buttons,
 * resettables, rigidbodies with their starting poses, stencil renderers and hint lines. Init
 * freezes physics, hides hints, starts level audio not already playing, initialises resettables,
 * gives each stencil renderer its own value and queues onReset, returning the lead budget.
 * SetPhysicsEnabled and StartTimers run the level, and ResetRigidbodies restores the recorded
 * poses. Hint lines pulse in Update while a pooled pencil traces them on a repeating timer, placed
 * by GetHintPosition.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using DWTD4;

public class LevelSegment : MonoBehaviour {

    public DWTD4.Environment environment;
    public CharacterArt CharacterArt
    {
        get
        {
            // Indexed by the environment's integer value, so the enum order must match
            // characterArtAssignments.
            return Game.Inst.characterArtAssignments[(int)environment];
        }
    }

    public Color BgColor
    {
        get
        {
            return Game.Inst.characterArtAssignments[(int)environment].levelBgColor;
        }
    }

    public float FullLeadDistance
	{
		get
		{
			// Lead budget for the segment: the three-star amount times the game's multiplier, e.g.
			// 4 × 2.5 = 10.
			return leadFor3Stars * Game.Inst.leadMultiplierFor3Stars;
		}
	}

	public int CurrentStarsAwarded
	{
		get
		{
			// With leadFor3Stars 4 and a two-star multiplier of 1.5: lead 4 gives 3 stars, 5 gives
			// 2 (at most 6), 6.5 gives 1.
			if (Game.LeadUsed <= leadFor3Stars)
				return 3;
			else if (Game.LeadUsed <= leadFor3Stars * Game.Inst.leadMultiplierFor2Stars)
				return 2;
			else
				return 1;
		}
	}

    public bool staticLevel;

	public bool noDeathCountdown;

	[Header("Deaths")]
	public Rigidbody2D[] blockedCountdownOverrideRigidbodies = new Rigidbody2D[0];

	[Range(0f, 25.55f)]
	[Header("Stars")]
    public float leadFor3Stars;

	/// <summary>
	/// Infinity means no timed end; a finite value makes StartTimers start the segment transition
	/// after that many seconds.
	/// </summary>
	public float completionTime = float.PositiveInfinity;

	[Header("Events")]
    public SpawnSpec[] objectSpawns;

	public EventSpec[] events;

	[Serializable]
    public struct SpawnSpec
    {
        public float delay;
        public GameObject prefab;
        public Vector3 position;
    }

	[Serializable]
	public struct EventSpec
	{
		public float delay;
		public UnityEvent unityEvent;
	}

	[Serializable]
	public struct HintLineSpec
	{
		public Vector3[] lineVerts;
	}

	/// <summary>
	/// These arrays are refilled by OnValidate rather than set by hand.
	/// </summary>
	[Header("Auto-Filled Serializations")]
    public Rope[] ropes;

    public Undrawable[] undrawables;

	public PhysicsButton[] buttons;

	public ResettableObject[] resettableObjects;

	[Header("Level Audio")]
	public string audioAmbience;
	public string audioMusic;
	public string audioObstacleLoop;
	public string audioObstacleLoop2;

    public UnityEngine.LineRenderer[] hintLineRenderers;
    public Transform hintParent;

    [Header("Hints")]
    public bool showTutorialHint;

	public Vector3 playerSpawnPos;

	public Sprite screenshotSprite;

    /// <summary>
    /// Parallel arrays: index i of the positions and rotations is the starting pose of
    /// rigidbodies[i], recorded in OnValidate.
    /// </summary>
    public Rigidbody2D[] rigidbodies;
    public Vector3[] initRigidbodyPositions;
	public float[] initRigidbodyRotations;

	public List<SpriteRenderer> referenceOverrideRenderers;

	/// <summary>
	/// Hint colour; only its alpha changes, in Update.
	/// </summary>
	Color pulseColor = Color.black;
    public float hintLength;

    Pencil hintPencilInstance;

    public bool PhysicsEnabled { get; private set; }

    IEnumerator hintIe;

    public UnityEvent onReset;

    /// <summary>
    /// True when any listed rigidbody moves faster than the player's minMovementSpeed; false for an
    /// empty list.
    /// </summary>
    public bool BlockedCountdownOverrideRigidbodiesMoving
	{
		get
		{
			for(int i = 0; i < blockedCountdownOverrideRigidbodies.Length; i++)
			{
				if (blockedCountdownOverrideRigidbodies[i].velocity.magnitude > Game.PlayerInstance.minMovementSpeed)
					return true;
			}

			return false;
		}
	}

    public void OnValidate()
    {
        ropes = GetComponentsInChildren<Rope>();

        undrawables = GetComponentsInChildren<Undrawable>();

		buttons = GetComponentsInChildren<PhysicsButton>();

		// Includes inactive children, unlike the other lookups.
		resettableObjects = GetComponentsInChildren<ResettableObject>(true);

        rigidbodies = GetComponentsInChildren<Rigidbody2D>();

		initRigidbodyPositions = new Vector3[rigidbodies.Length];
        for (int i = 0; i < rigidbodies.Length; i++)
        {
            initRigidbodyPositions[i] = rigidbodies[i].position;
        }

		initRigidbodyRotations = new float[rigidbodies.Length];
		for (int i = 0; i < rigidbodies.Length; i++)
		{
			initRigidbodyRotations[i] = rigidbodies[i].rotation;
		}

		// Rigidbodies that have a SpriteRenderer come first, then objects with
		// StencilReferenceOverride; Init numbers them in this order.
		referenceOverrideRenderers = new List<SpriteRenderer>();
		for (int i = 0; i < rigidbodies.Length; i++)
		{
			var renderer = rigidbodies[i].GetComponent<SpriteRenderer>();
			if (renderer)
				referenceOverrideRenderers.Add(renderer);
		}

		foreach(var stencilObj in GetComponentsInChildren<StencilReferenceOverride>())
		{
			var renderer = stencilObj.GetComponent<SpriteRenderer>();
			if (renderer)
				referenceOverrideRenderers.Add(renderer);
		}

		// Creates the hint parent once, so hint lines always have a place under this segment.
		if (!hintParent)
        {
            hintParent = new GameObject("--Hints--").transform;
            hintParent.SetParent(transform);
        }

		hintLineRenderers = hintParent.GetComponentsInChildren<LineRenderer>();

		UpdateHintLength();
    }

	/// <summary>
	/// Sums segment lengths over all hint lines, skipping those with fewer than two points; the
	/// hint timer and GetHintPosition depend on this total.
	/// </summary>
	private void UpdateHintLength()
	{
		if (hintLineRenderers == null)
			return;

		hintLength = 0f;

		for (int i = 0; i < hintLineRenderers.Length; i++)
		{
			if (hintLineRenderers[i].positionCount > 1)
				for (int j = 1; j < hintLineRenderers[i].positionCount; j++)
				{
					hintLength += (hintLineRenderers[i].GetPosition(j - 1) - hintLineRenderers[i].GetPosition(j)).magnitude;
				}
		}
	}

	public float Init()
    {
        SetPhysicsEnabled(false);

        SetHintsEnabled(false);

		// Checking first keeps a track that is already playing from being started again.
		if (!AudioController.IsPlaying(audioAmbience))
        	AudioController.Play(audioAmbience);

		if (!AudioController.IsPlaying(audioMusic))
	        AudioController.Play(audioMusic);

		if (!AudioController.IsPlaying(audioObstacleLoop))
	        AudioController.Play(audioObstacleLoop);

		if (!AudioController.IsPlaying(audioObstacleLoop2))
	        AudioController.Play(audioObstacleLoop2);

		for (int i = 0; i < resettableObjects.Length; i++)
        {
			if (resettableObjects[i])
				resettableObjects[i].Init(this);
        }

		// Each renderer gets its own stencil value, starting at 2: the first gets 2, the next 3.
		for(int i = 0; i < referenceOverrideRenderers.Count; i++)
		{
			if (referenceOverrideRenderers[i])
				referenceOverrideRenderers[i].material.SetInt("_StencilVal", i + 2);
		}

		StartCoroutine(EdUtils.FixedUpdate(() =>
		{
			onReset?.Invoke();
		}));

		return FullLeadDistance;
	}

	void Update()
	{
		if (hintParent && hintParent.gameObject.activeSelf && hintLineRenderers != null)
		{
			// Alpha swings between 0.4 and 0.9: sin ranges over ±1, divided by 4 and offset by
			// 0.65.
			pulseColor.a = (Mathf.Sin(Time.time * Game.Inst.hintPulseSpeed) / 4f) + .65f;
			for (int i = 0; i < hintLineRenderers.Length; i++)
			{
				hintLineRenderers[i].startColor = pulseColor;
				hintLineRenderers[i].endColor = pulseColor;
			}
		}
	}

	public void SetPhysicsEnabled(bool _enable)
    {
		// Bodies on the trap door layer keep whatever body type they already have.
		int trapDoorLayer = LayerMask.NameToLayer("TrapDoor");
		foreach (Rigidbody2D rigidbody in rigidbodies)
		{
			if (rigidbody.gameObject.layer != trapDoorLayer)
				rigidbody.bodyType = _enable ? RigidbodyType2D.Dynamic : RigidbodyType2D.Static;
		}

		for (int i = 0; i < ropes.Length; i++)
		{
			ropes[i].Simulate = _enable;
		}

		PhysicsEnabled = _enable;
	}

    /// <summary>
    /// Relies on the pose arrays having one entry per rigidbody, as OnValidate builds them.
    /// </summary>
    public void ResetRigidbodies()
    {
        for (int i = 0; i < rigidbodies.Length; i++)
        {
            rigidbodies[i].position = initRigidbodyPositions[i];
			rigidbodies[i].rotation = initRigidbodyRotations[i];
		}
    }

    public void StartTimers()
    {
        for (int i = 0; i < objectSpawns.Length; i++)
        {
            // Copies the loop index so each delayed lambda captures its own value rather than the
            // shared loop variable.
            int index = i;
            StartCoroutine(EdUtils.Delay(objectSpawns[index].delay,
            () => { Pooling.Spawn(objectSpawns[index].prefab, transform, objectSpawns[index].position); }));
        }

		for (int i = 0; i < events.Length; i++)
		{
			int index = i;
			StartCoroutine(EdUtils.Delay(events[index].delay,
			() => { events[index].unityEvent.Invoke(); }));
		}

		if (!float.IsInfinity(completionTime))
		{
			// End Level
			StartCoroutine(EdUtils.Delay(completionTime, () =>
			{
				Game.Inst.SegmentTransition(true, false, false);
			}));
		}
	}

	public void FlashUndrawable()
	{
		for (int i = 0; i < undrawables.Length; i++)
		{
			undrawables[i].Flash();
		}
	}

    /// <summary>
    /// Stops any running hint cycle first so two never overlap, shows or hides the hint lines, and
    /// then either starts a new cycle (computing the length if it is still 0) or returns the hint
    /// pencil to the pool. Does nothing without a hintParent.
    /// </summary>
    public void SetHintsEnabled(bool _enable)
    {
        if (hintParent)
        {
            if (hintIe != null)
            {
                StopCoroutine(hintIe);
                hintIe = null;
            }

            hintParent.gameObject.SetActive(_enable);

            if (_enable)
            {
                if (hintLength == 0)
                    UpdateHintLength();

                StartHintCoroutine();
            }
            else if (hintPencilInstance)
            {
				Pooling.Recycle(hintPencilInstance);
				hintPencilInstance = null;
            }
        }
    }

	public bool HintEnabled { get { return hintParent.gameObject.activeSelf; } }

    /// <summary>
    /// One hint cycle: over hintLength / hintDrawSpeed seconds (length 6 at speed 2 takes 3
    /// seconds) a pencil, spawned on the first tick, follows the hint lines; at the end it fades
    /// out, is recycled, and after hintReplayDelay the cycle runs again while hints stay shown.
    /// </summary>
    void StartHintCoroutine()
    {
        if (!hintParent.gameObject.activeSelf)
            return;

        StartCoroutine(
        hintIe = EdUtils.TimerLoop(hintLength / Game.Inst.hintDrawSpeed,
            (t) =>
            {
                if (!hintPencilInstance)
                {
                    hintPencilInstance = Pooling.Spawn(Game.Inst.CurrentPencilPrefab.gameObject, null)
                        as Pencil;

                    hintPencilInstance.Enable(true);
                }

                hintPencilInstance.transform.position = GetHintPosition(t);
			},
            () =>
            {
                // Handed off to a local and cleared so the next cycle spawns a fresh pencil while
                // this one fades.
                Pencil outgoingPencil = hintPencilInstance;
                hintPencilInstance = null;

                outgoingPencil.FadeOut(() => {
	                Pooling.Recycle(outgoingPencil);

	                // Unity's null check on this stops the restart if the segment was destroyed
	                // during the fade.
	                if (this)
	                {
		                StartCoroutine(
			                hintIe = EdUtils.Delay(Game.Inst.hintReplayDelay,
				                StartHintCoroutine)
		                );
	                }
                });
            }));
    }

    /// <summary>
    /// Maps t from 0 to 1 to the point hintLength × t along the hint lines, walked in order as one
    /// path. Example: one line (0,0),(2,0),(2,2), hintLength 4 and t 0.75 leave 3, the first
    /// segment uses 2, and 1 along the second returns (2,1). Past the end it returns the last point
    /// of the last line; otherwise it logs an error and returns zero.
    /// </summary>
    public Vector3 GetHintPosition(float _t)
    {
        float remaining = hintLength * _t;

        for (int i = 0; i < hintLineRenderers.Length; i++)
        {
            if (hintLineRenderers[i].positionCount > 1)
                for (int j = 1; j < hintLineRenderers[i].positionCount; j++)
                {
                    Vector3 prevPos = hintLineRenderers[i].GetPosition(j - 1);
                    Vector3 pos = hintLineRenderers[i].GetPosition(j);
                    float distance = (prevPos - pos).magnitude;

                    if (remaining < distance)
                    {
						return Vector3.Lerp(prevPos, pos, remaining / distance);
                    }
                    remaining -= distance;
                }
        }

        if (hintLineRenderers.Length > 0 && EdUtils.Last(hintLineRenderers).positionCount > 1)
            return EdUtils.Last(hintLineRenderers).GetPosition(EdUtils.Last(hintLineRenderers).positionCount - 1);

        Debug.LogError("Hints not set up correctly for " + name + "!");
        return Vector3.zero;
    }

    public void CheckForButtonReleases()
    {
        for (int i = 0; i < buttons.Length; i++)
        {
			buttons[i].CheckForRelease();
        }
    }

    /// <summary>
    /// Stops the hint cycle and returns the pencil if it is still in use, so a disabled segment
    /// leaves no pencil behind.
    /// </summary>
    void OnDisable()
    {
        if (hintIe != null)
            StopCoroutine(hintIe);
        hintIe = null;

        if (hintPencilInstance && hintPencilInstance.InUse)
            Pooling.Recycle(hintPencilInstance);
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        // playerSpawnPos is an offset from the segment's position.
        Gizmos.DrawSphere(transform.position + playerSpawnPos, 0.5f);
    }
}
