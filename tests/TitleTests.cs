/*
 * Tests drive the title scene through simulated input and frame stepping, then check the camera
 * position, cursor frame height, cutout state, sounds heard, active scene and the stored GameSave
 * value. LoadTitle and Move wrap the common steps: loading the title with an optional save value,
 * and tilting the cursor before waiting for it to settle. Each test depends on the order of its
 * own calls, such as writing GameSave before the scene loads so the scene reads it.
 */
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;
using Xunit;

public class TitleTests : GameTest
{
    /// <summary>
    /// Looked up on every access by tag, so after a scene load it returns the camera that is
    /// current then.
    /// </summary>
    static GameObject Camera { get { return GameObject.FindWithTag("MainCamera"); } }
    static float FrameY(string frame) { return GameObject.Find(frame).transform.position.y; }

    /// <summary>
    /// The default -1 leaves any stored GameSave untouched, while any nonnegative value is written
    /// before loading; the 30 frames give the scene time to settle.
    /// </summary>
    static void LoadTitle(int save = -1)
    {
        if (save >= 0)
        {
            PlayerPrefs.SetInt("GameSave", save);
        }
        Load("Title", TitleScene.Build);
        Engine.Frames(30);
    }

    /// <summary>
    /// Positions in the tests are read after these 15 frames, once the cursor has finished moving.
    /// </summary>
    static void Move(float vertical)
    {
        Tilt(vertical);
        Engine.Frames(15);
    }

    [Fact]
    public void ConfirmingTheFirstStageClosesTheCutoutAndLoadsOpenning()
    {
        Load("Title", TitleScene.Build);
        var cutout = Cutout;
        Engine.Frames(40);
        // After 40 frames the cutout is fully transparent, which is the state the later alpha of 1
        // is compared against.
        Assert.Equal(0, cutout.color.a);

        Tap("Jump");
        Engine.Frames(60);
        Assert.Equal(8, Camera.transform.position.x, 3);

        Tap("Jump");
        Engine.Frames(60);
        Assert.Equal(1, cutout.color.a);
        Assert.Equal("Openning", Scene);
        Assert.Equal(1, Heard("stageselect"));
    }

    [Fact]
    public void TitleFrameSkipsLockedRowsWrapsAndQuits()
    {
        LoadTitle();
        // From a fresh save, down lands at -4 past the locked rows, a second down wraps to -1, and
        // up returns to -4, giving three cursor sounds.
        Move(-1);
        Assert.Equal(-4, FrameY("TitleFrame"), 3);
        Move(-1);
        Assert.Equal(-1, FrameY("TitleFrame"), 3);
        Move(1);
        Assert.Equal(-4, FrameY("TitleFrame"), 3);
        Assert.Equal(3, Heard("cursor"));

        // At 100 frames the cutout range has reached 1 but quitting waits another 20 frames, and
        // the scene stays Title.
        Tap("Attack");
        Engine.Frames(100);
        Assert.Equal(1, Cutout.Range);
        Assert.False(Engine.Quit);
        Engine.Frames(20);
        Assert.True(Engine.Quit);
        Assert.Equal("Title", Scene);
    }

    [Fact]
    public void SoundTestRowFadesToSoundTest()
    {
        // Save value 5 exposes the sound test row, which the first down move reaches at -2.5.
        LoadTitle(5);
        Move(-1);
        Assert.Equal(-2.5f, FrameY("TitleFrame"), 3);
        Tap("Jump");
        Assert.Equal(1, Heard("enter"));
        Assert.Equal(1, Heard("stageselect"));
        Assert.Equal("Yeah", GameObject.Find("Delphinium").GetComponent<SkeletonAnimation>().AnimationName);
        Engine.Frames(16);
        Assert.Equal(0, Cutout.Range);
        Engine.Frames(36);
        Assert.Equal("SoundTest", Scene);
    }

    [Fact]
    public void SaveIsCreatedUnlocksRowsAndIsReadBackNextRun()
    {
        LoadTitle();
        Assert.True(PlayerPrefs.HasKey("GameSave"));
        Assert.Null(GameObject.Find("Stage-1"));

        PlayerPrefs.SetInt("GameSave", 3);
        PlayerPrefs.Save();
        // The file path is kept across Engine.Reset so the next run reads the value saved here
        // from disk.
        string file = PlayerPrefs.FilePath;
        Engine.Reset();
        PlayerPrefs.FilePath = file;
        LoadTitle();
        Assert.Equal(3, PlayerPrefs.GetInt("GameSave"));
        Assert.NotNull(GameObject.Find("BergamotValley-1"));
        Assert.Null(GameObject.Find("LilyWood-1"));
        Assert.Null(GameObject.Find("SoundTest"));

        LoadTitle(5);
        Assert.NotNull(GameObject.Find("Back"));
        Assert.NotNull(GameObject.Find("SoundTest"));
    }

    [Fact]
    public void StageSelectMovesOverUnlockedRowsLoadsTheStageAndGoesBack()
    {
        LoadTitle(2);
        Tap("Jump");
        Move(1);
        Engine.Frames(45);
        Assert.Equal(8, Camera.transform.position.x, 3);
        Assert.Equal(4, FrameY("StageFrame"), 3);
        Move(1);
        Assert.Equal(-1, FrameY("StageFrame"), 3);
        Move(-1);
        Move(-1);
        Move(-1);
        Assert.Equal(2, FrameY("StageFrame"), 3);

        Tap("Pause");
        Engine.Frames(60);
        Assert.Equal(0, Camera.transform.position.x, 3);
        var delphinium = GameObject.Find("Delphinium");
        Assert.Equal(-3, delphinium.transform.localScale.x, 3);
        Assert.Equal("Idle", delphinium.GetComponent<SkeletonAnimation>().AnimationName);
        Assert.Equal(1, Heard("cancel"));

        Tap("Jump");
        Engine.Frames(60);
        Move(-1);
        Move(-1);
        Tap("Jump");
        Engine.Frames(60);
        Assert.Equal("Stage-2", Scene);
    }

    [Fact]
    public void TitleBarMovesItselfOverActiveRows()
    {
        // Row B is inactive, so the bar's expected positions come only from the active rows A and
        // C.
        var rows = new List<GameObject> { new GameObject("A"), new GameObject("B"), new GameObject("C") };
        rows[1].SetActive(false);
        var bar = Make<TitleBar>("Bar", typeof(AudioSource));
        // Hands the bar the three rows through its _titleMenu field.
        Engine.Set(bar, "_titleMenu", rows);
        Move(-1);
        Assert.Equal(-3, bar.transform.position.y, 3);
        Move(-1);
        Assert.Equal(-1, bar.transform.position.y, 3);
        Move(1);
        Assert.Equal(-3, bar.transform.position.y, 3);
    }
}
