using UnityEngine;

public class PlayerBodyCollider : MonoBehaviour
{
    Animator _animator;
    int _waterCount;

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
        if (c.gameObject.tag == "Water") {
            _waterCount++;
            if (!_animator.GetBool("water")) {
                transform.parent.gameObject.GetComponent<AudioSource>().PlayOneShot(transform.parent.gameObject.GetComponent<Player>()._seDropWater);
            }
            _animator.SetBool("water", true);
        }
        
    }

    void OnTriggerExit2D(Collider2D c) {
        // The water flag is cleared, with a splash, only when the last water volume is left.
        if (c.gameObject.tag == "Water" && --_waterCount == 0) {
            transform.parent.gameObject.GetComponent<AudioSource>().PlayOneShot(transform.parent.gameObject.GetComponent<Player>()._seDropWater);
            _animator.SetBool("water", false);
        }
    }
}
