/*
 * Deals contact damage: while an object tagged PlayerBody stays inside this trigger, the Player
 * component on that collider's parent is damaged on every physics step of the overlap.
 */
using UnityEngine;

public class DamageObject : MonoBehaviour
{
    [SerializeField]
    int _damage = 1;

    /// <summary>
    /// Passed through as the third argument of Player.Damage.
    /// </summary>
    [SerializeField]
    public bool guardbreak = false;
    void Start()
    {
    }

    void Update()
    {
    }

    void OnTriggerStay2D(Collider2D c)
    {
        if (c.gameObject.tag == "PlayerBody")
        {
            c.transform.parent.gameObject.GetComponent<Player>().Damage(transform.position, _damage, guardbreak);
        }
    }
}
