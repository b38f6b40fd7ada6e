using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using GameEnv;
using Spine.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts each test on a fresh engine, as a new run of the game, and builds the objects the game's
/// scenes hold.
/// </summary>
public abstract class GameTest
{
    protected GameTest()
    {
        Engine.Reset();
        PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".txt");
        // Statics that live as long as the game's process does.
        typeof(Music).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        typeof(GamesEnvironment).GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        Stage._sceneName = string.Empty;
        Spawned.Names.Clear();
    }

    /// <summary>Counts the copies of prefabs that have come into the scene, by name.</summary>
    protected class Spawned : MonoBehaviour
    {
        public static readonly List<string> Names = new List<string>();

        public static int Count
        {
            get { return Names.Count; }
        }

        public static int Of(string prefab)
        {
            return Names.Count(n => n == prefab + "(Clone)");
        }

        void Awake()
        {
            Names.Add(name);
        }
    }

    protected static GameObject Effect(string name = "Effect", params Type[] components)
    {
        return Engine.Prefab(new GameObject(name, components.Append(typeof(Spawned)).ToArray()));
    }

    /// <summary>Runs frames until the condition holds, at most max of them; says whether it came.</summary>
    protected static bool Until(Func<bool> condition, int max)
    {
        for (int i = 0; i < max && !condition(); i++)
        {
            Engine.Frame();
        }
        return condition();
    }

    /// <summary>Seeds Random so that its next draw passes the test, as a scene run wanting that branch.</summary>
    protected static void Seed(Func<bool> nextDrawPasses)
    {
        int seed = 0;
        for (; ; seed++)
        {
            UnityEngine.Random.InitState(seed);
            if (nextDrawPasses())
            {
                break;
            }
        }
        UnityEngine.Random.InitState(seed);
    }

    /// <summary>A stage with the player in it, after its first frame.</summary>
    protected static Player Spawn()
    {
        MakeStage();
        var player = MakePlayer();
        Engine.Frame();
        return player;
    }

    protected static void Tap(string button)
    {
        Input.SetButton(button, true);
        Engine.Frame();
        Input.SetButton(button, false);
        Engine.Frame();
    }

    protected static void Tilt(float vertical)
    {
        Input.SetAxis("Vertical", vertical);
        Engine.Frame();
        Input.SetAxis("Vertical", 0);
        Engine.Frame();
    }

    protected static int Heard(string clip)
    {
        return Engine.Log.Count(l => l.StartsWith("[sound]") && l.Contains(" plays ") && (l.EndsWith(" " + clip) || l.EndsWith(" " + clip + " (loop)")));
    }

    protected static FadeImage Cutout
    {
        get { return GameObject.Find("Cutout").GetComponent<FadeImage>(); }
    }

    protected static string Scene
    {
        get { return SceneManager.GetActiveScene().name; }
    }

    protected static void Load(string scene, Action build)
    {
        Engine.RegisterScene(scene, build);
        SceneManager.LoadScene(scene);
        Engine.Frames(2);
    }

    protected static T Make<T>(string name, params Type[] others) where T : Component
    {
        return new GameObject(name, others.Prepend(typeof(T)).ToArray()).GetComponent<T>();
    }

    protected static AudioClip Clip(string name)
    {
        return new AudioClip { name = name };
    }

    /// <summary>A stage scene's fixed objects: the tracing camera, Cutout, Flash, Music and the StageManager.</summary>
    protected static Stage MakeStage(bool tracePlayer = true)
    {
        TitleScene.MakeCamera(tracePlayer);
        TitleScene.MakeMusic();
        var stage = Make<Stage>("StageManager");
        stage.tag = "StageManager";
        Engine.Set(stage, "_clip", Clip("stagebgm"));
        return stage;
    }

    /// <summary>The player as a stage holds it, with its weapon, foot and body colliders.</summary>
    protected static Player MakePlayer()
    {
        var player = Make<Player>("Player", typeof(Animator), typeof(Rigidbody2D), typeof(AudioSource), typeof(SkeletonAnimation));
        player.tag = "Player";
        player.GetComponent<SkeletonAnimation>().AnimationName = "Idle";
        foreach (var se in new[] { "Jump", "Slash", "Step", "Damage", "Swim", "DropWater", "Pause", "Guard" })
        {
            Engine.Set(player, "_se" + se, Clip(se.ToLowerInvariant()));
        }
        var weapon = new GameObject("Weapon", typeof(BoxCollider2D));
        weapon.tag = "PlayerWeapon";
        weapon.SetActive(false);
        var foot = new GameObject("FootCollider", typeof(PlayerFootCollider), typeof(CircleCollider2D), typeof(CircleCollider2D));
        foot.tag = "PlayerFoot";
        var body = new GameObject("BodyCollider", typeof(PlayerBodyCollider), typeof(CapsuleCollider2D), typeof(CapsuleCollider2D));
        body.tag = "PlayerBody";
        foreach (var child in new[] { weapon, foot, body })
        {
            child.transform.SetParent(player.transform, false);
        }
        return player;
    }

    protected static Collider2D Part(Player player, string name)
    {
        return player.transform.Find(name).GetComponent<Collider2D>();
    }

    protected static Collider2D Touch(string tag, string name = "Touch")
    {
        var thing = new GameObject(name, typeof(BoxCollider2D));
        thing.tag = tag;
        return thing.GetComponent<Collider2D>();
    }
}
