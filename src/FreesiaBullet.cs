/*
 * Moves a boss projectile opposite its spawn rotation and destroys it, leaving an effect, when it
 * touches the player's body (hurting the player) or a block.
 */
using UnityEngine;

public class FreesiaBullet : MonoBehaviour
{
    [SerializeField] GameObject bulletEffect;

    [SerializeField] float _speed = 1000.0f;

    float _angle;

    void Start()
    {
        // Read once here, so later rotation changes do not steer the bullet.
        _angle = transform.rotation.eulerAngles.z;
    }

    void Update()
    {
        // Reapplied every frame: 0° gives (-1, 0)·speed, 90° gives (0, -1)·speed, and 180° gives
        // (1, 0)·speed.
        GetComponent<Rigidbody2D>().velocity = new Vector3(-Mathf.Cos(Mathf.Deg2Rad * _angle), -Mathf.Sin(Mathf.Deg2Rad * _angle), 0) * _speed;
    }

    void OnTriggerStay2D(Collider2D c) {
        if (c.gameObject.tag == "PlayerBody") {
            c.transform.parent.gameObject.GetComponent<Player>().Damage(transform.position, 1);
            Instantiate(bulletEffect, transform.position, Quaternion.Euler(0, 0, Random.Range(0.0f, 360.0f)));
            Destroy(this.gameObject);
        } 
        if (c.gameObject.tag == "Block") {
            Instantiate(bulletEffect, transform.position, Quaternion.Euler(0, 0, Random.Range(0.0f, 360.0f)));
            Destroy(this.gameObject);
        }
    }
}
