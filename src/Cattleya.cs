/*
 * Runs a boss enemy that alternates walking with fireball attacks and uses one special attack when
 * its health gets low. A timer in Start checks the stage's scene-transition flag; if it is clear,
 * the timer shows the child objects and calls ReleaseWait. From then on, Update starts the Act
 * coroutine whenever no action is running. The flags isActing, isWaiting, isWalked and
 * isSpecialAttack carry state between Update and the coroutines. Each action clears isActing when
 * it finishes, either in Act itself or, for the special attack, in SpecialAttackCo. Weapon hits in
 * OnTriggerEnter2D lower _hp, move the health bar and start a short invincibility. When _hp
 * reaches 0, Update runs WinBoss once, which saves progress, plays a fanfare and fades to the next
 * scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine;
using Spine.Unity;
using Spine.Unity.Examples;

using UnityEngine.SceneManagement;

using System;
using UniRx;
using GameEnv;

public class Cattleya : MonoBehaviour
{
    [SerializeField] private int _maxHp = 20;
    [SerializeField] private int _hp;
    [SerializeField] private GameObject _fireBall;
    [SerializeField] private GameObject _player;
    [SerializeField] private GameObject _dendrobium;

    [SerializeField]
    private AudioClip _seAttacked; // 自分:damageClipとする
    [SerializeField]
    private AudioClip _seMagic; // 自分:magicのaudioClipとする
    [SerializeField]
    private AudioClip _seCreateFireball; // 自分:_seCreateFireballのaudioClipとする
    [SerializeField]
    private AudioClip _bgm;

    /// <summary>
    /// Update starts no action while this is true, so the boss stays idle until ReleaseWait clears
    /// it.
    /// </summary>
    bool isWaiting = true;
    bool invincible = false;
    Vector3 _prevPos; // 自分:「前のカトレア」のポジションとなる

    /// <summary>
    /// Act sets this before its first yield and every action path clears it at its end, so at most
    /// one action runs at a time.
    /// </summary>
    bool isActing = false; // 自分:カトレアが今行動中ならtrue
    bool isSpecialAttack = false; // 自分:カトレアが必殺技を繰り出してるならtrue
    /// <summary>
    /// Alternates the turns: a walk sets it, and any of the three fireball patterns clears it, so
    /// walks and attacks take turns.
    /// </summary>
    bool isWalked = false;

    bool bossWin = false;

    private Coroutine _actionCo;

    SkeletonAnimation _spineAnim;

    void Start()
    {
        _hp = _maxHp;
        _spineAnim = GetComponent<SkeletonAnimation>();
        _spineAnim.state.Event += OnSpineEvent;
        _spineAnim.state.Start += OnSpineStart;
        _spineAnim.state.Complete += OnSpineComplete;

        _prevPos = transform.position;

        // Waits one frame-length of time before checking the stage flag. If the stage reports a
        // scene transition, the children stay as they are and isWaiting stays true until
        // ReleaseWait is called.
        Observable.Timer(System.TimeSpan.FromSeconds(Time.deltaTime)).Subscribe(xx => {
            GameObject _stage = GameObject.FindWithTag("StageManager");
            if(!_stage.GetComponent<Stage>().isTransitionScene){
                foreach(Transform child in transform){
                    child.gameObject.SetActive(true);
                }
                ReleaseWait();
            }
        });
    }

    void Update()
    {
        // bossWin makes the defeat sequence run only once. StopAllCoroutines cancels any running
        // Act, SpecialAttackCo, FallDendrobium and Invincible, and iTween.Stop halts this object's
        // tweens, so no attack continues during the defeat.
        if (_hp == 0){
            if (!bossWin){
                StopAllCoroutines();
                iTween.Stop(gameObject);
                bossWin = true;
                StartCoroutine(WinBoss());
            }
        } else {
            // StartCoroutine runs Act up to its first yield at once, so isActing is already true
            // on the next frame and no second Act is started.
            if (!isActing && !isWaiting){
                _actionCo = StartCoroutine(Act());
            }
        }
    }

    /// <summary>
    /// Stops the music, flashes the screen dark red for 2 s and shows the children one second
    /// later. It leaves isWaiting unchanged, so ReleaseWait is still needed before the boss acts.
    /// </summary>
    public void StartEffect(){
        Music.Instance.StopMusic();
        GamesEnvironment.GetInstance()._postFx.Flash(new Color(0.5f, 0f, 0.1f, 1f), 2f);
        Observable.Timer(System.TimeSpan.FromSeconds(1)).Subscribe(_ => {
            foreach(Transform child in transform){
                child.gameObject.SetActive(true);
            }
        });
    }

    public void ReleaseWait(){
        // Switches to this boss's music and then lets Update start actions.
        Music.Instance.ChangeMusic(_bgm);
        isWaiting = false;
    }

//カトレアの行動抽選用コルーチン
    private IEnumerator Act()
    {
        // Each branch below must end by setting isActing back to false. The walk and the three
        // fireball patterns do this themselves, while the special-attack branch leaves it to
        // SpecialAttackCo.
        if (isActing) { yield break; } // 自分:カトレアがisActing中だったらこのコルーチンの処理をしない
        isActing = true;

        yield return new WaitForSeconds(0.5f); // コルーチンを0.5f処理しない

        // isSpecialAttack is never reset, so this branch runs only once. After it, a boss with hp
        // 4 goes on walking and attacking through the other branches.
        if (_hp < 5 && !isSpecialAttack) // カトレアのHPが5未満だったら
        {
            isSpecialAttack = true;
            _spineAnim.state.SetAnimation(0, "Magic", true);
            GetComponent<AudioSource>().PlayOneShot(_seMagic);

            // The boss drops to y 0 over 1 s and is then hidden, with its collider and children
            // turned off, so it cannot be hit during the special attack. SpecialAttackCo turns
            // them all back on.
            iTween.MoveTo(gameObject, iTween.Hash("time", 1f, "y", 0f, "easetype", iTween.EaseType.easeOutCubic, "oncompletetarget", gameObject));
            yield return new WaitForSeconds(1f);

            GetComponent<MeshRenderer>().enabled = false;
            GetComponent<CapsuleCollider2D>().enabled = false;
            foreach(Transform child in transform){
                child.gameObject.SetActive(false);
            }
            GamesEnvironment.GetInstance()._postFx.Flash(new Color(1f, 1f, 1f, 0.8f), 0.2f);

            StartCoroutine(SpecialAttackCo());
        } else if (!isWalked){ // もしカトレアが歩くフラグを保持していなかったら
            _spineAnim.state.SetAnimation(0, "Walk", true);
            Vector3 _ppos = _player.transform.position; // プレイヤーのいる位置はローカル変数_pposに格納

            if (_ppos.x > transform.position.x) // もしプレイヤーのx座標の方がカトレアよりも大きかったら(カトレアがプレイヤーの左側にいたら)
            {
                // The x scale flips to -1 for a move to the right and to 1 for a move to the left,
                // so the sprite is mirrored to match the direction.
                iTween.ScaleTo(gameObject, iTween.Hash("x", -1, "time", 0.75f)); // カトレアのxスケールを-1に、時間0.75秒
                yield return new WaitForSeconds(0.25f); // コルーチンは0.25秒だけ止まる
                // iTween calls EndiTweenAnim by name when the 2 s move ends, which switches the
                // animation back to Idle. Renaming that method breaks this.
                iTween.MoveAdd(gameObject, iTween.Hash("time", 2f, "x", UnityEngine.Random.Range(3f, 5f), "easetype", iTween.EaseType.easeInOutSine, "oncompletetarget", gameObject, "oncomplete", "EndiTweenAnim")); // カトレアのx座標に3～5の数値をランダムに移動し、時間は2秒間
            }
            else // カトレアがプレイヤーの右側にいたら
            {
                iTween.ScaleTo(gameObject, iTween.Hash("x", 1, "time", 0.75f)); // カトレアのxスケールを1に、時間は0.75秒
                yield return new WaitForSeconds(0.25f); // コルーチンは0.25秒だけ止まる
                iTween.MoveAdd(gameObject, iTween.Hash("time", 2f, "x", UnityEngine.Random.Range(-3f, -5f), "easetype", iTween.EaseType.easeInOutSine, "oncompletetarget", gameObject, "oncomplete", "EndiTweenAnim")); // カトレアのx座標に-3～-5の数値をランダムに移動し、時間は2秒間
            }
            // The wait matches the 2 s tween, so the next turn starts only after the walk has
            // finished.
            yield return new WaitForSeconds(2f); // 2秒間コルーチンは停止
            isWalked = true; // 自分:isWalkedが現在保持しているフラグがtrue
            isActing = false; // 自分:isActingが現在保持しているフラグがfalse
        } else { // 歩くフラグを保持していたら
            // The range splits into three near-equal bands: below 0.33 gives the spread volley,
            // 0.33 to 0.66 the large aimed shots, and anything else the rain from above.
            float _rand = UnityEngine.Random.Range(0f, 1f); // 自分:0以上、1以下の値をランダムに取得する
            if (_rand < 0.33) // もしローカル変数_randの値が0.33未満だったら
            {
                _spineAnim.state.SetAnimation(0, "Magic", true); // _spineAnimをKeyが[Magic],Value:true の状態にする
                GetComponent<AudioSource>().PlayOneShot(_seMagic); // _seMagicのオーディオソースを現在のサウンドに上乗せする

                yield return new WaitForSeconds(0.2f); // 0.2秒だけ処理を止める
                GamesEnvironment.GetInstance()._postFx.Flash(new Color(1f, 0.5f, 0f, 0.5f), 0.3f); // 自分:黄色いフラッシュエフェクト
                yield return new WaitForSeconds(0.3f); // 0.3秒だけ処理を止める

                int _count; // 自分:Fireballの個数を数えるローカル変数
                // Lower health means more shots: hp 16 to 20 gives 10, hp 9 to 15 gives 14, and hp
                // 8 or less gives 18.
                if (_hp > 15)
                {
                    _count = 10;
                }
                else if (_hp > 8)
                {
                    _count = 14;
                }
                else
                {
                    _count = 18;
                }

                GamesEnvironment.GetInstance()._postFx.Flash(new Color(1f, 0.5f, 0f, 0.2f), 3f); // 自分:3秒間のポストエフェクト

                for (int i = 0; i < _count; i++)
                {
                    GameObject obj = Instantiate(_fireBall, transform.position + new Vector3(0, 3, 0), Quaternion.identity); // 自分:Fireballオブジェクトの _fireBall を取得して、生成する
                    GetComponent<AudioSource>().PlayOneShot(_seCreateFireball); // 自分:「_seCreateFireball」のオーディオソースを付加する

                    Vector3 diff = _player.transform.position - transform.position + new Vector3(0, 4, 0); // 自分:プレイヤーの位置 - カトレアの位置 + 0,4で格納
                    // Each shot adds 360/7 degrees, about 51.4°, to the same base angle, plus up
                    // to ±10° of jitter, so the volley sweeps around in a circle. With 10 shots, i
                    // = 9 reaches about 463°, more than one full turn.
                    obj.GetComponent<FireBall>()._angle = Mathf.Atan2(diff.x, diff.y) * Mathf.Rad2Deg + (360f / 7) * i + 90 + UnityEngine.Random.Range(-10f, 10f); // Fireballのスクリプトを元に、_angle(角度)の値を入れて

                    yield return new WaitForSeconds(0.2f); // 0.2秒だけ処理を止める
                }

                yield return new WaitForSeconds(1f); // 1秒だけ処理を止める

                _spineAnim.state.SetAnimation(0, "Idle", true); // _spineAnimをKey[Idle]:Value[true]の状態にする

                isActing = false; // isActingをfalseにする(カトレアは行動を停止していることを示す)
            }
            else if (_rand >= 0.33 && _rand < 0.66) // 自分:もし乱数が0.33以上かつ、0.66未満だったら
            {
                _spineAnim.state.SetAnimation(0, "Magic", true);
                // The 3 s descent to y 0 goes on while the shots are fired, so each ball spawns 3
                // units above wherever the boss is at that moment.
                iTween.MoveTo(gameObject, iTween.Hash("time", 3f, "y", 0f, "easetype", iTween.EaseType.easeOutExpo,"oncompletetarget", gameObject)); // 自分:カトレアが現在発射位置にいる時のy軸を0に、時間は3秒

                yield return new WaitForSeconds(0.2f);
                GetComponent<AudioSource>().PlayOneShot(_seMagic);
                GamesEnvironment.GetInstance()._postFx.Flash(new Color(1f, 0.5f, 0f, 0.5f), 0.3f); // 自分:黄色いフラッシュエフェクト
                yield return new WaitForSeconds(0.3f);

                int _count;
                // These are fewer but larger shots, fired 0.8 s apart: 2, 3 or 4 of them for the
                // same health bands as above.
                if (_hp > 15)
                {
                    _count = 2; // 自分:生成する_Fireballの数は2つ
                }
                else if (_hp > 8)
                {
                    _count = 3;
                }
                else
                {
                    _count = 4;
                }

                GamesEnvironment.GetInstance()._postFx.Flash(new Color(1f, 0.5f, 0f, 0.2f), 3f); // 自分:3秒間の黄色いポストエフェクト

                for (int i = 0; i < _count; i++)
                {
                    GameObject obj = Instantiate(_fireBall, transform.position + new Vector3(0, 3, 0), Quaternion.identity); // 自分:Fireballオブジェクトの_fireBallを取得して、生成
                    GetComponent<AudioSource>().PlayOneShot(_seCreateFireball);
                    obj.transform.localScale = new Vector3(2, 2, 0); // 自分:XとYのスケールを2に、zは0にする

                    Vector3 diff = _player.transform.position - transform.position - new Vector3(0, 2, 0); // 自分:プレイヤーの位置 - カトレアの位置 - 身長プラス2の高さにした場所
                    // Adding 180 cancels the minus sign in FireBall's velocity, so the ball flies
                    // along diff. For example, diff (-4, 0) gives atan2 = 180, so the angle is 360
                    // and the ball moves left.
                    obj.GetComponent<FireBall>()._angle = Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg + 180; // [自分:]Fireballの_angleに、プレイヤーへ向かう角度を代入する

                    yield return new WaitForSeconds(0.8f); // [自分:]処理を0.8秒間ストップ
                }
                yield return new WaitForSeconds(1f);
                _spineAnim.state.SetAnimation(0, "Idle", true);
                isActing = false;
            }
            else // 乱数randの値が0.66以上になったら
            {
                _spineAnim.state.SetAnimation(0, "Magic", true);
                yield return new WaitForSeconds(0.2f);
                GetComponent<AudioSource>().PlayOneShot(_seMagic);
                GamesEnvironment.GetInstance()._postFx.Flash(new Color(1f, 0.5f, 0f, 0.5f), 0.3f);
                yield return new WaitForSeconds(0.3f);

                int _count;
                if (_hp > 15)
                {
                    _count = 15;
                }
                else if (_hp > 8)
                {
                    _count = 18;
                }
                else
                {
                    _count = 21;
                }

                GamesEnvironment.GetInstance()._postFx.Flash(new Color(1f, 0.5f, 0f, 0.2f), 3f);

                for (int i = 0; i < _count; i++)
                {
                    // The spawn x is picked in world space from -8 to 8 at height 3.5, whatever
                    // the boss's position. An angle of 90 makes FireBall move straight down.
                    GameObject obj = Instantiate(_fireBall, new Vector3(UnityEngine.Random.Range(-8f, 8f), 3.5f, 0), Quaternion.identity); // カトレアの_fireBallの生成場所をどの画面を-8～8にしても大丈夫なようにする(Vector3()は、ワールド座標なので)

                    GetComponent<AudioSource>().PlayOneShot(_seCreateFireball);

                    // Each ball gets the same random factor from 1 to 2 for x and y, so it keeps
                    // its round shape.
                    float _rand2 = UnityEngine.Random.Range(1f, 2f); // ローカル変数_rand2を宣言して、値を1～2の幅でランダムに格納
                    obj.transform.localScale = new Vector3(_rand2, _rand2, 0); // 自分:上で宣言したローカル変数_rand2をx,yに代入して、サイズをランダムに変える

                    obj.GetComponent<FireBall>()._angle = 90;

                    yield return new WaitForSeconds(0.2f);
                }

                yield return new WaitForSeconds(1);

                _spineAnim.state.SetAnimation(0, "Idle", true);

                isActing = false;
            }
            // All three fireball patterns reach this line, so the next turn is always a walk.
            isWalked = false;
        }
    }

// カトレアのSpine開始時に          
    void OnSpineStart(TrackEntry entry)
    {

    }

// カトレアのSpine処理中に         
    void OnSpineEvent(Spine.TrackEntry entry, Spine.Event evnt)
    {

    }

// カトレアのSpine処理完了時に         
    void OnSpineComplete(Spine.TrackEntry entry)
    {

    }

// カトレアのiTween処理完了時に
    private void EndiTweenAnim(){

        // Reached only through iTween's "oncomplete" message after a walk.
        _spineAnim.state.SetAnimation(0, "Idle", true); // 自分:_spineAnimをKey [Idle]:Value[true]の状態にする
    }

// カトレアの無敵時間        
    private IEnumerator Invincible() {

        // Ten cycles of 0.05 s + 0.05 s make about 1 s of blinking between alpha 0.2 and 0.8.
        // While invincible is true, weapon hits are ignored.
        invincible = true;
        for (int i = 0; i < 10; i++) {
            yield return new WaitForSeconds(0.05f);
            _spineAnim.skeleton.A = 0.2f;
            yield return new WaitForSeconds(0.05f);
            _spineAnim.skeleton.A = 0.8f;
        }

        // Resets green, blue and alpha to 1 after the blinking. Red is not set here.
        _spineAnim.skeleton.G = 1f;
        _spineAnim.skeleton.B = 1f;
        _spineAnim.skeleton.A = 1f;
        invincible = false;
    }

// カトレアの当たり判定        
    public virtual void OnTriggerEnter2D(Collider2D c)
    {
        if (c.gameObject.tag == "PlayerBody" || c.gameObject.tag == "PlayerFoot")
        {
            // Touching the boss's body or foot hurts the player by 1, even while the boss is
            // invincible.
            c.transform.parent.gameObject.GetComponent<Player>().Damage(transform.position, 1); // プレイヤーのHPを減らす
        }
        else if (c.gameObject.tag == "PlayerWeapon" && !invincible) // 自分:プレイヤーの武器がカトレアに当たり、カトレアが無敵状態でなかったら
        {
            // Each hit lowers hp by exactly one, and Invincible sets the flag before its first
            // yield, so further hits are blocked at once.
            _hp--; // 自分:カトレアのHPを1減らす
            // Replaces the source's main clip. The PlayOneShot calls elsewhere do not use it, but
            // WinBoss's Play replays this clip.
            GetComponent<AudioSource>().clip = _seAttacked; // 自分:現在のオーディオクリップをカトレアのオーディオ取得コンポーネントの_seAttackedそのものに置き換える
            GetComponent<AudioSource>().volume = 1;
            GetComponent<AudioSource>().Play(); // 自分:オーディオを現在再生する
            GetComponent<AudioSource>().volume = 0.3f;

            GameObject _enemyHp = GameObject.FindWithTag("Canvas").transform.Find("HealthBar(Enemy)/Red(Enemy)/Green(Enemy)").gameObject; // 自分:敵HPバーの緑のゲージを格納

            // The cast to float avoids integer division, which would make 15/20 zero. With max 20:
            // hp 20 gives x 0, hp 15 gives -75, and hp 0 gives -300, so the bar slides left across
            // its full 300 units.
            _enemyHp.transform.localPosition = new Vector3((float)_hp / _maxHp * 300 - 300, 0, 0); // 自分:現在のカトレアのHPが "カトレアのHP / カトレアの最大HP * 300 - 300 " の場所まで、画面の左端に押し込みながら減少して行く

            StartCoroutine(Invincible());

        }
    }

// カトレアの必殺技の処理
    private IEnumerator SpecialAttackCo()
    {
        // After 1 s, dendrobium drops start in parallel, followed by 8 straight-down
        // guard-breaking balls at 1.2 s intervals. After a 0.7 s pause come 4 balls aimed at the
        // player every 2.3 s, about 19.5 s in all.
        yield return new WaitForSeconds(1);

        // The handle is kept so that FallDendrobium can be stopped once the fireball phases end.
        // FallDendrobium spawns its drops every 2 s from 0 to 18 s.
        Coroutine co = StartCoroutine(FallDendrobium());

        int _count = 8;
        for (int i = 0; i < _count; i++)
        {
            float _rand = UnityEngine.Random.Range(-7f, 7f); // 自分:randomに-7～7を格納
            GameObject obj = Instantiate(_fireBall, new Vector3(_rand, 3.7f, 0), Quaternion.identity); // _randのx座標、y=3.7の位置にFireballを生成する

            obj.GetComponent<FireBall>().guardbreak = true; // [自分:]Fireballのguardbreakフラグを"True"にする(_fireballにガードを無視する判定を定義)

            GetComponent<AudioSource>().PlayOneShot(_seCreateFireball); // [おそらく] カトレアの_seCreateFireballを他のデフォSEの上から重ねて再生する

            obj.transform.localScale = new Vector3(1.5f, 1.5f, 0); // _fireballのx,yのスケールを1.5倍にする

            obj.GetComponent<FireBall>()._angle = 90; // [自分:]obj(Fireball), _angleのfloatの値に、90を格納

            yield return new WaitForSeconds(1.2f);
        }

        yield return new WaitForSeconds(0.7f);            

        _count = 4;
        for (int i = 0; i < _count; i++)
        {
            float _rand = UnityEngine.Random.Range(-7f, 7f); // 自分:-7～7の数値をランダムに、ローカル変数の_randの値として代入
            GameObject obj = Instantiate(_fireBall, new Vector3(_rand, 3.7f, 0), Quaternion.identity); // _fireBallを、_randの値を適用した上で新しく生成(カトレアの必殺技)

            obj.GetComponent<FireBall>().guardbreak = true;  // [自分:]Fireballのguardbreakフラグを"True"にする(_fireballにガードを無視する判定を定義)

            GetComponent<AudioSource>().PlayOneShot(_seCreateFireball); // [おそらく] カトレアの_seCreateFireballを他のデフォSEの上から重ねて再生する
            obj.transform.localScale = new Vector3(1.5f, 1.5f, 0); // _fireballのx,yのスケールを1.5倍にする

            // The aim is taken from the point (_rand, 1) toward the player, and the +180 works as
            // in Act's aimed shots.
            Vector3 diff = _player.transform.position - new Vector3(_rand, 3, 0) - new Vector3(0, 2, 0); // [自分:]ローカル変数のdiffは、プレイヤーの位置 - (_rand, 3, 0) - (0, 2, 0) の値を格納
            obj.GetComponent<FireBall>()._angle = Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg + 180; // [自分:]diffの値をもとに、プレイヤーへ向かう角度を代入

            yield return new WaitForSeconds(2.3f);
        }

        // Stops the dendrobium coroutine after the fireball phases, before the final 3.5 s wait.
        StopCoroutine(co);

        yield return new WaitForSeconds(3.5f);

    // カトレアの浮遊から開始場所に戻る
        transform.position = new Vector3(8, 0, 0); // 位置(8, 0, 0)に戻す

        GetComponent<MeshRenderer>().enabled = true;
        GetComponent<CapsuleCollider2D>().enabled = true;
        _spineAnim.state.SetAnimation(0, "Idle", true);
        foreach(Transform child in transform){
            child.gameObject.SetActive(true);
        }
        // Lets Update start the next Act. isSpecialAttack stays true, so the special attack does
        // not repeat.
        isActing = false;
    }

// 必殺技に入った際のコルーチン中で呼び出しているものの定義
    private IEnumerator FallDendrobium(){
        int _count = 0;
        while(_count < 10){ // 10回
            // Ten drops fall 2 s apart at random x from -8 to 8 and height 5.
            GameObject obj = Instantiate(_dendrobium, new Vector3(UnityEngine.Random.Range(-8f, 8f), 5, 0), Quaternion.identity);
            // A random sign on the x scale mirrors about half of the drops.
            obj.transform.localScale = new Vector3(UnityEngine.Random.Range(0f, 1f) > 0.5f ? 0.5f : -0.5f, 0.6f, 1);
            _count++;
            yield return new WaitForSeconds(2f);
        }
    }

// カトレアが倒されると行う処理
    private IEnumerator WinBoss(){

        // PlayerPrefs.GetInt returns 0 for a missing key. The saved value is only ever raised to
        // 3, never lowered, so an existing value of 3 or more is left alone.
        if(PlayerPrefs.GetInt("GameSave") < 3){
    // どこにいてその場所がどういうイベントの状態なのかを格納(今回はボスに勝ったかどうか)
            PlayerPrefs.SetInt("GameSave", 3);
            PlayerPrefs.Save();
        }

        // Turning off the collider, and the player's invincibility below, stop any further damage
        // on either side during the victory sequence.
        GetComponent<CapsuleCollider2D>().enabled = false; // カトレアの当たり判定を無効にする

        _spineAnim.state.SetAnimation(0, "Defeated", true); // _spineAnimをKey [Defeated]:Value[true]の状態にする

        Music.Instance.StopMusic(); // カトレアが倒された時にBGMを停止

        _player.GetComponent<Player>().invincible = true;
        _player.GetComponent<Player>().keyable = false; // プレイヤーを無敵にして操作できないようにする

        yield return new WaitForSeconds(2);
        Music.Instance.ChangeMusic((AudioClip)Resources.Load("Audio/BGM/_fanfare")); // ファンファーレの音を再生する

        yield return new WaitForSeconds(3.8f);

        _player.GetComponent<Animator>().SetTrigger("EnterDoor"); // プレイヤーがドアに入っていく演出を行う
        // Replays the source's main clip, which the last weapon hit set to _seAttacked.
        GetComponent<AudioSource>().Play(); // カトレアのAudioSourceを再生する
        // These timers run on their own after the coroutine ends below. The fade starts 3 s from
        // here, and the player's HP is set to its maximum 0.5 s after that.
        Observable.Timer(System.TimeSpan.FromSeconds(3)).Subscribe(_ => { // 自分:3秒後に次のステージへフェードする
            GamesEnvironment.PostEffect().SceneFade("BergamotValley-1");
            Observable.Timer(System.TimeSpan.FromSeconds(0.5)).Subscribe(xx => { // 自分:さらに0.5秒後にプレイヤーのHPを全回復する
                GamesEnvironment.SetPlayerHP(GamesEnvironment.PlayerHPMax());
            });
        });
        yield return null;
    }
}
