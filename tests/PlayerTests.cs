/*
 * Checks how the player reacts to input axes and buttons, to messages sent to its child colliders
 * and to direct calls such as Damage and Recover, through frames run by the engine. The
 * constructor builds a stage and the player with Spawn, so every test begins after the player's
 * first frame at full HP, which is 6 (a 2-point hit leaves 4). Results are read from the
 * rigidbody, the Animator parameters, the shared GamesEnvironment HP and the engine log, where
 * Heard counts sound plays. The two scene-loading tests replace that player, one with a fresh one
 * from the loaded stage.
 */
using GameEnv;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PlayerTests : GameTest
{
    /// <summary>
    /// xUnit builds a new test object for every Fact, so these fields always point at that test's
    /// own player.
    /// </summary>
    Player _player;
    Animator _animator;
    Rigidbody2D _body;

    public PlayerTests()
    {
        _player = Spawn();
        _animator = _player.GetComponent<Animator>();
        _body = _player.GetComponent<Rigidbody2D>();
    }

    /// <summary>
    /// Touches the foot collider with a Block-tagged object; only its name changes between ground
    /// and ice, so the player's ice handling must come from that name.
    /// </summary>
    void Stand(string ground = "Ground")
    {
        Part(_player, "FootCollider").SendMessage("OnTriggerStay2D", Touch("Block", ground));
    }

    [Fact]
    public void RunningIsCappedTurnsSlidesOnIceAndIdles()
    {
        // Pressing left gives -1 on the first frame and reaches the -6 cap by 61 frames; the
        // sprite faces left through a negative x scale.
        Input.SetAxis("Horizontal", -1);
        Engine.Frame();
        Assert.Equal(-1, _body.velocity.x, 3);
        Assert.Equal(-1, _animator.GetFloat("v_x"), 3);
        Engine.Frames(60);
        Assert.Equal(-6, _body.velocity.x, 2);
        Assert.Equal(-1, _player.transform.localScale.x, 3);
        // Out-of-range speeds are clamped in one frame, (-9, -30) becoming (-6, -15), so the run
        // and fall caps are 6 and 15.
        _body.velocity = new Vector2(-9, -30);
        Engine.Frame();
        Assert.Equal(new Vector2(-6, -15), _body.velocity);
        // The body keeps its upward 30, but the animator's vertical parameter is capped at 20.
        _body.velocity = new Vector2(0, 30);
        Engine.Frame();
        Assert.Equal(20, _animator.GetFloat("v_y"), 3);

        Input.SetAxis("Horizontal", 1);
        _body.velocity = Vector2.zero;
        // On ice, one frame from rest gives only 0.1 instead of 1. The speed then stays at 0.1
        // after the input is released, so no friction applies.
        Stand("Ice");
        Engine.Frame();
        Assert.Equal(0.1f, _body.velocity.x, 3);
        Input.SetAxis("Horizontal", 0);
        Engine.Frames(30);
        Assert.Equal(0.1f, _body.velocity.x, 3);

        // About 690 frames without input changes the Spine animation to the second idle.
        Engine.Frames(600);
        Assert.Equal("Idle2", _player.GetComponent<SkeletonAnimation>().AnimationName);
    }

    [Fact]
    public void FootGroundsAndBodySplashesInWater()
    {
        // Jumping is set first to show that landing clears it.
        _animator.SetBool("jumping", true);
        Stand();
        Assert.True(_animator.GetBool("grounded"));
        Assert.False(_animator.GetBool("jumping"));
        Part(_player, "FootCollider").SendMessage("OnCollisionExit2D", new Collision2D(Touch("Block")));
        Assert.False(_animator.GetBool("grounded"));

        // Two overlapping water volumes: the water flag stays on until both are left. The
        // dropwater sound plays only on the first entry and the last exit, giving counts of 1, 1
        // and 2.
        var body = Part(_player, "BodyCollider");
        var water = Touch("Water");
        var deeper = Touch("Water");
        body.SendMessage("OnTriggerEnter2D", water);
        body.SendMessage("OnTriggerEnter2D", deeper);
        Assert.True(_animator.GetBool("water"));
        Assert.Equal(1, Heard("dropwater"));
        body.SendMessage("OnTriggerExit2D", water);
        Assert.True(_animator.GetBool("water"));
        Assert.Equal(1, Heard("dropwater"));
        body.SendMessage("OnTriggerExit2D", deeper);
        Assert.False(_animator.GetBool("water"));
        Assert.Equal(2, Heard("dropwater"));
    }

    [Fact]
    public void JumpOnceFromGroundOrWaterUntilReleased()
    {
        // Holding Jump before landing must not jump: the button has to be released and pressed
        // again while grounded.
        Input.SetButton("Jump", true);
        Engine.Frames(10);
        Stand();
        Engine.Frame();
        Assert.Equal(0, Heard("jump"));

        Input.SetButton("Jump", false);
        Engine.Frame();
        Input.SetButton("Jump", true);
        Engine.Frame();
        // A fresh press sets an upward speed of 20 and clears grounded at once. The jumping flag
        // only follows one frame later.
        Assert.Equal(20, _body.velocity.y, 3);
        Assert.Equal(1, Heard("jump"));
        Assert.False(_animator.GetBool("grounded"));
        Assert.False(_animator.GetBool("jumping"));
        Engine.Frame();
        Assert.True(_animator.GetBool("jumping"));
        // Landing while Jump is still held does not jump a second time.
        Stand();
        Engine.Frames(3);
        Assert.Equal(1, Heard("jump"));

        Input.SetButton("Jump", false);
        // In water a fresh press plays the swim sound rather than the jump sound.
        _animator.SetBool("water", true);
        Engine.Frame();
        Input.SetButton("Jump", true);
        Engine.Frame();
        Assert.Equal(1, Heard("swim"));
    }

    [Fact]
    public void GuardDrainsBreaksAndRefillsWithTheBar()
    {
        // Built before guarding starts, so the bar follows the guard time from the first frame.
        var bar = Make<GuardBar>("GuardBar", typeof(Image));
        Input.SetAxis("Vertical", -1);
        Engine.Frames(2);
        Assert.True(_player.guarding);
        // One frame of guarding takes 3 × FrameTime from the full 3.
        Assert.Equal(3 - 3 * Time.FrameTime, _player._guardtime, 4);
        // The guard lasts through frame 90 and is broken by frame 93. The bar then turns the
        // broken colour. Its x is guardtime/3 × 190 − 190, so 0 when full and −190 when empty.
        Engine.Frames(88);
        Assert.True(_player.guarding);
        Engine.Frames(3);
        Assert.False(_player.guarding);
        Assert.Equal(new Color(0.5f, 0.6f, 0f), bar.GetComponent<Image>().color);
        Assert.Equal(_player._guardtime / 3 * 190 - 190, bar.transform.localPosition.x, 3);

        // While broken, holding down does not guard for 170 more frames. Within another 20 the
        // guard returns with the ready colour.
        Engine.Frames(170);
        Assert.False(_player.guarding);
        Engine.Frames(20);
        Assert.True(_player.guarding);
        Assert.Equal((Color)new Color32(93, 238, 119, 255), bar.GetComponent<Image>().color);
    }

    [Fact]
    public void AttackShowsTheWeaponUntilTheSlashEnds()
    {
        var spine = _player.GetComponent<SkeletonAnimation>();
        // Gives the Attack clip a 0.5 s length for the slash timing.
        spine.Define("Attack", 0.5f);
        var attack = new PlayerMotionState { animationName = "Attack" };
        var weapon = _player.transform.Find("Weapon").gameObject;

        Tap("Attack");
        Assert.True(_animator.GetBool("attack"));
        // OnStateEnter is called directly, so the frame counts below start from this call.
        attack.OnStateEnter(_animator, new AnimatorStateInfo(), 0);
        // The weapon stays hidden for 4 frames and is shown by frame 6, together with the slash
        // sound.
        Engine.Frames(4);
        Assert.False(weapon.activeSelf);
        Engine.Frames(2);
        Assert.True(weapon.activeSelf);
        Assert.Equal(1, Heard("slash"));
        Engine.Frames(25);
        Assert.True(_animator.GetBool("animationEnd"));
        // Entering a looping Idle state hides the weapon. Over 61 frames it never raises
        // animationEnd.
        new PlayerMotionState { animationName = "Idle", loop = true }.OnStateEnter(_animator, new AnimatorStateInfo(), 0);
        Assert.False(weapon.activeSelf);
        Engine.Frames(61);
        Assert.False(_animator.GetBool("animationEnd"));

        // With HP at 0, entering Attack again does not raise animationEnd after 31 frames.
        GamesEnvironment.SetPlayerHP(0);
        attack.OnStateEnter(_animator, new AnimatorStateInfo(), 0);
        Engine.Frames(31);
        Assert.False(_animator.GetBool("animationEnd"));
    }

    [Fact]
    public void HitsHurtKnockBackBlinkAndGuardsBlock()
    {
        var health = Make<HealthBar>("HealthBar");
        // A 2-point hit with x = −1 leaves 4 HP and knocks the player up and towards +x. By frame
        // 4 the skeleton is blinking at alpha 0.2.
        _player.Damage(new Vector3(-1, 0, 0), 2);
        Assert.Equal(4, GamesEnvironment.PlayerHP());
        Assert.True(_body.velocity.x > 0 && _body.velocity.y > 0);
        Assert.Equal(1, Heard("damage"));
        Engine.Frames(4);
        Assert.Equal(0.2f, _player.GetComponent<SkeletonAnimation>().skeleton.A);
        // A second hit during invincibility changes nothing. The bar sits at 200 × 4/6 − 200 ≈
        // −66.667.
        _player.Damage(Vector3.zero);
        Assert.Equal(4, GamesEnvironment.PlayerHP());
        Assert.Equal(200 * 4 / 6f - 200, health.transform.localPosition.x, 3);
        // Invincibility still holds 130 frames after the hit and is gone by 138.
        Engine.Frames(126);
        Assert.True(_player.invincible);
        Engine.Frames(8);
        Assert.False(_player.invincible);

        _body.velocity = Vector2.zero;
        // Holding down for two frames guards. The blocked hit costs no HP and plays the guard
        // sound, but still knocks back. The invincibility after a guard ends between 20 and 25
        // frames, much sooner than after a real hit.
        Input.SetAxis("Vertical", -1);
        Engine.Frames(2);
        _player.Damage(new Vector3(-1, 0, 0));
        Assert.Equal(4, GamesEnvironment.PlayerHP());
        Assert.Equal(1, Heard("guard"));
        Assert.True(_body.velocity.x > 0);
        Engine.Frames(20);
        Assert.True(_player.invincible);
        Engine.Frames(5);
        Assert.False(_player.invincible);
        // The third argument breaks through the guard, so 1 point is lost.
        _player.Damage(Vector3.zero, 1, true);
        Assert.Equal(3, GamesEnvironment.PlayerHP());
    }

    [Fact]
    public void DeathSilencesDropsThroughAndReloadsTheStage()
    {
        // Loads the stage as a scene so that the reload after death shows in the log.
        Load("Stage-1", () => { MakeStage(); MakePlayer(); });
        _player = GameObject.FindWithTag("Player").GetComponent<Player>();
        Input.SetAxis("Vertical", -1);
        Engine.Frame();
        // Six points empties HP. Input is locked at once and the stage music stop is logged.
        _player.Damage(Vector3.zero, 6);
        Assert.Equal(0, GamesEnvironment.PlayerHP());
        Assert.False(_player.keyable);
        Assert.Contains("[sound] Music stops stagebgm (loop)", Engine.Log);
        // By frame 31 every foot and body collider is off and the game-over sound has played.
        Engine.Frames(31);
        Assert.All(Part(_player, "FootCollider").GetComponents<CircleCollider2D>(), c => Assert.False(c.enabled));
        Assert.All(Part(_player, "BodyCollider").GetComponents<CapsuleCollider2D>(), c => Assert.False(c.enabled));
        Assert.Equal(1, Heard("_gameover"));
        // Within 200 more frames Stage-1 is loaded a second time and HP is back to 6.
        Engine.Frames(200);
        Assert.Equal(2, Engine.Log.FindAll(l => l == "[scene] loaded Stage-1").Count);
        Assert.Equal(6, GamesEnvironment.PlayerHP());
    }

    [Fact]
    public void DonutHealsOnceAndGoesWhenEaten()
    {
        GamesEnvironment.SetPlayerHP(5);
        var donut = Make<Donuts>("Donut", typeof(SkeletonAnimation), typeof(MeshRenderer), typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(AudioSource));
        donut.GetComponent<SkeletonAnimation>().AnimationName = "Idle";
        Engine.Set(donut, "_seGet", Clip("get"));
        var renderer = donut.GetComponent<MeshRenderer>();
        Engine.Frame();
        // Two touches in the same frame: HP ends at 6, not 7, although the get sound plays twice.
        donut.SendMessage("OnTriggerEnter2D", Part(_player, "BodyCollider"));
        donut.SendMessage("OnTriggerEnter2D", Part(_player, "BodyCollider"));
        Assert.Equal(6, GamesEnvironment.PlayerHP());
        Assert.Equal(2, Heard("get"));
        Assert.Equal("Get", donut.GetComponent<SkeletonAnimation>().AnimationName);
        var fill = new MaterialPropertyBlock();
        renderer.GetPropertyBlock(fill);
        // The fill phase starts at 0.6, falls to 0 by frame 61, and the donut is destroyed by
        // then.
        Assert.Equal(0.6f, fill.GetFloat(Shader.PropertyToID("_FillPhase")));
        Engine.Frames(61);
        renderer.GetPropertyBlock(fill);
        Assert.Equal(0, fill.GetFloat(Shader.PropertyToID("_FillPhase")));
        Assert.False(donut);
        // Recover at full HP leaves 6, so HP is capped there.
        _player.Recover();
        Assert.Equal(6, GamesEnvironment.PlayerHP());
    }

    [Fact]
    public void PauseMenuStopsEverythingAndGivesItBack()
    {
        // Builds the menu as Pause > PauseCanvas > Background > Frame.
        var pause = Make<Pause>("Pause", typeof(AudioSource));
        var canvas = new GameObject("PauseCanvas");
        var background = new GameObject("Background");
        var frame = new GameObject("Frame", typeof(AudioSource));
        canvas.transform.SetParent(pause.transform);
        background.transform.SetParent(canvas.transform);
        frame.transform.SetParent(background.transform);
        Engine.Frame();
        // The background starts collapsed to a y scale of 0.
        Assert.Equal(0, background.transform.localScale.y);
        var fx = GamesEnvironment.PostEffect();

        // A tap stops time, sets the pause flag, locks input, turns on the pause shading and
        // pauses the music.
        Tap("Pause");
        Assert.Equal(0, Time.timeScale);
        Assert.True(GamesEnvironment.Pause());
        Assert.False(_player.keyable);
        Assert.True(fx.pauseShading);
        Assert.Contains("[sound] Music pauses stagebgm (loop)", Engine.Log);
        // The background opens fully over 30 frames while timeScale is 0.
        Engine.Frames(30);
        Assert.Equal(1, background.transform.localScale.y, 3);
        // Down moves the cursor frame to −110 and up moves it back to −40, so the rows are 70
        // apart.
        Tilt(-1);
        Engine.Frames(12);
        Assert.Equal(-110, frame.transform.localPosition.y, 3);
        Tilt(1);
        Engine.Frames(12);
        Assert.Equal(-40, frame.transform.localPosition.y, 3);

        // Jump on the first row gives time back at once. Input stays locked until the 30-frame
        // closing ends and the shading clears.
        Tap("Jump");
        Assert.Equal(1, Time.timeScale);
        Assert.False(GamesEnvironment.Pause());
        Assert.False(_player.keyable);
        Engine.Frames(30);
        Assert.False(fx.pauseShading);
        Assert.Equal(0, background.transform.localScale.y, 3);
        Assert.True(_player.keyable);

        // Choosing the second row with Attack reaches Title within 40 frames and sets HP back to
        // 6.
        GamesEnvironment.SetPlayerHP(2);
        Tap("Pause");
        Tilt(-1);
        Tap("Attack");
        Engine.Frames(40);
        Assert.Equal(6, GamesEnvironment.PlayerHP());
        Assert.Equal("Title", Scene);
    }
}
