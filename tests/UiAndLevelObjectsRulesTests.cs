/*
 * Drives the game through the Play harness and checks the text, positions, sounds, prefs and
 * analytics it produces. Most tests start a session with Play.Start or ToLevel and send tap, wait,
 * draw, contact and call commands through the returned runner. They read results back through
 * Commands.Find, Text and the lists recorded on GUILayout, Analytics and GameAnalytics. The
 * UiHookup tests instead put field components on fresh GameObjects and push values through the
 * static hookup keyed by data field. State such as PlayerPrefs, Time.timeScale and Host.FixedStep
 * is shared between tests, so the tests clear recorded lists or restore the step themselves.
 */
using System;
using System.Linq;
using DWTD4;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using static Play;

/// <summary>The rules and branches of the UI fields, level objects, sharing, analytics and effects.</summary>
public class UiAndLevelObjectsRulesTests
{
    /// <summary>
    /// Looks the object up by name on every call, so it follows an object that has moved since the
    /// last read.
    /// </summary>
    static Vector3 Pos(string name) => Commands.Find(name).transform.position;

    /// <summary>
    /// The listed component types are created with the object before T is added, so T can already
    /// find them on its own object; the new object is reached through the returned T.
    /// </summary>
    static T Add<T>(string name, params Type[] with) where T : Component
    {
        var go = new GameObject(name, with);
        return go.AddComponent<T>();
    }

    // ---------------------------------------------------------------- localisation

    [Fact]
    public void TestLocAlternatesATableLineAndAPassThroughText()
    {
        var c = Play.Start();
        c.Run("tap BtnTapToPlay");
        c.Run("tap BtnSettings");
        // LocTestGet shows a line looked up from the table and LocTestGetLater shows a text passed
        // through as given; the pair changes on each tap, so it is checked after the second tap
        // and again after the third.
        c.Run("tap BtnTestLoc");
        c.Run("tap BtnTestLoc");
        Assert.Equal(("Language", "Naughty, not localising your strings"), (Text("LocTestGet"), Text("LocTestGetLater")));
        c.Run("tap BtnTestLoc");
        Assert.Equal(("Yes", "This debug thinggg"), (Text("LocTestGet"), Text("LocTestGetLater")));
    }

    [Fact]
    public void TextFieldShowsTheLineSentKeepsItOnBlankAndFallsBackToTheIdName()
    {
        Play.Start();
        // Text and UILocLabelText come before TextField, and the label's textLabel is wired by
        // hand; Host.Step then runs a frame before any value is pushed.
        var field = Add<TextField>("Label", typeof(Text), typeof(UILocLabelText));
        field.GetComponent<UILocLabelText>().textLabel = field.GetComponent<Text>();
        Host.Step();
        // LocIDs.Free shows "Free"; BLANK leaves the previous text in place, and an id with no
        // line falls back to the enum's own ToString.
        UiHookup<TextField.DataField, UILocLabelText, LocIDs>.UpdateUiElement(TextField.DataField.TotalStars, LocIDs.Free);
        Assert.Equal("Free", field.GetComponent<Text>().text);
        UiHookup<TextField.DataField, UILocLabelText, LocIDs>.UpdateUiElement(TextField.DataField.TotalStars, LocIDs.BLANK);
        Assert.Equal("Free", field.GetComponent<Text>().text);
        UiHookup<TextField.DataField, UILocLabelText, LocIDs>.UpdateUiElement(TextField.DataField.TotalStars, (LocIDs)62);
        Assert.Equal(((LocIDs)62).ToString(), field.GetComponent<Text>().text);
    }

    // ---------------------------------------------------------------- UI data fields

    [Theory]
    [InlineData(1500000, "1.50M")]
    [InlineData(25000, "25.00k")]
    [InlineData(9999, "9,999")]
    public void CoinCounterAbbreviatesLargeValues(int coins, string shown)
    {
        var c = Play.Start();
        c.Run("tap BtnTapToPlay");
        // The counter is read straight after the assignment, with no wait. Worked cases: 1,500,000
        // shows as 1.50 with M, 25,000 as 25.00 with k, and 9,999 is shown in full with a group
        // separator.
        Game.TotalCoins = coins;
        Assert.Equal(shown, Text("Currency/Coins"));
    }

    /// <summary>
    /// With hours the format is h:mm:ss (1:05:03), with zero hours it is mm:ss (04:07), and under a
    /// minute it is the bare seconds (9).
    /// </summary>
    [Theory]
    [InlineData(1, 5, 3, "1:05:03")]
    [InlineData(0, 4, 7, "04:07")]
    [InlineData(0, 0, 9, "9")]
    public void TimerShowsHoursMinutesOrSeconds(int h, int m, int s, string shown)
    {
        var c = Play.Start();
        c.Run("tap BtnTapToPlay");
        UiHookup<TimeField.DataField, Text, TimeSpan>.UpdateUiElement(TimeField.DataField.FppTimer, new TimeSpan(h, m, s));
        Assert.Equal(shown, Text("FppTimer"));
    }

    [Fact]
    public void AnimationFieldTriggersItsAnimatorAndRegistersAgainAfterReEnable()
    {
        Play.Start();
        // The value is pushed before any GestureTap field exists; the field registered later still
        // receives "Tap" as its first trigger, so the hookup replays the last value to new fields.
        UiHookup<AnimationField.DataField, Animator, string>.UpdateUiElement(AnimationField.DataField.GestureTap, "Tap");
        var field = Add<AnimationField>("Gesture", typeof(Animator));
        field.type = AnimationField.DataField.GestureTap;
        var anim = field.GetComponent<Animator>();
        // The type is set after the component is added, so disabling and enabling the object makes
        // it register under GestureTap; the single "Hold" shows it is listed only once.
        field.gameObject.SetActive(false);
        field.gameObject.SetActive(true);
        UiHookup<AnimationField.DataField, Animator, string>.UpdateUiElement(AnimationField.DataField.GestureTap, "Hold");
        Assert.Equal("Tap", anim.Triggers[0]);
        Assert.Single(anim.Triggers, "Hold");
        // After the object is destroyed and a frame has run, no element may remain registered for
        // GestureTap.
        UnityEngine.Object.Destroy(field.gameObject);
        Host.Step();
        Assert.Empty(UiHookup<AnimationField.DataField, Animator, string>.GetUiElement(AnimationField.DataField.GestureTap));
    }

    [Fact]
    public void ColourAndGenericFieldsApplyTheirValuesAndHide()
    {
        Play.Start();
        // There are three ways of finding the graphic: the field's own Image, a fieldGraphic set
        // while the object is inactive, and an Outline chosen by fieldType. The objects are
        // toggled inactive then active so that each field reads these settings when it is enabled.
        var colour = Add<ColourField>("Tint", typeof(Image));
        var manual = new GameObject("Manual");
        manual.SetActive(false);
        var target = new GameObject("Target", typeof(Image)).GetComponent<Image>();
        manual.AddComponent<ColourField>().fieldGraphic = target;
        manual.SetActive(true);
        var outlined = new GameObject("Outlined", typeof(Outline));
        outlined.SetActive(false);
        outlined.AddComponent<ColourField>().fieldType = ColourField.FieldType.TextOutline;
        outlined.SetActive(true);
        UiHookup<ColourField.DataField, Graphic, Color?>.UpdateUiElement(ColourField.DataField.Popup, Color.blue);
        Host.Step();
        Assert.Equal((Color.blue, Color.blue, Color.blue), (colour.GetComponent<Image>().color, target.color, outlined.GetComponent<Outline>().effectColor));
        // Hiding deactivates the objects that own the graphics, and this includes the separate
        // Target object.
        UiHookup<ColourField.DataField, Graphic, Color?>.HideUiElement(ColourField.DataField.Popup);
        Assert.False(colour.gameObject.activeSelf || target.gameObject.activeSelf || outlined.activeSelf);

        var a = new GameObject("A");
        var b = new GameObject("B");
        var generic = new GameObject("Pfx");
        generic.SetActive(false);
        // The pushed action runs once on each listed object, so A and B each get one "!", and
        // hiding deactivates both.
        generic.AddComponent<GenericField>().gameObjects = new[] { a, b };
        generic.SetActive(true);
        UiHookup<GenericField.DataField, GameObject[], Action<GameObject>>.UpdateUiElement(GenericField.DataField.FreeCoinsButtonPfx, g => g.name += "!");
        Assert.Equal(("A!", "B!"), (a.name, b.name));
        UiHookup<GenericField.DataField, GameObject[], Action<GameObject>>.HideUiElement(GenericField.DataField.FreeCoinsButtonPfx);
        Assert.False(a.activeSelf || b.activeSelf);
    }

    // ---------------------------------------------------------------- level objects

    [Fact]
    public void MovingPlatformLoopsFromItsStart()
    {
        var c = ToLevel(1);
        float y = Pos("MovingPlatform").y;
        c.Run("wait 0.5");
        // After 0.5 s the platform is already lower than where it loaded, so a pass has ended and
        // it has gone back to its bottom start; two seconds later it is back at that same height.
        Assert.True(Pos("MovingPlatform").y < y, "wrapped to the bottom after a full pass");
        float low = Pos("MovingPlatform").y;
        c.Run("wait 2");
        Assert.InRange(Pos("MovingPlatform").y, low - 0.05f, low + 0.05f);
        var platform = Commands.Find("MovingPlatform");
        platform.SetActive(false); // a pass ends while it is inactive
        c.Run("wait 2");
        platform.SetActive(true);
        c.Run("wait 1");
        // The expected rise counts all three seconds since the low point, including the two it
        // spent inactive.
        Assert.InRange(platform.transform.position.y, low + 0.7f, low + 0.8f); // moved on all along
        Assert.Empty(Play.Errors);
    }

    [Fact]
    public void MovingPlatformStopsAtADrawnLineInItsPath()
    {
        var c = ToLevel(1);
        c.Run("wait 0.5");
        // This segment at y −0.5 crosses the platform's path; after the bump its height stays the
        // same to three decimals, the bump sound plays and the loop sound has stopped.
        c.Run("draw -1.8,-0.5 -0.2,-0.5");
        c.Run("wait 1");
        float y = Pos("MovingPlatform").y;
        c.Run("wait 2");
        Assert.Equal(y, Pos("MovingPlatform").y, 3);
        Assert.True(y < -0.6f, "held below the line");
        Assert.True(AudioController.IsPlaying("Obstacle_Platform_Bump"));
        Assert.False(AudioController.IsPlaying("Obstacle_Platform_Lp"));
    }

    [Fact]
    public void GateOpenedByTheTimedEventMovesBack()
    {
        var c = ToLevel(5);
        // The loop sound is set before the line is drawn so that the gate has a sound to start and
        // stop.
        Play.Find<MovingObject>("Gate").sfxLoop = "Obstacle_Gate_Lp";
        c.Run(Line);
        c.Run("wait 2.5");
        Assert.True(AudioController.IsPlaying("Obstacle_Gate_Lp"));
        c.Run("wait 0.7");
        // By 3.2 s the gate rests at 0.5. MoveBack takes it back to −1.5 within 1.1 s, and a
        // MoveBack sent 0.25 s into a Move also ends at −1.5.
        Assert.Equal(0.5f, Pos("Gate").y, 2);
        Assert.False(AudioController.IsPlaying("Obstacle_Gate_Lp")); // stopped with the gate
        c.Run("call Gate MoveBack");
        c.Run("wait 1.1");
        Assert.Equal(-1.5f, Pos("Gate").y, 2);
        c.Run("call Gate Move");
        c.Run("wait 0.25");
        c.Run("call Gate MoveBack"); // turns back on the way
        c.Run("wait 1.1");
        Assert.Equal(-1.5f, Pos("Gate").y, 2);
    }

    [Theory]
    [InlineData(false, -1.9f)]
    [InlineData(true, -2f)]
    public void PhysicsButtonReleasesWhenNothingTaggedStillPressesIt(bool lineStays, float buttonY)
    {
        var c = ToLevel(1);
        c.Run("draw 1.5,-1.5 2,-1.5");
        // The player and the line together hold the button down at −2. It only rises when no
        // tagged contact is left: with the line gone it returns to −1.9, and with the line still
        // on it, it stays at −2.
        c.Run("contact Player PhysicsButton enter");
        c.Run("contact Line PhysicsButton enter");
        c.Run("wait 1");
        Assert.Equal(-2f, Pos("PhysicsButton").y, 2);
        if (!lineStays) c.Run("contact Line PhysicsButton exit");
        c.Run("contact Player PhysicsButton exit");
        c.Run("wait 1");
        Assert.Equal(buttonY, Pos("PhysicsButton").y, 2);
    }

    [Fact]
    public void FragileFloorCracksThenBreaksOnALaterContact()
    {
        var c = ToLevel(2);
        var floor = Play.Find<FragileFloor>("FragileFloor");
        c.Run("contact Player FragileFloor enter");
        // The first contact swaps the sprite for triggerSprite. A leave and re-enter straight away
        // keeps the floor, but a contact 0.2 s after leaving deactivates it.
        Assert.Same(floor.triggerSprite, floor.spriteRenderer.sprite);
        c.Run("contact Player FragileFloor exit");
        c.Run("contact Player FragileFloor enter");
        Assert.True(floor.gameObject.activeSelf, "a second contact within 0.1 s is the same landing");
        c.Run("contact Player FragileFloor exit");
        c.Run("wait 0.2");
        c.Run("contact Player FragileFloor enter");
        Assert.False(floor.gameObject.activeSelf);
    }

    [Fact]
    public void GrabberDropsOntoThePlayerBelowKillsItAndRisesBack()
    {
        var c = ToLevel(2);
        c.Run("draw -3.5,-1.9 -3,-1.9");
        for (int i = 0; i < 40 && Pos("Grabber").y >= -1f; i++) c.Run("wait 0.05"); // it hangs above the spawn point
        // The loop polls every 0.05 s for at most 2 s and stops once the grabber is below −1; it
        // must then be no lower than −1.3.
        Assert.InRange(Pos("Grabber").y, -1.3f, -1f);
        c.Run("contact Grabber Player enter");
        // The kill is counted in the Deaths pref. The second loop waits until the grabber is back
        // at its top height of 2.
        Assert.Equal(1, PlayerPrefs.GetInt("Deaths"));
        for (int i = 0; i < 40 && Pos("Grabber").y < 1.99f; i++) c.Run("wait 0.05");
        Assert.Equal(2f, Pos("Grabber").y, 2);
    }

    [Theory]
    [InlineData(0, true)]
    [InlineData(10, false)]
    public void WindPushesBodiesOnItsLayersAlongItsRight(int layer, bool pushed)
    {
        var c = ToLevel(2);
        var body = Add<Rigidbody2D>("Crate", typeof(BoxCollider2D));
        // Layer 0 is one of the wind's layers and layer 10 is not. A pushed body gains x velocity
        // only, with y staying exactly 0, and after the exit its x velocity stays the same for a
        // second.
        body.gameObject.layer = layer;
        body.transform.position = new Vector3(-2, -0.5f, 0);
        c.Run("contact Crate WindArea enter");
        c.Run("wait 1");
        Assert.Equal(pushed, body.velocity.x > 0.05f);
        Assert.Equal(0, body.velocity.y);
        float vx = body.velocity.x;
        c.Run("contact Crate WindArea exit");
        c.Run("wait 1");
        Assert.Equal(vx, body.velocity.x);
    }

    [Theory]
    [InlineData(2, 1)]
    [InlineData(-2, -1)]
    public void BumperBouncesThePlayerAndTurnsItTheWayItGoes(float vx, float facing)
    {
        var c = ToLevel(3);
        // With a velocity of (vx, −3) the player leaves at (1.5·vx, 4.5): x is scaled by 1.5 and y
        // is reversed with the same factor. For vx 2 this gives (3, 4.5), and the sign of
        // localScale.x follows vx.
        c.Run($"contact Bumper Player enter {vx} -3 1");
        var player = Play.Find<Player>("Player");
        Assert.Equal(new Vector2(vx * 1.5f, 4.5f), player.rb.velocity);
        Assert.Equal(facing, MathF.Sign(player.transform.localScale.x));
        Assert.True(AudioController.IsPlaying("Train_SpringButton"));
    }

    [Fact]
    public void SlackRopeSagsBetweenItsEnds()
    {
        var c = ToLevel(3);
        var rope = Commands.Find("PulleyWeightA").GetComponent<LineRenderer>();
        // Point 4 of the ten rope points lies 4/9 of the way from 0.5 to 2, which gives about
        // 1.167 while the rope is taut.
        Assert.Equal(0.5f + 1.5f * 4 / 9, rope.GetPosition(4).y, 3);
        Commands.Find("PulleyWeightA").transform.position += Vector3.up * 0.5f;
        c.Run("wait 0.5");
        // Raising the weight by 0.5 moves the ends to 1 and 2; the straight midpoint would be 1 +
        // 4/9 ≈ 1.44, so a value under 1.35 means the slack rope sags.
        Assert.Equal((1f, 2f), (rope.GetPosition(0).y, rope.GetPosition(9).y));
        Assert.True(rope.GetPosition(4).y < 1.35f, "the middle hangs below the straight line (1.44)");
    }

    [Fact]
    public void PulleyRopesKeepTheirLengthsWhileNothingPulls()
    {
        var c = ToLevel(3);
        c.Run(Line);
        Commands.Find("PulleyWeightA").transform.position += Vector3.up; // its rope hangs slack
        c.Run("wait 1");
        var rope = Play.Find<Rope>("Pulley");
        // The rope is still simulated and both joints keep their 1.5 distance after one weight is
        // lifted.
        Assert.True(rope.Simulate);
        Assert.Equal((1.5f, 1.5f), (rope.startJoint.distance, rope.endJoint.distance));
    }

    [Theory]
    [InlineData("Player", 2, 0, true)]
    [InlineData("Player", 0.5f, 2, true)]
    [InlineData("Player", 0.5f, 0.5f, false)]
    [InlineData("Ground", 2, 0, true)]
    [InlineData("PulleyWeightA", 2, 2, false)]
    public void BoulderSoundsOnHardHitsOfListedTagsOrLayers(string other, float speed, float impulse, bool plays)
    {
        var c = ToLevel(3);
        // For the player, a speed of 2 or an impulse of 2 plays the sound, but 0.5 for both does
        // not; Ground plays at a speed of 2, and PulleyWeightA is silent even at 2 and 2.
        c.Run($"contact Boulder {other} enter {speed} 0 {impulse}");
        Assert.Equal(plays, AudioController.IsPlaying("SFX_Boulder_Impact"));
    }

    [Fact]
    public void EraserTutorialPausesUntilEraseModeThenShowsTheHandUntilItsEnd()
    {
        var c = ToLevel(4);
        // Level index 4 is shown to the player as Level 5.
        Assert.Contains("LevelText: Level 5", Commands.Screen());
        c.Run(Line);
        c.Run("wait 1");
        c.Run("contact Player EraserFtue enter");
        c.Run("wait 0.5");
        // At the trigger the time scale drops to 0 and the hand stays hidden; erase mode brings
        // the time scale back to 1 and shows the hand, and EraserFtueEnd hides it again.
        Assert.Equal(0, Time.timeScale);
        Assert.False(Commands.Find("FtueEraser").activeSelf);
        c.Run("tap BtnErase");
        c.Run("wait 0.5");
        Assert.Equal(1, Time.timeScale);
        Assert.True(Commands.Find("FtueEraser").activeSelf);
        c.Run("contact Player EraserFtueEnd enter");
        Assert.False(Commands.Find("FtueEraser").activeSelf);
        Assert.Empty(Play.Errors);
    }

    [Fact]
    public void TimedLevelSpawnsItsRockRunsItsEventAndCompletesItself()
    {
        var c = ToLevel(5);
        c.Run(Line);
        c.Run("wait 0.9");
        // No active rock exists at 0.9 s, but by 1.1 s it is at (0, 3, 0). The gate is still
        // closed at that point and is lifted within the next second, and about 7.1 s in the level
        // reports itself complete as Level 6.
        Assert.DoesNotContain(GameObject.all, g => g.name == "FallingRock" && g.activeInHierarchy);
        c.Run("wait 0.2");
        Assert.Equal(new Vector3(0, 3, 0), Pos("FallingRock"));
        Assert.Equal(-1.5f, Pos("Gate").y);
        c.Run("wait 1");
        Assert.True(Pos("Gate").y > -1.5f, "the event opens the gate");
        c.Run("wait 5");
        Assert.Contains("LevelCompleteText: Level 6 Completed!", Commands.Screen());
    }

    // ---------------------------------------------------------------- FPS and log overlay

    [Theory]
    [InlineData(5, "5.00 FPS", true)]
    [InlineData(29, "29.00 FPS", false)]
    public void FpsIsAveragedPerIntervalAndColouredByThreshold(int fps, string shown, bool red)
    {
        var c = Play.Start();
        float step = Host.FixedStep;
        try
        {
            // A fixed step of 1/fps makes every simulated frame exactly that long, so the average
            // over 2 s is exactly fps: 5 is drawn in red and 29 in yellow. The finally block
            // restores the shared step for later tests.
            Host.FixedStep = 1f / fps;
            c.Run("wait 2");
        }
        finally { Host.FixedStep = step; }
        Assert.Equal((shown, red ? Color.red : Color.yellow), GUILayout.Drawn[0]);
    }

    static void Throw(int depth)
    {
        // With a depth of 5 there are six Throw frames on the stack, more than the three lines the
        // log keeps.
        if (depth > 0) Throw(depth - 1);
        else throw new InvalidOperationException("boom");
    }

    [Fact]
    public void LogKeepsTheNewestEntriesAndThreeStackLinesForExceptions()
    {
        Play.Start();
        for (int i = 0; i < 30; i++) Debug.Log("line " + i);
        try { Throw(5); }
        catch (Exception e) { Debug.LogException(e); }
        Host.Step();
        var drawn = GUILayout.Drawn.Select(d => d.text).ToList();
        Assert.DoesNotContain("Log: line 0", drawn);
        Assert.Equal("Log: line 29", drawn[drawn.Count - 2]);
        string[] exception = drawn.Last().Split('\n');
        Assert.Equal("Exception: InvalidOperationException: boom", exception[0]);
        Assert.Equal(4, exception.Length);
        Assert.All(exception.Skip(1), l => Assert.Contains("Throw", l));
    }

    // ---------------------------------------------------------------- analytics and play time

    [Fact]
    public void FirstInteractionIsSentOnlyOnce()
    {
        // The pref is seeded before start to mark the event as sent, and Sent is cleared after
        // start, so only what the tap produces is checked.
        var c = Play.Start(() => PlayerPrefs.SetInt("FirstInteractionSent", 1));
        GameAnalyticsSDK.GameAnalytics.Sent.Clear();
        c.Run("tap BtnTapToPlay");
        Assert.DoesNotContain("NewDesignEvent FirstInteraction", GameAnalyticsSDK.GameAnalytics.Sent);
    }

    [Fact]
    public void HintsAndPurchasesAreCountedInPlayerPrefs()
    {
        // The seeded prefs are 4 hints used, 1 available and 2 purchases made. The hint raises the
        // used count to 5 and sends exactly one event, and the completed small-pack purchase
        // raises the purchase count to 3.
        var c = ToLevel(1, () => { PlayerPrefs.SetInt("HintsUsed", 4); PlayerPrefs.SetInt("HintsAvailable", 1); PlayerPrefs.SetInt("PurchasesMade", 2); });
        Analytics.Sent.Clear();
        c.Run("tap BtnHint");
        Assert.Equal(5, PlayerPrefs.GetInt("HintsUsed"));
        Assert.StartsWith("hint_used total=5 ", Assert.Single(Analytics.Sent));
        c.Run("tap BtnRestart");
        c.Run("tap BtnStore");
        c.Run("tap BtnBuyCoinPack1");
        // The tap only starts the purchase; the count and the event follow once the purchase
        // completes.
        UnityPurchasing.CompletePurchaseForTest(Store.SmallCoinPackCode);
        Assert.Equal(3, PlayerPrefs.GetInt("PurchasesMade"));
        Assert.Contains(Analytics.Sent, e => e.StartsWith($"purchase product={Store.SmallCoinPackCode} purchases_made=3 "));
    }

    [Fact]
    public void PlayTimeIsKeptAcrossFocusChanges()
    {
        // Starting from a stored 100 s, after a lose, regain and lose of focus, the stored and
        // in-memory totals both stay between 100 and 101.
        Play.Start(() => PlayerPrefs.SetString("StoredGlobalPlayTime", "100"));
        Host.SetFocus(false);
        Host.SetFocus(true);
        Host.SetFocus(false);
        Assert.InRange(double.Parse(PlayerPrefs.GetString("StoredGlobalPlayTime")), 100, 101);
        Assert.InRange(PlayTimeTracker.GlobalPlayTime.TotalSeconds, 100, 101);
    }

    // ---------------------------------------------------------------- effects and camera

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void ParticleEffectRemovesItselfWhenDone(bool onlyDeactivate)
    {
        var c = Play.Start();
        var effect = Add<CFX_AutoDestructShuriken>("Sparks", typeof(ParticleSystem));
        effect.OnlyDeactivate = onlyDeactivate;
        // The effect is still active at 0.9 s and finished by 1.6 s. With OnlyDeactivate the
        // component survives on an inactive object; otherwise it is destroyed, which Unity's bool
        // conversion reports as false.
        c.Run("wait 0.9");
        Assert.True(effect.gameObject.activeSelf);
        c.Run("wait 0.7");
        Assert.Equal(onlyDeactivate, (bool)effect);
        Assert.False(effect && effect.gameObject.activeSelf);
    }

    [Fact]
    public void SmoothCameraCentresItsTargetAtTheFixedHeight()
    {
        var c = Play.Start();
        // The camera keeps z at −10, follows the target to x 3, and holds y at fixedY 1 instead of
        // the target's 5.
        var follow = Commands.Find("Main Camera").AddComponent<SmoothCamera>();
        follow.target = new GameObject("Target").transform;
        follow.target.position = new Vector3(3, 5, 0);
        follow.fixedY = 1;
        c.Run("wait 2");
        Vector3 camera = Pos("Main Camera");
        Assert.Equal((3f, 1f, -10f), (MathF.Round(camera.x, 2), MathF.Round(camera.y, 2), camera.z));
    }

    [Theory]
    [InlineData(true, false, -5)]
    [InlineData(false, true, 5)]
    [InlineData(true, true, -5)]
    [InlineData(false, false, 0)]
    public void PlayerMovementRunsWithTheKeysAndKeepsFalling(bool left, bool right, float vx)
    {
        var c = Play.Start();
        var body = Add<Rigidbody2D>("Walker");
        body.gameObject.AddComponent<PlayerMovement>();
        body.velocity = new Vector2(1, -2);
        // A gives an x velocity of −5 and D gives 5; with both keys held A wins, with neither x is
        // 0, and y keeps its −2 in every case.
        Input.SetKey(KeyCode.A, left);
        Input.SetKey(KeyCode.D, right);
        c.Run("wait 0.1");
        Assert.Equal(new Vector2(vx, -2), body.velocity);
    }

    [Fact]
    public void DemoEffectsRotateTranslateAndOrbit()
    {
        var c = Play.Start();
        var spin = Add<CFX_AutoRotate>("Spin");
        spin.rotation = new Vector3(0, 0, 90);
        var move = Add<CFX_Demo_Translate>("Move");
        move.rotation = Vector3.zero;
        move.axis = Vector3.right;
        move.speed = 2;
        var orbit = Add<CFX_Demo_RotateCamera>("Orbit");
        orbit.transform.position = new Vector3(1, 0, 0);
        orbit.rotationCenter = new GameObject("Centre").transform;
        orbit.speed = 90;
        // After 1 s, 90°/s gives a z angle of 90, speed 2 along right gives x = 2, and orbiting
        // (1, 0, 0) about the origin at 90°/s ends at x 0, z −1.
        c.Run("wait 1");
        Assert.Equal(90, spin.transform.eulerAngles.z, 1);
        Assert.Equal(2, move.transform.position.x, 2);
        Assert.Equal((0f, -1f), (MathF.Round(orbit.transform.position.x, 2), MathF.Round(orbit.transform.position.z, 2)));
    }

    [Fact]
    public void ThreadFixReplaysItsSystemsAFrameLaterAndChildlessHoldersGo()
    {
        var c = Play.Start();
        var fx = new GameObject("Fx");
        fx.SetActive(false);
        // The system is added while its object is inactive. It is still stopped right after the
        // object is enabled and is playing one frame later.
        var system = fx.AddComponent<ParticleSystem>();
        fx.AddComponent<CFX_ShurikenThreadFix>();
        fx.SetActive(true);
        Assert.False(system.isPlaying);
        Host.Step();
        Assert.True(system.isPlaying);
        // A holder with no children is gone after a single step.
        var holder = Add<CFX_AutodestructWhenNoChildren>("Holder");
        Host.Step();
        Assert.False(holder);
    }
}
