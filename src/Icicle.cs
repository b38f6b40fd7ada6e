/*
 * Implements a falling hazard. On touching a PlayerBody it deals 1 damage from its own position,
 * spawns _effect and destroys itself. On reaching an InvisibleWall it only spawns the effect and
 * destroys itself.
 */
using UnityEngine;

public class Icicle : MonoBehaviour
{
    public GameObject _effect;
    public AudioClip _se;

    void Start()
    {
    }

    void Update()
    {
    }

    void OnTriggerEnter2D(Collider2D c)
    {
        if(c.gameObject.tag == "PlayerBody")
        {
            c.transform.parent.gameObject.GetComponent<Player>().Damage(transform.position, 1, false);
            Instantiate(_effect, transform.position, transform.rotation);
            Destroy(gameObject);
        }

        // This is a separate check rather than an else; a collider carries one tag, so at most one
        // branch runs.
        if(c.gameObject.tag == "InvisibleWall")
        {
            Instantiate(_effect, transform.position, transform.rotation);
            Destroy(gameObject);
        }
    }
}
