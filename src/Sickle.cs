/*
 * Implements a projectile that sets its rigidbody velocity from _angle every frame. On touching
 * PlayerBody it deals 1 damage, spawns _effect with a random rotation and destroys itself. On
 * touching Block it spawns the effect and is destroyed.
 */
using UnityEngine;

public class Sickle : MonoBehaviour
{
    public GameObject _effect;
    public float _angle = 270;
    public float _speed = 2;

    private void Start()
    {
    }

    private void Update()
    {
        // The direction is (-cos, -sin) of the angle: 0 moves toward negative x, 180 toward
        // positive x, and the default 270 gives (0, 1), straight up.
        GetComponent<Rigidbody2D>().velocity = new Vector3(-Mathf.Cos(_angle * Mathf.Deg2Rad), -Mathf.Sin(_angle * Mathf.Deg2Rad), 0) * _speed;
    }

    private void OnTriggerStay2D(Collider2D c)
    {
        if (c.gameObject.tag == "PlayerBody")
        {
            c.transform.parent.gameObject.GetComponent<Player>().Damage(transform.position, 1, false);
            Instantiate(_effect, transform.position, Quaternion.Euler(0.0f, 0.0f, Random.Range(0.0f, 360.0f)));
            Destroy(gameObject);
        }

        if (c.gameObject.tag == "Block")
        {
            Instantiate(_effect, transform.position, Quaternion.Euler(0.0f, 0.0f, Random.Range(0.0f, 360.0f)));
            Destroy(gameObject);
        }
    }
}
