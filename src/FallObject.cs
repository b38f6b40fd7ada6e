/*
 * Implements a platform that falls once a Player lands on it while standby is set. The player is
 * parented to the platform so it rides along. Fall shakes the platform for 0.5 s; after 0.3 s it
 * eases down 2 units over 1 s, then drifts 40 more units over 30 s. Contact with an InvisibleWall,
 * by collision or trigger, unparents any children and destroys the platform. Leaving the platform
 * unparents the player.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FallObject : MonoBehaviour
{
    Vector3 _direction;
    /// <summary>
    /// Set at the start of Fall, so repeated landings do not start a second fall.
    /// </summary>
    bool falling;
    float _deletePoint = -14;
    [SerializeField]
    bool standby = true;

    void Start()
    {
        _direction = Vector3.zero;
    }

    void Update ()
    {
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        if(collision.gameObject.tag == "Player" && standby)
        {
            // Parenting makes the player follow the platform's tweened movement.
            collision.transform.SetParent(transform);
            if (!falling)
            {
                StartCoroutine(Fall());
            }
        }
        else if(collision.gameObject.tag == "InvisibleWall")
        {
            // Children are detached first so that a player parented here is not destroyed along
            // with the platform.
            transform.DetachChildren();
            Destroy(gameObject);
        }
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.gameObject.tag == "InvisibleWall")
        {
            if(gameObject.transform.childCount > 0)
            {
                gameObject.transform.DetachChildren();
            }
            Destroy(gameObject);
        }
    }
    void OnCollisionExit2D(Collision2D collision)
    {
        if (collision.gameObject.tag == "Player" && standby)
        {
            // Returns the player to the scene root when it steps off.
            collision.transform.SetParent(null);
        }
    }

    IEnumerator Fall()
    {
        falling = true;
        iTween.ShakePosition(gameObject, new Vector3(0.1f, 0.1f), 0.5f);
        yield return new WaitForSeconds(0.3f);

        iTween.MoveAdd(gameObject, iTween.Hash("y", -2f, "time", 1f, "easetype", iTween.EaseType.easeInCubic));
        yield return new WaitForSeconds(1);

        iTween.MoveAdd(gameObject, iTween.Hash("y", -40f, "time", 30f));
        yield return new WaitForSeconds(30f);
    }
}
