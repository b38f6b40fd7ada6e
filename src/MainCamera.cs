/*
 * Drives the main camera. FixedUpdate follows the player inside the _min/_max box. OnRenderImage
 * applies a full-screen pass: the pause shader takes precedence over the slice shader, otherwise
 * the image is copied unchanged. Other scripts call in for shakes, a colour flash on the UI Image
 * named Flash, pause shading, and scene fades through the FadeImage on Cutout. Start fades the
 * Cutout in.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MainCamera : MonoBehaviour {
    GameObject _player;
    public Vector2 _min;
    public Vector2 _max;
    float _velocity;
    [SerializeField]
    bool tracePlayer = true;
    [SerializeField]
    Vector3 traceOffset = Vector3.zero;
    public bool pauseShading = false;
    [SerializeField]
    Material pauseShader;
    public bool sliceShading = false;
    [SerializeField]
    Material sliceShader;
    Vector3 _position;
    GameObject flash;

    void Start() {
        if(tracePlayer)
        {
            _player = GameObject.FindWithTag("Player");
        }

        StartCoroutine(FadeOut());
    }

    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        if(pauseShading)
        {
            // Feeds the shader real time since startup rather than scaled game time.
            pauseShader.SetFloat("_RealTime", Time.realtimeSinceStartup);
            Graphics.Blit(source, destination, pauseShader);
        }
        else if(sliceShading)
        {
            Graphics.Blit(source, destination, sliceShader);
        }
        else
        {
            Graphics.Blit(source, destination);
        }
    }

    void FixedUpdate ()
    {
        // Keeps the camera's current depth.
        var pos = new Vector3(0, 0, transform.position.z);
        if (tracePlayer)
        {
            // Clamps the position; with _min.x 0, _max.x 20 and the player at x 25, the target x
            // is 20.
            pos.x = _player.transform.position.x < _min.x ? _min.x : (_player.transform.position.x > _max.x ? _max.x : _player.transform.position.x);
            pos.y = _player.transform.position.y < _min.y ? _min.y : (_player.transform.position.y > _max.y ? _max.y : _player.transform.position.y);
            // Inside FixedUpdate, deltaTime is the fixed step; at 0.02 s the factor is 0.06, so
            // the camera closes 6% of the gap per step.
            transform.position = Vector3.Lerp(transform.position, pos + traceOffset, 3 * Time.deltaTime);
        }
    }

    // ゆらゆら
    public void Shake(float value, float time)
    {
        // Because ignoretimescale is false, the shake follows the game's time scale.
        iTween.ShakePosition(gameObject, iTween.Hash("x", value, "y", value, "time", time, "ignoretimescale", false));
    }

    // 点滅
    public void Flash(Color color, float time)
    {
        StartCoroutine(FlashCo(color, time));
    }

    // ポーズ
    public void Pause(bool start)
    {
        // A start request while pause shading is already on is ignored; a stop request always
        // runs.
        if(start && pauseShading)
        {
            return;
        }

        StartCoroutine(AnimatePause(start));
    }

    public void Slice(bool start)
    {
        if (start)
        {
            // Slice strength is always set to 0.08 when slicing starts.
            sliceShader.SetFloat("_Value", 0.08f);
            sliceShading = true;
        }
        else
        {
            sliceShading = false;
        }
    }

    IEnumerator SliceCo()
    {
        float time = 0;
        while (time < 1.0f)
        {
            time += Time.deltaTime;
            yield return null;
        }
    }

    public void MoveTo(Vector3 pos)
    {
    }

    public void SceneFade(string scene)
    {
        StartCoroutine(TransitSceneCo(scene));
    }

    IEnumerator TransitSceneCo(string scene)
    {
        var cutout = GameObject.Find("Cutout");

        float nowTime = 0;
        float time = 1;

        while (nowTime < time)
        {
            // Advancing by twice deltaTime makes the fade last about 0.5 s, with Range going from
            // near 0 to at least 1.
            nowTime += Time.deltaTime * 2;
            cutout.GetComponent<FadeImage>().Range = nowTime;
            yield return null;
        }

        // Passing "none" plays the fade without loading a scene.
        if (scene != "none")
        {
            SceneManager.LoadScene(scene);
            nowTime = 0;
        }
    }

    IEnumerator FadeOut()
    {
        
        var cutout = GameObject.Find("Cutout");

        float nowTime = 0;
        float time = 1;

        while (nowTime < time)
        {
            nowTime += Time.deltaTime * 2;
            // Range runs from 1 down to 0 or slightly below on the final frame.
            cutout.GetComponent<FadeImage>().Range = 1.0f - nowTime;
            yield return null;
        }
    }

    IEnumerator FlashCo(Color color, float time)
    {
        float t = 0;
        if(flash == null)
        {
            flash = GameObject.Find("Flash");
        }
        while (t < time)
        {
            // Alpha rises to color.a over the first half and falls back over the second. With time
            // 0.4 and t 0.3, the second branch uses (0.3-0.2)/0.2 = 0.5.
            if (t < time * 0.5f)
            {
                flash.GetComponent<Image>().color = new Color(color.r, color.g, color.b, Utils.Math.Lerp(t / (time * 0.5f), 0, color.a));
            }
            else
            {
                flash.GetComponent<Image>().color = new Color(color.r, color.g, color.b, Utils.Math.Lerp((t - time * 0.5f) / (time * 0.5f), color.a, 0));
            }

            t += Time.deltaTime;
            yield return null;
        }
        // The last frame's alpha may not reach 0 exactly, so the colour is cleared afterwards.
        flash.GetComponent<Image>().color = Color.clear;
        yield return null;
    }

    IEnumerator AnimatePause(bool start)
    {
        if (start)
        {
            pauseShading = true;
            // Pauses the iTween animations on the camera object, such as a running shake.
            iTween.Pause(gameObject);
        }

        float time = 0.3f;
        float localTime = 0;
        // Measured in real time, so the 0.3 s animation advances independently of the time scale.
        float startTime = Time.realtimeSinceStartup;

        while (localTime < time)
        {
            if(start)
            {
                // tanh(localTime*10) eases quickly toward 1; at 0.3 s, tanh(3) is about 0.995.
                pauseShader.SetFloat("_Value", (float)System.Math.Tanh(localTime * 10));
            }
            else
            {
                pauseShader.SetFloat("_Value", 1.0f - (float)System.Math.Tanh(localTime * 10));
            }

            localTime = Time.realtimeSinceStartup - startTime;
            yield return null;
        }

        if (!start)
        {
            // The flag is cleared only after the fade-back, so OnRenderImage keeps using the pause
            // shader until it finishes.
            pauseShading = false;
            iTween.Resume(gameObject);
        }
        yield return null;
    }
}
