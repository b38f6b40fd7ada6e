/*
 * Marks a spot, waits, then briefly becomes a damaging area. Bullet sizes it over 0.2 s and waits
 * 2 s. It then spawns an effect, flashes the screen and enables the box collider for 0.2 s before
 * destroying itself. During that window, OnTriggerStay2D calls Damage on the player body on each
 * physics step of overlap.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameEnv;

public class Warn : MonoBehaviour
{
    [SerializeField] GameObject bulletEffect;

    [SerializeField] AudioClip bullet;
    bool isShot;
    float ttime;

    void Start()
    {
        isShot = false;
        StartCoroutine(Bullet());
        ttime = 0.0f;
    }

    void Update()
    {
        
    }

    IEnumerator Bullet() {
        float time = 0.0f;
        while (time < 0.2f) {
            // Scale comes from Utils.Math.LerpParabola on progress from 0 to 1, with 5 and 1 as
            // its other arguments. Time grows by frame time, so the loop lasts at least 0.2 s.
            float rate = Utils.Math.LerpParabola(time/0.2f, 5.0f, 1.0f);
            transform.localScale = new Vector3(rate, rate, 1.0f);
            time += Time.deltaTime;
            yield return null;
        }
        yield return new WaitForSeconds(2.0f);

        isShot = true;
        Instantiate(bulletEffect, transform.position, Quaternion.Euler(0, 0, Random.Range(0.0f, 360.0f)));
        GetComponent<BoxCollider2D>().enabled = true;
        GamesEnvironment.GetInstance()._postFx.Flash(new Color(1.0f, 1.0f, 1.0f, 0.2f), 0.1f);

        yield return new WaitForSeconds(0.2f);

        Destroy(this.gameObject);
    }

    void OnTriggerStay2D(Collider2D c) {
        if (c.gameObject.tag == "PlayerBody") {
            c.transform.parent.gameObject.GetComponent<Player>().Damage(transform.position, 1, true);
        } 
    }
}
