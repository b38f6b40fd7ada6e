/*
 * Moves a projectile each frame by setting its Rigidbody2D velocity from _angle. _speed grows by
 * _acc each frame up to _maxSpeed. Touching the player's body deals 1 damage, passing on
 * guardbreak. Touching either the player's body or a Block spawns bulletEffect at a random
 * rotation, shakes the screen and destroys the ball.
 */
using UnityEngine;
using GameEnv;

public class FireBall : MonoBehaviour
{
    public float _angle; // 自分:浮動小数点数のfloat型で表されている角度が_angleの数値となる
    [SerializeField] private float _speed; // 移動するスピードは浮動小数点数のfloatで格納
    [SerializeField] private float _maxSpeed = 15f; // 最大のスピードは浮動小数点数のfloat型の中で格納された15で固定される
    [SerializeField] private float _acc = 5f; // 加速する数値は5
    private float _accVal; // 加速する際の浮動小数点数
    [SerializeField] private GameObject bulletEffect; // エフェクトはobject型を継承して、UnityのGameObject型から生成される出力情報(_bulletEffect)

    public bool guardbreak; // ガードを無視するならtrue

    void Start()
    {
    }

    void Update()
    {
            // フレームごとにこの角度を移動していく
        GetComponent<Rigidbody2D>().velocity = -new Vector3(Mathf.Cos(_angle * Mathf.Deg2Rad), Mathf.Sin(_angle * Mathf.Deg2Rad), 0) * _speed + new Vector3(-Mathf.Sin(_angle * Mathf.Deg2Rad), -Mathf.Cos(_angle * Mathf.Deg2Rad), 0) * _accVal;
        // Speed grows per frame, not per second. With the defaults and a starting speed of 0, the
        // velocities are 0, 5, 10, then 15 from the fourth frame onward.
        _speed += _acc; // 自分:現在のスピードに、_accの数値(5があり得る)を足す
        if (_speed > _maxSpeed) // もし、現在のスピードが、_maxSpeedの値を超えたら、_maxSpeedに制限する
        {
            _speed = _maxSpeed; 
        }
    }

    /// <summary>
    /// This fires on every physics step while the colliders overlap, and Destroy ends it after the
    /// first hit.
    /// </summary>
    private void OnTriggerStay2D(Collider2D c)
    {
        // もしプレイヤーのタグだったら
        if (c.gameObject.tag == "PlayerBody")
        {
            // プレイヤーにダメージを与え、エフェクトを出して画面をシェイクする
            c.transform.parent.gameObject.GetComponent<Player>().Damage(transform.position, 1, guardbreak);
            Instantiate(bulletEffect, transform.position, Quaternion.Euler(0, 0, UnityEngine.Random.Range(0f, 360f)));
            GamesEnvironment.PostEffect().Shake(1.0f, 0.3f); // 大きさ1.0で、0.3秒だけ揺らす
            Destroy(gameObject);
        }
        if (c.gameObject.tag == "Block")
        {
            Instantiate(bulletEffect, transform.position, Quaternion.Euler(0, 0, UnityEngine.Random.Range(0f, 360f)));
            GamesEnvironment.PostEffect().Shake(1.0f, 0.3f);
            Destroy(gameObject);
        }
    }
}
