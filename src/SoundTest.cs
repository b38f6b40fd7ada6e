/*
 * Runs a music-test menu. Vertical input moves a highlight frame through the active children of
 * _menuObj, and Jump or Attack acts on the highlighted one. The last entry plays a cheer and fades
 * back to the Title scene. Any other entry plays a random looping animation, switches the music to
 * the matching clip and shows its title.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Spine.Unity;
using UniRx;
using GameEnv;

public class SoundTest : MonoBehaviour
{
    [SerializeField]
    GameObject _frame;
    [SerializeField]
    GameObject _menuObj;
    [SerializeField]
    GameObject _delphinium;
    [SerializeField]
    GameObject _titleName;

    [SerializeField]
    List<AudioClip> _audio;
    List<GameObject> _menu = new List<GameObject>();
    [SerializeField]
    AudioClip _seSelect;

    //押していない
    bool keyOut = true;
    
    //今選択しているところ
    int nowpoint = 0;
    /// <summary>
    /// Child count is captured once in Start, so children added later are never reachable.
    /// </summary>
    int buttonSizeMax;

    void Start()
    {
        // Child order under _menuObj sets the menu order that nowpoint indexes.
        for (int x = 0; x < _menuObj.transform.childCount; x++)
        {
            _menu.Add(_menuObj.transform.GetChild(x).gameObject);
        }
        buttonSizeMax = _menu.Count;
    }

    void Update()
    {
        MoveTitleFrame();

        if (Input.GetButtonDown("Jump") || Input.GetButtonDown("Attack"))
        {
            // The last entry acts as the exit back to the title.
            if (nowpoint == buttonSizeMax - 1)
            {
                _delphinium.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "Yeah", false);
                GetComponent<AudioSource>().PlayOneShot(_seSelect);
                // The delay is twenty frames' worth of the current frame time, about 0.33 s at 60
                // fps, so the cheer starts before the fade.
                Observable.Timer(TimeSpan.FromSeconds(Time.deltaTime * 20)).Subscribe(_ => {
                    GamesEnvironment.PostEffect().SceneFade("Title");
                });
            }
            else
            {
                string[] animName =
                {
                    "Idle",
                    "Fall",
                    "Idle2",
                    "Jump",
                    "Squat",
                    "Swim",
                    "SwimIdle",
                    "Walk",
                    "Yeah"
                };

                string[] musicName =
                {
                    "冒険への門出",
                    "束の間の休息",
                    "クリスマス・フェスタ",
                    "風と渓谷に包まれた雅な国",
                    "荒野の探索",
                    "水影の騎士",
                    "水影の騎士"
                };

                // Random.Range with ints excludes its upper bound, so any of the nine names can be
                // chosen.
                _delphinium.GetComponent<SkeletonAnimation>().state.SetAnimation(0, animName[UnityEngine.Random.Range(0, animName.Length)], true);
                GetComponent<AudioSource>().PlayOneShot(_seSelect);
                Music.Instance.ChangeMusic(_audio[nowpoint]);
                _titleName.GetComponent<Text>().text = "Original Title: " + musicName[nowpoint];
            }
        }
    }

    /// <summary>
    /// Moves the selection to the next active entry once per stick tilt, skipping inactive ones;
    /// keyOut then blocks repeats until the axis is back within 0.1 of rest.
    /// </summary>
    void MoveTitleFrame()
    {
        if (keyOut)
        {
            int rec = 0;
            if (Input.GetAxisRaw("Vertical") < -0.5f)
            {
                keyOut = false;

                do
                {
                    rec++;
                    // Past the end, the selection wraps to entry 0 without checking that it is
                    // active; with 5 entries at index 4, rec becomes -4 and lands on 0.
                    if (rec + nowpoint >= buttonSizeMax)
                    {
                        rec = -nowpoint;
                        break;
                    }
                } while (_menu[rec + nowpoint].activeInHierarchy == false);

                // Frame y is 3.85 minus 1.025 per entry: index 0 gives 3.85, index 2 gives 1.8.
                iTween.MoveTo(_frame, iTween.Hash("y", 3.85f - (nowpoint + rec) * 1.025f, "time", 0.2f, "easetype", iTween.EaseType.easeOutBack));
                _frame.GetComponent<AudioSource>().Play();
                nowpoint += rec;
            }
            else if (Input.GetAxisRaw("Vertical") > 0.5f)
            {
                keyOut = false;

                do
                {
                    rec--;
                    // Before the start, the selection wraps to the last entry, also without an
                    // activity check.
                    if (rec + nowpoint < 0)
                    {
                        rec = buttonSizeMax - 1 - nowpoint;
                        break;
                    }
                } while (_menu[rec + nowpoint].activeInHierarchy == false);

                iTween.MoveTo(_frame, iTween.Hash("y", 3.85f - (nowpoint + rec) * 1.025f, "time", 0.2f, "easetype", iTween.EaseType.easeOutBack));
                _frame.GetComponent<AudioSource>().Play();
                nowpoint += rec;
            }
        }
        else if (Mathf.Abs(Input.GetAxisRaw("Vertical")) < 0.1f)
        {
            keyOut = true;
        }
    }
}
