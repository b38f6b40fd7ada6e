using UnityEngine;

public class PlayerBodyCollider : MonoBehaviour
{
    Animator _animator;

    // Start is called before the first frame update
    void Start()
    {
        _animator = transform.parent.gameObject.GetComponent<Animator>();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Plays the splash sound only on the first water trigger entered, so overlapping water volumes
    /// splash once.
    /// </summary>
    void OnTriggerEnter2D(Collider2D c) {
        GameObject player = transform.parent.gameObject;
        if (c.gameObject.tag == "Water") {
            if (!_animator.GetBool("water")) {
                transform.parent.gameObject.GetComponent<AudioSource>().PlayOneShot(transform.parent.gameObject.GetComponent<Player>()._seDropWater);
            }
            _animator.SetBool("water", true);
        }
        
    }

    void OnTriggerExit2D(Collider2D c) {
        if (c.gameObject.tag == "Water") {
            // Leaving any water trigger clears the water flag, even if the body is still inside
            // another water volume.
            transform.parent.gameObject.GetComponent<AudioSource>().PlayOneShot(transform.parent.gameObject.GetComponent<Player>()._seDropWater);
            _animator.SetBool("water", false);
        }
    }
}
