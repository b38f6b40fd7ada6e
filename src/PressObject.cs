using UnityEngine;

public class PressObject : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Crushes the player only when the animator flags them as grounded, so touching the press in
    /// mid-air does nothing.
    /// </summary>
    void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.tag == "Player") {
            Animator animator = collision.gameObject.GetComponent<Animator>();

            if (animator.GetBool("grounded")) {
                // 6 damage at once; in Player.Damage an amount at or above the HP maximum is not
                // stopped by a guard or invincibility.
                collision.gameObject.GetComponent<Player>().Damage(transform.position, 6);
            }
        }
    }
}
