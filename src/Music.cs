/*
 * Implements a music player that survives scene loads. Awake keeps the first instance and destroys
 * the GameObject of any later duplicate. ChangeMusic restarts playback only when no clip is set,
 * the clip name differs, or music was stopped, so requesting the current track again leaves it
 * playing. StopMusic clears the playing flag so the next request restarts even the same track.
 * NoLoop toggles looping.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Music : MonoBehaviour
{
    private static Music instance;

    AudioClip _clip;
    bool playing = false;
    bool pausing = false;
    string _name = string.Empty;

    public static Music Instance
    {
        get { return instance; }
    }

    void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;
        DontDestroyOnLoad(this);
    }

    void Start()
    {
    }

    void Update()
    {
    }

    public void ChangeMusic(AudioClip clip)
    {
        // 今演奏しているものか確認
        if (!_clip || clip.name != _clip.name || !playing)
        {
            // 違っていたら変更
            playing = true;
            _clip = clip;

            GetComponent<AudioSource>().clip = clip;
            GetComponent<AudioSource>().Play();
        }
    }

    public void StopMusic()
    {
        GetComponent<AudioSource>().Stop();
        playing = false;
    }

    public void NoLoop()
    {
        if (GetComponent<AudioSource>().loop == true)
            GetComponent<AudioSource>().loop = false;
        else
            GetComponent<AudioSource>().loop = true;
    }
}
