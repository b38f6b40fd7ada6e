/*
 * Moves the object in a straight line every frame. When it touches the player body or a block, it
 * spawns the effect at its own position with a random z spin and destroys itself. Touching the
 * player body also calls Damage on the Player of that collider's parent.
 */
using UnityEngine;

public class LinearMoveObject : MonoBehaviour
{
    public float _speed;
    public float _angle;
    public GameObject _effect;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Direction is the negated cosine and sine of _angle, so 0 degrees moves left and 90 moves
        // down.
        transform.position += new Vector3(-Mathf.Cos(Mathf.Deg2Rad * _angle), -Mathf.Sin(Mathf.Deg2Rad * _angle), 0) * _speed * Time.deltaTime;
    }

    void OnTriggerStay2D(Collider2D c)
    {
        if (c.gameObject.tag == "PlayerBody") {
            c.transform.parent.gameObject.GetComponent<Player>().Damage(transform.position);
            Instantiate(_effect, transform.position, Quaternion.Euler(0, 0, Random.Range(0f, 360f)));
            Destroy(gameObject);
        }

        if (c.gameObject.tag == "Block") {
            Instantiate(_effect, transform.position, Quaternion.Euler(0, 0, Random.Range(0f, 360f)));
            Destroy(gameObject);
        }
    }
}
