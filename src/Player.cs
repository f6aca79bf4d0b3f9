/*
 * Controls the pooled player character. FixedUpdate steers the horizontal velocity toward speed in
 * the current direction and stops steering after steep contact lasts too long. Deaths come from
 * kill tags, hard landings or a stuck countdown. Kill ends the level and spawns blood decals into
 * a static list of per-death sets that outlives each instance. It then either leaves the outcome
 * to a death scene or recycles the player and starts a segment transition. Restart reuses the same
 * instance for each attempt, swapping art only when its name differs and trimming old blood sets.
 */
using System.Collections.Generic;
using UnityEngine;
using ZaldeVo.ExtensionMethods;
using DWTD4;
using DWTD4.Extensions;

public class Player : PooledObject
{
    public Transform artContainer;
    public Rigidbody2D rb;
    public Collider2D collider;
    public float speed;
    public float maxIncline;
    public float minSpeed;
    public float blockedDeathDelay;
    public float deathImpactSpeed;
    public float deathImpactImpulse;

    [Header("Blockage")]
    public float minMovementSpeed;
    public float maxBlockageTime;

    [Header("Death")]
    public GameObject deathPfx;
    public GameObject[] splatDecals;
    public float splatCastDistance;
    public float splatDecalDistance;
    public int numSplatCasts;
    public int maxSplatSets;
    public LayerMask splatCastLayers;
    public float deathDelay = .5f;
    public float tooSteepCooldown = .2f;
    public int hintPromptDeaths;

    public CharacterArt CurrentArt { get; private set; }
    private float directionMultiplier = 1;
    private float acceleration;
    private float initScaleX;
    /// <summary>
    /// GetContacts fills at most MaxContacts (30) entries; any contacts beyond that are ignored in
    /// the steepness check.
    /// </summary>
    private ContactPoint2D[] contacts = new ContactPoint2D[MaxContacts];
    private const int MaxContacts = 30;
    /// <summary>
    /// Time of the last physics step with no steep contact; it starts the tooSteepCooldown grace
    /// period.
    /// </summary>
    private float lastNonSteepStep = 0;
    /// <summary>
    /// Static, with one inner list per death, oldest first, so blood stays across player instances
    /// until cleared.
    /// </summary>
    private static List<List<BloodSplat>> splatSets = new List<List<BloodSplat>>();
    

    private void Start()
    {
        // Set whatever the first level is, as the pooled player is reused in the levels that follow.
        // The first physics step can reach full speed: acceleration times the fixed step equals speed.
        acceleration = speed / Time.fixedDeltaTime;
        initScaleX = transform.localScale.x;
        // A static level gets no starting velocity.
        if(Game.Inst.CurrentLevelSegment.staticLevel)
        {
            return;
        }
        rb.velocity = Vector2.right * speed;
    }

    #region Init
    internal void SetCharacterArt(LevelSegment currentLevel)
    {
        if (CurrentArt)
        {
            // An unchanged art name keeps the current art; otherwise the old art is returned to
            // the pool before the new art is spawned.
            if (CurrentArt.name == currentLevel.CharacterArt.name)
            {
                return;
            }
            else
            {
                Pooling.Recycle(CurrentArt);
            }
        }
        CurrentArt = Pooling.Spawn(currentLevel.CharacterArt.gameObject, artContainer, null, null, Vector3.one) as CharacterArt;
    }

    internal void Restart(LevelSegment currentLevelSegmentPrefab)
    {
        // Simulation is turned off, the velocity is zeroed and the direction is reset to forward,
        // so the attempt starts from rest.
        rb.simulated = false;

        SetCharacterArt(currentLevelSegmentPrefab);

        gameObject.SetActive(true);

        CurrentArt.Anim.Play("Idle", 0, 0);
        rb.velocity = Vector3.zero;
        directionMultiplier = 1;
        // A mirrored (negative) scale from SetDirection is restored to the original x scale.
        if (transform.localScale.x < 0)
        {
            transform.localScale = transform.localScale.SetX(initScaleX);
        }
        ClearExcessBlood();
    }

    internal void SetDirection(bool _movingForward)
    {
        directionMultiplier = _movingForward ? 1 : -1;
        // The velocity flips only when its sign disagrees; a velocity of exactly 0 counts as not
        // forward, and inverting 0 changes nothing.
        if ((rb.velocity.x > 0) != _movingForward)
        {
            rb.velocity = rb.velocity.InvertX();
        }
        // A negative multiplier mirrors the art so it faces backwards.
        transform.localScale = transform.localScale.SetX(initScaleX * directionMultiplier);
    }
    #endregion

    private void FixedUpdate()
    {
        // There is no steering before the level starts or on static levels.
        if (!Game.LevelStarted || (Game.Inst.CurrentLevelSegment && Game.Inst.CurrentLevelSegment.staticLevel))
        {
            return;
        }

        int numCont = collider.GetContacts(contacts);
        bool tooSteep = false;
        for (int i = 0; i < numCont; i++)
        {
            // A contact is steep when its normal points upward and is more than maxIncline degrees
            // from up: with maxIncline 45, a 60-degree slope counts. Normals with y <= 0 never
            // count.
            if (contacts[i].normal.y > 0 && Vector3.Angle(contacts[i].normal, Vector3.up) > maxIncline)
            {
                tooSteep = true;
            }
        }
        // Steep contact is tolerated for tooSteepCooldown seconds. With 0.2, and the last
        // non-steep step at 3.0, steering stops from about 3.2 on and only physics moves the body.
        if (!tooSteep)
        {
            lastNonSteepStep = Time.time;
        }
        else if (lastNonSteepStep + tooSteepCooldown < Time.time)
        {
            return;
        }
        
        Vector2 targetVelocity = rb.velocity;
        // Inside FixedUpdate, Time.deltaTime equals fixedDeltaTime, so maxDelta equals speed. With
        // speed 3, backward, and vx 2: xDiff is -5, clamped to -3, giving vx -1. Vertical velocity
        // is untouched.
        float xDiff = speed * directionMultiplier - targetVelocity.x;
        float maxDelta = acceleration * Time.deltaTime;
        targetVelocity.x += Mathf.Clamp(xDiff, -maxDelta, maxDelta);

        rb.velocity = targetVelocity;
    }

    public void StartBlockedCheck()
    {
        // The callbacks are the slow-movement condition, maxBlockageTime, the level no longer
        // being started, and StartBlockedCountdown.
        StartCoroutine(ZennoNix.WaitForConditionForDurationCancellable(
            () => rb.velocity.magnitude < minMovementSpeed && !Game.Inst.CurrentLevelSegment.BlockedCountdownOverrideRigidbodiesMoving,
            maxBlockageTime,
            () => !Game.LevelStarted,
            StartBlockedCountdown));
    }

    private void StartBlockedCountdown()
    {
        PNL_HUD.Inst.countdownText.enabled = true;
        // The 3-second loop ends either in Kill or in a fresh StartBlockedCheck; both endings hide
        // the countdown text.
        StartCoroutine(ZennoNix.TimerLoopCancellable(3f, () => rb.velocity.magnitude > minMovementSpeed || Game.Inst.CurrentLevelSegment.BlockedCountdownOverrideRigidbodiesMoving, (t) =>
        {
            // Counts down 3, 2, then 1 as t rises: at t = 0.5 it displays 2.
            PNL_HUD.Inst.countdownText.text = (3 - (int)(3f * t)).ToString();
        },
        () =>
        {
            Kill(null);
            PNL_HUD.Inst.countdownText.enabled = false;
        },
        () =>
        {
            StartBlockedCheck();
            PNL_HUD.Inst.countdownText.enabled = false;
        },
        true));
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if(collision.collider.tag == "Kill")
        {
            Kill(collision.gameObject);
        }
        if (collision.collider.tag == "Drawn" || collision.collider.tag == "FallingKill")
        {
            // Don't let the player's own platforms damage it if it's static. Allow it if it's transformed so could be a falling rock.
            if (collision.collider.tag != "FallingKill")
            {
                DrawnLine line = collision.collider.GetComponent<DrawnLine>();
                if (line && line.rigidbody.bodyType != RigidbodyType2D.Dynamic)
                {
                    return;
                }
            }

            for (int i = 0; i < collision.contacts.Length; i++)
            {
                // Both are needed on a single contact: a downward relative speed over
                // deathImpactSpeed (y is negated) and a normal impulse over deathImpactImpulse.
                if (-collision.contacts[i].relativeVelocity.y > deathImpactSpeed
                    && collision.contacts[i].normalImpulse > deathImpactImpulse)
                {
                    Kill(collision.gameObject);
                    return;
                }
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == "Kill")
        {
            Kill(collision.gameObject);
        }
    }

    public void Kill(GameObject _killer = null)
    {
        // LevelStarted is cleared below, so a second hit during the same death does nothing.
        if(!Game.LevelStarted)
        {
            return;
        }

        DrawingManager.Inst.FinishDrawing(false, true);

        // Turn off the hand icon so it doesn't need managing when hiding
        PNL_HUD.Inst.ClearEraserFtue();

        Game.LevelStarted = false;
        Game.levelDeaths++;
        // The hint notification is raised only when the segment isn't already showing its tutorial
        // hint.
        if(Game.Inst.CurrentLevelSegment && !Game.Inst.CurrentLevelSegment.showTutorialHint)
        {
            PNL_HUD.Inst.SetHintNotification(true);
        }
        
        SpawnBloodDecals(_killer);

        AnalyticsManager.LogDeath();
        AnalyticsManager.SendProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Fail, Game.Inst.OverallLevelIndex.ToString(), "", "", 0);

        DeathSceneObject deathScene = _killer?.GetComponent<DeathSceneObject>();
        // With a death scene, the player is neither recycled nor followed by a transition here;
        // the scene takes over.
        if(deathScene)
        {
            deathScene.TriggerDeathScene();
        }
        else
        {
            (Pooling.Spawn(deathPfx, null, transform.position, transform.rotation) as TimedDestroy).Destroy(3);

            AudioController.Play("UI_Goal_Fail");
            AudioController.Play("Player_Death");
            // The player is recycled and Game.PlayerInstance cleared at once, while the segment
            // transition waits deathDelay seconds on Game.Inst.
            Pooling.Recycle(this);
            Game.PlayerInstance = null;

            Game.Inst.StartCoroutine(EdUtils.Delay(deathDelay, () =>
            {
                Game.Inst.SegmentTransition(false, false, false);
            }));
        }
    }

    private void SpawnBloodDecals(GameObject _killer)
    {
        // Each death starts a new set, so ClearExcessBlood can drop whole deaths at a time.
        splatSets.Add(new List<BloodSplat>());
        Vector2 myPos = transform.position;

        // Spawn a decal on an object that kills us
        if (_killer)
        {
            PredefinedSplat predefSplat = _killer.GetComponent<PredefinedSplat>();
            if(predefSplat)
            {
                // A random local offset is scaled by the killer's lossyScale, rotated by its
                // rotation and added to its position: offset (1,0), scale 2 and a 90-degree turn
                // give (0,2) from the killer.
                Vector2 randomSplatPosn = _killer.transform.position + (_killer.transform.rotation * Vector3.Scale(predefSplat.splatPosns.GetRandom(), _killer.transform.lossyScale));
                SpawnBlood(_killer.transform, randomSplatPosn);
            }
        }

        // Spawn a set of blood drops on walls
        for (int i = 0; i < numSplatCasts; i++)
        {
            // Cast i aims at a random angle within the i-th of numSplatCasts equal slices around
            // the circle: with 8 casts, cast 2 lies between 90 and 135 degrees from up.
            RaycastHit2D hit = Physics2D.Raycast(myPos, Quaternion.Euler(new Vector3(0, 0, 360 * (Random.Range(i, i + 1f) / numSplatCasts))) * Vector2.up, splatCastDistance, splatCastLayers);
            if (hit.collider)
            {
                float castDistance = (hit.point - (Vector2)transform.position).magnitude;
                // The splat lands at a random distance between splatDecalDistance and the hit
                // distance along the ray, not at the hit point itself.
                Vector2 splatPosition = (Vector2)transform.position + (hit.point - (Vector2)transform.position).normalized * Random.Range(splatDecalDistance, castDistance);
                SpawnBlood(hit.collider.transform, splatPosition);
            }
        }
    }

    private void SpawnBlood(Transform _target, Vector2 position)
    {
        // Each decal joins the newest set, which SpawnBloodDecals created for this death.
        splatSets.Last().Add(Pooling.Spawn(splatDecals.GetRandom(), _target, position, Quaternion.Euler(0, 0, Random.Range(0f, 360f))) as BloodSplat);
        splatSets.Last().Last().Init(_target);
    }

    public void ClearExcessBlood()
    {
        // Keeps as many death sets as maxSplatSets, removing the oldest first.
        while (splatSets.Count > maxSplatSets)
        {
            // Every decal of the oldest set goes back to the pool before the set itself is
            // removed.
            for (int j = 0; j < splatSets[0].Count; j++)
            {
                Pooling.Recycle(splatSets[0][j]);
            }
            splatSets.RemoveAt(0);
        }
    }

    public static void ClearAllBlood()
    {
        // Unlike ClearExcessBlood, this is static and removes every set regardless of
        // maxSplatSets.
        while (splatSets.Count > 0)
        {
            for (int j = 0; j < splatSets[0].Count; j++)
            {
                Pooling.Recycle(splatSets[0][j]);
            }
            splatSets.RemoveAt(0);
        }
    }
}
