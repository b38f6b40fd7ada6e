/*
 * Drives the player character. Update reads input only while keyable is true. It flips facing with
 * a scale tween, caps vertical speed and eases horizontal velocity, with slower easing on ice. It
 * also runs a guard meter and triggers attacks and jumps. The Animator bools grounded, water and
 * jumping are partly set by child colliders and read here, while Spine events play footsteps and
 * hide the weapon after attack animations. Damage applies knockback and HP loss through
 * GamesEnvironment, then starts a blinking invincibility coroutine, or at 0 HP starts the
 * game-over sequence that disables colliders and reloads the scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using GameEnv;
using UniRx;
using Spine.Unity;
using Spine;
using Event = Spine.Event;
using Object = System.Object;

[RequireComponent(typeof(Animator))]
public class Player : MonoBehaviour
{
    Animator _animator;
    SkeletonAnimation _spineAnim;
    GameObject _weapon;
    /// <summary>
    /// _maxSpeed caps upward vertical velocity and _maxFallSpeed caps downward vertical velocity in
    /// Update.
    /// </summary>
    float _maxSpeed = 20;
    float _maxFallSpeed = 15;
    /// <summary>
    /// Counts frames with Jump held. A jump can start only while the count is below 10, and a jump
    /// sets it to 10, so holding the button never jumps again until release resets it to 0.
    /// </summary>
    int _jumpFrame;
    float delta = 0.3f;

    /// <summary>
    /// Guard meter in seconds. It drains while guarding and refills up to 3. If it drops below 0,
    /// guarding breaks until the meter refills.
    /// </summary>
    public float _guardtime = 3.0f;
    bool _guardable = true;
    /// <summary>
    /// Set when HP reaches 0; Damage then ignores further hits while invincible or guarding.
    /// </summary>
    bool dead;
    /// <summary>
    /// Handle to the running short invincibility, so a later hit can stop it before starting the
    /// long one.
    /// </summary>
    Coroutine _invincibleShort;

    // Idle2系統
    float _idleTime;

    [SerializeField] public AudioClip _seJump;
    [SerializeField] public AudioClip _seSlash;
    [SerializeField] public AudioClip _seStep;
    [SerializeField] public AudioClip _seDamage;
    [SerializeField] public AudioClip _seSwim;
    [SerializeField] public AudioClip _seDropWater;
    [SerializeField] public AudioClip _sePause;
    [SerializeField] public AudioClip _seGuard;

    /// <summary>
    /// True while either invincibility coroutine runs. While it is true, Damage ignores any value
    /// below PlayerHPMax.
    /// </summary>
    public bool invincible {
        get;
        set;
    }
    public bool guarding {
        get;
        set;
    }
    /// <summary>
    /// Gates movement input, attack and jump. Pause and death clear it.
    /// </summary>
    public bool keyable {
        get;
        set;
    }
    public bool onice {
        get;
        set;
    }

    // Start is called before the first frame update
    void Start()
    {
        _animator = GetComponent<Animator>();
        _spineAnim = GetComponent<SkeletonAnimation>();
        _spineAnim.state.Event += OnSpineEvent;
        _spineAnim.state.End += OnSpineEnd;

        // 武器を探す
        foreach (Transform child in transform) {
            // If several children carry the PlayerWeapon tag, the last one found is used.
            if (child.tag == "PlayerWeapon") {
                _weapon = child.gameObject;
            }
        }

        _jumpFrame = 0;
        keyable = true;
    }

    // Update is called once per frame
    void Update()
    {
        // Horizontal, Vertical
        // z, x, left, right, up, down
        Vector2 axis = Vector2.zero;
        // When not keyable, axis stays zero, so the player decelerates and cannot guard.
        if (keyable) {
            axis = new Vector2(Input.GetAxisRaw("Horizontal"), Input.GetAxisRaw("Vertical"));
        }

        // Facing is the sign of the local x scale; a 0.75 s tween to -1 or 1 turns the player.
        if (transform.localScale.x > 0f && axis.x < -0f) {
            iTween.ScaleTo(gameObject, iTween.Hash("x", -1, "time", 0.75f));
        }
        else if (transform.localScale.x < 0f && axis.x > 0f) {
            iTween.ScaleTo(gameObject, iTween.Hash("x", 1, "time", 0.75f));
        }

        // Clamps vertical velocity to the range from -15 to 20.
        if(GetComponent<Rigidbody2D>().velocity.y < -_maxFallSpeed) {
            GetComponent<Rigidbody2D>().velocity = new Vector2(GetComponent<Rigidbody2D>().velocity.x, -_maxFallSpeed);
        } else if (GetComponent<Rigidbody2D>().velocity.y > _maxSpeed) {
            GetComponent<Rigidbody2D>().velocity = new Vector2(GetComponent<Rigidbody2D>().velocity.x, _maxSpeed);
        }

        // 移動
        if (axis.x != 0 && !guarding) {
            // Horizontal speed cap while moving.
            float Xmax = 6;
            // Above the cap, velocity is snapped back to plus or minus 6. Otherwise it lerps
            // toward axis.x * 6 with t = deltaTime on ice or deltaTime * 10 elsewhere; at 60 fps
            // that is about 0.017 versus 0.17.
            if (GetComponent<Rigidbody2D>().velocity.x < -Xmax) {
                GetComponent<Rigidbody2D>().velocity = new Vector2(-Xmax, GetComponent<Rigidbody2D>().velocity.y);
            } else if (GetComponent<Rigidbody2D>().velocity.x > Xmax) {
                GetComponent<Rigidbody2D>().velocity = new Vector2(Xmax, GetComponent<Rigidbody2D>().velocity.y);
            } else if (onice) {
                GetComponent<Rigidbody2D>().velocity = Vector2.Lerp(GetComponent<Rigidbody2D>().velocity, new Vector2(axis.x * Xmax, GetComponent<Rigidbody2D>().velocity.y), Time.deltaTime * 1);
            }
            else {
                GetComponent<Rigidbody2D>().velocity = Vector2.Lerp(GetComponent<Rigidbody2D>().velocity, new Vector2(axis.x * Xmax, GetComponent<Rigidbody2D>().velocity.y), Time.deltaTime * 10);
            }
            
            _idleTime = 0;
        } else if (onice) {
            // With t = 0, Lerp returns the current velocity, so on ice without input the
            // horizontal speed is kept.
            GetComponent<Rigidbody2D>().velocity = Vector2.Lerp(GetComponent<Rigidbody2D>().velocity, new Vector2(0, GetComponent<Rigidbody2D>().velocity.y), 0);
        }
        else {
            // Off ice, without input, horizontal velocity eases toward 0.
            GetComponent<Rigidbody2D>().velocity = Vector2.Lerp(GetComponent<Rigidbody2D>().velocity, new Vector2(0, GetComponent<Rigidbody2D>().velocity.y), Time.deltaTime * 10);
        }

        // ガード
        if (_guardtime < 0){
            // The meter is overdrawn, so guarding breaks and the meter restarts at 0.01.
            _guardable = false;
            guarding = false;
            _animator.SetBool("guarding", false);
            _guardtime = 0.01f;
        }
        // While broken, the meter refills at 1 per second and guarding returns once it passes 3,
        // about 3 s after breaking.
        if (!_guardable){
            if(_guardtime > 3){
                _guardtime = 3;
                _guardable = true;
            }
            else {
                _guardtime += Time.deltaTime;
            }
        }
        // Holding down past -0.8 guards. The first frame drains deltaTime and later frames drain
        // twice that, so a full meter of 3 lasts about 1.5 s.
        if (axis.y < -0.8 ){
            if (_guardable){
                if (!guarding){
                    _guardtime -= Time.deltaTime;
                    guarding = true;
                    _animator.SetBool("guarding", true);
                }
                else {
                    _guardtime -= Time.deltaTime * 2;
                }
            }

        }
        else{
            // Not holding down refills the meter at 1 per second up to 3 and drops the guard.
            if(_guardtime < 3 && _guardable){
                _guardtime += Time.deltaTime;
            }
            guarding = false;
            _animator.SetBool("guarding", false);
        }



        // 攻撃
        if (Input.GetButtonDown("Attack") && !GamesEnvironment.Pause() && keyable && !guarding) {
            // After 0.1 s the slash sound plays and the weapon is enabled; OnSpineEnd disables it
            // when the attack animation ends.
            _animator.SetTrigger("attack");
            Observable.Timer(System.TimeSpan.FromSeconds(0.1f)).Subscribe(_ => {
                GetComponent<AudioSource>().PlayOneShot(_seSlash);
                _weapon.SetActive(true);
                _animator.SetBool("jumping", false);
                _idleTime = 0;
            });
        }

        // ジャンプ
        if (Input.GetButton("Jump") && !GamesEnvironment.Pause() && !guarding && keyable) {
            // The count rises every frame Jump is held, even in the air.
            _jumpFrame += 1;
            if (_jumpFrame < 10) {
                // A jump needs either ground contact or water.
                if (_animator.GetBool("grounded") || _animator.GetBool("water")) {
                    _jumpFrame = 10;
                    // Upward impulse of 20 scaled by the y scale.
                    GetComponent<Rigidbody2D>().AddForce(Vector2.up * 20 * transform.localScale.y, ForceMode2D.Impulse);
                    if (_animator.GetBool("water")) {
                        GetComponent<AudioSource>().PlayOneShot(_seSwim);
                    }
                    else {
                        GetComponent<AudioSource>().PlayOneShot(_seJump);
                    }
                    
                    // grounded is cleared at once, and jumping is set one frame time later by the
                    // timer.
                    _animator.SetBool("grounded", false);
                    Observable.Timer(System.TimeSpan.FromSeconds(Time.deltaTime * 1)).Subscribe(_ => {
                        _animator.SetBool("jumping", true);
                    });
                    _idleTime = 0;

                }                    
            }

        }
        if (Input.GetButtonUp("Jump")) {
            _jumpFrame = 0;
        }

        _animator.SetFloat("v_x", GetComponent<Rigidbody2D>().velocity.x);
        _animator.SetFloat("v_y", GetComponent<Rigidbody2D>().velocity.y);

        // 待機時間に応じて
        _idleTime += Time.deltaTime;
        // After 10 s without moving, attacking or jumping, which all reset _idleTime, a playing
        // Idle switches to a looping Idle2.
        if (_idleTime > 10 && _spineAnim.AnimationName == "Idle") {
            _spineAnim.state.SetAnimation(0, "Idle2", true);
        }
    }

    /// <summary>
    /// A hit of at least PlayerHPMax passes both the invincibility and the guard checks. A smaller
    /// hit is ignored while invincible. A guarded smaller hit only pushes the player away from
    /// `from` by 10 and starts the short invincibility.
    /// </summary>
    public void Damage(Vector3 from, int value = 1, bool guardbreak = false) {
        if(invincible){
            if(value < GamesEnvironment.PlayerHPMax() || dead)
            {
                return;
            }
        }
        else if(guarding && !guardbreak){
            if(value < GamesEnvironment.PlayerHPMax() || dead)
            {
                Vector3 dir = (transform.position - from).normalized;
                GetComponent<Rigidbody2D>().AddForce(dir * 10, ForceMode2D.Impulse);
                GetComponent<AudioSource>().PlayOneShot(_seGuard);
                _invincibleShort = StartCoroutine(this.InvincibleShort());
                return;
            }

        }

        // A full hit pushes away from the source plus half a unit upward, times 20, then subtracts
        // value from HP.
        Vector3 dir2 = (transform.position - from).normalized;
        GetComponent<Rigidbody2D>().AddForce((dir2 + Vector3.up/2) * 20, ForceMode2D.Impulse);
        GetComponent<AudioSource>().PlayOneShot(_seDamage);
        GamesEnvironment.SetPlayerHP(GamesEnvironment.PlayerHP() - value);

        // Game over at 0 HP or below.
        if (GamesEnvironment.PlayerHP() <= 0) {
            dead = true;
            if (_invincibleShort != null) {
                StopCoroutine(_invincibleShort);
            }
            // The long invincibility also keeps further small hits off during the game-over wait.
            StartCoroutine(Invincible());
            invincible = true;
            keyable = false;
            _animator.SetTrigger("damage");
            Music.Instance.StopMusic();

            // 当たり判定消去
            Observable.Timer(System.TimeSpan.FromSeconds(0.5)).Subscribe(_ => {
                // After 0.5 s the first two colliders on the FootCollider and BodyCollider
                // children are disabled, which needs at least two of each, and the game-over music
                // starts.
                foreach (Transform child in transform) {
                    if (child.gameObject.name == "FootCollider") {
                        var colliders = child.gameObject.GetComponents<CircleCollider2D>();
                        colliders[0].enabled = false;
                        colliders[1].enabled = false;
                    }
                    if (child.gameObject.name == "BodyCollider") {
                        var colliders = child.gameObject.GetComponents<CapsuleCollider2D>();
                        colliders[0].enabled = false;
                        colliders[1].enabled = false;
                    }
                }
                Music.Instance.ChangeMusic(Resources.Load<AudioClip>("Audio/BGM/_gameover"));
                GetComponent<AudioSource>().Play();
            });

            // After 3 s the fade reloads the active scene, and HP is refilled to max 0.5 s later.
            Observable.Timer(System.TimeSpan.FromSeconds(3)).Subscribe(_ => {
                GamesEnvironment.PostEffect().SceneFade(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
                Observable.Timer(System.TimeSpan.FromSeconds(0.5)).Subscribe(x => {
                    GamesEnvironment.SetPlayerHP(GamesEnvironment.PlayerHPMax());
                });
            });
        } else {
            _animator.SetTrigger("damage");
        
            // Stops a short invincibility still running, so it can't end the long one early.
            if (_invincibleShort != null) {
                StopCoroutine(_invincibleShort);
            }
            StartCoroutine(Invincible());
        }

        
    }

    /// <summary>
    /// Adds value and clamps at max; for example HP 2, max 6, Recover(6) gives 8, clamped to 6.
    /// </summary>
    public void Recover(int value = 1, bool effect = true) {
        int tmp = GamesEnvironment.PlayerHP() + value;
        if(tmp > GamesEnvironment.PlayerHPMax()) {
            tmp = GamesEnvironment.PlayerHPMax();
        }
        GamesEnvironment.SetPlayerHP(tmp);
    }

    void OnSpineEvent(TrackEntry entry, Event evnt) {
        if (evnt.Data.Name == "StepAtWalk") {
            GetComponent<AudioSource>().PlayOneShot(_seStep);
        }
        if (evnt.Data.Name == "Slash") {

        }
    }

    void OnSpineEnd(TrackEntry entry) {
        // The weapon enabled by the attack timer is hidden when an attack animation ends.
        if (entry.Animation.Name == "Attack" || entry.Animation.Name == "SwimAttack") {
            _weapon.SetActive(false);
        }
    }

    /// <summary>
    /// Blinks for 20 cycles of 0.05 s + 0.05 s, restores the colors to full, then keeps
    /// invincibility 0.2 s more, about 2.2 s in all.
    /// </summary>
    IEnumerator Invincible()
    {
        GamesEnvironment.PostEffect().Shake(1, 10 * Time.deltaTime);
        invincible = true;
        for (int i = 0; i < 20; i++)
        {
            yield return new WaitForSeconds(0.05f);
            _spineAnim.skeleton.A = 0.2f;
            yield return new WaitForSeconds(0.05f);
            _spineAnim.skeleton.A = 0.8f;
        }
        _spineAnim.skeleton.G = 1f;
        _spineAnim.skeleton.B = 1f;
        _spineAnim.skeleton.A = 1f;
        yield return new WaitForSeconds(0.2f);
        invincible = false;
    }
    /// <summary>
    /// Same as Invincible but with 2 blink cycles and a smaller shake, about 0.4 s in all.
    /// </summary>
    IEnumerator InvincibleShort()
    {
        GamesEnvironment.PostEffect().Shake(0.2f, 10 * Time.deltaTime);
        invincible = true;
        for (int i = 0; i < 2; i++)
        {
            yield return new WaitForSeconds(0.05f);
            _spineAnim.skeleton.A = 0.2f;
            yield return new WaitForSeconds(0.05f);
            _spineAnim.skeleton.A = 0.8f;
        }
        _spineAnim.skeleton.G = 1f;
        _spineAnim.skeleton.B = 1f;
        _spineAnim.skeleton.A = 1f;
        yield return new WaitForSeconds(0.2f);
        invincible = false;
    }

    IEnumerator GameOver() {
        yield return null;
    }
}
