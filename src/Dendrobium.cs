/*
 * Acts as a falling hazard. Touching the player's body deals 1 damage with true as the third
 * argument. Hitting a Block spawns two _holeBall objects at y -4 with angles 0 and 180, plays the
 * impact sound, flashes the screen white and shakes it. It then stops its body, hides its sprite
 * and turns off its collider, and a 1 s timer destroys the object.
 */
using UnityEngine;

using System;
using UniRx;
using GameEnv;

public class Dendrobium : MonoBehaviour
{
    [SerializeField] private GameObject _holeBall;
    [SerializeField] private AudioClip _collideSE;


    void Start()
    {
    }

    void Update()
    {
    }

    public void OnTriggerEnter2D(Collider2D c)
    {
    // もしプレイヤーの体に触れたら
        if (c.gameObject.tag == "PlayerBody")
        {
            // The third argument fills the same slot that FireBall fills with its guardbreak flag.
            c.transform.parent.gameObject.GetComponent<Player>().Damage(transform.position, 1, true);
        }

    // もし落ちたときにステージの地形に当たったら、拡散missileのようなものを発射する
        if (c.gameObject.tag == "Block")
        {
            // Both copies start at this object's x with angles half a turn apart.
            GameObject _new_holeBall = Instantiate(_holeBall, new Vector3(transform.position.x, -4, 0), transform.rotation);
            _new_holeBall.GetComponent<LinearMoveObject>()._angle = 0;
            _new_holeBall = Instantiate(_holeBall, new Vector3(transform.position.x, -4, 0), transform.rotation);
            _new_holeBall.GetComponent<LinearMoveObject>()._angle = 180;

    // 地形に当たったときにドゴーンという音と
            GetComponent<AudioSource>().clip = _collideSE; // ドゴーンの音を、
            GetComponent<AudioSource>().Play(); // 現在サウンドの上から上書きする

    // 白エフェクトを
            GamesEnvironment.PostEffect().Flash(Color.white, 0.1f); // 自分:定義されているGameEnvironmentのスクリプト内から2D空間に白エフェクトを0.1秒間追加する
    // 振動エフェクトを発生させる
            GamesEnvironment.PostEffect().Shake(0.2f, 0.5f); // 振動の大きさXの値は0.2f,震度時間Yの値は0.5fの状態で発生させる

            // Zeroing gravity and velocity keeps the hidden object in place until the timer
            // destroys it. Turning off the collider below stops further triggers, so a second
            // Block contact cannot spawn more balls.
            GetComponent<Rigidbody2D>().gravityScale = 0;
            GetComponent<Rigidbody2D>().velocity = Vector3.zero; // 自分:物理演算を止めて、見えなくして、当たり判定も消して、1秒後にdendrobiumのオブジェクトを削除
            GetComponent<SpriteRenderer>().enabled = false;
            Observable.Timer(System.TimeSpan.FromSeconds(1)).Subscribe(_ =>
            {
                // Checks the Unity null test on this component in case the object is already
                // destroyed when the timer fires.
                if(this != null){
                    Destroy(gameObject);
                }
            });
            GetComponent<CapsuleCollider2D>().enabled = false;
        }
        
    }
}
