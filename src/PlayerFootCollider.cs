using UnityEngine;

public class PlayerFootCollider : MonoBehaviour
{
    Animator _animator;
    Player _parent;

    // Start is called before the first frame update
    void Start()
    {
        _animator = transform.parent.gameObject.GetComponent<Animator>();
        _parent = transform.parent.gameObject.GetComponent<Player>();
    }

    /// <summary>
    /// Runs every frame the foot touches ground, so grounded and onice are set again each frame
    /// rather than only on landing.
    /// </summary>
    void OnTriggerStay2D(Collider2D c) {
        if (c.gameObject.tag == "Block" || c.gameObject.tag == "MovableObject") {
            _animator.SetBool("jumping", false);
            _animator.SetBool("grounded", true);
            // Ice is detected by the object name "Ice", not by a tag.
            if (c.gameObject.name == "Ice")
            {
                _parent.GetComponent<Player>().onice = true;
            }
            else
            {
                _parent.GetComponent<Player>().onice = false;
            }
        }
        
    }

    /// <summary>
    /// This is a collision callback, while grounding comes from triggers; grounded is cleared only
    /// when a solid contact on this object ends.
    /// </summary>
    void OnCollisionExit2D(Collision2D c)
    {
        _parent.GetComponent<Player>().onice = false;
        
        _animator.SetBool("grounded", false);
    }
}
