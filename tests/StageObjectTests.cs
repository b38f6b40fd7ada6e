/*
 * Places hazards, platforms, movers, spawners and a door next to a spawned player. Each is driven
 * through collision or trigger messages aimed at the player's body or foot collider, or at tagged
 * Touch objects. Outcomes are read from the shared HP, the player's parent and position, the
 * objects' own transforms, the engine log and the Spawned count kept by the base class. Several
 * tests hold down first through Guard, to show which hazards get through a guard.
 */
using GameEnv;
using UnityEngine;
using Xunit;

public class StageObjectTests : GameTest
{
    readonly Player _player;

    public StageObjectTests()
    {
        _player = Spawn();
    }

    Collider2D Body { get { return Part(_player, "BodyCollider"); } }

    /// <summary>
    /// One frame holding down, for the guard checks below.
    /// </summary>
    void Guard()
    {
        Input.SetAxis("Vertical", -1);
        Engine.Frame();
    }

    [Fact]
    public void DamageObjectIcicleAndPressHurtThePlayer()
    {
        Guard();
        var spikes = Make<DamageObject>("Spikes");
        spikes.guardbreak = true;
        Engine.Set(spikes, "_damage", 2);
        // Two contacts in one frame cost one hit of 2 points, even while guarding, because
        // guardbreak is set. After 140 frames a third contact hurts again.
        spikes.SendMessage("OnTriggerStay2D", Body);
        spikes.SendMessage("OnTriggerStay2D", Body);
        Assert.Equal(4, GamesEnvironment.PlayerHP());
        Engine.Frames(140);
        spikes.SendMessage("OnTriggerStay2D", Body);
        Assert.Equal(2, GamesEnvironment.PlayerHP());

        // The guard is released before the icicles.
        Input.SetAxis("Vertical", 0);
        var effect = Effect();
        var icicle = Make<Icicle>("Icicle");
        icicle._effect = effect;
        // The copy keeps the _effect prefab.
        var walled = Object.Instantiate(icicle.gameObject);
        Engine.Frames(140);
        // An icicle hitting the body costs 1 point. One hitting an invisible wall costs none. Each
        // spawns one effect and is destroyed.
        icicle.SendMessage("OnTriggerEnter2D", Body);
        walled.SendMessage("OnTriggerEnter2D", Touch("InvisibleWall"));
        Engine.Frame();
        Assert.Equal(1, GamesEnvironment.PlayerHP());
        Assert.Equal(2, Spawned.Count);
        Assert.False(icicle || walled);

        var press = Make<PressObject>("Press");
        Engine.Frames(140);
        // The press does no harm while the player is airborne. Once grounded it takes 6, from 1
        // down to −5, with no floor at 0.
        press.SendMessage("OnCollisionEnter2D", new Collision2D(Body));
        Assert.Equal(1, GamesEnvironment.PlayerHP());
        _player.GetComponent<Animator>().SetBool("grounded", true);
        press.SendMessage("OnCollisionEnter2D", new Collision2D(Body));
        Assert.Equal(-5, GamesEnvironment.PlayerHP());
    }

    [Fact]
    public void WarnShrinksThenStrikesThroughTheGuardAndGoes()
    {
        Guard();
        var warn = Make<Warn>("Warn", typeof(BoxCollider2D));
        // The warning's collider starts off.
        warn.GetComponent<BoxCollider2D>().enabled = false;
        Engine.Set(warn, "bulletEffect", Effect());
        Engine.Frame();
        // The marker starts at a scale of 5 and shrinks to 1 within 12 frames.
        Assert.Equal(5, warn.transform.localScale.x, 3);
        Engine.Frames(12);
        Assert.Equal(1, warn.transform.localScale.x, 1);
        // The collider turns on between frames 131 and 133. The next frame spawns one effect and
        // starts the flash.
        Engine.Frames(118);
        Assert.False(warn.GetComponent<BoxCollider2D>().enabled);
        Engine.Frames(2);
        Assert.True(warn.GetComponent<BoxCollider2D>().enabled);
        Engine.Frame();
        Assert.Equal(1, Spawned.Count);
        Assert.True(GameObject.Find("Flash").GetComponent<UnityEngine.UI.Image>().color.a > 0);
        // A guarded player still loses a point. The warning is gone 12 frames later.
        warn.SendMessage("OnTriggerStay2D", Body);
        Assert.Equal(5, GamesEnvironment.PlayerHP());
        Engine.Frames(12);
        Assert.False(warn);
    }

    [Fact]
    public void DendrobiumHurtsAndBurstsIntoGroundShotsOnABlock()
    {
        Guard();
        var shot = Engine.Prefab(new GameObject("Shot", typeof(LinearMoveObject)));
        var flower = Make<Dendrobium>("Dendrobium", typeof(Rigidbody2D), typeof(SpriteRenderer), typeof(CapsuleCollider2D), typeof(AudioSource));
        flower.transform.position = new Vector3(3, 2, 0);
        flower.GetComponent<Rigidbody2D>().velocity = new Vector2(0, -5);
        Engine.Set(flower, "_holeBall", shot);
        Engine.Set(flower, "_collideSE", Clip("boom"));
        // The touch costs 1 point even though the player is guarding.
        flower.OnTriggerEnter2D(Body);
        Assert.Equal(5, GamesEnvironment.PlayerHP());

        // A Block spawns two shots with the same name. The first found is renamed so that the
        // second lookup finds the other one.
        flower.OnTriggerEnter2D(Touch("Block"));
        var shots = new[] { GameObject.Find("Shot(Clone)"), null };
        shots[0].name = "First";
        shots[1] = GameObject.Find("Shot(Clone)");
        Assert.Equal(new Vector3(3, -4, 0), shots[1].transform.position);
        // The shots go opposite ways, at 0 and 180.
        Assert.Equal(0, shots[0].GetComponent<LinearMoveObject>()._angle);
        Assert.Equal(180, shots[1].GetComponent<LinearMoveObject>()._angle);
        // The burst plays boom, stops the body, hides the sprite, turns off the collider and adds
        // an iTween to the main camera.
        Assert.Equal(1, Heard("boom"));
        Assert.Equal(Vector2.zero, flower.GetComponent<Rigidbody2D>().velocity);
        Assert.False(flower.GetComponent<SpriteRenderer>().enabled || flower.GetComponent<CapsuleCollider2D>().enabled);
        Assert.NotNull(GameObject.FindWithTag("MainCamera").GetComponent<iTween>());
        // The flower is destroyed between frames 59 and 61.
        Engine.Frames(59);
        Assert.True(flower);
        Engine.Frames(2);
        Assert.False(flower);
    }

    [Fact]
    public void FallingPlatformCarriesThePlayerAndBreaksOnAWall()
    {
        var platform = Make<FallObject>("Platform");
        Engine.Frame();
        _player.transform.position = new Vector3(0, 1, 0);
        // A body touch parents the player to the platform, which starts falling after it.
        platform.SendMessage("OnCollisionEnter2D", new Collision2D(Body));
        Assert.Same(platform.transform, _player.transform.parent);
        Engine.Frames(10);
        Assert.NotEqual(Vector3.zero, platform.transform.position);
        // At frame 78 the platform is at −2 and the player, carried along, stays 1 above it at −1.
        Engine.Frames(68);
        Assert.Equal(-2, platform.transform.position.y, 3);
        Assert.Equal(-1, _player.transform.position.y, 3);
        Engine.Frames(60);
        Assert.True(platform.transform.position.y < -2.5f);
        // Leaving the platform drops the parent link.
        platform.SendMessage("OnCollisionExit2D", new Collision2D(Body));
        Assert.Null(_player.transform.parent);

        platform.SendMessage("OnCollisionEnter2D", new Collision2D(Body));
        // Hitting an invisible wall destroys the platform but not the player, who is first set
        // free. A child would otherwise be destroyed along with its parent.
        platform.SendMessage("OnTriggerEnter2D", Touch("InvisibleWall"));
        Engine.Frame();
        Assert.False(platform);
        Assert.True(_player);
        Assert.Null(_player.transform.parent);

        var solid = Make<FallObject>("SolidPlatform");
        Engine.Frame();
        solid.SendMessage("OnCollisionEnter2D", new Collision2D(Body));
        // A collision, not only a trigger, with an invisible wall also destroys the platform.
        solid.SendMessage("OnCollisionEnter2D", new Collision2D(Touch("InvisibleWall")));
        Engine.Frame();
        Assert.False(solid);
        Assert.True(_player);
    }

    [Fact]
    public void ShuttleMovesBouncesAndCarries()
    {
        var shuttle = Make<ShuttleMove>("Shuttle", typeof(AudioSource));
        Engine.Set(shuttle, "_angle", 180f);
        Engine.Set(shuttle, "_speed", 3f);
        Engine.Set(shuttle, "_seColliding", Clip("clang"));
        // Over 60 frames the shuttle moves from 0 to x = 3.
        Engine.Frames(60);
        Assert.Equal(3, shuttle.transform.position.x, 3);
        shuttle.SendMessage("OnCollisionEnter2D", new Collision2D(Body));
        Assert.Same(shuttle.transform, _player.transform.parent);
        // The Block hit and the wall trigger together play the clang only once.
        shuttle.SendMessage("OnCollisionEnter2D", new Collision2D(Touch("Block")));
        shuttle.SendMessage("OnTriggerEnter2D", Touch("InvisibleWall"));
        Assert.Equal(1, Heard("clang"));
        // The shuttle stays at 3 for 29 frames, then is back at 1.5 by frame 60. The carried
        // player moves by the same −1.5, from 0 to −1.5.
        Engine.Frames(29);
        Assert.Equal(3, shuttle.transform.position.x, 3);
        Engine.Frames(31);
        Assert.Equal(1.5f, shuttle.transform.position.x, 3);
        Assert.Equal(-1.5f, _player.transform.position.x, 3);
        shuttle.SendMessage("OnCollisionExit2D", new Collision2D(Body));
        Assert.Null(_player.transform.parent);
    }

    [Fact]
    public void RotationTurnsIntoMovementAndGeneratorSpawns()
    {
        var wheel = Make<Rotater>("Wheel", typeof(RotationMove));
        // Starts at 330°. After 60 frames it has turned 60° to 30°, and RotationMove has moved it
        // to x = 2.
        wheel.transform.rotation = Quaternion.Euler(0, 0, 330);
        Engine.Set(wheel, "_speed", 60f);
        var pulled = new GameObject("Pulled");
        var lever = Make<Rotater>("Lever", typeof(RotationMove));
        Engine.Set(lever, "_speed", -30f);
        Engine.Set(lever.GetComponent<RotationMove>(), "_obj", pulled);
        Engine.Set(lever.GetComponent<RotationMove>(), "_angle", 90f);
        // The lever itself does not move. Its RotationMove pulls _obj to y = 1.5 instead.
        Engine.Set(lever.GetComponent<RotationMove>(), "value", 3f);
        Engine.Frames(60);
        Assert.Equal(30, wheel.transform.rotation.eulerAngles.z, 1);
        Assert.Equal(2, wheel.transform.position.x, 2);
        Assert.Equal(Vector3.zero, lever.transform.position);
        Assert.Equal(1.5f, pulled.transform.position.y, 2);

        var generator = Make<ObjectGenerator>("Generator");
        generator._object = Effect();
        // Children appear after the 1 s delay and then every 0.5 s: none at frame 59, one by frame
        // 61 and three by frame 121.
        generator._delay = 1;
        generator._interval = 0.5f;
        Engine.Frames(59);
        Assert.Equal(0, generator.transform.childCount);
        Engine.Frames(2);
        Assert.Equal(1, generator.transform.childCount);
        Engine.Frames(60);
        Assert.Equal(3, generator.transform.childCount);
    }

    [Fact]
    public void DoorTakesThePlayerInOnceAndLoadsItsScene()
    {
        var door = Make<Door>("Door", typeof(AudioSource));
        door.transform.position = new Vector3(2, 1, 0);
        door._transScene = "Stage-2";
        Engine.Frame();
        var foot = Part(_player, "FootCollider");
        // Standing in the doorway without pressing up does nothing.
        door.SendMessage("OnTriggerStay2D", foot);
        Assert.False(_player.invincible);
        Input.SetAxis("Vertical", 1);
        // Two stays while holding up enter the door only once. The player becomes invincible and
        // locked, EnterDoor is set and a single door sound is logged.
        door.SendMessage("OnTriggerStay2D", foot);
        door.SendMessage("OnTriggerStay2D", foot);
        Assert.True(_player.invincible);
        Assert.False(_player.keyable);
        Assert.True(_player.GetComponent<Animator>().GetBool("EnterDoor"));
        Assert.Single(Engine.Log.FindAll(l => l == "[sound] Door plays nothing"));
        // After 20 frames the player stands at the door's x, at y = 0.2. Stage-2 loads within 35
        // more frames.
        Engine.Frames(20);
        Assert.Equal(new Vector3(2, 0.2f, 0), _player.transform.position);
        Engine.Frames(35);
        Assert.Equal("Stage-2", Scene);
    }
}
