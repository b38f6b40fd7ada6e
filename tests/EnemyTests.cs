/*
 * Checks shared enemy reactions, the Fly, Mantis and Slag behaviours, and the motion and break-up
 * of four projectile types, by stepping frames and reading animations, velocities, positions, HP
 * and spawn counts. xUnit builds a new EnemyTests for each test, so the constructor gives every
 * test its own player. MakeEnemy gives each enemy the same body, colliders, audio and pressed
 * sound; each test then sets the fields its type needs.
 */
using GameEnv;
using Spine.Unity;
using UnityEngine;
using Xunit;

public class EnemyTests : GameTest
{
    readonly Player _player;

    public EnemyTests()
    {
        _player = Spawn();
    }

    static T MakeEnemy<T>(float x, string animation = "Walk") where T : EnemyBase
    {
        var enemy = Make<T>("Enemy", typeof(SkeletonAnimation), typeof(Rigidbody2D), typeof(CapsuleCollider2D), typeof(CircleCollider2D), typeof(AudioSource));
        enemy.transform.position = new Vector3(x, 0, 0);
        enemy.GetComponent<SkeletonAnimation>().AnimationName = animation;
        Engine.Set(enemy, "_sePressed", Clip("pressed"));
        return enemy;
    }

    [Fact]
    public void StompPressesWeaponKnocksAwayAndBodyHurts()
    {
        var stomped = MakeEnemy<EnemyBase>(2);
        var struck = MakeEnemy<EnemyBase>(-2);
        // Attacked is defined 2 long, and the struck enemy is checked gone 121 frames after the
        // hit, just past 2 s at 60 frames a second.
        struck.GetComponent<SkeletonAnimation>().Define("Attacked", 2);
        Engine.Frame();

        // A body touch hurts the player, leaving 5 HP. A foot touch presses the enemy, and a later
        // weapon touch leaves it Pressed, with one pressed sound. Its body and colliders are
        // removed between 4 and 6 frames after that.
        stomped.OnTriggerEnter2D(Part(_player, "BodyCollider"));
        Assert.Equal(5, GamesEnvironment.PlayerHP());
        stomped.OnTriggerEnter2D(Part(_player, "FootCollider"));
        Assert.Equal("Pressed", stomped.GetComponent<SkeletonAnimation>().AnimationName);
        stomped.OnTriggerEnter2D(Part(_player, "Weapon"));
        Assert.Equal("Pressed", stomped.GetComponent<SkeletonAnimation>().AnimationName);
        Assert.Equal(1, Heard("pressed"));
        Engine.Frames(4);
        Assert.NotNull(stomped.GetComponent<Rigidbody2D>());
        Engine.Frames(2);
        Assert.Null(stomped.GetComponent<Rigidbody2D>());
        Assert.Null(stomped.GetComponent<Collider2D>());

        struck.OnTriggerEnter2D(Part(_player, "Weapon"));
        Assert.Equal("Attacked", struck.GetComponent<SkeletonAnimation>().AnimationName);
        Engine.Frames(30);
        // Knocked up and to the left, the struck enemy ends at (−6, −2, 0), four units left of and
        // two units below its start.
        Assert.True(struck.transform.position.x < -2 && struck.transform.position.y > 0);
        Engine.Frames(31);
        Assert.False(stomped);
        Assert.Equal(new Vector3(-6, -2, 0), struck.transform.position);
        Engine.Frames(60);
        Assert.False(struck);
    }

    [Fact]
    public void FlyWakesNearThePlayerRisesChasesAndTurns()
    {
        // The sleeper at −10 stays idle for 10 frames while one made awake at 20 flies left; moved
        // to −6, the sleeper wakes within one frame.
        var sleeper = MakeEnemy<Fly>(-10, "Idle");
        Engine.Set(sleeper, "_seFly", Clip("fly"));
        Engine.Set(sleeper, "speed", 2f);
        var awake = MakeEnemy<Fly>(20, "Idle");
        Engine.Set(awake, "awake", true);
        Engine.Frames(10);
        Assert.Equal("Idle", sleeper.GetComponent<SkeletonAnimation>().AnimationName);
        Assert.Equal("Fly", awake.GetComponent<SkeletonAnimation>().AnimationName);
        Assert.True(awake.GetComponent<Rigidbody2D>().velocity.x < 0);

        sleeper.transform.position = new Vector3(-6, 0, 0);
        Engine.Frame();
        Assert.Equal("Fly", sleeper.GetComponent<SkeletonAnimation>().AnimationName);
        Assert.Equal(1, Heard("fly"));
        // For the next 60 frames it only rises, with zero velocity and y above 1. It then chases
        // at the speed 2 set above, and 45 frames later it has flipped to localScale.x −1.
        Engine.Frames(59);
        Assert.Equal(Vector2.zero, sleeper.GetComponent<Rigidbody2D>().velocity);
        Assert.True(sleeper.transform.position.y > 1);
        Engine.Frames(2);
        Assert.Equal(2, sleeper.GetComponent<Rigidbody2D>().velocity.magnitude, 3);
        Engine.Frames(45);
        Assert.Equal(-1, sleeper.transform.localScale.x, 3);
    }

    [Fact]
    public void MantisThrowsASickleOnItsSlashAndWaitsThreeSeconds()
    {
        var mantis = MakeEnemy<Mantis>(4, "Idle");
        // The Slash event at 0.5 s fits the sickle found 31 frames after Attack starts, 30 frames
        // being 0.5 s at 60 a second. The sickle is thrown from (4, 1) at angle 0.
        mantis.GetComponent<SkeletonAnimation>().Define("Attack", 1, ("Slash", 0.5f));
        var sickle = Engine.Prefab(new GameObject("Sickle", typeof(Sickle), typeof(Rigidbody2D)));
        Engine.Set(mantis, "_sickle", sickle);
        Engine.Set(mantis, "_seBeam", Clip("beam"));
        Engine.Frame();
        Assert.Equal("Attack", mantis.GetComponent<SkeletonAnimation>().AnimationName);
        Engine.Frames(31);
        var thrown = GameObject.Find("Sickle(Clone)");
        Assert.Equal(4, thrown.transform.position.x, 1);
        Assert.Equal(1, thrown.transform.position.y, 3);
        Assert.Equal(0, thrown.GetComponent<Sickle>()._angle);
        Assert.Equal(1, Heard("beam"));
        Object.Destroy(thrown);
        Engine.Frames(30);
        Assert.Equal("Idle", mantis.GetComponent<SkeletonAnimation>().AnimationName);

        // Moved to −4, the mantis turns to localScale.x −1 and throws at angle 180. Counting from
        // the first throw, the second Attack is absent about 170 frames later and present by about
        // 181, close to three seconds at 60 frames a second.
        mantis.transform.position = new Vector3(-4, 0, 0);
        Engine.Frames(140);
        Assert.Equal("Idle", mantis.GetComponent<SkeletonAnimation>().AnimationName);
        Assert.Equal(-1, mantis.transform.localScale.x, 3);
        Engine.Frames(10);
        Assert.Equal("Attack", mantis.GetComponent<SkeletonAnimation>().AnimationName);
        Engine.Frames(31);
        Assert.Equal(180, GameObject.Find("Sickle(Clone)").GetComponent<Sickle>()._angle);
    }

    [Fact]
    public void SlagWalksTurnsAtWallsAndReverses()
    {
        var slag = MakeEnemy<Slag>(0);
        // Setting _xspeed changes only the horizontal velocity; the y of −3 is kept.
        Engine.Set(slag, "_xspeed", -2f);
        var body = slag.GetComponent<Rigidbody2D>();
        body.velocity = new Vector2(0, -3);
        Engine.Frame();
        Assert.Equal(new Vector2(-2, -3), body.velocity);
        // A wall touch reverses it within 50 frames, and Reverse undoes that at once. A wall touch
        // while Idle changes nothing.
        slag.OnTriggerEnter2D(Touch("InvisibleWall"));
        Engine.Frames(50);
        Assert.Equal(2, body.velocity.x);
        Assert.Equal(-1, slag.transform.localScale.x, 3);
        slag.Reverse();
        Engine.Frame();
        Assert.Equal(-2, body.velocity.x);
        Assert.Equal(1, slag.transform.localScale.x);

        slag.GetComponent<SkeletonAnimation>().AnimationName = "Idle";
        slag.OnTriggerEnter2D(Touch("InvisibleWall"));
        Engine.Frame();
        Assert.Equal(-2, body.velocity.x);
    }

    [Fact]
    public void ProjectilesFlyAlongTheirAngleAndBreakOnPlayerOrBlock()
    {
        // Sickle at angle 180 expects velocity (2, 0). The fire ball at angle 90 expects (0, −10),
        // growing to (0, −15) after 60 frames. The bullet rotated 90° about z with speed 4 expects
        // (0, −4). The linear mover at angle 180 and speed 3 ends at x 3 after 60 frames.
        var effect = Effect();
        var sickle = Make<Sickle>("Sickle", typeof(Rigidbody2D));
        sickle._effect = effect;
        sickle._angle = 180;
        var fireBall = Make<FireBall>("FireBall", typeof(Rigidbody2D));
        Engine.Set(fireBall, "bulletEffect", effect);
        fireBall._angle = 90;
        fireBall.guardbreak = true;
        var bullet = Object.Instantiate(Engine.Prefab(new GameObject("Bullet", typeof(FreesiaBullet), typeof(Rigidbody2D))), Vector3.zero, Quaternion.Euler(0, 0, 90));
        Engine.Set(bullet.GetComponent<FreesiaBullet>(), "bulletEffect", effect);
        Engine.Set(bullet.GetComponent<FreesiaBullet>(), "_speed", 4f);
        var linear = Make<LinearMoveObject>("Linear");
        linear._effect = effect;
        linear._angle = 180;
        linear._speed = 3;

        Engine.Frames(3);
        Assert.Equal(new Vector2(2, 0), sickle.GetComponent<Rigidbody2D>().velocity);
        Assert.Equal(new Vector2(0, -10), fireBall.GetComponent<Rigidbody2D>().velocity);
        Assert.Equal(new Vector2(0, -4), bullet.GetComponent<Rigidbody2D>().velocity);
        Engine.Frames(57);
        Assert.Equal(new Vector2(0, -15), fireBall.GetComponent<Rigidbody2D>().velocity);
        Assert.Equal(3, linear.transform.position.x, 3);

        // Vertical −1 is held, yet the guard-breaking fire ball still drops the player to 5 HP,
        // and the camera gains an iTween. The three Block touches then leave all four projectiles
        // destroyed, with four spawns counted.
        Input.SetAxis("Vertical", -1);
        Engine.Frame();
        var body = Part(_player, "BodyCollider");
        fireBall.SendMessage("OnTriggerStay2D", body);
        Assert.Equal(5, GamesEnvironment.PlayerHP());
        Assert.NotNull(GameObject.FindWithTag("MainCamera").GetComponent<iTween>());
        sickle.SendMessage("OnTriggerStay2D", Touch("Block"));
        bullet.SendMessage("OnTriggerStay2D", Touch("Block"));
        linear.SendMessage("OnTriggerStay2D", Touch("Block"));
        Engine.Frame();
        Assert.Equal(4, Spawned.Count);
        Assert.False(fireBall || sickle || bullet || linear);
    }
}
