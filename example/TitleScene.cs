using System;
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Does the editor's part for the Title scene: makes the objects the scene holds, with the game's
/// own components and the values the inspector would give them.
/// </summary>
public static class TitleScene
{
    public static readonly List<string> StageScenes = new List<string> { "Stage-1", "Stage-2", "BergamotValley-1", "LilyWood-1" };

    public static void Build()
    {
        var camera = MakeCamera(false);
        MakeMusic();

        var delphinium = new GameObject("Delphinium", typeof(SkeletonAnimation));
        delphinium.transform.localScale = new Vector3(-3, 3, 1);
        delphinium.GetComponent<SkeletonAnimation>().AnimationName = "Idle";

        var titleFrame = Frame("TitleFrame", new Vector3(0, -1, 0));
        var stageFrame = Frame("StageFrame", new Vector3(14.3f, 4f, -0.01f));

        var titleMenu = new List<GameObject>();
        foreach (var row in new[] { "Start", "SoundTest", "Quit" })
        {
            titleMenu.Add(new GameObject(row));
        }
        titleMenu[1].SetActive(false);

        var stageMenu = new List<GameObject>();
        for (int i = 0; i < 6; i++)
        {
            var row = new GameObject(i == 0 ? "Openning" : (i == 5 ? "Back" : StageScenes[i - 1]));
            row.SetActive(i == 0);
            stageMenu.Add(row);
        }

        var title = new GameObject("TitleBehavior", typeof(TitleBehavior), typeof(AudioSource)).GetComponent<TitleBehavior>();
        Engine.Set(title, "_titleFrame", titleFrame);
        Engine.Set(title, "_stageFrame", stageFrame);
        Engine.Set(title, "_camera", camera);
        Engine.Set(title, "_delphinium", delphinium);
        Engine.Set(title, "_titleMenu", titleMenu);
        Engine.Set(title, "_stageMenu", stageMenu);
        Engine.Set(title, "_sceneName", new List<string>(StageScenes));
        Engine.Set(title, "_seEnter", new AudioClip { name = "enter" });
        Engine.Set(title, "_seCancel", new AudioClip { name = "cancel" });
        Engine.Set(title, "_seStageSelect", new AudioClip { name = "stageselect" });
    }

    /// <summary>The camera tagged MainCamera, with the "Cutout" and "Flash" images its effects use.</summary>
    public static GameObject MakeCamera(bool tracePlayer)
    {
        var camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        camera.transform.position = new Vector3(0, 0, -10);
        var mainCamera = camera.AddComponent<MainCamera>();
        Engine.Set(mainCamera, "tracePlayer", tracePlayer);
        Engine.Set(mainCamera, "pauseShader", new Material { name = "Pause" });
        Engine.Set(mainCamera, "sliceShader", new Material { name = "Slice" });

        new GameObject("Cutout", typeof(RectTransform), typeof(FadeImage)).GetComponent<FadeImage>().Range = 1;
        new GameObject("Flash", typeof(RectTransform), typeof(Image)).GetComponent<Image>().color = new Color(0, 0, 0, 0);
        return camera;
    }

    public static Music MakeMusic()
    {
        var music = new GameObject("Music", typeof(Music), typeof(AudioSource));
        music.GetComponent<AudioSource>().loop = true;
        return music.GetComponent<Music>();
    }

    static GameObject Frame(string name, Vector3 position)
    {
        var frame = new GameObject(name, typeof(AudioSource));
        frame.transform.position = position;
        frame.GetComponent<AudioSource>().clip = new AudioClip { name = "cursor" };
        return frame;
    }
}
