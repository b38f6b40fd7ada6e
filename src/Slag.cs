/*
 * Implements a walking enemy built on EnemyBase. Update keeps horizontal speed at _xspeed,
 * preserving vertical velocity, until the enemy is attacked. While walking, touching an
 * InvisibleWall reverses direction and tweens the scale to face the new way. Every contact is then
 * passed to the base Attacked.
 */
using UnityEngine;
using Spine.Unity;
using UnityEngine.SceneManagement;
using Spine;
using UnityEngine.UI;

public class Slag : EnemyBase
{
    [SerializeField]
    float _xspeed;
    [SerializeField]
    float _maxSpeed = 30;

    new public void Start()
    {
        _spineAnim = GetComponent<SkeletonAnimation>();
        _spineAnim.state.Complete += OnComplete;
        _scale = transform.localScale;
    }

    private void Update()
    {
        if (!attacked)
        {
            GetComponent<Rigidbody2D>().velocity = new Vector2(_xspeed, GetComponent<Rigidbody2D>().velocity.y);
        }
    }

    public override void OnTriggerEnter2D(Collider2D c)
    {
        if(_spineAnim.AnimationName == "Walk")
        {
            if (c.gameObject.tag == "InvisibleWall")
            {
                _xspeed *= -1;
                // The scale faces against the speed sign; for example, with _scale.x 1 and _xspeed
                // 2, the flip gives -2 and a scale x of 1.
                iTween.ScaleTo(gameObject, iTween.Hash("x", _xspeed > 0 ? -_scale.x : _scale.x, "time", 0.75f));
            }
        }
        Attacked(c);
    }

    public void Reverse()
    {
        // Replaces the cached scale with (1,1,1), so this and later flips use unit scale whatever
        // the authored scale was.
        _scale = Vector3.one;
        _xspeed *= -1;
        iTween.ScaleTo(gameObject, iTween.Hash("x", _xspeed > 0 ? -_scale.x : _scale.x, "time", 0.0f));
    }
}
