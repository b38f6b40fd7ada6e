/*
 * Implements a stationary shooting enemy built on EnemyBase. Update turns the mantis to face the
 * player. When it is on standby in Idle and the player is within searchLength, it plays Attack
 * once. The Slash event inside Attack starts Shot, which plays a sound and spawns a sickle one
 * unit up. Shot re-arms standby after 3 s. When Attack completes, OnSpineEnd restores looping
 * Idle. The Complete event has two subscribers: the base OnComplete, which handles defeats, and
 * OnSpineEnd.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using UnityEngine.SceneManagement;
using Spine;
using UnityEngine.UI;

public class Mantis : EnemyBase
{
    [SerializeField]AudioClip _seBeam;
    [SerializeField]GameObject _sickle;
    GameObject _player;
    [SerializeField]
    float searchLength = 8;
    [SerializeField]
    float speed = 1;
    /// <summary>
    /// Cleared when an attack starts, preventing another until Shot's wait has passed.
    /// </summary>
    bool isStandby = true;

    new public void Start()
    {
        _spineAnim = GetComponent<SkeletonAnimation>();
        _spineAnim.state.Complete += OnComplete;
        _scale = transform.localScale;

        _player = GameObject.FindGameObjectWithTag("Player");

        _spineAnim.state.Event += OnSpineEvent;
        _spineAnim.state.Complete += OnSpineEnd;
    }
    
    void Update()
    {
        // A positive x scale is used when the player is to the left and a negative one when to the
        // right, each reached over 0.75 s.
        if (transform.localScale.x < 0 && transform.position.x - _player.transform.position.x > 0)
        {
            iTween.ScaleTo(gameObject, iTween.Hash("x", _scale.x, "time", 0.75f));
        }
        else if (transform.localScale.x > 0 && transform.position.x - _player.transform.position.x < 0)
        {
            iTween.ScaleTo(gameObject, iTween.Hash("x", -_scale.x, "time", 0.75f));
        }

        if (isStandby && _spineAnim.AnimationName == "Idle")
        {
            if ((_player.transform.position - transform.position).sqrMagnitude < searchLength * searchLength)
            {
                isStandby = false;
                _spineAnim.state.SetAnimation(0, "Attack", false);
            }
        }
    }

    IEnumerator Shot()
    {
        GetComponent<AudioSource>().PlayOneShot(_seBeam);
        var sickle = Instantiate(_sickle, transform.position + Vector3.up, transform.rotation);
        // Sickle moves along (-cos, -sin) of its angle, so 0 sends it toward negative x and 180
        // toward positive x. With a positive scale the player is to the left, so the shot heads
        // toward them.
        sickle.GetComponent<Sickle>()._angle = transform.localScale.x > 0.0f ? 0 : 180;
        yield return new WaitForSeconds(3);
        isStandby = true;
        yield return null;
    }

    void OnSpineEvent(TrackEntry entry, Spine.Event evnt)
    {
        if(evnt.Data.Name == "Slash")
        {
            // 発射
            StartCoroutine(Shot());
        }
    }

    void OnSpineEnd(TrackEntry entry)
    {
        if (entry.Animation.Name == "Attack")
        {
            _spineAnim.state.SetAnimation(0, "Idle", true);
        }
    }
}
