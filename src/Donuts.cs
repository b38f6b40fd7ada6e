/*
 * Implements a healing pickup that reacts when the player's body touches it. It starts a
 * fill-colour fade, plays the pickup sound, switches the Spine animation to Get, heals the player
 * once, and strips its physics components. When the Get animation completes, OnComplete destroys
 * the object. Start must run before any contact, because it subscribes OnComplete and creates the
 * property block that FadeOut writes into.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using UnityEngine.SceneManagement;
using Spine;
using UnityEngine.UI;

public class Donuts : MonoBehaviour
{
    protected SkeletonAnimation _spineAnim;

    [SerializeField]
    AudioClip _seGet;

    float _flashValue = 0;
    /// <summary>
    /// Makes sure Recover runs at most once, even if another trigger event arrives before the
    /// collider is removed.
    /// </summary>
    bool cure;

    // SpriteShader変数
    MeshRenderer meshRenderer;
    MaterialPropertyBlock block;

    public void Start()
    {
        _spineAnim = GetComponent<SkeletonAnimation>();
        _spineAnim.state.Complete += OnComplete;

        // 初期化
        meshRenderer = GetComponent<MeshRenderer>();
        // The same block is reused by FadeOut, which writes _FillPhase into it and re-applies it
        // to the renderer every frame.
        block = new MaterialPropertyBlock();
        meshRenderer.SetPropertyBlock(block);
    }

    void Update()
    {
    }

    public virtual void OnTriggerEnter2D(Collider2D c)
    {
        if(c.gameObject.tag == "PlayerBody")
        {
            StartCoroutine(FadeOut());
            GetComponent<AudioSource>().PlayOneShot(_seGet);
            _spineAnim.state.SetAnimation(0, "Get", false);
            if(!cure)
            {
                c.gameObject.transform.parent.GetComponent<Player>().Recover(1, true);
                cure = true;
            }
            // Removing the body and collider stops further trigger contacts while the Get
            // animation plays out.
            Destroy(GetComponent<Rigidbody2D>());
            Destroy(GetComponent<CircleCollider2D>());
        }
    }

    public void OnComplete(TrackEntry entry)
    {
        if (entry.Animation.Name == "Get")
        {
            Destroy(gameObject);
        }
        else if(entry.Animation.Name == "Idle")
        {
            StartCoroutine(Flash());
        }
    }

    IEnumerator Flash()
    {
        yield return null;
    }

    IEnumerator FadeOut()
    {
        int fillPhase = Shader.PropertyToID("_FillPhase");

        float time = 0;
        const float maxTime = 0.5f;
        const float flashValue = 0.6f;

        block.SetFloat(fillPhase, flashValue);
        while (time < maxTime)
        {
            // Normalised time runs from 0 to 1 over 0.5 seconds; for example, after 0.25 s the
            // first argument is 0.5.
            block.SetFloat(fillPhase, Utils.Math.LerpParabola(time / maxTime, flashValue, 0));
            meshRenderer.SetPropertyBlock(block);

            time += Time.deltaTime;
            yield return null;
        }
        // The last frame inside the loop may stop short of 0, so the fill is reset explicitly
        // afterwards.
        block.SetFloat(fillPhase, 0);
        meshRenderer.SetPropertyBlock(block);
    }
}
