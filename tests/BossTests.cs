/*
 * Drives three bosses (Cattleya, Freesia, Nadeshiko) and a singleton base class through
 * frame-stepped scenarios, checking animations, positions, spawn counts, sounds, the enemy health
 * bar and save data. MakeBoss builds the shared scene: the stage, a grounded player, a canvas
 * holding the nested bar path that Bar looks up, and the boss with an inactive Aura child. Each
 * boss maker then adds that boss's prefabs, clips and animation events. Hit and Defeat are shared
 * steps: Hit waits until the boss can be struck, and Defeat runs from a last hit to the next
 * scene.
 */
using System;
using System.Collections;
using Fungus;
using GameEnv;
using Spine.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Random = UnityEngine.Random;

public class BossTests : GameTest
{
    /// <summary>
    /// Resolves the innermost bar built by MakeBoss; the three names must match the ones in that
    /// loop, or Find gives null.
    /// </summary>
    static Transform Bar { get { return GameObject.FindWithTag("Canvas").transform.Find("HealthBar(Enemy)/Red(Enemy)/Green(Enemy)"); } }

    /// <summary>The boss scene: the stage, the player, the enemy bar and the boss with a hidden child.</summary>
    static T MakeBoss<T>(out Player player) where T : MonoBehaviour
    {
        MakeStage();
        player = MakePlayer();
        player.GetComponent<Animator>().SetBool("grounded", true);
        var canvas = new GameObject("Canvas");
        canvas.tag = "Canvas";
        Transform parent = canvas.transform;
        // Each new bar is parented under the previous one, so the loop builds the chain
        // Canvas/HealthBar(Enemy)/Red(Enemy)/Green(Enemy) rather than three siblings.
        foreach (var part in new[] { "HealthBar(Enemy)", "Red(Enemy)", "Green(Enemy)" })
        {
            var bar = new GameObject(part).transform;
            bar.SetParent(parent);
            parent = bar;
        }
        var boss = Make<T>("Boss", typeof(SkeletonAnimation), typeof(AudioSource), typeof(CapsuleCollider2D), typeof(MeshRenderer), typeof(Rigidbody2D));
        boss.transform.position = new Vector3(8, 0, 0);
        boss.GetComponent<SkeletonAnimation>().AnimationName = "Idle";
        // Aura starts inactive; the tests expect it to turn on after the intro and to be off while
        // Cattleya hides for her special.
        var aura = new GameObject("Aura");
        aura.SetActive(false);
        aura.transform.SetParent(boss.transform);
        // These fields are set on every boss; each maker adds the fields that only its own boss
        // needs.
        Engine.Set(boss, "_player", player.gameObject);
        Engine.Set(boss, "_seAttacked", Clip("hit"));
        Engine.Set(boss, "_bgm", Clip("bossbgm"));
        return boss;
    }

    static Cattleya MakeCattleya(out Player player)
    {
        var boss = MakeBoss<Cattleya>(out player);
        Engine.Set(boss, "_fireBall", Effect("FireBall", typeof(FireBall), typeof(Rigidbody2D)));
        Engine.Set(boss, "_dendrobium", Effect("Dendrobium", typeof(Dendrobium), typeof(Rigidbody2D)));
        return boss;
    }

    /// <summary>
    /// _hp is set first, then the weapon touch waits until invincible clears. Until must succeed
    /// within 120, so a boss that stays invincible fails here instead of silently ignoring the
    /// touch, as a second touch does in the Cattleya hit test.
    /// </summary>
    static void Hit(MonoBehaviour boss, Player player, int hpBefore)
    {
        Engine.Set(boss, "_hp", hpBefore);
        Assert.True(Until(() => !Engine.Get<bool>(boss, "invincible"), 120));
        boss.SendMessage("OnTriggerEnter2D", Part(player, "Weapon"));
    }

    /// <summary>
    /// With hpBefore 1 this is the last hit. In order, it checks the Defeated animation and the
    /// stopped boss music one frame later, the player held (invincible, not keyable), the fanfare
    /// 121 frames later, the door entry 230 frames after that, and then the load of nextScene. HP
    /// is set to 3 beforehand but expected to read 6 two frames into the next scene.
    /// </summary>
    static void Defeat(MonoBehaviour boss, Player player, string nextScene)
    {
        Engine.RegisterScene(nextScene, () => { });
        GamesEnvironment.SetPlayerHP(3);
        Hit(boss, player, 1);
        Engine.Frame();
        Assert.Equal("Defeated", boss.GetComponent<SkeletonAnimation>().AnimationName);
        Assert.Contains("[sound] Music stops bossbgm (loop)", Engine.Log);
        Assert.True(player.invincible);
        Assert.False(player.keyable);
        Engine.Frames(121);
        Assert.Equal(1, Heard("_fanfare"));
        Engine.Frames(230);
        Assert.True(player.GetComponent<Animator>().GetBool("EnterDoor"));
        Assert.True(Until(() => Scene == nextScene, 240));
        Engine.Frames(2);
        Assert.Equal(6, GamesEnvironment.PlayerHP());
    }

    [Fact]
    public void ConversationHoldsTheBossOnFirstEntryAndNotOnARetry()
    {
        Cattleya boss = null;
        FungusExecute trigger = null;
        // Load builds Boss-1 through this lambda. The later SceneManager.LoadScene call for the
        // same name is the retry in the test name: after it, the trigger is already inactive and
        // the Aura is on.
        Load("Boss-1", () =>
        {
            boss = MakeCattleya(out _);
            trigger = Make<FungusExecute>("Trigger");
            Engine.Set(trigger, "_flowchartName", "Intro");
            // The tuple copies the objects made by this run of the builder, so the block's Intro
            // keeps them even if boss and trigger are assigned again later.
            var scene = (boss, trigger);
            Make<Flowchart>("Flowchart").SetBlock("Intro", () => Intro(scene.boss.gameObject, scene.trigger));
        });
        var player = GameObject.FindWithTag("Player").GetComponent<Player>();
        Engine.Frames(60);
        Assert.Equal("Idle", boss.GetComponent<SkeletonAnimation>().AnimationName);

        // A foot touch on the trigger starts the conversation: the player loses control and the
        // stage music stops at once. Intro waits 2 s, which is 120 frames at 60 frames a second.
        // The flash is up at 30 frames, the Aura comes on between 30 and 61, and by 121 the boss
        // music has played and control is back.
        trigger.SendMessage("OnTriggerEnter2D", Part(player, "FootCollider"));
        Assert.False(player.keyable);
        Assert.Contains("[sound] Music stops stagebgm (loop)", Engine.Log);
        Engine.Frames(30);
        Assert.True(GameObject.Find("Flash").GetComponent<UnityEngine.UI.Image>().color.a > 0.5f);
        Assert.False(boss.transform.Find("Aura").gameObject.activeSelf);
        Engine.Frames(31);
        Assert.True(boss.transform.Find("Aura").gameObject.activeSelf);
        Engine.Frames(60);
        Assert.Equal(1, Heard("bossbgm"));
        Assert.True(player.keyable);
        Assert.False(trigger.gameObject.activeSelf);
        Engine.Frames(40);
        Assert.Equal("Walk", boss.GetComponent<SkeletonAnimation>().AnimationName);

        // Reloading the scene leaves the trigger inactive and the Aura active within 3 frames, and
        // the boss walks 40 frames later, as it did after the intro.
        SceneManager.LoadScene("Boss-1");
        Engine.Frames(3);
        Assert.False(trigger.gameObject.activeSelf);
        Assert.True(boss.transform.Find("Aura").gameObject.activeSelf);
        Engine.Frames(40);
        Assert.Equal("Walk", boss.GetComponent<SkeletonAnimation>().AnimationName);
    }

    static IEnumerator Intro(GameObject boss, FungusExecute trigger)
    {
        boss.SendMessage("StartEffect");
        yield return new WaitForSeconds(2);
        boss.SendMessage("ReleaseWait");
        trigger.OnEndConversation();
    }

    [Fact]
    public void CattleyaWalksThenRainsMoreFireAsHpFalls()
    {
        // Starting at x 8, she is walking after 40 frames and stands idle between x 3 and 5 after
        // 170.
        var boss = MakeCattleya(out _);
        Engine.Frames(40);
        Assert.Equal("Walk", boss.GetComponent<SkeletonAnimation>().AnimationName);
        Engine.Frames(130);
        Assert.InRange(boss.transform.position.x, 3f, 5f);
        Assert.Equal("Idle", boss.GetComponent<SkeletonAnimation>().AnimationName);

        // With the draw condition at 0.66 or above, 300 frames give 15 fireballs at angle 90. At
        // _hp 8 the same 300 frames give 21 more, for 36 in all.
        Seed(() => Random.Range(0f, 1f) >= 0.66f);
        Engine.Frames(300);
        Assert.Equal(15, Spawned.Of("FireBall"));
        Assert.Equal(90, GameObject.Find("FireBall(Clone)").GetComponent<FireBall>()._angle);

        Engine.Set(boss, "_hp", 8);
        Assert.True(Until(() => boss.GetComponent<SkeletonAnimation>().AnimationName == "Walk", 120));
        Engine.Frames(150);
        Seed(() => Random.Range(0f, 1f) >= 0.66f);
        Engine.Frames(300);
        Assert.Equal(15 + 21, Spawned.Of("FireBall"));
    }

    [Fact]
    public void CattleyaTakesHitsHidesForHerSpecialAndIsDefeated()
    {
        var boss = MakeCattleya(out var player);
        PlayerPrefs.SetInt("GameSave", 1);
        Engine.Frames(2);
        // Two weapon touches in a row leave _hp at 19 with a single hit sound, so the second lands
        // while she is invincible; the bar has moved to x −15. A body touch then leaves the player
        // at 5 HP.
        boss.OnTriggerEnter2D(Part(player, "Weapon"));
        boss.OnTriggerEnter2D(Part(player, "Weapon"));
        Assert.Equal(19, Engine.Get<int>(boss, "_hp"));
        Assert.Equal(1, Heard("hit"));
        Assert.Equal(-15, Bar.localPosition.x, 3);
        boss.OnTriggerEnter2D(Part(player, "BodyCollider"));
        Assert.Equal(5, GamesEnvironment.PlayerHP());

        // After a hit from _hp 5 she hides, with renderer, collider and Aura off, and drops
        // guard-breaking fireballs. She reappears at x 8 with 12 fireballs and 10 Dendrobium
        // spawned in all.
        Hit(boss, player, 5);
        Assert.True(Until(() => !boss.GetComponent<MeshRenderer>().enabled, 400));
        Assert.False(boss.GetComponent<CapsuleCollider2D>().enabled);
        Assert.False(boss.transform.Find("Aura").gameObject.activeSelf);
        Assert.True(Until(() => !boss.GetComponent<MeshRenderer>().enabled && Spawned.Of("FireBall") > 0, 400));
        Assert.True(GameObject.Find("FireBall(Clone)").GetComponent<FireBall>().guardbreak);
        Assert.True(Until(() => boss.GetComponent<MeshRenderer>().enabled, 1500));
        Assert.Equal(new Vector3(8, 0, 0), boss.transform.position);
        Assert.Equal(12, Spawned.Of("FireBall"));
        Assert.Equal(10, Spawned.Of("Dendrobium"));

        // Beating Cattleya raises GameSave from the 1 set above to 3 and loads BergamotValley-1.
        Defeat(boss, player, "BergamotValley-1");
        Assert.Equal(3, PlayerPrefs.GetInt("GameSave"));
    }

    static Freesia MakeFreesia(out Player player)
    {
        var boss = MakeBoss<Freesia>(out player);
        // The warning prefab holds its own effect. The Shot events sit at 0.3 and 0.4 in Attack
        // and at 0.5 in JumpingAttack, which fits the two bullets counted after one Attack.
        Engine.Set(boss, "_freesiaBullet", Effect("Bullet", typeof(FreesiaBullet), typeof(Rigidbody2D)));
        var warn = Effect("Warn", typeof(Warn), typeof(BoxCollider2D));
        Engine.Set(warn.GetComponent<Warn>(), "bulletEffect", Effect());
        Engine.Set(boss, "_warn", warn);
        Engine.Set(boss, "_seAlert", Clip("alert"));
        var spine = boss.GetComponent<SkeletonAnimation>();
        spine.Define("Attack", 1, ("Shot", 0.3f), ("Shot", 0.4f));
        spine.Define("JumpingAttack", 1, ("Shot", 0.5f));
        return boss;
    }

    [Fact]
    public void FreesiaWalksShootsAheadAndFromTheAir()
    {
        var boss = MakeFreesia(out var player);
        player.transform.position = new Vector3(-4, 0, 0);
        // The draw conditions split [0, 1) into bands. From 0.4 to 0.6 she walks to x 0 and idles.
        // From 0.6 to 0.85 she makes the aimed Attack, with its alert and two bullets flying left
        // towards the player at x −4. From 0.85 up she does the JumpingAttack.
        Seed(() => Random.Range(0f, 1f) is var r && r >= 0.4f && r < 0.6f);
        Engine.Frames(200);
        Assert.Equal(0, boss.transform.position.x, 3);
        Assert.Equal("Idle", boss.GetComponent<SkeletonAnimation>().AnimationName);

        Seed(() => Random.Range(0f, 1f) is var r && r >= 0.6f && r < 0.85f);
        Assert.True(Until(() => boss.GetComponent<SkeletonAnimation>().AnimationName == "Attack", 60));
        Assert.Equal(1, Heard("alert"));
        Engine.Frames(40);
        Assert.Equal(2, Spawned.Of("Bullet"));
        Assert.True(GameObject.Find("Bullet(Clone)").GetComponent<Rigidbody2D>().velocity.x < 0);
        Assert.True(Until(() => boss.GetComponent<SkeletonAnimation>().AnimationName == "Idle", 60));
        Engine.Frames(15);
        Seed(() => Random.Range(0f, 1f) >= 0.85f);
        Assert.True(Until(() => boss.GetComponent<SkeletonAnimation>().AnimationName == "JumpingAttack", 60));
        // Both Attack bullets are removed so that the next Find returns a bullet fired during the
        // jump.
        UnityEngine.Object.Destroy(GameObject.Find("Bullet(Clone)"));
        Engine.Frame();
        UnityEngine.Object.Destroy(GameObject.Find("Bullet(Clone)"));
        Engine.Frames(181);
        // After the jump she is at y 2 and at 8/9 of the player's x, about −3.56, and her bullets
        // fall straight down.
        Assert.Equal(new Vector3(-4 * 8f / 9, 2, 0), boss.transform.position);
        Assert.True(Spawned.Of("Bullet") >= 5);
        var down = GameObject.Find("Bullet(Clone)").GetComponent<Rigidbody2D>().velocity;
        Assert.True(down.y < 0 && Math.Abs(down.x) < 1e-3);
    }

    [Fact]
    public void FreesiaRainsWarningsBelowFiveAndLeavesForTitle()
    {
        var boss = MakeFreesia(out var player);
        // Below 0.4 is the band not used by the other test. The hit takes _hp from 5 to 4 and
        // moves the bar to x −220. She goes hidden to (100, 100, 0) and returns at (8, 3, 0) after
        // 254 warnings.
        Seed(() => Random.Range(0f, 1f) < 0.4f);
        Engine.Frames(2);
        Hit(boss, player, 5);
        Assert.Equal(4, Engine.Get<int>(boss, "_hp"));
        Assert.Equal(-220, Bar.localPosition.x, 3);
        Assert.True(Until(() => boss.transform.position == new Vector3(100, 100, 0), 200));
        Assert.False(boss.GetComponent<MeshRenderer>().enabled);
        Assert.True(Until(() => boss.GetComponent<MeshRenderer>().enabled, 1500));
        Assert.Equal(new Vector3(8, 3, 0), boss.transform.position);
        Assert.Equal(254, Spawned.Of("Warn"));

        // Beating Freesia loads Title and removes the GameSave key, where the other two bosses
        // write a value.
        Defeat(boss, player, "Title");
        Assert.False(PlayerPrefs.HasKey("GameSave"));
    }

    [Fact]
    public void FreesiaHitInHerOpeningWaitStaysDefeated()
    {
        var boss = MakeFreesia(out var player);
        var spine = boss.GetComponent<SkeletonAnimation>();
        Engine.Set(boss, "isSpecialAttack", true);
        Engine.RegisterScene("Title", () => { });
        Seed(() => Random.Range(0f, 1f) is var r && r >= 0.6f && r < 0.85f);
        Engine.Frames(5);
        Assert.True(Engine.Get<bool>(boss, "isActing"));
        Hit(boss, player, 1);
        Engine.Frame();
        // Until ends when the animation leaves Defeated or Title loads. The next assertions
        // require that she never left Defeated and that no bullet was fired, even though the draw
        // condition picks the Attack band.
        Assert.True(Until(() => spine.AnimationName != "Defeated" || Scene == "Title", 900));
        Assert.Equal("Defeated", spine.AnimationName);
        Assert.Equal(0, Spawned.Of("Bullet"));
    }

    static Nadeshiko MakeNadeshiko(out Player player)
    {
        var boss = MakeBoss<Nadeshiko>(out player);
        var cut = Effect("Cut");
        new GameObject("Blade").transform.SetParent(cut.transform);
        Engine.Set(boss, "_cut", cut);
        Engine.Set(boss, "_cut2", Effect("Cut2"));
        Engine.Set(boss, "_sword", Effect("Sword", typeof(PolygonCollider2D), typeof(DamageObject)));
        Engine.Set(boss, "_seFly", Clip("fly"));
        var spine = boss.GetComponent<SkeletonAnimation>();
        spine.Define("Cut", 0.5f);
        spine.Define("JumpAttack", 1, ("Vanish", 0.2f), ("Appear", 0.6f));
        return boss;
    }

    [Fact]
    public void NadeshikoSlashesJumpsStrikesAndTeleports()
    {
        var boss = MakeNadeshiko(out var player);
        var spine = boss.GetComponent<SkeletonAnimation>();
        boss.transform.position = new Vector3(3, 0, 0);
        Engine.Frames(3);
        Assert.Equal("Walk", spine.AnimationName);
        Assert.True(boss.GetComponent<Rigidbody2D>().velocity.x < 0);
        Assert.True(Until(() => spine.AnimationName == "Cut", 120));
        Engine.Frame();
        Assert.Equal(1, Spawned.Of("Cut"));
        Assert.Equal(boss.transform.position.x, GameObject.Find("Cut(Clone)").transform.position.x, 3);

        // Range(0, 3) gives 0, 1 or 2, and the test maps each value to a move: 1 to the jump
        // attack, 2 to the sword on the player, and 0 to a stop followed by a teleport slash.
        Seed(() => Random.Range(0, 3) == 1);
        Assert.True(Until(() => spine.AnimationName == "JumpAttack", 120));
        float from = boss.transform.position.x;
        // At 60 frames a second, 15 frames (0.25 s) is past the Vanish event at 0.2, and 40 frames
        // (about 0.67 s) is past Appear at 0.6. This matches the skeleton's A going to 0 with
        // simulation off, then back to 1 with Cut2 spawned, after a jump of 6 units.
        Engine.Frames(15);
        Assert.Equal(0, spine.skeleton.A);
        Assert.False(boss.GetComponent<Rigidbody2D>().simulated);
        Engine.Frames(25);
        Assert.Equal(1, spine.skeleton.A);
        Assert.Equal(1, Spawned.Of("Cut2"));
        Assert.Equal(6, Math.Abs(boss.transform.position.x - from), 3);

        Seed(() => Random.Range(0, 3) == 2);
        // The sword spawns on the player's position. Its collider is on 61 frames later, without
        // guard break, and the sword is gone 10 frames after that.
        Assert.True(Until(() => Spawned.Of("Sword") == 1, 200));
        Assert.Equal(player.transform.position, GameObject.Find("Sword(Clone)").transform.position);
        Engine.Frames(61);
        Assert.True(GameObject.Find("Sword(Clone)").GetComponent<PolygonCollider2D>().enabled);
        Assert.False(GameObject.Find("Sword(Clone)").GetComponent<DamageObject>().guardbreak);
        Engine.Frames(10);
        Assert.Null(GameObject.Find("Sword(Clone)"));
        Engine.Frames(20);
        Seed(() => Random.Range(0, 3) == 0);
        Assert.True(Until(() => spine.AnimationName == "Idle", 120));
        // With the player at −8 and the boss at 2, the next Cut finds the boss at −6, two units to
        // the player's right.
        player.transform.position = new Vector3(-8, 0, 0);
        boss.transform.position = new Vector3(2, 0, 0);
        Assert.True(Until(() => spine.AnimationName == "Cut", 200));
        Assert.Equal(-6, boss.transform.position.x, 3);
        Engine.Frame();
        Assert.Equal(2, Spawned.Of("Cut"));
    }

    [Fact]
    public void NadeshikoBarrageBelowFiveAndDefeatKeepsHigherSave()
    {
        var boss = MakeNadeshiko(out var player);
        player.transform.position = new Vector3(-8, 0, 0);
        PlayerPrefs.SetInt("GameSave", 5);
        Engine.Frames(2);
        Hit(boss, player, 5);
        var fx = GamesEnvironment.PostEffect();
        // Slice shading spans the barrage: it turns on while the boss is hidden and off once she
        // is visible again at (8, 0, 0). By then 42 swords have been spawned, the sum written out
        // below.
        Assert.True(Until(() => fx.sliceShading, 300));
        Assert.False(boss.GetComponent<MeshRenderer>().enabled);
        Assert.True(Until(() => !fx.sliceShading, 2400));
        Assert.Equal(new Vector3(8, 0, 0), boss.transform.position);
        Assert.True(boss.GetComponent<MeshRenderer>().enabled);
        Assert.Equal(1 + 1 + 3 + 3 + 11 + 9 + 2 + 2 + 5 + 5, Spawned.Of("Sword"));

        Defeat(boss, player, "LilyWood-1");
        // GameSave starts at 5 and is still 5 after LilyWood-1, so a higher save survives this
        // boss's defeat.
        Assert.Equal(5, PlayerPrefs.GetInt("GameSave"));
    }

    class Solo : SingletonMonoBehaviour<Solo>
    {
    }

    [Fact]
    public void SingletonKeepsOneAndLogsWhenThereIsNone()
    {
        // Reflection clears the base class's static instance field, so Instance starts as null and
        // an error naming Solo is logged.
        typeof(SingletonMonoBehaviour<Solo>).GetField("instance", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
        Assert.Null(Solo.Instance);
        Assert.Contains(Engine.Log, l => l.StartsWith("[error]") && l.Contains("Solo"));

        // The first Solo made becomes the instance. After one frame the second component is
        // destroyed, which Unity's bool operator reports as false, while its GameObject remains.
        var first = Make<Solo>("First");
        Assert.Same(first, Solo.Instance);
        var second = Make<Solo>("Second");
        Engine.Frame();
        Assert.Same(first, Solo.Instance);
        Assert.True(first);
        Assert.False(second);
        Assert.True(second.gameObject);
    }
}
