// The rules playing rests on: star totals and unlocks, pencil order, ink and star markers, strokes,
// rejection, erasing, PreallocList edits, level pages, hints, deaths and restarts.
using System;
using System.Linq;
using DWTD4;
using UnityEngine;
using Xunit;
using static Play;

/// <summary>
/// Each test builds its scene through Play.Start, ToLevels or ToLevel, so the saved prefs are
/// written afresh before the game reads them. It then drives the game with typed commands and reads
/// game statics such as Game.LeadLeft, Game.Inst and DrawingManager.Inst directly.
/// </summary>
public class PlayRulesTests
{
    /// <summary>
    /// Writes one StarRating_{book}_{index} int per comma-separated entry, counting levels from 0.
    /// Rate(0, "2,1") saves StarRating_0_0=2 and StarRating_0_1=1 and leaves later levels unsaved.
    /// </summary>
    static void Rate(int book, string ratings)
    {
        // RemoveEmptyEntries makes "" yield no entries, so nothing is written instead of an empty
        // string reaching int.Parse, which would throw.
        string[] r = ratings.Split(',', StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < r.Length; i++) PlayerPrefs.SetInt($"StarRating_{book}_{i}", int.Parse(r[i]));
    }

    /// <summary>
    /// Rows give book 1's and book 2's ratings, whether book 2 was bought, the expected total,
    /// whether book 2 opens, and the book and level the game starts on. Eight 1s give 8, short of
    /// the 9 needed, so book 2 opens only when bought. 2 plus seven 1s gives exactly 9, and eight
    /// 3s plus 2 and 1 give 27.
    /// </summary>
    [Theory]
    [InlineData("", "", false, 0, false, 0, 0)]
    [InlineData("1,1,1,1,1,1,1,1", "", false, 8, false, 0, 0)]
    [InlineData("1,1,1,1,1,1,1,1", "", true, 8, true, 1, 0)]
    [InlineData("2,1,1,1,1,1,1,1", "", false, 9, true, 1, 0)] // exactly the 9 required
    [InlineData("3,3,3,3,3,3,3,3", "2,1", false, 27, true, 1, 1)]
    public void StarsAreTotalledBooksUnlockedAndTheLowestLevelPicked(string book1, string book2, bool bought, int total, bool book2Open, int book, int level)
    {
        // The callback runs after PlayerPrefs.DeleteAll and before the scene starts, so these
        // ratings are what the first start reads.
        var c = Play.Start(() =>
        {
            Rate(0, book1);
            Rate(1, book2);
            if (bought) PlayerPrefs.SetInt("SketchbookUnlocked_1", 1);
        });
        Assert.Equal(total, Game.TotalStars);
        Assert.Equal(book2Open, Game.Inst.GetSketchbookUnlocked(1));
        Assert.Equal((book, level), (Game.Inst.CurrentSketchbookIndex, Game.Inst.CurrentLevelIndex));
        // The sketchbook screen reached by the tap shows the same total over 30.
        c.Run("tap BtnTapToPlay");
        Assert.Equal($"{total}/30", Text("StarsText"));
        Run(c, "wait 1", "tap BtnNextBook", "wait 2");
        // The unlock-now offer is expected only with at least one star while book 2 is still
        // closed. The no-star row hides it even though book 2 is locked.
        Assert.Equal(total > 0 && !book2Open, Commands.Find("BtnUnlockNow").activeSelf);
    }

    /// <summary>
    /// Rows give the saved pencil id (-1 for none), its expected index in the sorted list and
    /// whether it is saved as unlocked. With none saved, index 0, the grey pencil, is used.
    /// </summary>
    [Theory]
    [InlineData(-1, 0, false)]
    [InlineData((int)LocIDs.Orange_Pencil, 3, true)]
    [InlineData((int)LocIDs.Sunset, 4, true)]
    public void PencilsAreSortedAndTheEquippedOneSpawned(int saved, int index, bool bought)
    {
        Play.Start(() =>
        {
            PlayerPrefs.SetInt("CurrentPencilId", saved);
            // The key joins "Unlocked" with the enum member's name, e.g. UnlockedOrange_Pencil.
            if (bought) PlayerPrefs.SetInt("Unlocked" + (LocIDs)saved, 1);
        });
        Assert.Equal(new[] { "Pencil_Grey", "Pencil_Blue", "Pencil_Pink", "Pencil_Orange", "Pencil_Sunset" },
            Game.Inst.Pencils.Select(p => p.name));
        Assert.Equal(index, Game.Inst.CurrentPencilIndex);
        // The spawned pencil carries the name of the prefab at the current index, so a wrong index
        // shows up as a wrong name.
        Assert.Equal(Game.Inst.Pencils[index].name, DrawingManager.Inst.PencilInstance.name);
        Assert.Equal(bought, Pencil.AtLeastOneBought);
    }

    [Theory]
    [InlineData(0, 9)]
    [InlineData(4, 12)] // Level_Eraser: 4 x 3
    public void InkIsTheThreeStarLeadTimesItsMultiplier(int level, float ink)
    {
        ToLevel(level);
        // The ink left and the segment's full ink both start at the level's total, compared to
        // three decimals as floats.
        Assert.Equal(ink, Game.LeadLeft, 3);
        Assert.Equal(ink, Game.Inst.CurrentLevelSegment.FullLeadDistance, 3);
        Assert.All(Live("Undrawable"), u => Assert.Equal(0.2f, u.GetComponent<SpriteRenderer>().color.a, 2)); // flashed
    }

    /// <summary>
    /// Each row draws one stroke. The expected ink is derived from the line's final vertex count at
    /// 0.05 per step after the first: 81 vertices would leave 9 - 80 × 0.05 = 5. Longer strokes
    /// leave less ink, dropping the stars from 3 to 1 and turning the 3-star and then the 2-star
    /// marker Off.
    /// </summary>
    [Theory]
    [InlineData("-4,2.5 0,2.5", 3, "On", "On")]
    [InlineData("-4,2.5 4,2.5 2,2.8", 2, "Off", "On")]
    [InlineData("-4,2.5 4,2.5 -4,2.8", 1, "Off", "Off")]
    public void StarMarkersDropAsInkIsSpent(string stroke, int stars, string marker3, string marker2)
    {
        var c = ToLevel(0);
        c.Run("draw " + stroke);
        int verts = DrawingManager.Inst.LineInstances[0].lineRenderers[0].positionCount;
        Assert.Equal(9 - (verts - 1) * 0.05f, Game.LeadLeft, 3);
        // The slider shows the share of the 9 that is left: 4.5 left gives 0.5.
        Assert.Equal(Game.LeadLeft / 9, Play.Find<UnityEngine.UI.Slider>("LeadSlider").value, 3);
        Assert.Equal(stars, Game.Inst.CurrentLevelSegment.CurrentStarsAwarded);
        Assert.Equal(marker3, Play.Find<Animator>("StarMarker3").CurrentState);
        Assert.Equal(marker2, Play.Find<Animator>("StarMarker2").CurrentState);
    }

    [Fact]
    public void OutOfInkStopsDrawing()
    {
        var c = ToLevel(0);
        // The stroke asks for more than 9 ink. The line stops at 181 vertices, 180 × 0.05 = 9, and
        // the ink may end up to one step below zero, hence the range from -0.05.
        c.Run("draw -4,2.5 4,2.5 -4,2.8 4,2.8");
        Assert.InRange(Game.LeadLeft, -0.05f, 0.001f);
        Assert.Equal(181, DrawingManager.Inst.LineInstances[0].lineRenderers[0].positionCount);
        Assert.Equal(0, Play.Find<UnityEngine.UI.Slider>("LeadSlider").value, 2);
        float left = Game.LeadLeft;
        // A stroke with no ink left must add no line and spend nothing.
        c.Run("draw -4,1 4,1");
        Assert.Equal(1, DrawingManager.Inst.LineInstances.Count);
        Assert.Equal(left, Game.LeadLeft);
        Assert.Empty(Play.Errors);
    }

    /// <summary>
    /// The ink values match one, two and three vertices at 0.05 per step: 9, 8.95 and 9 - 2 × 0.05
    /// = 8.9. Only the three-vertex stroke is kept and starts the level. The two-vertex stroke is
    /// dropped with its ink still spent.
    /// </summary>
    [Theory]
    [InlineData("-3,2.5 -2.7,2.5", 0, 9f)]
    [InlineData("-3,2.5 -2.66,2.5", 0, 8.95f)] // two vertices: discarded, their ink spent
    [InlineData("-3,2.5 -2.6,2.5", 1, 8.9f)]
    public void StrokesUnderThreeVerticesAreDiscarded(string stroke, int lines, float ink)
    {
        var c = ToLevel(0);
        // The wait lets a kept line start the level before LevelStarted is read.
        Run(c, "draw " + stroke, "wait 0.2");
        Assert.Equal(lines, DrawingManager.Inst.LineInstances.Count);
        Assert.Equal(ink, Game.LeadLeft, 3);
        Assert.Equal(lines == 1, Game.LevelStarted);
    }

    /// <summary>
    /// Rows pair the body the new line overlaps with whether a first line already started the
    /// level. Over the player the new line is removed and its ink refunded, while over the anchor
    /// it turns static and the level starts.
    /// </summary>
    [Theory]
    [InlineData("Player", false)]
    [InlineData("Player", true)]
    [InlineData("Anchor", false)]
    public void ALineOverABodyIsRejectedAndRefundedAndAnAnchorHoldsIt(string other, bool started)
    {
        var c = ToLevel(0);
        float ink = 9;
        if (started)
        {
            // This first stroke runs along y 2.5, away from the bodies. The ink read after it is
            // what the refund must return to.
            Run(c, "draw -4,2.5 -2,2.5", "wait 0.1");
            ink = Game.LeadLeft;
        }
        c.Run("draw -3,0 -1.5,0 0,0");
        var line = DrawingManager.Inst.LineInstances.Last;
        // Reports a contact between the new line's polygon collider and the named body's collider.
        Physics2D.ReportContact(line.polygonCollider, Play.Find<Collider2D>(other), true);
        c.Run("wait 0.1");
        if (other == "Anchor")
        {
            Assert.Equal(RigidbodyType2D.Static, line.rigidbody.bodyType);
            Assert.True(Game.LevelStarted);
            return;
        }
        // Only the first line, if one was drawn, remains in the list.
        Assert.Equal(started ? 1 : 0, DrawingManager.Inst.LineInstances.Count);
        Assert.Equal(ink, Game.LeadLeft, 3);
        Assert.Equal(started, Game.LevelStarted);
        // The rejected line stays visible for a while and is deactivated within 1.1 s more.
        c.Run("wait 1.1");
        Assert.False(line.gameObject.activeSelf);
        Assert.Empty(Play.Errors);
    }

    /// <summary>
    /// Level 1's line is swept across its middle, near its right end, or along its whole length.
    /// This leaves 2, 1 (the short end piece is dropped) or 0 pieces.
    /// </summary>
    [Theory]
    [InlineData("0,1.5 0,0.5", 2)]
    [InlineData("2.7,1.5 2.7,0.5", 1)]
    [InlineData("-3.5,1 3.5,1", 0)]
    public void ErasingSplitsALineIntoPiecesOfThreeOrMore(string sweep, int lines)
    {
        var c = ToLevel(1);
        // After the wait and the erase tap, the next draw command is an eraser sweep rather than a
        // new line.
        Run(c, "draw -3,1 0,1 3,1", "wait 0.1", "tap BtnErase");
        int before = DrawingManager.Inst.LineInstances[0].lineRenderers[0].positionCount;
        Run(c, "draw " + sweep, "wait 0.1");
        var pieces = Enumerable.Range(0, DrawingManager.Inst.LineInstances.Count).Select(i => DrawingManager.Inst.LineInstances[i].lineRenderers[0].positionCount).ToArray();
        Assert.Equal(lines, pieces.Length);
        // Every remaining piece has at least three vertices and fewer than the original minus
        // four.
        Assert.All(pieces, n => Assert.InRange(n, 3, before - 4));
        // The active Line objects must match the list count, so dropped pieces are deactivated
        // too.
        Assert.Equal(lines, Live("Line").Length);
        Assert.Empty(Play.Errors);
    }

    /// <summary>
    /// Rows give ascending indices to remove and the values left: removing 1 and 3 from 0..5 leaves
    /// 0,2,4,5.
    /// </summary>
    [Theory]
    [InlineData("2", "0,1,3,4,5")]
    [InlineData("1,3", "0,2,4,5")]
    [InlineData("0,1,5", "2,3,4")]
    [InlineData("4,5", "0,1,2,3")]
    public void PreallocListRemovesTheGivenIndices(string remove, string kept)
    {
        var list = new PreallocList<int>(new[] { 0, 1, 2, 3, 4, 5 });
        list.RemoveAt(new PreallocList<int>(remove.Split(',').Select(int.Parse).ToArray()));
        Assert.Equal(kept, string.Join(",", Enumerable.Range(0, list.Count).Select(i => list[i])));
    }

    /// <summary>
    /// RemoveAt(1, 2) removes the run of two at index 1: 0..6 becomes 0,3,4,5,6. SplitInto(2, tail)
    /// moves index 2 onward into tail, leaving 0,3 and giving tail 4,5,6. Index 2 is then past
    /// Count and throws. CopyFrom(tail, 1, 2) replaces the list with tail's two items from index 1,
    /// which are 5 and 6.
    /// </summary>
    [Fact]
    public void PreallocListRemovesARunSplitsAndCopies()
    {
        var list = new PreallocList<int>(new[] { 0, 1, 2, 3, 4, 5, 6 });
        list.RemoveAt(1, 2);
        Assert.Equal(new[] { 0, 3, 4, 5, 6 }, Enumerable.Range(0, list.Count).Select(i => list[i]));
        var tail = new PreallocList<int>(8);
        list.SplitInto(2, tail);
        Assert.Equal(new[] { 0, 3 }, Enumerable.Range(0, list.Count).Select(i => list[i]));
        Assert.Equal(new[] { 4, 5, 6 }, Enumerable.Range(0, tail.Count).Select(i => tail[i]));
        Assert.Equal(6, tail.Last);
        Assert.Throws<IndexOutOfRangeException>(() => list[2]);
        list.CopyFrom(tail, 1, 2);
        Assert.Equal(new[] { 5, 6 }, Enumerable.Range(0, list.Count).Select(i => list[i]));
    }

    /// <summary>
    /// Book 1's eight levels page as 4+4 on 1080×1920 and 1024×768, and as 6+2 on 1920×1080 and
    /// 1500×1000. The size is set in the pre-start callback so it is in place when the scene
    /// builds.
    /// </summary>
    [Theory]
    [InlineData(1080, 1920, "1,2,3,4", "5,6,7,8")]
    [InlineData(1024, 768, "1,2,3,4", "5,6,7,8")]
    [InlineData(1920, 1080, "1,2,3,4,5,6", "7,8")]
    [InlineData(1500, 1000, "1,2,3,4,5,6", "7,8")]
    public void LevelPagesHoldSixOrFourOnNarrowScreens(int width, int height, string first, string second)
    {
        var c = ToLevels(() => { Screen.width = width; Screen.height = height; });
        Assert.Equal(first, string.Join(",", Numbers()));
        // Page up shows only while a later page exists, and page down only while an earlier one
        // does.
        Assert.True(Commands.Find("BtnPageUp").activeSelf);
        c.Run("tap BtnPageUp");
        Assert.Equal(second, string.Join(",", Numbers()));
        Assert.False(Commands.Find("BtnPageUp").activeSelf);
        c.Run("tap BtnPageDown");
        Assert.Equal(first, string.Join(",", Numbers()));
        Assert.False(Commands.Find("BtnPageDown").activeSelf);
    }

    /// <summary>
    /// 3 plus seven 1s gives 10 stars, enough for book 2. If its unlock was not yet shown, the
    /// Unlock animation plays and book 2's level list opens by itself. Once shown, the button is
    /// already Unlocked and must be tapped. Either way the shown flag ends saved and numbering
    /// continues at 9.
    /// </summary>
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void TheSecondBookUnlocksOnceByStarsAndNumbersRunOn(bool shown)
    {
        var c = Play.Start(() =>
        {
            Rate(0, "3,1,1,1,1,1,1,1");
            if (shown) PlayerPrefs.SetInt("SketchbookUnlockShown_1", 1);
        });
        Run(c, "tap BtnTapToPlay", "wait 1.5");
        Assert.Equal(1, Game.Inst.CurrentSketchbookIndex);
        Assert.Equal(shown ? "Unlocked" : "Unlock", Play.Find<Animator>("SketchbookButton#1").CurrentState);
        // With the earlier 1.5 s, 4 s have passed since the tap, long enough for the unshown case
        // to reach the level list by itself.
        c.Run("wait 2.5");
        if (shown)
            Run(c, "tap SketchbookButton#1", "wait 1");
        else
            Assert.True(Commands.Find("PencilsNotification").activeSelf);
        Assert.StartsWith("screens: LevelSelect", Commands.Screen());
        Assert.Equal(new[] { "9", "10" }, Numbers());
        Assert.Equal(1, PlayerPrefs.GetInt("SketchbookUnlockShown_1"));
        // Book 2's first button opens a level labelled Level 9.
        Run(c, "tap LevelButton#0", "wait 2");
        Assert.Equal("Level 9", Text("HUD/LevelText"));
        Assert.Empty(Play.Errors);
    }

    /// <summary>
    /// Rows give the level, whether unlimited hints were bought, the hints saved, the hints left
    /// after one tap, and whether the store opens. With no hints left, unlimited hints still turn
    /// the hint on, and without them the hint store opens instead.
    /// </summary>
    [Theory]
    [InlineData(0, false, 2, 2, false)] // the tutorial hint already shows
    [InlineData(1, true, 0, 0, false)]
    [InlineData(1, false, 0, 0, true)]
    public void HintsSpendNoneWhenUnlimitedAndOpenTheStoreWhenOut(int button, bool unlimited, int hints, int left, bool store)
    {
        var c = ToLevel(button, () =>
        {
            PlayerPrefs.SetInt("HintsAvailable", hints);
            if (unlimited) PlayerPrefs.SetInt("UnlimitedHintsBought", 1);
        });
        c.Run("tap BtnHint");
        Assert.Equal(left, Game.HintsAvailable);
        Assert.Equal(!store, Game.Inst.CurrentLevelSegment.HintEnabled);
        // Store rows need the popup line to name HintStorePopup, and the others only need a popup
        // line.
        Assert.Contains("popup: " + (store ? "HintStorePopup" : ""), Commands.Screen());
        Assert.Equal(unlimited, Commands.Find("HintsUnlimited").activeInHierarchy);
    }

    /// <summary>
    /// Each pass draws a line, lets the level start and resets it. That counts one death and flags
    /// the hint button, and the free-hints popup must show only after the third.
    /// </summary>
    [Fact]
    public void DeathsAreCountedAndTheThirdPromptsAHint()
    {
        var c = ToLevel(1);
        for (int death = 1; death <= 3; death++)
        {
            Assert.DoesNotContain("FreeHintsPopup", Commands.Screen());
            Run(c, "draw -3,1 -1,1 1,1", "wait 0.1", "tap BtnResetLevel");
            Assert.Equal(death, Game.levelDeaths);
            Assert.Equal("Notification", Play.Find<Animator>("BtnHint").CurrentState);
            // The wait lets the level return before the next pass.
            c.Run("wait 1.5");
        }
        Assert.Contains("popup: FreeHintsPopup", Commands.Screen());
        Assert.Equal(3, PlayerPrefs.GetInt("Deaths"));
    }

    /// <summary>
    /// Speed 0 keeps the player standing. A countdown shows 3 after 2.2 s and 2 after 1.2 s more.
    /// Restoring the speed cancels it with no death. Otherwise it ends in a death that stops the
    /// level, and either way its text ends disabled.
    /// </summary>
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void AStandingPlayerGetsACountdownThatMovingCancels(bool moves)
    {
        var c = ToLevel(1);
        Run(c, "draw -3,1 -1,1 1,1", "wait 0.1");
        float speed = Game.PlayerInstance.speed;
        Game.PlayerInstance.speed = 0; // a wall holds it
        c.Run("wait 2.2");
        Assert.Equal("3", Text("CountdownText"));
        c.Run("wait 1.2");
        Assert.Equal("2", Text("CountdownText"));
        if (moves) Game.PlayerInstance.speed = speed;
        c.Run("wait 2");
        Assert.Equal(moves ? 0 : 1, Game.levelDeaths);
        Assert.Equal(moves, Game.LevelStarted);
        Assert.False(Play.Find<UnityEngine.UI.Text>("CountdownText").enabled);
    }

    /// <summary>
    /// Level_Basic is flagged static before it opens. After the win and Next Level, Level_Moving
    /// loads, and a new stroke must set the player walking at its own speed.
    /// </summary>
    [Fact]
    public void APlayerFirstMadeInAStaticLevelWalksInTheNext()
    {
        var c = ToLevels();
        Commands.Find("Level_Basic").GetComponent<LevelSegment>().staticLevel = true;
        Run(c, "tap LevelButton;wait 2", Line, "wait 1", "contact Player Goal enter;wait 8", "tap BtnNextLevel;wait 3", "draw -4,2.5 -2,2.5", "wait 0.5");
        Assert.Equal("Level_Moving (Clone)", Game.Inst.CurrentLevelSegment.name);
        Assert.Equal(Game.PlayerInstance.speed, Game.PlayerInstance.rb.velocity.x, 2);
    }

    /// <summary>
    /// Touching Piranha on level 3 plays its death cutscene instead of DeathEffect and hides the
    /// player. Within 3 s the cutscene is gone, the player is back and the ink is refilled to 9.
    /// </summary>
    [Fact]
    public void AKillerWithADeathSceneShowsItThenRestarts()
    {
        var c = ToLevel(3);
        Run(c, "draw -3,1 -1,1 1,1", "wait 0.1", "contact Player Piranha enter");
        Assert.False(Game.PlayerInstance.gameObject.activeSelf);
        Assert.Single(Live("DeathCutscene_Piranha"));
        Assert.Empty(Live("DeathEffect"));
        c.Run("wait 3");
        Assert.Empty(Live("DeathCutscene_Piranha"));
        Assert.True(Game.PlayerInstance.gameObject.activeSelf);
        Assert.Equal(9, Game.LeadLeft, 3);
        Assert.Empty(Play.Errors);
    }

    /// <summary>
    /// The second button on page 2 is level 8. Escape from it returns to the level list on that
    /// same page and removes the level and its lines.
    /// </summary>
    [Fact]
    public void EscapeLeavesALevelForItsPage()
    {
        var c = ToLevels();
        Run(c, "tap BtnPageUp", "tap LevelButton#1", "wait 2", "draw -3,1 -1,1 1,1", "wait 0.1", "key Escape");
        Assert.StartsWith("screens: LevelSelect", Commands.Screen());
        Assert.Equal(new[] { "7", "8" }, Numbers());
        Assert.False(Game.LevelStarted);
        Assert.Null(Game.Inst.CurrentLevelSegment);
        Assert.Empty(Live("Line"));
        Assert.Empty(Play.Errors);
    }
}
