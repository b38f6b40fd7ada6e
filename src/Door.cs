/*
 * Implements a scene-exit door. It fires when the player's foot is inside the trigger and the
 * vertical axis is pushed above 0.8. It then slides the player to 0.8 units below the door centre
 * over 0.3 s and shakes the camera. It also makes the player invincible and input-locked, fires
 * the EnterDoor animator trigger and plays the door sound. After a short timer it starts the
 * camera's scene fade into _transScene.
 */
using UnityEngine;
using Spine.Unity;
using UnityEngine.SceneManagement;
using Spine;
using UnityEngine.UI;
using UniRx;
using GameEnv;

public class Door : MonoBehaviour
{
    public string _transScene;
    public GameObject _player;
    SkeletonAnimation _spineAnim;
    /// <summary>
    /// This flag is never cleared, so the door can fire only once per load of this object.
    /// </summary>
    bool _transiting;
    [SerializeField]
    GameObject _fadeCanvas;

    void Start()
    {
        _player = GameObject.FindGameObjectWithTag("Player");

        _spineAnim = _player.GetComponent<SkeletonAnimation>();
        // Subscribes to the player's Spine Complete events.
        _spineAnim.state.Complete += OnComplete;
    }

    void Update ()
    {
    }

    void OnTriggerStay2D(Collider2D c)
    {
        if (c.tag == "PlayerFoot" && Input.GetAxisRaw("Vertical") > 0.8f && !_transiting)
        {
            _transiting = true;
            iTween.MoveTo(_player, iTween.Hash("x", transform.position.x, "y", transform.position.y - 0.8f, "time", 0.3f));
            GamesEnvironment.PostEffect().Shake(0.25f, 0.5f);

            _player.GetComponent<Player>().invincible = true;
            _player.GetComponent<Player>().keyable = false;
            _player.GetComponent<Animator>().SetTrigger("EnterDoor");

            GetComponent<AudioSource>().Play();

            // The delay is 20 times the current frame's deltaTime; at 60 fps (about 0.0167 s) that
            // is roughly 0.33 s, so it varies with frame rate.
            Observable.Timer(System.TimeSpan.FromSeconds(Time.deltaTime * 20)).Subscribe(_ =>
            {
                GamesEnvironment.PostEffect().SceneFade(_transScene);
            });
        }
    }

    void OnComplete(TrackEntry entry)
    {
        if (entry.Animation.Name == "Yeah")
        {
        }
    }
}
