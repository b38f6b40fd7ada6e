/*
 * A MonoBehaviour with an inspector-assigned sound clip that checks 2D trigger contacts for
 * objects tagged PlayerWeapon.
 */
using UnityEngine;

public class Attackable : MonoBehaviour {
    [SerializeField]
    AudioClip _seAttacked;

    void Start()
    {
    }

    void Update()
    {
    }

    void OnTriggerEnter2D(Collider2D c)
    {
        if(c.gameObject.tag == "PlayerWeapon")
        {
        }
    }
}
