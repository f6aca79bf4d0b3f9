// The scene's prefabs (pencils, lines, the player, character art, effects, level segments) and its
// non-UI objects (audio, the Game object, cameras, DrawingManager). See Scene.cs.
using System.Collections.Generic;
using System.Reflection;
using DWTD4;
using UnityEngine;
using UnityEngine.Events;
using Environment = DWTD4.Environment;

public static partial class Scene
{
    // ======================================================================== prefabs

    /// <summary>One pencil for each way to get one: unlocked, free, coins, ads, money.</summary>
    static Pencil[] BuildPencils()
    {
        return new[]
        {
            PencilPrefab("Pencil_Grey", LocIDs.Grey_Pencil, Rarity.Common, p => p.initiallyUnlocked = true),
            PencilPrefab("Pencil_Blue", LocIDs.Blue_Pen, Rarity.Common, p => { p.free = true; p.coinCost = 100; }),
            PencilPrefab("Pencil_Orange", LocIDs.Orange_Pencil, Rarity.Rare, p => p.coinCost = 500),
            PencilPrefab("Pencil_Pink", LocIDs.Pink_Pen, Rarity.Rare, p => p.adCost = 3),
            PencilPrefab("Pencil_Sunset", LocIDs.Sunset, Rarity.Epic, p => { p.canIap = true; p.linePrefab = LinePrefab("Line_Sunset", true); }),
        };
    }

    static Pencil PencilPrefab(string name, LocIDs id, Rarity rarity, System.Action<Pencil> way)
    {
        Pencil pencil = PencilOn(New(name, prefabs));
        pencil.nameId = id;
        pencil.rarity = rarity;
        pencil.menuSprite = Art();
        way(pencil);
        return pencil;
    }

    /// <summary>A pencil (or eraser): its sprite swings between the angles while shown.</summary>
    static Pencil PencilOn(GameObject go)
    {
        Pencil pencil = go.AddComponent<Pencil>();
        Sprite(New("Sprite", go.transform, 0.3f, 0.3f), Color.white);
        pencil.animationAngleMin = -10;
        pencil.animationAngleMax = 10;
        pencil.animationLength = 1.2f;
        pencil.rotationCurve = Curve(0, 1, 0);
        pencil.fadeTime = 0.3f;
        pencil.gradient = new Gradient();
        return pencil;
    }

    /// <summary>A drawn line: renderer, collider outline and body; sparkles are a pencil's own line FX.</summary>
    static DrawnLine LinePrefab(string name, bool sparkles)
    {
        GameObject go = New(name, prefabs);
        go.tag = "Drawn";
        go.layer = LayerMask.NameToLayer("OnDraw");
        DrawnLine line = go.AddComponent<DrawnLine>();
        LineRenderer renderer = go.AddComponent<LineRenderer>();
        line.lineRenderers = new[] { renderer };
        line.polygonCollider = go.AddComponent<PolygonCollider2D>();
        line.rigidbody = Body(go, RigidbodyType2D.Kinematic);
        line.particleSystems = new ParticleSystem[0];
        if (sparkles)
        {
            // The prefab's own stroke: its emission rate is per this length.
            renderer.positionCount = 2;
            renderer.SetPosition(1, new Vector3(1, 0, 0));
            line.particleSystems = new[] { New("Sparkles", go.transform).AddComponent<ParticleSystem>() };
        }
        return line;
    }

    /// <summary>The player's look for each environment, in DWTD4.Environment order.</summary>
    static CharacterArt[] BuildCharacterArt()
    {
        PooledObject winAnim = Pooled<PooledObject>("WinAnim_Metro");
        Anim(winAnim.gameObject, "Win", "Win");
        var arts = new CharacterArt[EnvColors.Length];
        for (int i = 0; i < arts.Length; i++)
        {
            var environment = (Environment)i;
            CharacterArt art = Pooled<CharacterArt>("Art_" + environment);
            Sprite(art.gameObject, Color.white);
            // Footsteps are animation events of the walk, played through an AudioUITrigger.
            Animator anim = Anim(art.gameObject, "Idle", "Idle");
            anim.AddState("Walk", 0.8f, Event(0.2f, "FootstepSFX"), Event(0.6f, "FootstepSFX"));
            anim.AddState("Win", 1.5f);
            art.gameObject.AddComponent<AudioUITrigger>();
            art.sprite = Art();
            art.levelBgColor = EnvColors[i];
            art.eorBgColor = Dim(EnvColors[i], 0.8f);
            art.eorTitleColor = Dim(EnvColors[i], 0.6f);
            art.eorSprite = Art();
            art.eorJackpotColor = Dim(EnvColors[i], 0.9f);
            art.winAnim = i == 0 ? winAnim : null;
            art.winAudioId = "UI_EOR_Win_" + environment;
            arts[i] = art;
        }
        return arts;
    }

    static Player BuildPlayer()
    {
        Player player = Pooled<Player>("Player");
        GameObject go = player.gameObject;
        go.tag = "Player";
        player.rb = Body(go, RigidbodyType2D.Dynamic);
        player.collider = Box(go, 0.5f, 0.8f);
        player.artContainer = New("Art", go.transform).transform;
        player.speed = 2;
        player.maxIncline = 50;
        player.minSpeed = 0.5f;
        player.blockedDeathDelay = 1;
        player.deathImpactSpeed = 4;
        player.deathImpactImpulse = 2;
        player.minMovementSpeed = 0.1f;
        player.maxBlockageTime = 2;
        TimedDestroy death = Pooled<TimedDestroy>("DeathEffect");
        death.gameObject.AddComponent<ParticleSystem>();
        player.deathPfx = death.gameObject;
        BloodSplat blood = Pooled<BloodSplat>("BloodSplat");
        Sprite(blood.gameObject, Color.red);
        player.splatDecals = new[] { blood.gameObject };
        player.splatCastDistance = 2;
        player.splatDecalDistance = 0.3f;
        player.numSplatCasts = 6;
        player.maxSplatSets = 3;
        player.splatCastLayers = LayerMask.GetMask("Wall", "Drawing");
        player.hintPromptDeaths = 3;
        return player;
    }

    static SketchbookDefinition Book(string name, int starsRequired, params LevelSegment[] levels)
    {
        var book = ScriptableObject.CreateInstance<SketchbookDefinition>();
        book.name = name;
        book.starsRequired = starsRequired;
        book.sprite = Art();
        book.levelSegments = new List<LevelSegment>(levels);
        return book;
    }

    // ======================================================================== level segments

    static LevelSegment[] BuildLevels()
    {
        // 1: the basics -- goal, a Kill obstacle, an Anchor, an undrawable, the tutorial hint.
        LevelSegment basic = Segment("Level_Basic", Environment.Metro, 3);
        basic.showTutorialHint = true;
        Box(New("Spikes", basic.transform, 0.5f, -1.8f), 1, 0.4f, tag: "Kill").gameObject
            .AddComponent<PredefinedSplat>().splatPosns = new[] { new Vector3(0, 0.2f, 0) };
        Box(New("Anchor", basic.transform, -1.5f, 0), 0.3f, 0.3f, true, "Anchor");
        GameObject undrawable = New("Undrawable", basic.transform, 1.5f, 1);
        undrawable.AddComponent<Undrawable>().sprite = Sprite(undrawable, Color.white);

        // 2: a moving platform (stopped by lines), a physics button that opens a trap door.
        LevelSegment moving = Segment("Level_Moving", Environment.Outdoor, 3);
        MovingObject platform = Mover(New("MovingPlatform", moving.transform, -1, -1.5f), new Vector3(0, 1.5f, 0), 2, true);
        platform.interactionWithLine = MovingObject.InteractionWithLine.DontCross;
        platform.sfxLoop = "Obstacle_Platform_Lp";
        platform.sfxBump = "Obstacle_Platform_Bump";
        Sprite(platform.gameObject, new Color(0.5f, 0.5f, 0.5f));
        Box(platform.gameObject, 1.5f, 0.3f);
        GameObject buttonGo = New("PhysicsButton", moving.transform, 1, -1.9f);
        Box(buttonGo, 0.6f, 0.2f);
        PhysicsButton button = buttonGo.AddComponent<PhysicsButton>();
        button.buttonMovement = Mover(buttonGo, new Vector3(0, -0.1f, 0), 0.2f, false);
        button.onPush = new UnityEvent();
        button.onRelease = new UnityEvent();
        GameObject trapDoor = New("TrapDoor", moving.transform, 2.5f, -2);
        trapDoor.layer = LayerMask.NameToLayer("TrapDoor");
        Body(trapDoor, RigidbodyType2D.Static);
        Box(trapDoor, 1.2f, 0.2f);
        Sprite(trapDoor, Color.white);
        button.onPush.AddListener(trapDoor.AddComponent<TrapDoor>().Open);

        // 3: the grabber claw, a wind area, a fragile floor.
        LevelSegment grabber = Segment("Level_Grabber", Environment.Construction, 3);
        // The claw and the wind cast rays from inside themselves, so they sit on "Ignore Raycast".
        // The claw hangs above the player's spawn point (nothing walks the player under it).
        GameObject claw = New("Grabber", grabber.transform, -4.5f, 2);
        claw.layer = LayerMask.NameToLayer("Ignore Raycast");
        Box(claw, 0.8f, 0.8f, true);
        Grabber grab = claw.AddComponent<Grabber>();
        grab.raycastLayers = LayerMask.GetMask("Default", "Drawing");
        grab.downMovementTime = 0.6f;
        grab.downMovementCurve = Curve(0, 1);
        grab.upMovementTime = 0.8f;
        grab.upMovementCurve = Curve(0, 1);
        GameObject wind = New("WindArea", grabber.transform, -2, -0.5f);
        wind.layer = LayerMask.NameToLayer("Ignore Raycast");
        Box(wind, 2, 3, true);
        WindArea windArea = wind.AddComponent<WindArea>();
        windArea.affectedLayers = LayerMask.GetMask("Default", "Drawing");
        windArea.windForce = 30;
        GameObject fragile = New("FragileFloor", grabber.transform, 2, -1.9f);
        Box(fragile, 1.5f, 0.2f);
        FragileFloor floor = fragile.AddComponent<FragileFloor>();
        floor.spriteRenderer = Sprite(fragile, Color.white);
        floor.triggerSprite = Art();

        // 4: a bumper, a pulley of two ropes, a boulder with impact audio, a death-scene killer.
        LevelSegment bumper = Segment("Level_Bumper", Environment.Medieval, 3);
        Box(New("Bumper", bumper.transform, -1.5f, -1.9f), 0.8f, 0.3f).gameObject.AddComponent<Bumper>();
        GameObject pulley = New("Pulley", bumper.transform, 1, 2);
        Rope rope = pulley.AddComponent<Rope>();
        rope.startJoint = RopeEnd(New("PulleyWeightA", pulley.transform, -0.5f, -1.5f), new Vector2(-0.5f, 0));
        rope.endJoint = RopeEnd(New("PulleyWeightB", pulley.transform, 0.5f, -1.5f), new Vector2(0.5f, 0));
        rope.startMinDist = rope.endMinDist = 0.5f;
        rope.ropeWeight = 0.02f;
        GameObject boulder = New("Boulder", bumper.transform, -3, 1);
        Body(boulder, RigidbodyType2D.Dynamic, 5);
        Box(boulder, 0.8f, 0.8f);
        Sprite(boulder, Color.white);
        AudioCollisionTrigger impact = boulder.AddComponent<AudioCollisionTrigger>();
        Set(impact, "collisionTags", new[] { "Player", "Drawn" });
        Set(impact, "collisionLayers", (LayerMask)LayerMask.GetMask("Wall"));
        Set(impact, "minVelocity", 1f);
        Set(impact, "minImpulse", 1f);
        Set(impact, "audioToPlay", "SFX_Boulder_Impact");
        GameObject piranha = New("Piranha", bumper.transform, 3, -1.5f);
        Box(piranha, 0.6f, 0.6f, true, "Kill");
        DeathSceneObject deathScene = piranha.AddComponent<DeathSceneObject>();
        deathScene.deathCutscene = Pooled<DeathCutscene>("DeathCutscene_Piranha");
        deathScene.cutsceneLength = 1.5f;
        Anim(deathScene.deathCutscene.gameObject, "Play", "Play");

        // 5: the eraser tutorial.
        LevelSegment eraser = Segment("Level_Eraser", Environment.Space, 4);
        EraserFtue ftue = Box(New("EraserFtue", eraser.transform, -2, -1.5f), 1, 2, true).gameObject.AddComponent<EraserFtue>();
        ftue.hintOrigin = new Vector2(-1, 0);
        ftue.hintTarget = new Vector2(1, 0);
        Box(New("EraserFtueEnd", eraser.transform, 2, -1.5f), 1, 2, true).gameObject.AddComponent<EraserFtueEnd>();

        // 6: timed: a falling rock spawns, an event opens the gate, the level completes by itself.
        LevelSegment timed = Segment("Level_Timed", Environment.Winter, 3);
        MovingObject gate = Mover(New("Gate", timed.transform, 1, -1.5f), new Vector3(0, 2, 0), 1, false);
        Box(gate.gameObject, 0.3f, 1.5f);
        GameObject rock = New("FallingRock", prefabs);
        Body(rock, RigidbodyType2D.Dynamic);
        Box(rock, 0.5f, 0.5f, tag: "FallingKill");
        timed.objectSpawns = new[] { new LevelSegment.SpawnSpec { delay = 1, prefab = rock, position = new Vector3(0, 3, 0) } };
        timed.events = new[] { new LevelSegment.EventSpec { delay = 2, unityEvent = new UnityEvent() } };
        timed.events[0].unityEvent.AddListener(gate.Move);
        timed.completionTime = 6;

        var levels = new[] { basic, moving, grabber, bumper, eraser, timed };
        foreach (LevelSegment level in levels)
            Validate(level.gameObject);
        return levels;
    }

    /// <summary>A level with ground, a goal and a hint line; objects are added by the caller.</summary>
    static LevelSegment Segment(string name, Environment environment, float leadFor3Stars)
    {
        LevelSegment segment = New(name, prefabs).AddComponent<LevelSegment>();
        segment.environment = environment;
        segment.leadFor3Stars = leadFor3Stars;
        segment.playerSpawnPos = new Vector3(-4.5f, -1.6f, 0);
        segment.objectSpawns = new LevelSegment.SpawnSpec[0];
        segment.events = new LevelSegment.EventSpec[0];
        segment.onReset = new UnityEvent();
        segment.audioAmbience = "Amb_" + environment + "_Lp";
        segment.audioMusic = "Music_Level_Lp";
        segment.audioObstacleLoop = segment.audioObstacleLoop2 = "";
        segment.screenshotSprite = Art();
        GameObject ground = New("Ground", segment.transform, 0, -2.5f);
        ground.layer = LayerMask.NameToLayer("Wall");
        Box(ground, 12, 1);
        Sprite(ground, new Color(0.5f, 0.5f, 0.5f));
        Box(New("Goal", segment.transform, 4.5f, -1.5f), 1, 1.5f, true).gameObject.AddComponent<GoalArea>();
        segment.hintParent = New("--Hints--", segment.transform).transform;
        LineRenderer hint = New("HintLine", segment.hintParent).AddComponent<LineRenderer>();
        hint.positionCount = 3;
        hint.SetPositions(new[] { new Vector3(-2.5f, -1.5f, 0), new Vector3(0, -1, 0), new Vector3(2.5f, -1.5f, 0) });
        return segment;
    }

    static MovingObject Mover(GameObject go, Vector3 target, float travelTime, bool loop)
    {
        MovingObject mover = go.AddComponent<MovingObject>();
        mover.target = target;
        mover.travelTime = travelTime;
        mover.travelCurve = Curve(0, 1);
        mover.loop = loop;
        mover.startOnAwake = loop;
        mover.onCompleteMove = new UnityEvent();
        mover.onCompleteMoveBack = new UnityEvent();
        return mover;
    }

    static DistanceJoint2D RopeEnd(GameObject weight, Vector2 pulleyPoint)
    {
        Body(weight, RigidbodyType2D.Dynamic);
        Box(weight, 0.5f, 0.5f);
        DistanceJoint2D joint = weight.AddComponent<DistanceJoint2D>();
        joint.connectedAnchor = pulleyPoint;
        joint.distance = 1.5f;
        return joint;
    }

    /// <summary>
    /// Fills a segment's auto-filled fields as the editor does, by running every component's
    /// OnValidate. The editor sees a prefab as an active asset; here only the inactive "Prefabs"
    /// root keeps it asleep, so that root counts as active meanwhile (nothing wakes: no activation
    /// happens).
    /// </summary>
    static void Validate(GameObject prefab)
    {
        prefabs.gameObject.activeSelfField = true;
        foreach (MonoBehaviour behaviour in prefab.GetComponentsInChildren<MonoBehaviour>(true))
            behaviour.GetType().GetMethod("OnValidate", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(behaviour, null);
        prefabs.gameObject.activeSelfField = false;
    }

    // ======================================================================== scene objects

    static void BuildAudio()
    {
        AudioController audio = New("AudioController", null).AddComponent<AudioController>();
        audio.AudioCategories = new[]
        {
            Category("Music", "Music_Menu_Lp", "Music_Splash_Lp", "Music_Level_Lp"),
            Category("Ambience", "Amb_Metro_Lp", "Amb_Outdoor_Lp", "Amb_Construction_Lp", "Amb_Medieval_Lp", "Amb_Space_Lp", "Amb_Winter_Lp"),
            Category("UI", "UI_In", "UI_Out", "UI_Tick", "UI_Other", "UI_TapToPlay", "UI_Purchase", "UI_Purchase_Generic",
                "UI_Buy_Pencil", "UI_Buy_CoinBoost", "UI_Equip_Pencil", "UI_Coin_CountUp", "UI_Goal_Get", "UI_Goal_Fail",
                "UI_EOR_Cheering", "UI_EOR_Stars_Seq_01", "UI_EOR_Stars_Seq_02", "UI_EOR_Stars_Seq_03",
                "UI_Jackpot_StarMeterAnim", "UI_Jackpot_Available", "UI_EOR_Win_Metro", "UI_EOR_Win_Outdoor",
                "UI_EOR_Win_Construction", "UI_EOR_Win_Medieval", "UI_EOR_Win_Space", "UI_EOR_Win_Winter"),
            Category("SFX", "Anim_Splash", "Player_Death", "Player_Goal_Get", "Player_Move_Start", "Player_Footstep",
                "Line_Draw_Start", "Line_Draw_End", "Line_Erase_Start", "Line_Erase_End", "Train_ButtonPress",
                "Train_SpringButton", "Obstacle_Platform_Bump"),
            Category("Looped_SFX", "Line_Draw_Lp", "Line_Erase_Lp", "Obstacle_Platform_Lp", "Obstacle_Bee_Moving_Lp", "Space_Whoosh_Lp"),
            Category("SFX_BoulderAudio", "SFX_Boulder_Impact"),
        };
    }

    static AudioCategory Category(string name, params string[] items) => new AudioCategory { Name = name, items = items };

    static void BuildGame(Pencil[] pencils, CharacterArt[] arts, Player player, SketchbookDefinition[] books)
    {
        GameObject go = New("Game", null);
        Game game = go.AddComponent<Game>();
        game.sketchbookDefinitions = books;
        Set(game, "pencils", pencils);
        game.rarityColors = new[] { new Color(0.7f, 0.7f, 0.7f), new Color(0.3f, 0.5f, 1f), new Color(0.7f, 0.3f, 0.9f) };
        game.playerPrefab = player;
        game.levelTransitionTime = 0.6f;
        game.countdownTime = 3;
        game.characterArtAssignments = arts;
        game.backgroundColorAssignments = EnvColors;
        game.spriteStencilMaterial = new Material(new Shader());
        game.defaultRopeMaterial = new Material(new Shader());
        Store store = go.AddComponent<Store>(); // its [RequireComponent] adds the Purchaser first
        store.fppPencilCodes = new[] { LocIDs.Sunset };
        store.fppCoins = 1000;
        store.fppHints = 5;
        Settings settings = go.AddComponent<Settings>();
        settings.soundCategories = new[] { "SFX", "UI", "Looped_SFX", "SFX_BoulderAudio", "Ambience" };
        settings.musicCategories = new[] { "Music" };
        go.AddComponent<AdManager>();
        RemoteSync remote = go.AddComponent<RemoteSync>();
        Set(remote, "bannerEnabled", true);
        Set(remote, "interstitialInterval", 180f);
        Set(remote, "coinBoostDurationHrs", 1f);
        Set(remote, "coinBoostDurationMultiplier", 1f);
        go.AddComponent<App>().showFPS = true;
        go.AddComponent<PlayTimeTracker>();
    }

    static void BuildCameras()
    {
        GameObject camera = New("Main Camera", null);
        camera.tag = "MainCamera";
        camera.transform.localPosition = new Vector3(0, 0, -10);
        Camera cam = camera.AddComponent<Camera>();
        cam.orthographicSize = 3.2f;
        camera.AddComponent<MainCam>().cam = cam;

        GameObject share = New("ShareCamera", null, 0, 0);
        share.transform.localPosition = new Vector3(0, 0, -10);
        share.AddComponent<ShareScreenSet>().cam = share.AddComponent<Camera>();

        ViewportBars bars = New("ViewportBars", null).AddComponent<ViewportBars>();
        bars.barRenderers = new[] { Sprite(New("BarTop", bars.transform, 0, 4), Color.black), Sprite(New("BarBottom", bars.transform, 0, -4), Color.black) };
        bars.colorPerEnvironment = new Color[EnvColors.Length];
        for (int i = 0; i < EnvColors.Length; i++)
            bars.colorPerEnvironment[i] = Dim(EnvColors[i], 0.5f);
    }

    /// <summary>DrawingManager with its pointer, line and trail prefabs and the erasers; returns the eraser.</summary>
    static Pencil BuildDrawing()
    {
        GameObject go = New("DrawingManager", null);
        DrawingManager drawing = go.AddComponent<DrawingManager>();
        GameObject pointer = New("MousePointer", go.transform);
        pointer.layer = LayerMask.NameToLayer("OnDraw");
        Body(pointer, RigidbodyType2D.Dynamic).gravityScale = 0;
        Box(pointer, 1, 1, true);
        pointer.AddComponent<TargetJoint2D>();
        drawing.mousePointer = pointer;
        TrailRenderer trail = New("EraserTrail", prefabs).AddComponent<TrailRenderer>();
        trail.time = 0.3f;
        trail.gameObject.AddComponent<TimedDestroy>();
        drawing.eraserTrailPrefab = trail;
        drawing.defaultLinePrefab = LinePrefab("Line", false).gameObject;
        drawing.shader = new Shader();
        drawing.material = new PhysicsMaterial2D();
        drawing.massScale = 1;
        drawing.gravityScale = 1;
        drawing.massCenterPrecision = 10;
        drawing.eraseRadius = 0.25f;
        drawing.ballMassEraseRate = 1;
        drawing.eraserInstance = PencilOn(New("Eraser", go.transform));
        drawing.ftueEraserInstance = PencilOn(Off(New("FtueEraser", go.transform)));
        return drawing.eraserInstance;
    }
}
