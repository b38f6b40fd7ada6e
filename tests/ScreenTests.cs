/*
 * Builds the sound test, staff roll, music, stage and camera objects the way their scenes hold
 * them, fills their serialized fields with Engine.Set, then runs frames and input. Results are
 * read from the Music's AudioSource, the active scene name, transform positions, shader values and
 * the engine log. The base class clears the Music and GamesEnvironment statics before each test,
 * so Music.Instance belongs to the current test. Load registers a scene builder and runs two
 * frames, so each loaded scene has started before its asserts.
 */
using System.Collections.Generic;
using GameEnv;
using Spine.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class ScreenTests : GameTest
{
    [Fact]
    public void SoundTestPlaysTheRowsTrackAndLastRowGoesToTitle()
    {
        TitleScene.MakeCamera(false);
        var music = TitleScene.MakeMusic();
        var menu = new GameObject("Menu");
        var tracks = new List<AudioClip>();
        // Eight rows matched to eight tracks by index.
        for (int i = 0; i < 8; i++)
        {
            new GameObject("Row" + i).transform.SetParent(menu.transform);
            tracks.Add(Clip("track" + i));
        }
        var soundTest = Make<SoundTest>("SoundTest", typeof(AudioSource));
        var delphinium = Make<SkeletonAnimation>("Delphinium");
        var title = Make<Text>("TitleName");
        Engine.Set(soundTest, "_frame", new GameObject("Frame", typeof(AudioSource)));
        Engine.Set(soundTest, "_menuObj", menu);
        Engine.Set(soundTest, "_delphinium", delphinium.gameObject);
        Engine.Set(soundTest, "_titleName", title.gameObject);
        Engine.Set(soundTest, "_audio", tracks);
        Engine.Set(soundTest, "_seSelect", Clip("select"));
        // Lets the screen settle for 40 frames before the first input.
        Engine.Frames(40);

        // One step down selects row 1, and Jump plays track1 through the Music object's source.
        Tilt(-1);
        Tap("Jump");
        Assert.Equal("track1", music.GetComponent<AudioSource>().clip.name);
        Assert.Equal("Original Title: 束の間の休息", title.text);
        // The animation is only checked to be one of the set, so any choice from it passes.
        Assert.Contains(delphinium.AnimationName, new[] { "Idle", "Fall", "Idle2", "Jump", "Squat", "Swim", "SwimIdle", "Walk", "Yeah" });

        // With row 0 hidden, moving up and confirming ends in Yeah, then Title after 60 frames.
        menu.transform.GetChild(0).gameObject.SetActive(false);
        Tilt(1);
        Tap("Jump");
        Assert.Equal("Yeah", delphinium.AnimationName);
        Engine.Frames(60);
        Assert.Equal("Title", Scene);
    }

    [Fact]
    public void StaffRollScrollsCreditsWalksAndReturnsToTitle()
    {
        TitleScene.MakeCamera(false);
        var music = TitleScene.MakeMusic().GetComponent<AudioSource>();
        var roll = new GameObject("StaffRoll", typeof(RectTransform));
        var credits = new List<Transform>();
        // Credits start below the view, 200 apart.
        foreach (var y in new[] { -300f, -500f, -700f })
        {
            var credit = new GameObject("Credit", typeof(RectTransform)).transform;
            credit.SetParent(roll.transform);
            credit.localPosition = new Vector3(0, y, 0);
            credits.Add(credit);
        }
        var staffRoll = Make<StaffRoll>("Director");
        var delphinium = new GameObject("Delphinium");
        Engine.Set(staffRoll, "_delphinium", delphinium);
        Engine.Set(staffRoll, "_ranunculus", new GameObject("Ranunculus"));
        Engine.Set(staffRoll, "_staffRoll", roll);

        // The first frame turns music looping off.
        Engine.Frame();
        Assert.False(music.loop);
        // After 600 frames the first credit has risen to 300 while the second is still at −500.
        // The credits scroll one after another, and the second reaches 500 after 600 more frames.
        Engine.Frames(600);
        Assert.Equal(300, credits[0].localPosition.y, 2);
        Assert.Equal(-500, credits[1].localPosition.y, 2);
        Assert.Equal(10, delphinium.transform.position.x, 1);
        Engine.Frames(600);
        Assert.Equal(500, credits[1].localPosition.y, 2);
        // After the last credit rises past 70, the music stop is logged with no clip and looping
        // is still off. Looping returns and Title loads 60 frames later.
        Engine.Frames(725);
        Assert.True(credits[2].localPosition.y > 70);
        Assert.Contains("[sound] Music stops nothing", Engine.Log);
        Assert.False(music.loop);
        Engine.Frames(60);
        Assert.True(music.loop);
        Assert.Equal("Title", Scene);
    }

    [Fact]
    public void MusicSurvivesLoadsAndRestartsOnlyWhenItMust()
    {
        Load("A", () => TitleScene.MakeMusic());
        var music = Music.Instance;
        var source = music.GetComponent<AudioSource>();
        // Two clips with the same name play only once.
        music.ChangeMusic(Clip("a"));
        music.ChangeMusic(Clip("a"));
        Assert.Equal(1, Heard("a"));
        music.ChangeMusic(Clip("b"));
        // After StopMusic, asking for the current clip again restarts it.
        music.StopMusic();
        Assert.False(source.isPlaying);
        music.ChangeMusic(Clip("b"));
        Assert.Equal(2, Heard("b"));
        // NoLoop flips looping each call: off, then on again.
        music.NoLoop();
        Assert.False(source.loop);
        music.NoLoop();
        Assert.True(source.loop);

        Music copy = null;
        // Loading B builds a second Music. The first stays as the instance and the copy is
        // destroyed.
        Load("B", () => copy = TitleScene.MakeMusic());
        Engine.Frame();
        Assert.Same(music, Music.Instance);
        Assert.True(music);
        Assert.False(copy);
    }

    [Fact]
    public void StagePlaysItsMusicRelinksTheCameraAndKnowsARepeatedScene()
    {
        // The stage is built without a player, so the player comes from the prefab registered at
        // this path.
        Engine.Prefab(MakePlayer().gameObject, "Prefabs/Player");
        Load("Stage-1", () => MakeStage(false));
        Engine.Frame();
        Assert.True(GameObject.FindWithTag("Player"));
        var stage = GameObject.FindWithTag("StageManager").GetComponent<Stage>();
        // On the first load from another scene, the stage counts as a transition and plays its BGM
        // once.
        Assert.True(stage.isTransitionScene);
        Assert.Equal(1, Heard("stagebgm"));
        var first = GamesEnvironment.PostEffect();

        // Reloading the same scene is not a transition, so the BGM is not played again. The post
        // effect is relinked to the new scene's main camera.
        SceneManager.LoadScene("Stage-1");
        Engine.Frames(2);
        stage = GameObject.FindWithTag("StageManager").GetComponent<Stage>();
        Assert.False(stage.isTransitionScene);
        Assert.Equal(1, Heard("stagebgm"));
        Assert.NotSame(first, GamesEnvironment.GetInstance()._postFx);
        Assert.Same(GameObject.FindWithTag("MainCamera").GetComponent<MainCamera>(), GamesEnvironment.PostEffect());
    }

    [Fact]
    public void CameraFollowsThePlayerWithinItsBounds()
    {
        MakeStage();
        var player = MakePlayer();
        player.transform.position = new Vector3(20, 2, 0);
        var camera = GameObject.FindWithTag("MainCamera").GetComponent<MainCamera>();
        // The player's x of 20 lies outside the bounds, so the target x is clamped to 5.
        camera._min = new Vector2(-5, -5);
        camera._max = new Vector2(5, 5);
        Engine.Frames(2);
        // Each frame moves 5% of the remaining distance: 0.25 after the first frame, then 0.25 +
        // 0.05 × 4.75 = 0.4875.
        Assert.Equal(5 * 0.05f * (2 - 0.05f), camera.transform.position.x, 3);
        Engine.Frames(300);
        // After 300 frames the camera settles at the clamped target, keeping z at −10.
        Assert.Equal(5, camera.transform.position.x, 2);
        Assert.Equal(2, camera.transform.position.y, 2);
        Assert.Equal(-10, camera.transform.position.z, 2);
    }

    [Fact]
    public void CameraEffectsShakeFlashPauseSliceAndFade()
    {
        Load("Stage-1", () => TitleScene.MakeCamera(false));
        Engine.Frames(40);
        // After 40 frames the cutout of a loaded scene is fully open.
        Assert.Equal(0, Cutout.Range);
        var fx = GamesEnvironment.PostEffect();
        var start = fx.transform.position;

        // The shake moves the camera, then puts it back exactly where it started.
        fx.Shake(1, 0.5f);
        Engine.Frames(5);
        Assert.NotEqual(start, fx.transform.position);
        Engine.Frames(30);
        Assert.Equal(start, fx.transform.position);

        var flash = GameObject.Find("Flash").GetComponent<Image>();
        // The flash is near alpha 0.8 at frame 30 and gone by frame 61.
        fx.Flash(new Color(1, 0, 0, 0.8f), 1);
        Engine.Frames(30);
        Assert.Equal(0.8f, flash.color.a, 1);
        Engine.Frames(31);
        Assert.Equal(0, flash.color.a);

        var pause = Engine.Get<Material>(fx, "pauseShader");
        // The pause shader rises to about 0.995 over 20 frames. After unpausing, shading stays on
        // for 10 frames and is off by 20, with the value near 0.005.
        fx.Pause(true);
        Assert.True(fx.pauseShading);
        Engine.Frames(20);
        Assert.Equal(0.995f, pause.GetFloat("_Value"), 2);
        fx.Pause(false);
        Engine.Frames(10);
        Assert.True(fx.pauseShading);
        Engine.Frames(10);
        Assert.False(fx.pauseShading);
        Assert.Equal(0.005f, pause.GetFloat("_Value"), 2);

        // The slice shading switches on and off at once, with a fixed value of 0.08.
        fx.Slice(true);
        Assert.True(fx.sliceShading);
        Assert.Equal(0.08f, Engine.Get<Material>(fx, "sliceShader").GetFloat("_Value"));
        fx.Slice(false);
        Assert.False(fx.sliceShading);

        // A fade to "none" closes the cutout but stays in Stage-1.
        fx.SceneFade("none");
        Engine.Frames(40);
        Assert.Equal(1, Cutout.Range);
        Assert.Equal("Stage-1", Scene);
        // A fade to a real scene loads it once more, then opens the cutout again within 40 frames.
        fx.SceneFade("Stage-1");
        Engine.Frames(31);
        Assert.Equal(1, Engine.Log.FindAll(l => l == "[scene] loaded Stage-1").Count - 1);
        Engine.Frames(40);
        Assert.Equal(0, Cutout.Range);
    }
}
