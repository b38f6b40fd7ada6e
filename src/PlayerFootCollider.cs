/*
 * Reports ground contact to the parent Player. While the foot trigger overlaps a Block or
 * MovableObject, it sets grounded, clears jumping and sets onice when the object is named Ice;
 * leaving a collision clears both.
 */
using UnityEngine;

public class PlayerFootCollider : MonoBehaviour
{
    Animator _animator;
    Player _player;

    // Start is called before the first frame update
    void Start()
    {
        _animator = transform.parent.gameObject.GetComponent<Animator>();
        _player = transform.parent.gameObject.GetComponent<Player>();
    }

    void OnTriggerStay2D(Collider2D c) {
        if (c.gameObject.tag == "Block" || c.gameObject.tag == "MovableObject") {
            _animator.SetBool("jumping", false);
            _animator.SetBool("grounded", true);
            if (c.gameObject.name == "Ice")
            {
                _player.onice = true;
            }
            else
            {
                _player.onice = false;
            }
        }
        
    }

    /// <summary>
    /// Any collision that ends clears grounded, whatever its tag.
    /// </summary>
    void OnCollisionExit2D(Collision2D c)
    {
        _player.onice = false;
        
        _animator.SetBool("grounded", false);
    }
}
