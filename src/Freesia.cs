/*
 * Drives a boss enemy that, once released from waiting, picks a random action in a coroutine and
 * clears one busy flag when that action ends. An action can end in three ways: in the coroutine
 * itself, in an iTween completion callback invoked by method name, or in a Spine animation
 * callback. All of these must clear the flag. Spine "Shot" events spawn bullets, and hits from the
 * player's weapon lower health and move an on-screen bar. Below 5 health, a one-time special
 * attack hides the boss and rains warning markers. At zero health, Update runs the defeat
 * sequence, which ends by fading to the title scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using Spine.Unity;
using Spine;
using GameEnv;

public class Freesia : MonoBehaviour
{
    /// <summary>
    /// Prefab spawned on Spine "Shot" events; the rotation it is given decides its flight
    /// direction.
    /// </summary>
    [SerializeField] GameObject _freesiaBullet;
    [SerializeField] GameObject _player;
    /// <summary>
    /// Marker prefab the special attack spawns in bulk, both at random points and just above the
    /// player.
    /// </summary>
    [SerializeField] GameObject _warn;

    [SerializeField] int _maxHp = 15;
    /// <summary>
    /// Start overwrites this with _maxHp, and each accepted hit lowers it by one.
    /// </summary>
    [SerializeField] int _hp;

    [SerializeField] AudioClip _seVoice;
    [SerializeField] AudioClip _seAttacked;
    [SerializeField] AudioClip _seAlert;
    [SerializeField] AudioClip _bgm;

    /// <summary>
    /// True while an action runs. Update starts a new Act only when it is false, so every action
    /// path must clear it or no further action starts.
    /// </summary>
    bool isActing;

    /// <summary>
    /// Holds the boss idle until ReleaseWait clears it; Start calls ReleaseWait only when no
    /// transition scene is playing.
    /// </summary>
    bool isWaiting = true;

    bool invincible = false;
    /// <summary>
    /// Set when the special attack begins and never cleared, so that attack runs at most once.
    /// </summary>
    bool isSpecialAttack = false;

    /// <summary>
    /// Makes sure the defeat sequence starts only once, even though Update keeps seeing zero health
    /// on later frames.
    /// </summary>
    bool bossWin = false;

    SkeletonAnimation _spineAnim;

    Vector3 _prevPos;

    /// <summary>
    /// Subscribes the Spine callbacks that fire shots and end the Attack action, so those handlers
    /// depend on this SkeletonAnimation.
    /// </summary>
    void Start()
    {
        _hp = _maxHp;
        _spineAnim = GetComponent<SkeletonAnimation>();
        _spineAnim.state.Event += OnSpineEvent;
        _spineAnim.state.Start += OnSpineStart;
        _spineAnim.state.Complete += OnSpineComplete;

        _prevPos = this.transform.position;

        // Delayed by about one frame so the StageManager's Stage has set isTransitionScene; when a
        // transition is playing, the boss stays waiting.
        Observable.Timer(System.TimeSpan.FromSeconds(Time.deltaTime)).Subscribe(xx => {
            var st = GameObject.FindWithTag("StageManager");
            if (!st.GetComponent<Stage>().isTransitionScene) {
                foreach (Transform n in transform) n.gameObject.SetActive(true);
                ReleaseWait();
            }
        });
    }

    /// <summary>
    /// Defeat is detected only when health is exactly zero. Otherwise a fresh Act starts on the
    /// first frame where no action is running and the boss is not waiting.
    /// </summary>
    void Update()
    {
        if (_hp == 0) {
            if (!bossWin) {
                // Stops a running Act and any running move tween so neither can animate, shoot or
                // queue another action after defeat.
                StopAllCoroutines();
                iTween.Stop(this.gameObject);
                bossWin = true;
                StartCoroutine(WinBoss());
            }
        } else if (!isActing && !isWaiting) {
            StartCoroutine(Act());
        }
        // Recorded every frame but never read.
        _prevPos = this.transform.position;
    }

    /// <summary>
    /// Waits half a second, then picks one action. The special attack takes priority while health
    /// is below 5 and it has not yet run. For the random value in [0, 1]: below 0.4 idles, 0.4 to
    /// 0.6 walks, 0.6 to 0.85 attacks in place, and the rest jumps. Only the idle branch clears
    /// isActing here; the other branches rely on callbacks.
    /// </summary>
    IEnumerator Act() {
        isActing = true;
        yield return new WaitForSeconds(0.5f);
        float random = Random.Range(0.0f, 1.0f);
        // The collider stays disabled through the rise and the whole barrage; SpecialAttackCo
        // re-enables it at the end.
        if (_hp < 5 && !isSpecialAttack) {
            isSpecialAttack = true;
            _spineAnim.state.SetAnimation(0, "JumpingAttack", true);
            GetComponent<CapsuleCollider2D>().enabled = false;
            // When the 1 s rise to y = 8 finishes, iTween calls SpecialAttack on this object by
            // name.
            iTween.MoveTo (this.gameObject, iTween.Hash ("time", 1.0f, "y", 8.0f, "easetype", iTween.EaseType.easeOutSine, "oncompletetarget", this.gameObject, "oncomplete", "SpecialAttack"));
        } else if (random < 0.4f) {
            yield return new WaitForSeconds(0.5f);
            isActing = false;
        } else if (random < 0.6f) {
            // Turns toward the player first (scale x of -1 faces right) and waits for most of the
            // 0.75 s flip. It then walks 8 units that way over 2 s, and EndJumpingAttack clears
            // isActing afterwards.
            _spineAnim.state.SetAnimation(0, "Walk", true);
            if (_player.transform.position.x > this.transform.position.x) {
                iTween.ScaleTo(this.gameObject, iTween.Hash("x", -1, "time", 0.75f));
                yield return new WaitForSeconds(0.5f);
                iTween.MoveAdd (this.gameObject, iTween.Hash ("time", 2.0f, "x", 8.0f, "easetype", iTween.EaseType.easeInOutSine, "oncompletetarget", this.gameObject, "oncomplete", "EndJumpingAttack"));
            } else {
                iTween.ScaleTo(this.gameObject, iTween.Hash("x", 1, "time", 0.75f));
                yield return new WaitForSeconds(0.5f);
                iTween.MoveAdd (this.gameObject, iTween.Hash ("time", 2.0f, "x", -8.0f, "easetype", iTween.EaseType.easeInOutSine, "oncompletetarget", this.gameObject, "oncomplete", "EndJumpingAttack"));
            }
        } else if (random < 0.85f) {
            // Flips only when facing away from the player: positive scale with the player to the
            // right, or negative scale with the player to the left. OnSpineComplete clears
            // isActing when the non-looping Attack animation ends.
            if (transform.localScale.x > 0 && _player.transform.position.x - this.transform.position.x > 0) {
                iTween.ScaleTo(this.gameObject, iTween.Hash("x", -1, "time", 0.75f));
            } else if (transform.localScale.x < 0 && _player.transform.position.x - this.transform.position.x < 0) {
                iTween.ScaleTo(this.gameObject, iTween.Hash("x", 1, "time", 0.75f));
            }
            _spineAnim.state.SetAnimation(0, "Attack", false);
        } else if (random < 1.0f) {
            _spineAnim.state.SetAnimation(0, "JumpingAttack", true);
            // Leaps toward eight ninths of the player's x at height 2 over 3 s. For example, a
            // player at x = 9 gives a target x of 8.
            iTween.MoveTo (this.gameObject, iTween.Hash ("time", 3.0f, "x", _player.transform.position.x * 8 / 9, "y", 2.0f, "easetype", iTween.EaseType.easeOutSine, "oncompletetarget", this.gameObject, "oncomplete", "EndJumpingAttack"));
        } else {
            isActing = false;
        }
    }

    /// <summary>
    /// Stops the music, flashes the screen dark red for 2 s, and shows the child objects one second
    /// later. It does not clear isWaiting.
    /// </summary>
    public void StartEffect() {
        Music.Instance.StopMusic();
        GamesEnvironment.GetInstance()._postFx.Flash(new Color(0.5f, 0.0f, 0.1f, 1.0f), 2.0f);
        Observable.Timer(System.TimeSpan.FromSeconds(1.0f)).Subscribe(_ => {
            foreach (Transform n in transform) n.gameObject.SetActive(true);
        });
    }
    public void ReleaseWait() {
        Music.Instance.ChangeMusic(_bgm);
        isWaiting = false;
    }

    /// <summary>
    /// Each Attack start resets the playback speed that OnSpineEvent raised after the previous
    /// shot, and plays the voice and alert sounds.
    /// </summary>
    void OnSpineStart(TrackEntry entry) {
        if (entry.Animation.Name.Equals("Attack")) {
            _spineAnim.timeScale = 1.0f;
            GetComponent<AudioSource>().PlayOneShot(_seVoice);
            GetComponent<AudioSource>().PlayOneShot(_seAlert);
        }
    }

    /// <summary>
    /// On a "Shot" event, Attack fires one bullet forward from 1.1 units up with slight jitter,
    /// while JumpingAttack drops one straight down. Both then double the animation speed until
    /// OnSpineComplete or EndJumpingAttack resets it.
    /// </summary>
    void OnSpineEvent(TrackEntry entry, Spine.Event evnt) {
        if (evnt.Data.Name.Equals("Shot")) {

            GamesEnvironment.GetInstance()._postFx.Flash(new Color(1.0f, 1.0f, 1.0f, 0.2f), 0.1f);

            if (entry.Animation.Name.Equals("Attack")) {
                _spineAnim.timeScale = 2.0f;
                // The rotation is 0° for scale x = 1 and 180° for -1. FreesiaBullet flies opposite
                // its rotation, so 0° moves left and 180° moves right, matching the facing, and
                // the spawn point is offset one unit the same way.
                Instantiate(_freesiaBullet, transform.position + Vector3.up * 1.1f
                + Vector3.up * Random.Range(-0.1f, 0.1f)
                + Vector3.left * 1.0f * transform.localScale.x, transform.rotation * Quaternion.Euler(0, 0, 180 * (1 - transform.localScale.x)/2));
                GamesEnvironment.PostEffect().Shake(0.5f, 0.5f);
            } else if (entry.Animation.Name.Equals("JumpingAttack")) {
                _spineAnim.timeScale = 2.0f;
                // A 90° rotation makes FreesiaBullet move straight down.
                Instantiate(_freesiaBullet, transform.position + Vector3.right * Random.Range(-0.1f, 0.1f), Quaternion.Euler(0, 0, 90));
                GamesEnvironment.PostEffect().Shake(0.5f, 0.5f);
            }
        }
    }
    /// <summary>
    /// The Attack action ends here by returning to Idle. The looping JumpingAttack only gets its
    /// speed reset on each cycle.
    /// </summary>
    void OnSpineComplete(TrackEntry entry)
    {
        if (entry.Animation.Name.Equals("Attack")) {
            _spineAnim.timeScale = 1.0f;
            _spineAnim.state.SetAnimation(0, "Idle", true);
            isActing = false;
        } else if (entry.Animation.Name.Equals("JumpingAttack")) {
            _spineAnim.timeScale = 1.0f;
        }
    }

    /// <summary>
    /// Body or foot contact hurts the player, whose Player component sits on the collider's parent.
    /// A player weapon hit costs one health unless the hit flicker is still running.
    /// </summary>
    public virtual void OnTriggerEnter2D(Collider2D c) {
        if (c.gameObject.tag == "PlayerBody" || c.gameObject.tag == "PlayerFoot") {
            c.transform.parent.gameObject.GetComponent<Player>().Damage(transform.position, 1);
        } else if (c.gameObject.tag == "PlayerWeapon" && !invincible) {
            _hp -= 1;

            GetComponent<AudioSource>().PlayOneShot(_seAttacked);
            var bar = GameObject.FindWithTag("Canvas").transform.Find("HealthBar(Enemy)/Red(Enemy)/Green(Enemy)").gameObject;
            // Slides the green bar left by up to 300 units: 15/15 gives 0, 5/15 gives -200, and
            // 0/15 gives -300.
            bar.transform.localPosition = new Vector3((float)_hp/_maxHp * 300 - 300, 0, 0);

            StartCoroutine(Invincible());
        }
    }

    /// <summary>
    /// Grants about one second of immunity: ten cycles of 0.05 s at alpha 0.2 and 0.05 s at alpha
    /// 0.8. Afterwards green, blue and alpha are set back to 1.
    /// </summary>
    IEnumerator Invincible() {
        invincible = true;
        for (var i = 0; i < 10; i++) {
            yield return new WaitForSeconds(0.05f);
            _spineAnim.skeleton.A = 0.2f;
            yield return new WaitForSeconds(0.05f);
            _spineAnim.skeleton.A = 0.8f;
        }
        _spineAnim.skeleton.G = 1.0f;
        _spineAnim.skeleton.B = 1.0f;
        _spineAnim.skeleton.A = 1.0f;
        invincible = false;
    }

    /// <summary>
    /// iTween calls this by name when the walk or the jump tween completes; it is what clears
    /// isActing for those two actions.
    /// </summary>
    void EndJumpingAttack() {
        _spineAnim.state.SetAnimation(0, "Idle", true);
        _spineAnim.timeScale = 1.0f;
        isActing = false;
    }

    /// <summary>
    /// Called by iTween after the rise. It parks the boss at (100, 100) with its mesh hidden so it
    /// is not seen during the barrage.
    /// </summary>
    void SpecialAttack() {
        transform.position = new Vector3(100, 100, 0);
        GetComponent<MeshRenderer>().enabled = false;
        _spineAnim.state.SetAnimation(0, "Idle", true);
        _spineAnim.timeScale = 1.0f;
        StartCoroutine(SpecialAttackCo());
    }

    /// <summary>
    /// Three waves of 30, 50 and 30 random markers come first, with 4 s, 4 s and 2 s pauses. Then
    /// four faster waves follow, each led by one marker just above the player. Random markers land
    /// within x -9..9 and y -4..5, with a wait of at least 0.01 s after each, so a wave of 30 spans
    /// at least 30 frames. After a final 5 s, the boss reappears at (8, 3) with its mesh and
    /// collider back and isActing cleared.
    /// </summary>
    IEnumerator SpecialAttackCo() {

        yield return new WaitForSeconds(1.0f);

        GamesEnvironment.GetInstance()._postFx.Flash(new Color(1.0f, 0.0f, 0.0f, 0.2f), 0.5f);
        GetComponent<AudioSource>().PlayOneShot(_seAlert);
        for (var i = 0; i < 30; i++) {
            Instantiate(_warn, new Vector3(Random.Range(-9.0f, 9.0f), Random.Range(-4.0f, 5.0f), 0.0f), Quaternion.identity);
            yield return new WaitForSeconds(0.01f);
        }

        yield return new WaitForSeconds(4.0f);

        GamesEnvironment.GetInstance()._postFx.Flash(new Color(1.0f, 0.0f, 0.0f, 0.2f), 0.5f);
        GetComponent<AudioSource>().PlayOneShot(_seAlert);

        for (var i = 0; i < 50; i++) {
            Instantiate(_warn, new Vector3(Random.Range(-9.0f, 9.0f), Random.Range(-4.0f, 5.0f), 0.0f), Quaternion.identity);
            yield return new WaitForSeconds(0.01f);
        }

        yield return new WaitForSeconds(4.0f);

        GamesEnvironment.GetInstance()._postFx.Flash(new Color(1.0f, 0.0f, 0.0f, 0.2f), 0.5f);
        GetComponent<AudioSource>().PlayOneShot(_seAlert);
        for (var i = 0; i < 30; i++) {
            Instantiate(_warn, new Vector3(Random.Range(-9.0f, 9.0f), Random.Range(-4.0f, 5.0f), 0.0f), Quaternion.identity);
            yield return new WaitForSeconds(0.01f);
        }

        yield return new WaitForSeconds(2.0f);

        GamesEnvironment.GetInstance()._postFx.Flash(new Color(1.0f, 0.0f, 0.0f, 0.2f), 0.2f);
        GetComponent<AudioSource>().PlayOneShot(_seAlert);
        // Aimed marker placed 0.8 to 1.2 units above the player's position at spawn time, with up
        // to 0.2 units of sideways jitter.
        Instantiate(_warn, _player.transform.position + new Vector3(Random.Range(-0.2f, 0.2f), Random.Range(0.8f, 1.2f), 0.0f), Quaternion.identity);

        for (var i = 0; i < 30; i++) {
            Instantiate(_warn, new Vector3(Random.Range(-9.0f, 9.0f), Random.Range(-4.0f, 5.0f), 0.0f), Quaternion.identity);
            yield return new WaitForSeconds(0.01f);
        }

        yield return new WaitForSeconds(0.5f);

        GamesEnvironment.GetInstance()._postFx.Flash(new Color(1.0f, 0.0f, 0.0f, 0.2f), 0.2f);
        GetComponent<AudioSource>().PlayOneShot(_seAlert);
        Instantiate(_warn, _player.transform.position + new Vector3(Random.Range(-0.2f, 0.2f), Random.Range(0.8f, 1.2f), 0.0f), Quaternion.identity);
        
        for (var i = 0; i < 30; i++) {
            Instantiate(_warn, new Vector3(Random.Range(-9.0f, 9.0f), Random.Range(-4.0f, 5.0f), 0.0f), Quaternion.identity);
            yield return new WaitForSeconds(0.01f);
        }

        yield return new WaitForSeconds(0.5f);

        GamesEnvironment.GetInstance()._postFx.Flash(new Color(1.0f, 0.0f, 0.0f, 0.2f), 0.2f);
        GetComponent<AudioSource>().PlayOneShot(_seAlert);
        Instantiate(_warn, _player.transform.position + new Vector3(Random.Range(-0.2f, 0.2f), Random.Range(0.8f, 1.2f), 0.0f), Quaternion.identity);
        
        for (var i = 0; i < 30; i++) {
            Instantiate(_warn, new Vector3(Random.Range(-9.0f, 9.0f), Random.Range(-4.0f, 5.0f), 0.0f), Quaternion.identity);
            yield return new WaitForSeconds(0.01f);
        }

        yield return new WaitForSeconds(0.3f);

        GamesEnvironment.GetInstance()._postFx.Flash(new Color(1.0f, 0.0f, 0.0f, 0.2f), 0.2f);
        GetComponent<AudioSource>().PlayOneShot(_seAlert);
        Instantiate(_warn, _player.transform.position + new Vector3(Random.Range(-0.2f, 0.2f), Random.Range(0.8f, 1.2f), 0.0f), Quaternion.identity);
        
        for (var i = 0; i < 50; i++) {
            Instantiate(_warn, new Vector3(Random.Range(-9.0f, 9.0f), Random.Range(-4.0f, 5.0f), 0.0f), Quaternion.identity);
            yield return new WaitForSeconds(0.01f);
        }

        yield return new WaitForSeconds(5.0f);
        transform.position = new Vector3(8, 3, 0);
        GetComponent<MeshRenderer>().enabled = true;
        GetComponent<CapsuleCollider2D>().enabled = true;
        isActing = false;
    }

    /// <summary>
    /// Locks out the player and plays the defeat. About 8.8 s later (2 + 3.8 + 3) the scene fades
    /// to Title, and 0.5 s after that the player's health is restored to its maximum.
    /// </summary>
    IEnumerator WinBoss() {
        GetComponent<CapsuleCollider2D>().enabled = false;
        _spineAnim.state.SetAnimation(0, "Defeated", true);
        Music.Instance.StopMusic();
        _player.GetComponent<Player>().invincible = true;
        _player.GetComponent<Player>().keyable = false;
        yield return new WaitForSeconds(2.0f);
        Music.Instance.ChangeMusic(Resources.Load<AudioClip>("Audio/BGM/_fanfare"));
        yield return new WaitForSeconds(3.8f);
        _player.GetComponent<Animator>().SetTrigger("EnterDoor");
        // Plays the AudioSource's own assigned clip, unlike the PlayOneShot calls elsewhere.
        GetComponent<AudioSource>().Play();
        // The nested timers run on their own, so the fade and the health reset still happen after
        // this coroutine returns.
        Observable.Timer(System.TimeSpan.FromSeconds(3.0f)).Subscribe(_ => {
            GamesEnvironment.PostEffect().SceneFade("Title");
            Observable.Timer(System.TimeSpan.FromSeconds(0.5f)).Subscribe(xx => {
                GamesEnvironment.SetPlayerHP(GamesEnvironment.PlayerHPMax());
            });
        });
        yield return null;
    }
}
