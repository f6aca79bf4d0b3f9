/*
 * Drives the game through a scripted session and checks what the player would see or what gets
 * recorded: labels, counters, moving platforms, screenshot sharing, the FPS overlay, analytics
 * events and pooled effects. Each test starts a session with Play.Start or ToLevel, feeds it text
 * commands such as tap, wait, contact and quit, then inspects screen text, PlayerPrefs, files on
 * disk or the lists of sent events. Most tests end by asserting that Play.Errors stayed empty.
 */
using System.IO;
using System.Linq;
using DWTD4;
using Facebook.Unity;
using GameAnalyticsSDK;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;
using Xunit;
using static Play;

/// <summary>Labels, UI fields, level objects, sharing, FPS, analytics and effects: one short test each, played from the example's scene.</summary>
public class UiAndLevelObjectsTests
{
    [Fact]
    public void LabelsAndPencilNamesComeFromTheTable()
    {
        var c = Play.Start();
        c.Run("tap BtnTapToPlay");
        c.Run("tap BtnPencils");
        c.Run("wait 1");
        string screen = Commands.Screen();
        Assert.Contains("/Name: Grey Pencil", screen);
        Assert.Contains("/Name: Pink Pen", screen);
        c.Run("tap BtnSettings");
        c.Run("tap BtnTestLoc");
        screen = Commands.Screen();
        Assert.Contains("LocTestGet: Yes", screen);
        Assert.Contains("LocTestGetLater: This debug thinggg", screen);
        Assert.Empty(Play.Errors);
    }

    [Fact]
    public void CountersTimersAndFieldsShowTheirValues()
    {
        // The setup callback seeds 25000 coins before the session starts, so the currency label
        // has a known value to format.
        var c = Play.Start(() => PlayerPrefs.SetInt("TotalCoins", 25000));
        c.Run("tap BtnTapToPlay");
        c.Run("wait 1");
        // 25000 is shown in thousands with two decimals, giving "25.00k".
        Assert.Equal("25.00k", Text("Currency/Coins"));
        // The timer counts down from just under 48 hours, so about a second in it reads 47:59 and
        // some seconds.
        Assert.StartsWith("47:59:", Text("FppTimer"));
        Assert.Equal("0/30", Text("StarsText"));
        // A value sent before its field exists reaches it when it registers.
        UiHookup<FloatField.DataField, Text, float>.UpdateUiElement(FloatField.DataField.SelectedCharMulti, 1.5f);
        // The object stays inactive while the FloatField is added and its prefix set, so the
        // pending 1.5 is applied with the prefix only when it activates, giving "x1.5".
        var go = new GameObject("Multiplier", typeof(Text));
        go.SetActive(false);
        var field = go.AddComponent<FloatField>();
        field.prefix = "x";
        go.SetActive(true);
        Assert.Equal("x1.5", go.GetComponent<Text>().text);
        Assert.Empty(Play.Errors);
    }

    [Fact]
    public void MovingLevelPlatformMovesAndButtonOpensTrapDoor()
    {
        // Index 1 shows as "Level 2", so level indexes here are zero-based.
        var c = ToLevel(1);
        Assert.Contains("LevelText: Level 2", Commands.Screen());
        var platform = Commands.Find("MovingPlatform").transform;
        c.Run("wait 0.5");
        float y0 = platform.localPosition.y;
        c.Run("wait 0.5");
        // A rise of 0.375 over half a second means the platform moves at 0.75 units per second;
        // the check uses two decimal places.
        Assert.Equal(y0 + 0.375f, platform.localPosition.y, 2);
        c.Run("contact Player PhysicsButton enter");
        Assert.Equal(RigidbodyType2D.Dynamic, Play.Find<Rigidbody2D>("TrapDoor").bodyType);
        Assert.True(AudioController.IsPlaying("Train_ButtonPress"));
        Assert.Empty(Play.Errors);
    }

    [Fact]
    public void ShareWritesASquareScreenshotAndSharesIt()
    {
        var c = ToLevel(0);
        c.Run(Line);
        c.Run("wait 1");
        c.Run("contact Player Goal enter");
        c.Run("wait 5");
        // The recorded shares and analytics and any old screenshot are cleared, so the assertions
        // below see only this button press.
        NativeShare.Shared.Clear();
        UnityEngine.Analytics.Analytics.Sent.Clear();
        string path = Path.Combine(Application.persistentDataPath, "screenshot.png");
        File.Delete(path);
        c.Run("tap BtnShare");
        c.Run("wait 0.2");
        byte[] png = File.ReadAllBytes(path);
        // The first four bytes must be the PNG signature.
        Assert.Equal(new byte[] { 137, 80, 78, 71 }, png.Take(4));
        // Reads a big-endian 32-bit integer; in a PNG the header's width sits at byte 16 and its
        // height at byte 20.
        int Be(int at) => (png[at] << 24) | (png[at + 1] << 16) | (png[at + 2] << 8) | png[at + 3];
        // Both sides equal the screen width, so the capture is a square cropped to that width.
        Assert.Equal((Screen.width, Screen.width), (Be(16), Be(20)));
        var shared = Assert.Single(NativeShare.Shared);
        Assert.Equal(path, shared.filePath);
        Assert.Equal("Can you finish this level? http://play.google.com/store/apps/details?id=" + Application.identifier, shared.text);
        Assert.Contains("ShareButton_Pressed_Success", UnityEngine.Analytics.Analytics.Sent);
        Assert.Empty(Play.Errors);
    }

    [Fact]
    public void FpsAndLogOverlayIsDrawn()
    {
        var c = Play.Start();
        Debug.LogWarning("careful");
        c.Run("wait 1");
        var drawn = GUILayout.Drawn;
        // The first drawn line is the FPS readout, green at 60 frames per second.
        Assert.Equal(("60.00 FPS", Color.green), drawn[0]);
        Assert.Contains(("Warning: careful", Color.yellow), drawn);
        Assert.Equal(60f, App.FPS, 2);
    }

    [Fact]
    public void EventsAndCountsAreSentAndKept()
    {
        var c = Play.Start();
        // Every recorder is emptied before the first tap so the first-interaction events can be
        // attributed to it.
        GameAnalytics.Sent.Clear();
        BaseTenjin.Sent.Clear();
        FB.Sent.Clear();
        Analytics.Sent.Clear();
        c.Run("tap BtnTapToPlay");
        Assert.Contains("NewDesignEvent FirstInteraction", GameAnalytics.Sent);
        Assert.Contains("first_interaction", BaseTenjin.Sent);
        Assert.Contains("first_interaction", FB.Sent);
        c.Run("wait 1");
        c.Run("tap SketchbookButton");
        c.Run("wait 1");
        c.Run("tap LevelButton");
        c.Run("wait 2");
        c.Run(Line);
        c.Run("wait 1");
        c.Run("contact Player Spikes enter");
        Assert.Equal(1, PlayerPrefs.GetInt("Deaths"));
        // The first death sends a count of 1 with a play time of zero.
        Assert.Contains(Analytics.Sent, e => e.StartsWith("death total=1 play_time=0"));
        c.Run("quit");
        // Quitting stores the total play time as a string, expected here to be between 0 and 60
        // seconds.
        Assert.InRange(double.Parse(PlayerPrefs.GetString("StoredGlobalPlayTime")), 0, 60);
        Assert.Empty(Play.Errors);
    }

    [Fact]
    public void DeathEffectGoesBackToThePoolWhenDone()
    {
        var c = ToLevel(0);
        c.Run(Line);
        c.Run("wait 1");
        c.Run("contact Player Spikes enter");
        var effect = Play.Find<TimedDestroy>("DeathEffect");
        // Just after the death the effect is active and marked in use; after 3.1 seconds it must
        // be both inactive and released.
        Assert.True(effect.gameObject.activeInHierarchy && effect.InUse);
        c.Run("wait 3.1");
        Assert.False(effect.gameObject.activeInHierarchy || effect.InUse);
        Assert.Empty(Play.Errors);
    }
}
