// Start, sketchbook, level, play, draw, erase, hints, die and retry: one test each on the
// example's scene, through the typed commands a player would give.
using System.Linq;
using DWTD4;
using GameAnalyticsSDK;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Play;

/// <summary>
/// Each test plays one feature end to end from a fresh scene and ends by checking that the game
/// logged no error or exception.
/// </summary>
public class PlayTests
{
    /// <summary>
    /// Walks down from the named object one segment at a time, matching direct children by name.
    /// First throws if a segment has no match, which fails the test.
    /// </summary>
    static GameObject Child(string name, string path)
    {
        Transform t = Commands.Find(name).transform;
        foreach (string part in path.Split('/'))
            t = Enumerable.Range(0, t.childCount).Select(t.GetChild).First(x => x.name == part);
        return t.gameObject;
    }

    [Fact]
    public void StartTheGame()
    {
        // Ratings 3 and 1 give 4 stars, leaving level index 2 the first unrated. The saved id
        // selects the blue pen, and SoundMuted=1 zeros SFX while music stays at 1.
        var c = Play.Start(() =>
        {
            PlayerPrefs.SetInt("TotalCoins", 120);
            PlayerPrefs.SetInt("HintsAvailable", 2);
            PlayerPrefs.SetInt("StarRating_0_0", 3);
            PlayerPrefs.SetInt("StarRating_0_1", 1);
            PlayerPrefs.SetInt("CurrentPencilId", (int)LocIDs.Blue_Pen);
            PlayerPrefs.SetInt("SoundMuted", 1);
        });
        Assert.Contains("screens: MainMenu", Commands.Screen());
        Assert.Equal(2, Game.Inst.CurrentLevelIndex); // the lowest-scored level
        Assert.Equal("Pencil_Blue", DrawingManager.Inst.PencilInstance.name);
        Assert.Equal(0, Volume("SFX"));
        Assert.Equal(1, Volume("Music"));
        // Events sent during start-up are cleared, so only what follows is counted.
        GameAnalytics.Sent.Clear();

        Run(c, "tap BtnTapToPlay", "wait 1");
        // A first run starts the starter-pack countdown at 48 hours, so within the first second it
        // reads 47:59:59.
        Assert.Equal("47:59:59", Text("FppTimer"));
        // Called directly here, it must send exactly one FirstInteraction design event.
        AnalyticsManager.CheckFirstInteraction();
        Assert.Single(GameAnalytics.Sent, "NewDesignEvent FirstInteraction");
        Assert.True(IronSource.Agent.BannerShown);
        Assert.StartsWith("screens: SketchbookSelect, Nav, Currency", Commands.Screen());
        Assert.Equal("120", Text("Currency/Coins"));
        Assert.Equal("4/30", Text("StarsText"));
        Assert.Empty(Play.Errors);
    }

    [Fact]
    public void ChooseASketchbook()
    {
        // Six levels rated 1 give 6 stars, short of book 2's 9, shown as 6/9.
        var c = Run(Play.Start(() => { for (int i = 0; i < 6; i++) PlayerPrefs.SetInt($"StarRating_0_{i}", 1); }), "tap BtnTapToPlay", "wait 1");
        Assert.Equal("1-8", Child("SketchbookButton#0", "Scale/LevelRange").GetComponent<Text>().text);
        Assert.False(Commands.Find("BtnUnlockNow").activeSelf);

        Run(c, "tap BtnNextBook", "wait 2");
        Assert.Equal(1, Game.Inst.CurrentSketchbookIndex);
        Assert.Equal("6/9", Child("SketchbookButton#1", "Scale/StarsRequired").GetComponent<Text>().text);
        Assert.Equal("Locked", Play.Find<Animator>("SketchbookButton#1").CurrentState);
        Assert.True(Commands.Find("BtnUnlockNow").activeSelf);
        Run(c, "tap SketchbookButton#1", "wait 1"); // locked: stays
        Assert.StartsWith("screens: SketchbookSelect", Commands.Screen());

        // Back on book 1, its level list opens on the page holding level 7.
        Run(c, "tap BtnPrevBook", "wait 1", "tap SketchbookButton#0", "wait 1");
        Assert.StartsWith("screens: LevelSelect", Commands.Screen());
        Assert.Equal("7", Child("LevelButton#0", "Number").GetComponent<Text>().text); // the page of the first unplayed level
        Assert.Empty(Play.Errors);
    }

    [Fact]
    public void ChooseALevel()
    {
        // Level 2 is saved with 2 stars, so its button shows the second star but not the third.
        var c = ToLevels(() => PlayerPrefs.SetInt("StarRating_0_1", 2));
        Assert.Equal(new[] { "1", "2", "3", "4", "5", "6" }, Numbers());
        Assert.True(Child("LevelButton#1", "Star2").activeSelf);
        Assert.False(Child("LevelButton#1", "Star3").activeSelf);
        Assert.False(Commands.Find("BtnPageDown").activeSelf);

        // Page 2 holds the last two levels and has no page up.
        Run(c, "tap BtnPageUp");
        Assert.Equal(new[] { "7", "8" }, Numbers());
        Assert.False(Commands.Find("BtnPageUp").activeSelf);

        // Page 2's first button opens level 7, index 6 counting from 0.
        Run(c, "tap LevelButton#0", "wait 2");
        Assert.Equal("Level 7", Text("HUD/LevelText"));
        Assert.Equal(6, Game.Inst.CurrentLevelIndex);
        Assert.Empty(Play.Errors);
    }

    [Fact]
    public void PlayALevel()
    {
        // Level 2 opens with all 9 ink and the slider at 1. It also sets its outdoor art,
        // background colour, bar colour and ambience, enables drawing and turns the fader off.
        var c = ToLevel(1);
        Assert.StartsWith("screens: HUD", Commands.Screen());
        Assert.Equal("Level 2", Text("HUD/LevelText"));
        Assert.Equal(9f, Game.LeadLeft, 3);
        Assert.Equal(1f, Play.Find<Slider>("LeadSlider").value);
        Assert.Equal("On", Play.Find<Animator>("StarMarker3").CurrentState);
        Assert.Equal(190, Play.Find<RectTransform>("StarMarker2").anchoredPosition.x, 3); // 600 x (1 - 2/3) - 40/4
        Assert.Equal(390, Play.Find<RectTransform>("StarMarker3").anchoredPosition.x, 3);
        Assert.Equal("Art_Outdoor", Game.PlayerInstance.CurrentArt.name);
        Assert.Equal(Game.Inst.CurrentLevelSegment.BgColor, MainCam.Inst.cam.backgroundColor);
        Assert.Equal(ViewportBars.Inst.colorPerEnvironment[1], Play.Find<SpriteRenderer>("BarTop").color); // Outdoor
        Assert.Contains("Amb_Outdoor_Lp", AudioController.Instance.Playing);
        Assert.True(DrawingManager.Inst.enabled);
        Assert.False(Commands.Find("Fader").activeSelf);
        Assert.Empty(Play.Errors);
    }

    [Fact]
    public void DrawALine()
    {
        var c = ToLevel(1);
        // The expected ink subtracts DrawingManager.VerticesDistance per step after the first
        // vertex. The collider holds 2 × vertices + 1 points, and the level has not yet started in
        // the drawing frame.
        c.Run("draw -3,-1.5 -1,-1.2 1,-1.2");
        var line = DrawingManager.Inst.LineInstances[0];
        int verts = line.lineRenderers[0].positionCount;
        Assert.Equal(1, DrawingManager.Inst.LineInstances.Count);
        Assert.Equal(9 - (verts - 1) * DrawingManager.VerticesDistance, Game.LeadLeft, 3);
        Assert.Equal(2 * verts + 1, line.polygonCollider.points.Length);
        Assert.False(Game.LevelStarted);

        // 0.1 s later the level runs: the pencil fades, physics is simulated, the player walks and
        // the line becomes a dynamic body.
        c.Run("wait 0.1");
        Assert.InRange(DrawingManager.Inst.PencilInstance.GetComponentInChildren<SpriteRenderer>().color.a, 0.1f, 0.9f); // fading
        Assert.True(Game.LevelStarted);
        Assert.True(Game.PlayerInstance.rb.simulated);
        Assert.Equal("Walk", Game.PlayerInstance.CurrentArt.Anim.CurrentState);
        Assert.Equal(RigidbodyType2D.Dynamic, line.rigidbody.bodyType);
        Assert.Empty(Play.Errors);
    }

    [Fact]
    public void Erase()
    {
        var c = ToLevel(1);
        // The sweep at x 0 crosses the line's middle. The eraser trail lives during the sweep and
        // is gone 0.5 s later, leaving two pieces of three or more vertices.
        Run(c, "draw -3,1 0,1 3,1", "wait 0.1", "tap BtnErase", "draw 0,1.5 0,0.5");
        Assert.Single(Live("EraserTrail"));
        c.Run("wait 0.5");
        Assert.Empty(Live("EraserTrail"));
        Assert.Equal(2, DrawingManager.Inst.LineInstances.Count);
        Assert.All(Enumerable.Range(0, 2), i => Assert.True(DrawingManager.Inst.LineInstances[i].lineRenderers[0].positionCount >= 3));
        Assert.Empty(Play.Errors);
    }

    [Fact]
    public void Hints()
    {
        // 2 hints are saved. The tap spends one, saves the new count and turns the level's hint
        // on.
        var c = ToLevel(1, () => PlayerPrefs.SetInt("HintsAvailable", 2));
        Assert.False(Game.Inst.CurrentLevelSegment.HintEnabled);
        Assert.Equal("2", Text("HintsCount"));
        Run(c, "tap BtnHint", "wait 0.5");
        Assert.Equal("1", Text("HintsCount"));
        Assert.Equal(1, PlayerPrefs.GetInt("HintsAvailable"));
        Assert.True(Game.Inst.CurrentLevelSegment.HintEnabled);
        // Takes the first active Pencil_Grey at the scene root. Its moving within 0.3 s shows the
        // hint playing.
        var pencil = Live("Pencil_Grey").First(g => g.transform.parent == null);
        Vector3 at = pencil.transform.position;
        c.Run("wait 0.3");
        Assert.NotEqual(at, pencil.transform.position);
        c.Run("wait 4"); // 2.55 s along the lines, 0.3 s fade, 1 s pause: replaying
        Assert.Contains(Live("Pencil_Grey"), g => g.transform.parent == null);
        Assert.Empty(Play.Errors);
    }

    [Fact]
    public void DieAndRetry()
    {
        // Spikes kill the player: the level stops, one death is counted, the effects appear and
        // the player is gone. 2 s later a new player exists with no lines and 9 ink on the same
        // level. BtnRestart then leaves for the level list and clears the current level.
        var c = ToLevel(0);
        Run(c, "draw -3,1 -1,1 1,1", "wait 0.1", "contact Player Spikes enter");
        Assert.False(Game.LevelStarted);
        Assert.Equal(1, Game.levelDeaths);
        Assert.Single(Live("DeathEffect"));
        Assert.NotEmpty(Live("BloodSplat"));
        Assert.Null(Game.PlayerInstance);

        c.Run("wait 2");
        Assert.NotNull(Game.PlayerInstance);
        Assert.Equal(0, DrawingManager.Inst.LineInstances.Count);
        Assert.Equal(9f, Game.LeadLeft, 3);
        Assert.Equal("Level 1", Text("HUD/LevelText"));

        c.Run("tap BtnRestart");
        Assert.StartsWith("screens: LevelSelect", Commands.Screen());
        Assert.Null(Game.Inst.CurrentLevelSegment);
        Assert.Empty(Play.Errors);
    }
}
