/*
 * Moves at constant velocity along _angle. On a Block collision or on entering an InvisibleWall
 * trigger, it plays its sound, stops and shakes, then reverses after 0.5 s. While _idling is true,
 * further hits are ignored. The Player is parented on contact so it rides along, and unparented on
 * exit.
 */
using UniRx;
using UnityEngine;

public class ShuttleMove : MonoBehaviour
{
    [SerializeField] float _angle;
    [SerializeField] float _speed;
    [SerializeField] AudioClip _seColliding;

    bool _idling;
    Vector3 _direction;

    // Start is called before the first frame update
    void Start()
    {
        // Speed times a unit vector, so _angle 0 moves left and 90 moves up.
        _direction = new Vector3(-Mathf.Cos(_angle * Mathf.Deg2Rad), Mathf.Sin(_angle * Mathf.Deg2Rad)) * _speed;

        if (_seColliding!=null) {
            GetComponent<AudioSource>().clip = _seColliding;
        }
    }

    // Update is called once per frame
    void Update()
    {
        transform.position += _direction * Time.deltaTime;
    }

    void OnCollisionEnter2D(Collision2D collision) {
        if (collision.gameObject.tag == "Block" && !_idling) {
            GetComponent<AudioSource>().Play();
            _idling = true;
            // Saved velocity is restored reversed when the timer fires.
            Vector3 tmp = _direction;
            _direction = Vector3.zero;
            iTween.ShakePosition(gameObject, new Vector3(0.05f, 0.05f, 0), 0.3f);
            Observable.Timer(System.TimeSpan.FromSeconds(0.5)).Subscribe(_ => {
                _direction = tmp * -1;
                _idling = false;
            });
        }
        else if (collision.gameObject.tag == "Player") {
            // Parenting makes the player move with the platform.
            collision.transform.SetParent(transform);
        }
    }

    void OnTriggerEnter2D(Collider2D collision) {
        if (collision.gameObject.tag == "InvisibleWall" && !_idling) {
            GetComponent<AudioSource>().Play();
            _idling = true;
            Vector3 tmp = _direction;
            _direction = Vector3.zero;
            iTween.ShakePosition(gameObject, new Vector3(0.05f, 0.05f, 0), 0.3f);
            Observable.Timer(System.TimeSpan.FromSeconds(0.5)).Subscribe(_ => {
                _direction = tmp * -1;
                _idling = false;
            });
        }
    }

    void OnCollisionExit2D(Collision2D collision) {
        if (collision.gameObject.tag == "Player") {
            collision.transform.SetParent(null);
        }
    }
}
