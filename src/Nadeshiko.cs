/*
 * Drives a Spine-animated boss: Update starts the Act coroutine each frame while the boss is
 * neither waiting nor mid-action, and Act either walks toward the player for a frame or runs one
 * attack chosen by the flags field. Spine Complete and Event callbacks end attacks by clearing
 * isActing, setting a one-second cooldown and rolling the next flags value, or they move the boss
 * at vanish and appear moments. Player weapon triggers lower _hp and move the enemy health bar.
 * Below 5 HP a one-time special attack hides the boss while SpecialAttackCo spawns timed sword
 * hitboxes. At 0 HP every coroutine stops and WinBoss plays the defeat sequence.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using Spine;
using UniRx;
using GameEnv;

public class Nadeshiko : MonoBehaviour
{
    [SerializeField]
    GameObject _player;
    [SerializeField]
    GameObject _cut;
    [SerializeField]
    GameObject _cut2;
    [SerializeField]
    GameObject _sword;
    [SerializeField]
    AudioClip _seAttacked;
    [SerializeField]
    AudioClip _seFly;
    [SerializeField]
    AudioClip _seSword;
    [SerializeField]
    AudioClip _bgm;
    /// <summary>
    /// Overwritten with _maxHp in Start, so the serialized value matters only before Start. Each
    /// weapon hit lowers it by one, and Update treats exactly 0 as defeat.
    /// </summary>
    [SerializeField]
    int _hp;
    [SerializeField]
    int _maxHp = 20;
    /// <summary>
    /// True for about one second after a weapon hit. Weapon hits are ignored meanwhile, but body
    /// contact still damages the player.
    /// </summary>
    bool invincible = false;
    Vector3 _prevPos;
    /// <summary>
    /// While true, Update starts no new Act. It is set at the start of each attack and cleared by
    /// OnSpineComplete, by the end of the flags 2 branch, or by SpecialAttackCo.
    /// </summary>
    bool isActing = false;
    /// <summary>
    /// Latches when the special attack starts and is never cleared, so that attack runs at most
    /// once. specialAttacking stays true only until SpecialAttackCo ends, and it keeps
    /// OnSpineComplete from ending the action when the opening Cut finishes.
    /// </summary>
    bool isSpecialAttack = false;
    bool specialAttacking = false;
    //歩きの向き
    bool isWalked = false;
    //ボス撃破時
    bool bossWin = false;
    //クールタイム
    float coolTime = 0;
    /// <summary>
    /// Starts true, so no action runs until ReleaseWait is called.
    /// </summary>
    bool isWaiting = true;
    Coroutine _actionCo;
    //行動フラグ
    int flags = 3;
    /// <summary>
    /// Exclusive upper bound for Random.Range(int, int), so rerolled flags are 0, 1 or 2. The
    /// initial flags value of 3 equals flagMax, which only the close-range cut accepts, so that cut
    /// is the only possible first attack.
    /// </summary>
    int flagMax = 3;
    /// <summary>
    /// The large sword spawned at the start of the special attack, kept so SpecialAttackCo can
    /// deactivate it at the end.
    /// </summary>
    GameObject sword;
    SkeletonAnimation _spineAnim;
    void Start()
    {
        _hp = _maxHp;
        _spineAnim = GetComponent<SkeletonAnimation>();
        // These callbacks end the cut and jump attacks and perform the vanish and appear moves, so
        // they must be attached before Act can run.
        _spineAnim.state.Event += OnSpineEvent;
        _spineAnim.state.Complete += OnSpineComplete;

        _prevPos = transform.position;

        // The delay is Time.deltaTime as read in Start, about one frame. In a transition scene the
        // children stay hidden and isWaiting stays true, so the boss does nothing until
        // ReleaseWait is called.
        Observable.Timer(System.TimeSpan.FromSeconds(Time.deltaTime)).Subscribe(xx =>
        {
            GameObject stageManager = GameObject.FindWithTag("StageManager");
            if (!stageManager.GetComponent<Stage>().isTransitionScene)
            {
                foreach (Transform tr in transform)
                {
                    tr.gameObject.SetActive(true);
                }
                ReleaseWait();
            }
        });
    }
    void Update()
    {
        // Equality is enough because _hp starts at _maxHp and falls by one per hit, so this fires
        // on the hit that brings it to 0.
        if (_hp == 0)
        {
            if (!bossWin)
            {
                // Stops Act, SpecialAttackCo and Invincible along with pending scale tweens, so
                // none of them can move or reset the boss during WinBoss. bossWin keeps this block
                // from running again on later frames.
                StopAllCoroutines();
                iTween.Stop(this.gameObject);
                bossWin = true;
                StartCoroutine(WinBoss());
            }
        }
        else
        {
            // While idle, the boss gets one new Act per frame. Act either ends at once on
            // cooldown, walks for a frame, or sets isActing and runs an attack to its end.
            if (!isActing && !isWaiting)
            {
                _actionCo = StartCoroutine(Act());
            }
        }
    }
    //登場演出
    public void StartEffect()
    {
        // Silences the music and flashes red, then shows the children after one second. isWaiting
        // is left untouched, so the boss stays idle until ReleaseWait.
        Music.Instance.StopMusic();
        GamesEnvironment.GetInstance()._postFx.Flash(new Color(0.5f, 0, 0.1f, 1), 2f);
        Observable.Timer(System.TimeSpan.FromSeconds(1f)).Subscribe(_ =>
        {
            //キャラ表示
            foreach (Transform tr in transform)
            {
                tr.gameObject.SetActive(true);
            }

        });
    }
    //登場演出終了
    //待機解除
    public void ReleaseWait()
    {
        // Starts the boss BGM and lets Update begin launching Act.
        Music.Instance.ChangeMusic(_bgm);
        isWaiting = false;
    }
    //行動
    IEnumerator Act()
    {
        // The cooldown drops once per Act call, and Update starts one Act per idle frame, so
        // coolTime = 1 lasts about one second. No action happens until it reaches 0 or below.
        if (coolTime > 0)
        {
            coolTime -= Time.deltaTime;
            yield break;
        }
        // Fires the first time Act passes the cooldown with _hp under 5, for example after a hit
        // from 5 to 4. isActing stays true until SpecialAttackCo finishes, so the rest of this
        // call skips every other branch.
        if (_hp < 5 && !isSpecialAttack)
        {
            GamesEnvironment.PostEffect().Flash(new Color(1f, 1f, 1f, 0.15f), 0.1f);
            isSpecialAttack = true;
            specialAttacking = true;
            isActing = true;
            // Lowering green and blue tints the skeleton red. Invincible and SpecialAttackCo both
            // set these channels back to 1.
            _spineAnim.skeleton.G = 0.5f;
            _spineAnim.skeleton.B = 0.5f;
            // With physics and the hurtbox off, the boss can neither be hit nor pushed while
            // hidden.
            GetComponent<Rigidbody2D>().simulated = false;
            GetComponent<CapsuleCollider2D>().enabled = false;
            _spineAnim.state.SetAnimation(0, "CutIdle", true);
            yield return new WaitForSeconds(1f);

            GamesEnvironment.PostEffect().Flash(new Color(1, 0.3f, 0.4f, 0.15f), 0.1f);
            _spineAnim.state.SetAnimation(0, "Cut", false);
            GamesEnvironment.GetInstance()._postFx.Flash(new Color(1f, 1f, 1f, 0.8f), 0.2f);
            // Spawned at a fixed world position, not relative to the boss.
            sword = Instantiate(_sword, new Vector3(0.4f, 0, 0), Quaternion.Euler(0, 0, -24));
            yield return new WaitForSeconds(1);
            // Hides the boss mesh and every child object; SpecialAttackCo restores both at the
            // end.
            GetComponent<MeshRenderer>().enabled = false;

            foreach (Transform tr in transform)
            {
                tr.gameObject.SetActive(false);
            }

            // The big sword deals damage for only 0.5 s. The object itself stays until
            // SpecialAttackCo deactivates it.
            sword.GetComponent<PolygonCollider2D>().enabled = true;
            Observable.Timer(System.TimeSpan.FromSeconds(0.5f)).Subscribe(_ =>
            {
                sword.GetComponent<PolygonCollider2D>().enabled = false;
            });
            GetComponent<AudioSource>().PlayOneShot(_seSword);
            GamesEnvironment.GetInstance()._postFx.Flash(Color.white, 0.5f);
            GamesEnvironment.PostEffect().Shake(0.5f, 0.5f);
            yield return new WaitForSeconds(0.25f);
            GamesEnvironment.PostEffect().Slice(true);
            // Runs as a separate coroutine, so this Act finishes right after. Update starts no new
            // Act until SpecialAttackCo clears isActing.
            StartCoroutine(SpecialAttackCo());
        }
        // Each Act call walks for a single frame; the attack checks below run after the yield, on
        // the next frame.
        if (!isActing)
        {
            if (_spineAnim.AnimationName != "Walk")
            {
                _spineAnim.state.SetAnimation(0, "Walk", true);
            }

            // Horizontal speed is the x part of a 1.5-long vector toward a point above the player,
            // offset by the player's x scale, so a larger vertical gap slows the walk. For
            // example, an offset of (3, 4) normalizes to (0.6, 0.8) and gives 0.9.
            GetComponent<Rigidbody2D>().velocity = new Vector2(((-transform.position + (_player.transform.position + Vector3.up * _player.transform.localScale.x)).normalized * 1.5f).x, 0);
            // When the player is on the side opposite the sign of the boss's x scale, the scale is
            // tweened to the other sign over 0.75 s.
            if (transform.localScale.x < 0)
            {
                if (transform.position.x - _player.transform.position.x < 0)
                {
                    iTween.ScaleTo(this.gameObject, iTween.Hash("x", 1, "time", 0.75f));
                }

            }
            else if (transform.localScale.x > 0)
            {
                if (transform.position.x - _player.transform.position.x > 0)
                {
                    iTween.ScaleTo(this.gameObject, iTween.Hash("x", -1, "time", 0.75f));
                }
            }
            yield return null;
        }

        if (!isActing)
        {
            // Allowed on the first action, while flags is still 3, or when flags rolled 0, and
            // only if the player is grounded and within 2 units.
            if (flags == flagMax || flags == 0)
            {
                if (Vector3.Distance(_player.transform.position, transform.position) < 2 && _player.GetComponent<Animator>().GetBool("grounded"))
                {
                    isActing = true;
                    GetComponent<Rigidbody2D>().velocity = Vector2.zero;
                    _spineAnim.state.SetAnimation(0, "CutIdle", true);

                    // Random wind-up of 0.2 to 0.3 s before the cut.
                    yield return new WaitForSeconds(Random.Range(0.2f, 0.3f));
                    _spineAnim.state.SetAnimation(0, "Cut", false);
                    GamesEnvironment.PostEffect().Flash(new Color(1, 0.3f, 0.4f, 0.15f), 0.1f);

                    // The slash gets the boss's negated x scale, both on itself and on its first
                    // child.
                    GameObject ct = Instantiate(_cut, transform.position + Vector3.up, transform.rotation);
                    ct.transform.localScale = new Vector3(transform.localScale.x * -1, 1, 1);
                    ct.transform.GetChild(0).localScale = new Vector3(transform.localScale.x * -1, 1, 1);
                    // Waits for OnSpineComplete to clear isActing when Cut finishes. That callback
                    // also sets the cooldown and rerolls flags.
                    while (isActing)
                    {
                        yield return null;
                    }
                    yield return null;
                    yield break;
                }
            }

        }
        // Jump attack within 5 units. Only the JumpAttack completion in OnSpineComplete clears
        // isActing here.
        if (!isActing && flags == 1)
        {
            if (Vector3.Distance(_player.transform.position, transform.position) < 5 && _player.GetComponent<Animator>().GetBool("grounded"))
            {
                isActing = true;
                GetComponent<Rigidbody2D>().velocity = Vector2.zero;
                _spineAnim.state.SetAnimation(0, "JumpAttack", false);
                while (isActing)
                {
                    yield return null;
                }
            }
        }
        else if (!isActing && flags == 2)
        {
            // Sword summon within 8 units. This branch resets its own state after its timing,
            // because OnSpineComplete skips Cut while flags is 2.
            if (Vector3.Distance(_player.transform.position, transform.position) < 8 && _player.GetComponent<Animator>().GetBool("grounded"))
            {
                isActing = true;
                GetComponent<Rigidbody2D>().velocity = Vector2.zero;
                _spineAnim.state.SetAnimation(0, "CutIdle", true);

                yield return new WaitForSeconds(Random.Range(0.3f, 0.5f));
                GamesEnvironment.PostEffect().Flash(new Color(1, 0.3f, 0.4f, 0.15f), 0.1f);
                _spineAnim.state.SetAnimation(0, "Cut", false);
                System.Collections.ArrayList katanaArray = new System.Collections.ArrayList();
                GamesEnvironment.GetInstance()._postFx.Flash(new Color(1f, 0.6f, 0.6f, 0.4f), 0.2f);
                // One sword appears on the player's current position at 50 to 130 degrees and
                // becomes a hitbox 1 s later.
                katanaArray.Add(Instantiate(_sword, _player.transform.position, Quaternion.Euler(0, 0, Random.Range(50f, 130f))));
                yield return new WaitForSeconds(1);

                foreach (GameObject k in katanaArray)
                {
                    k.GetComponent<PolygonCollider2D>().enabled = true;
                    // guardbreak is switched off on swords from this attack only; SpecialAttackCo
                    // leaves it as the prefab has it.
                    k.GetComponent<DamageObject>().guardbreak = false;
                    // Each hitbox lasts 0.15 s, and then the sword is destroyed.
                    Observable.Timer(System.TimeSpan.FromSeconds(0.15f)).Subscribe(_ =>
                    {
                        k.GetComponent<PolygonCollider2D>().enabled = false;
                        Destroy(k);
                    });
                }
                katanaArray.Clear();
                GetComponent<AudioSource>().PlayOneShot(_seSword);
                GamesEnvironment.GetInstance()._postFx.Flash(new Color(1f, 1f, 1f, 0.5f), 0.3f);
                GamesEnvironment.PostEffect().Shake(0.2f, 0.3f);
                yield return new WaitForSeconds(0.7f);
                isActing = false;
                _spineAnim.state.SetAnimation(0, "Idle", true);
                coolTime = 1;
                // Rerolls to 0, 1 or 2, so the same attack can repeat.
                flags = Random.Range(0, flagMax);
            }
        }
        else if (!isActing && flags == 0)
        {
            // Teleport cut, only when the player is grounded and more than 6 units away. The boss
            // is invisible and intangible for 0.5 s, reappears beside the player, then cuts.
            if (Vector3.Distance(_player.transform.position, transform.position) > 6 && _player.GetComponent<Animator>().GetBool("grounded"))
            {
                isActing = true;
                _spineAnim.state.SetAnimation(0, "CutIdle", true);
                yield return new WaitForSeconds(0.5f);
                GetComponent<Rigidbody2D>().velocity = Vector2.zero;
                _spineAnim.skeleton.A = 0f;
                GetComponent<Rigidbody2D>().simulated = false;
                GetComponent<CapsuleCollider2D>().enabled = false;
                GetComponent<AudioSource>().PlayOneShot(_seFly);
                GamesEnvironment.PostEffect().Flash(new Color(1, 1, 1, 0.3f), 0.3f);
                yield return new WaitForSeconds(0.5f);

                // The target is 2 units past the player on the far side. If that leaves the ±8.5
                // range, it moves 4 units back, landing 2 units on the near side. Example: player
                // at 7.5 and boss to the left gives 9.5, which exceeds 8.5, so the boss lands at
                // 5.5.
                float xpos = _player.transform.position.x;
                if (transform.position.x - _player.transform.position.x < 0)
                {
                    xpos += 2;
                }
                else if (transform.position.x - _player.transform.position.x > 0)
                {
                    xpos -= 2;
                }
                if(xpos < -8.5f)
                {
                    xpos += 4;
                }
                if (xpos > 8.5f)
                {
                    xpos -= 4;
                }

                // Facing is set at once from the new position relative to the player, not by
                // tween.
                if (transform.localScale.x < 0)
                {
                    if (xpos - _player.transform.position.x < 0)
                    {
                        transform.localScale = Vector3.one;
                    }
                }
                else if (transform.localScale.x > 0)
                {
                    if (xpos - _player.transform.position.x > 0)
                    {
                        transform.localScale = new Vector3(-1, 1, 1);
                    }
                }
                // Only x changes; height and depth are kept.
                transform.position = new Vector3(xpos, transform.position.y, transform.position.z);
                _spineAnim.skeleton.A = 1f;
                GetComponent<Rigidbody2D>().simulated = true;
                GetComponent<CapsuleCollider2D>().enabled = true;
                GetComponent<AudioSource>().PlayOneShot(_seFly);
                GamesEnvironment.PostEffect().Flash(new Color(1, 1, 1, 0.3f), 0.3f);
                yield return new WaitForSeconds(0.3f);

                GamesEnvironment.PostEffect().Flash(new Color(1, 0.3f, 0.4f, 0.15f), 0.1f);
                _spineAnim.state.SetAnimation(0, "Cut", false);

                GameObject ct = Instantiate(_cut, transform.position + Vector3.up, transform.rotation);
                ct.transform.localScale = new Vector3(transform.localScale.x * -1, 1, 1);
                ct.transform.GetChild(0).localScale = new Vector3(transform.localScale.x * -1, 1, 1);
                // Ends the same way as the close cut, through OnSpineComplete when Cut finishes.
                while (isActing)
                {
                    yield return null;
                }
            }
        }
        yield return null;
    }
    void OnSpineEvent(TrackEntry entry, Spine.Event evnt)
    {
        // Hides the skeleton through alpha and turns off physics and the hurtbox.
        if (evnt.Data.Name == "Vanish")
        {
            GamesEnvironment.PostEffect().Flash(new Color(1, 1, 1, 0.3f), 0.3f);
            GetComponent<AudioSource>().PlayOneShot(_seFly);
            _spineAnim.skeleton.A = 0f;
            GetComponent<Rigidbody2D>().simulated = false;
            GetComponent<CapsuleCollider2D>().enabled = false;
        }
        if (evnt.Data.Name == "Appear")
        {
            GetComponent<AudioSource>().PlayOneShot(_seFly);
            GamesEnvironment.PostEffect().Flash(new Color(1, 0.7f, 0.7f, 0.3f), 0.3f);
            GetComponent<Rigidbody2D>().simulated = true;
            // The appear target is 6 units along the sign of the x scale, clamped to ±8.5. For
            // example, at x = 5 with scale 1 it gives 11, which is clamped to 8.5.
            float xp = transform.position.x + 6f * transform.localScale.x;
            if (xp < -8.5f)
            {
                xp = -8.5f;
            }
            if (xp > 8.5f)
            {
                xp = 8.5f;
            }
            // The second slash spawns from the old position, 3 units ahead and 1 up, before the
            // boss moves.
            GameObject ct = Instantiate(_cut2, transform.position + Vector3.right * 3f * transform.localScale.x + Vector3.up, transform.rotation); 
            transform.position = new Vector3(xp , transform.position.y, transform.position.z);
            _spineAnim.skeleton.A = 1f;
            GetComponent<CapsuleCollider2D>().enabled = true;
        }
    }
    void OnSpineComplete(TrackEntry entry)
    {
        if (entry.Animation.Name == "Cut")
        {
            // Skipped during the special attack, whose opening Cut must not end the action. Also
            // skipped for flags 2, whose branch in Act resets state itself.
            if (!specialAttacking && flags != 2)
            {
                isActing = false;
                _spineAnim.state.SetAnimation(0, "Idle", true);
                coolTime = 1;
                flags = Random.Range(0, flagMax);
            }

        }
        if (entry.Animation.Name == "JumpAttack")
        {
            // The jump attack has no other exit, so this is what lets Update start Act again.
            isActing = false;
            _spineAnim.state.SetAnimation(0, "Idle", true);
            coolTime = 1;
            flags = Random.Range(0, flagMax);
        }
    }

    void EndiTweenAnim()
    {
        _spineAnim.state.SetAnimation(0, "Idle", true);
    }
    //無敵状態
    IEnumerator Invincible()
    {
        // Ten cycles of 0.05 s at alpha 0.2 and 0.05 s at 0.8 give about one second of blinking.
        // The end also resets green and blue to 1, which clears the red tint.
        invincible = true;
        for (int i = 0; i < 10; i++)
        {
            yield return new WaitForSeconds(0.05f);
            _spineAnim.skeleton.A = 0.2f;
            yield return new WaitForSeconds(0.05f);
            _spineAnim.skeleton.A = 0.8f;
        }
        _spineAnim.skeleton.G = 1f;
        _spineAnim.skeleton.B = 1f;
        _spineAnim.skeleton.A = 1f;
        invincible = false;
    }
    //ダメージを受ける
    public virtual void OnTriggerEnter2D(Collider2D c)
    {
        // Touching the player's body or foot colliders deals 1 damage to the player, passing the
        // boss position. The collider's parent must hold the Player component.
        if (c.gameObject.tag == "PlayerBody" || c.gameObject.tag == "PlayerFoot")
        {
            c.transform.parent.gameObject.GetComponent<Player>().Damage(transform.position, 1, false);
        }
        else if (c.gameObject.tag == "PlayerWeapon")
        {
            if (!invincible)
            {
                // Each weapon hit outside the invincibility window removes one point.
                _hp--;
                // Assigning the clip replaces the source's clip, so later plain Play calls,
                // including the one in WinBoss, use this sound.
                GetComponent<AudioSource>().clip = _seAttacked;
                GetComponent<AudioSource>().Play();
                GameObject hb = GameObject.FindWithTag("Canvas").transform.Find("HealthBar(Enemy)/Red(Enemy)/Green(Enemy)").gameObject;
                // The green bar's x offset is hp / max * 300 - 300: full health gives 0, 10 of 20
                // gives -150, and 0 gives -300.
                hb.transform.localPosition = new Vector3((float)_hp / _maxHp * 300 - 300, 0, 0);
                StartCoroutine(Invincible());
            }
        }
    }

    //ダッシュ斬り
    IEnumerator SpecialAttackCo()
    {
        // The first wave starts 1.5 s after the big slash.
        yield return new WaitForSeconds(1.5f);
        // Each wave adds swords to this list, waits, then enables all their hitboxes at once for
        // 0.15 s before destroying them. The list is cleared so the next wave starts empty.
        System.Collections.ArrayList katanaArray = new System.Collections.ArrayList();
        GamesEnvironment.GetInstance()._postFx.Flash(new Color(1f, 0.6f, 0.6f, 0.4f), 0.2f);
        // The first wave is one sword on the player's position at 60 to 80 degrees.
        katanaArray.Add(Instantiate(_sword, _player.transform.position, Quaternion.Euler(0, 0, Random.Range(60f, 80f))));
        yield return new WaitForSeconds(1.5f);

        foreach (GameObject k in katanaArray)
        {
            k.GetComponent<PolygonCollider2D>().enabled = true;
            Observable.Timer(System.TimeSpan.FromSeconds(0.15f)).Subscribe(_ =>
            {
                k.GetComponent<PolygonCollider2D>().enabled = false;
                Destroy(k);
            });
        }
        katanaArray.Clear();
        GetComponent<AudioSource>().PlayOneShot(_seSword);
        GamesEnvironment.GetInstance()._postFx.Flash(Color.white, 0.3f);
        GamesEnvironment.PostEffect().Shake(0.2f, 0.3f);

        yield return new WaitForSeconds(2f);
        GamesEnvironment.GetInstance()._postFx.Flash(new Color(1f, 0.6f, 0.6f, 0.4f), 0.2f);
        // Two crossing swords appear on the player, one at 30 to 60 degrees and one at -30 to -60.
        // A third, near level, follows half a second later. Each one takes the player's position
        // at the moment it spawns.
        katanaArray.Add(Instantiate(_sword, _player.transform.position, Quaternion.Euler(0, 0, Random.Range(30f, 60f))));
        katanaArray.Add(Instantiate(_sword, _player.transform.position, Quaternion.Euler(0, 0, Random.Range(-30f, -60f))));
        yield return new WaitForSeconds(0.5f);
        GamesEnvironment.GetInstance()._postFx.Flash(new Color(1f, 0.6f, 0.6f, 0.4f), 0.2f);
        katanaArray.Add(Instantiate(_sword, _player.transform.position, Quaternion.Euler(0, 0, Random.Range(-20f, 20f))));
        yield return new WaitForSeconds(1.5f);

        foreach (GameObject k in katanaArray)
        {
            k.GetComponent<PolygonCollider2D>().enabled = true;
            Observable.Timer(System.TimeSpan.FromSeconds(0.15f)).Subscribe(_ =>
            {
                k.GetComponent<PolygonCollider2D>().enabled = false;
                Destroy(k);
            });
        }
        katanaArray.Clear();
        GetComponent<AudioSource>().PlayOneShot(_seSword);
        GamesEnvironment.GetInstance()._postFx.Flash(Color.white, 0.3f);
        GamesEnvironment.PostEffect().Shake(0.2f, 0.3f);

        // The same three-sword pattern again, started right after the previous strike with no
        // pause.
        GamesEnvironment.GetInstance()._postFx.Flash(new Color(1f, 0.6f, 0.6f, 0.4f), 0.2f);
        katanaArray.Add(Instantiate(_sword, _player.transform.position, Quaternion.Euler(0, 0, Random.Range(30f, 60f))));
        katanaArray.Add(Instantiate(_sword, _player.transform.position, Quaternion.Euler(0, 0, Random.Range(-30f, -60f))));
        yield return new WaitForSeconds(0.5f);
        GamesEnvironment.GetInstance()._postFx.Flash(new Color(1f, 0.6f, 0.6f, 0.4f), 0.2f);
        katanaArray.Add(Instantiate(_sword, _player.transform.position, Quaternion.Euler(0, 0, Random.Range(-20f, 20f))));
        yield return new WaitForSeconds(1.5f);

        foreach (GameObject k in katanaArray)
        {
            k.GetComponent<PolygonCollider2D>().enabled = true;
            Observable.Timer(System.TimeSpan.FromSeconds(0.15f)).Subscribe(_ =>
            {
                k.GetComponent<PolygonCollider2D>().enabled = false;
                Destroy(k);
            });
        }
        katanaArray.Clear();
        GetComponent<AudioSource>().PlayOneShot(_seSword);
        GamesEnvironment.GetInstance()._postFx.Flash(Color.white, 0.3f);
        GamesEnvironment.PostEffect().Shake(0.2f, 0.3f);
        yield return new WaitForSeconds(2f);

        // A fan of 11 swords at (0, 4), rotated 0, 18, …, 180 degrees. The first three appear 0.2
        // s apart and the rest 0.05 s apart.
        for (int i = 0; i <= 10; i++)
        {
            GamesEnvironment.GetInstance()._postFx.Flash(new Color(1f, 0.6f, 0.6f, 0.4f), 0.1f);
            katanaArray.Add(Instantiate(_sword, new Vector3(0, 4, 0), Quaternion.Euler(0, 0, 18f * i)));
            yield return new WaitForSeconds(i >= 3 ? 0.05f : 0.2f);
        }
        yield return new WaitForSeconds(1.5f);
        foreach (GameObject k in katanaArray)
        {
            k.GetComponent<PolygonCollider2D>().enabled = true;
            Observable.Timer(System.TimeSpan.FromSeconds(0.15f)).Subscribe(_ =>
            {
                k.GetComponent<PolygonCollider2D>().enabled = false;
                Destroy(k);
            });
        }
        katanaArray.Clear();
        GetComponent<AudioSource>().PlayOneShot(_seSword);
        GamesEnvironment.GetInstance()._postFx.Flash(Color.white, 0.3f);
        GamesEnvironment.PostEffect().Shake(0.2f, 0.3f);



        yield return new WaitForSeconds(2f);
        for (int i = 0; i <= 8; i++)
        {
            GamesEnvironment.GetInstance()._postFx.Flash(new Color(1f, 0.6f, 0.6f, 0.4f), 0.1f);
            // A row of 9 swords at x = -8, -6, …, 8. Since i % 2 * 2 - 1 gives -1 or 1, even i
            // tilts -10 degrees and odd i tilts +10.
            katanaArray.Add(Instantiate(_sword, new Vector3(i * 2 - 8, 0, 0), Quaternion.Euler(0, 0, 10f * (i % 2 * 2 - 1))));
            yield return new WaitForSeconds(0.1f);
        }
        yield return new WaitForSeconds(0.25f);

        GamesEnvironment.GetInstance()._postFx.Flash(new Color(1f, 0.6f, 0.6f, 0.4f), 0.2f);
        // These two join the row in the same list, so all 11 strike together.
        katanaArray.Add(Instantiate(_sword, _player.transform.position, Quaternion.Euler(0, 0, Random.Range(30f, 60f))));
        katanaArray.Add(Instantiate(_sword, _player.transform.position, Quaternion.Euler(0, 0, Random.Range(-30f, -60f))));
        yield return new WaitForSeconds(1.5f);

        foreach (GameObject k in katanaArray)
        {
            k.GetComponent<PolygonCollider2D>().enabled = true;
            Observable.Timer(System.TimeSpan.FromSeconds(0.15f)).Subscribe(_ =>
            {
                k.GetComponent<PolygonCollider2D>().enabled = false;
                Destroy(k);
            });
        }
        katanaArray.Clear();
        GetComponent<AudioSource>().PlayOneShot(_seSword);
        GamesEnvironment.GetInstance()._postFx.Flash(Color.white, 0.3f);
        GamesEnvironment.PostEffect().Shake(0.2f, 0.3f);
        yield return new WaitForSeconds(2f);


        GamesEnvironment.GetInstance()._postFx.Flash(new Color(1f, 0.6f, 0.6f, 0.4f), 0.1f);
        // Two swords crossing at ±70 degrees from a point below center.
        katanaArray.Add(Instantiate(_sword, new Vector3(0, -5.5f, 0), Quaternion.Euler(0, 0, 70)));
        yield return new WaitForSeconds(0.1f);
        GamesEnvironment.GetInstance()._postFx.Flash(new Color(1f, 0.6f, 0.6f, 0.4f), 0.1f);
        katanaArray.Add(Instantiate(_sword, new Vector3(0, -5.5f, 0), Quaternion.Euler(0, 0, -70)));
        yield return new WaitForSeconds(0.3f);

        // The player's x is read once, so the next five swords form a fixed pattern around where
        // the player stood.
        float px = _player.transform.position.x;

        GamesEnvironment.GetInstance()._postFx.Flash(new Color(1f, 0.6f, 0.6f, 0.4f), 0.1f);
        katanaArray.Add(Instantiate(_sword, new Vector3(-2f + px, 0, 0), Quaternion.Euler(0, 0, -18)));
        yield return new WaitForSeconds(0.1f);
        GamesEnvironment.GetInstance()._postFx.Flash(new Color(1f, 0.6f, 0.6f, 0.4f), 0.1f);
        katanaArray.Add(Instantiate(_sword, new Vector3(px, -2, 0), Quaternion.Euler(0, 0, -54)));
        yield return new WaitForSeconds(0.1f);
        GamesEnvironment.GetInstance()._postFx.Flash(new Color(1f, 0.6f, 0.6f, 0.4f), 0.1f);
        katanaArray.Add(Instantiate(_sword, new Vector3(px, 2, 0), Quaternion.Euler(0, 0, 90)));
        yield return new WaitForSeconds(0.1f);
        GamesEnvironment.GetInstance()._postFx.Flash(new Color(1f, 0.6f, 0.6f, 0.4f), 0.1f);
        katanaArray.Add(Instantiate(_sword, new Vector3(-2f + px, 0, 0), Quaternion.Euler(0, 0, 54)));
        yield return new WaitForSeconds(0.1f);
        GamesEnvironment.GetInstance()._postFx.Flash(new Color(1f, 0.6f, 0.6f, 0.4f), 0.1f);
        katanaArray.Add(Instantiate(_sword, new Vector3(2f + px, 0, 0), Quaternion.Euler(0, 0, 18)));
        yield return new WaitForSeconds(0.3f);
        // Five more swords on the player's live position at -30 to 30 degrees, 0.1 s apart. All 12
        // swords of this wave strike together after 1.5 s.
        for (int i = 0; i < 5; i++)
        {
            GamesEnvironment.GetInstance()._postFx.Flash(new Color(1f, 0.6f, 0.6f, 0.4f), 0.1f);
            katanaArray.Add(Instantiate(_sword, _player.transform.position, Quaternion.Euler(0, 0, Random.Range(-30f, 30f))));
            yield return new WaitForSeconds(0.1f);
        }
        yield return new WaitForSeconds(1.5f);

        foreach (GameObject k in katanaArray)
        {
            k.GetComponent<PolygonCollider2D>().enabled = true;
            Observable.Timer(System.TimeSpan.FromSeconds(0.15f)).Subscribe(_ =>
            {
                k.GetComponent<PolygonCollider2D>().enabled = false;
                Destroy(k);
            });
        }
        katanaArray.Clear();
        GetComponent<AudioSource>().PlayOneShot(_seSword);
        GamesEnvironment.GetInstance()._postFx.Flash(Color.white, 0.3f);
        GamesEnvironment.PostEffect().Shake(0.2f, 0.3f);
        yield return new WaitForSeconds(3f);


        // After a white flash the boss is placed at (8, 0). Its mesh, children, hurtbox and
        // physics return, and the red tint and the big sword are cleared.
        GamesEnvironment.GetInstance()._postFx.Flash(Color.white, 1f);
        yield return new WaitForSeconds(0.5f);
        transform.position = new Vector3(8f, 0, 0);
        GetComponent<MeshRenderer>().enabled = true;
        GetComponent<CapsuleCollider2D>().enabled = true;
        _spineAnim.state.SetAnimation(0, "Idle", true);
        GetComponent<Rigidbody2D>().simulated = true;
        _spineAnim.skeleton.G = 1f;
        _spineAnim.skeleton.B = 1f;
        sword.SetActive(false);
        foreach (Transform tr in transform)
        {
            tr.gameObject.SetActive(true);
        }
        GamesEnvironment.PostEffect().Slice(false);
        yield return new WaitForSeconds(0.5f);
        // Clearing both flags here is the only exit from the special attack. Act resumes on the
        // next idle frame, with flags and coolTime as they were.
        isActing = false;
        specialAttacking = false;
        yield return null;
    }

    //撃破時
    IEnumerator WinBoss()
    {
        // Raises the saved GameSave value to 4 unless it is already 4 or higher, so a larger value
        // is never lowered.
        if(PlayerPrefs.GetInt("GameSave") < 4)
        {
            PlayerPrefs.SetInt("GameSave", 4);
            PlayerPrefs.Save();
        }
        // With the hurtbox off, no further weapon hits reach OnTriggerEnter2D.
        GetComponent<CapsuleCollider2D>().enabled = false;
        _spineAnim.state.SetAnimation(0, "Defeated", true);
        Music.Instance.StopMusic();
        // The player is made invincible and keyable is cleared for the rest of the sequence.
        _player.GetComponent<Player>().invincible = true;
        _player.GetComponent<Player>().keyable = false;
        yield return new WaitForSeconds(2f);
        // The fanfare starts 2 s after defeat; 3.8 s later the player gets the EnterDoor trigger.
        Music.Instance.ChangeMusic(Resources.Load<AudioClip>("Audio/BGM/_fanfare"));
        yield return new WaitForSeconds(3.8f);
        _player.GetComponent<Animator>().SetTrigger("EnterDoor");
        GetComponent<AudioSource>().Play();
        // The scene fade starts 3 s after the door trigger, and the player's HP is restored to its
        // maximum 0.5 s after that. These are Rx timers, not coroutines, so StopAllCoroutines does
        // not cancel them.
        Observable.Timer(System.TimeSpan.FromSeconds(3)).Subscribe(_ =>
        {
            GamesEnvironment.PostEffect().SceneFade("LilyWood-1");
            Observable.Timer(System.TimeSpan.FromSeconds(0.5)).Subscribe(xx =>
   {
       GamesEnvironment.SetPlayerHP(GamesEnvironment.PlayerHPMax());
   });
        });

        yield return null;
    }
}
