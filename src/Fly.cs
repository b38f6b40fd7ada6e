/*
 * Implements a flying enemy built on EnemyBase that repeats the base setup in its own Start. If
 * awake is set, it flies at once. Otherwise Update waits in Idle until the player comes within
 * searchLength, then switches to Fly, rises 2 units over 3 s, plays a sound and starts chasing.
 * FollowToPlayer steers the rigidbody toward a point above the player every frame and flips the
 * enemy to face them. It stops once the animation leaves Fly, for example after a defeat
 * animation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using UnityEngine.SceneManagement;
using Spine;
using UnityEngine.UI;

public class Fly : EnemyBase
{
    [SerializeField]
    bool awake;
    [SerializeField]
    AudioClip _seFly;
    GameObject _player;
    float counter = 0;
    [SerializeField]
    float searchLength = 8;
    [SerializeField]
    float speed = 1;
    float floatSpeed = 5;

    public new void Start()
    {
        _spineAnim = GetComponent<SkeletonAnimation>();
        _spineAnim.state.Complete += OnComplete;
        _scale = transform.localScale;

        _player = GameObject.FindGameObjectWithTag("Player");

        if (awake)
        {
            _spineAnim.state.SetAnimation(0, "Fly", true);
            StartCoroutine(FollowToPlayer());
        }
    }

    private void Update()
    {
        if(_spineAnim.AnimationName == "Idle")
        {
            // The squared distance is compared with the squared radius to avoid a square root; the
            // default 8 gives 64.
            if((_player.transform.position - transform.position).sqrMagnitude < searchLength * searchLength)
            {
                _spineAnim.state.SetAnimation(0, "Fly", true);

                iTween.MoveBy(gameObject, new Vector3(0.0f, 2.0f, 0), 3);
                GetComponent<AudioSource>().PlayOneShot(_seFly);
                StartCoroutine(FollowToPlayer());
            }
        }
    }
    
    IEnumerator FollowToPlayer()
    {
        if (!awake)
        {
            // A dormant fly waits one second so the rise tween plays before the chase begins.
            yield return new WaitForSeconds(1);
        }
        while (_spineAnim.AnimationName == "Fly")
        {
            // The target is the player's position shifted up by the player's x scale; a scale of 1
            // means one unit above. Normalising gives a constant speed.
            GetComponent<Rigidbody2D>().velocity = (-transform.position + (_player.transform.position + Vector3.up * _player.transform.localScale.x)).normalized * speed;

            // 反転する
            if(transform.localScale.x < 0 && transform.position.x - _player.transform.position.x > 0)
            {
                iTween.ScaleTo(gameObject, iTween.Hash("x", _scale.x, "time", 0.75f));
            }
            else if(transform.localScale.x > 0 && transform.position.x - _player.transform.position.x < 0)
            {
                iTween.ScaleTo(gameObject, iTween.Hash("x", -_scale.x, "time", 0.75f));
            }

            yield return null;
        }
    }
}
