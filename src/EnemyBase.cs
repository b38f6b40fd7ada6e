/*
 * Provides the shared behaviour of enemies. Start caches the Spine animation and the authored
 * scale and subscribes OnComplete. Every trigger contact goes through Attacked, which reacts only
 * while the current animation name matches Walk, Idle or Fly. A stomp by PlayerFoot plays Pressed
 * and removes physics a few frames later. A PlayerBody contact damages the player by 1. A
 * PlayerWeapon hit plays Attacked, removes physics at once and flings the enemy along a curved
 * path away from the weapon's owner. When either Pressed or Attacked finishes, OnComplete destroys
 * the enemy.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using UnityEngine.SceneManagement;
using Spine;
using UnityEngine.UI;
using UniRx;

public class EnemyBase : MonoBehaviour
{
    protected Vector3 _scale;
    protected SkeletonAnimation _spineAnim;
    [SerializeField]
    AudioClip _sePressed;
    [SerializeField]
    bool slipable = false;
    /// <summary>
    /// Set on either kind of defeat, so subclasses such as Slag can stop driving the rigidbody.
    /// </summary>
    protected bool attacked = false;
    /// <summary>
    /// Used as an unanchored regex, so any animation name containing one of these words matches.
    /// After Pressed or Attacked starts, later contacts are ignored.
    /// </summary>
    string existState = "Walk|Idle|Fly";

    public void Start()
    {
        _spineAnim = GetComponent<SkeletonAnimation>();
        _spineAnim.state.Complete += OnComplete;
        _scale = transform.localScale;
    }

    public void Update()
    {
    }

    public virtual void OnTriggerEnter2D(Collider2D c)
    {
        Attacked(c);
    }

    public void Attacked(Collider2D c)
    {
        if(System.Text.RegularExpressions.Regex.IsMatch(_spineAnim.AnimationName, existState))
        {
            if (c.gameObject.tag == "PlayerFoot")
            {
                GetComponent<AudioSource>().PlayOneShot(_sePressed);
                _spineAnim.state.SetAnimation(0, "Pressed", false);

                attacked = true;
                // The delay is five frames' worth of deltaTime, for example about 0.083 s at 60
                // fps, before the physics components are removed.
                Observable.Timer(System.TimeSpan.FromSeconds(Time.deltaTime * 5)).Subscribe(_ =>
                {
                    Destroy(GetComponent<Rigidbody2D>());
                    Destroy(GetComponent<CapsuleCollider2D>());
                    Destroy(GetComponent<CircleCollider2D>());
                    Destroy(GetComponent<BoxCollider2D>());
                });
            }
            else if (c.gameObject.tag == "PlayerBody")
            {
                c.transform.parent.gameObject.GetComponent<Player>().Damage(transform.position, 1, false);
            }
            else if(c.gameObject.tag == "PlayerWeapon")
            {
                GetComponent<AudioSource>().PlayOneShot(_sePressed);
                _spineAnim.state.SetAnimation(0, "Attacked", false);

                attacked = true;
                Destroy(GetComponent<Rigidbody2D>());
                Destroy(GetComponent<CapsuleCollider2D>());
                Destroy(GetComponent<CircleCollider2D>());
                Destroy(GetComponent<BoxCollider2D>());

                List<Vector3> vectors = new List<Vector3>();
                vectors.Add(transform.position);
                // The enemy flies away from the weapon owner's side. For an enemy at (5,0) and a
                // player at (3,0), the path is (5,0), (7,2), (9,-2); otherwise the x offsets are
                // mirrored.
                vectors.Add(transform.position.x > c.transform.parent.gameObject.transform.position.x ? transform.position + new Vector3(2, 2, 0) : transform.position + new Vector3(-2, 2, 0));
                vectors.Add(transform.position.x > c.transform.parent.gameObject.transform.position.x ? transform.position + new Vector3(4, -2, 0) : transform.position + new Vector3(-4, -2, 0));
                iTween.MoveTo(gameObject, iTween.Hash(
                    "time", 1f,
                    "path", vectors.ToArray(),
                    "easetype", "easeOutSine"
                ));
            }
        }
    }

    public void OnComplete(TrackEntry entry)
    {

        // Both defeat animations end the enemy's life here.
        if (entry.Animation.Name == "Attacked" || entry.Animation.Name == "Pressed")
        {
            Destroy(gameObject);
        }
    }
}
