/*
 * Drives the title screen as two menus. In title mode, vertical input moves _titleFrame over the
 * active _titleMenu entries, and a confirm starts stage selection, loads SoundTest or quits. In
 * stage mode, input moves _stageFrame, and a confirm fades to the chosen scene or returns to the
 * title. PlayerPrefs progress decides which entries Start activates, and camera tweens lock input
 * through animating.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Spine.Unity;
using UniRx;
using GameEnv;

public class TitleBehavior : MonoBehaviour
{
    [SerializeField]
    GameObject _titleFrame;
    [SerializeField]
    GameObject _stageFrame;
    [SerializeField]
    GameObject _camera;
    [SerializeField]
    GameObject _delphinium;
    /// <summary>
    /// _titleMenu[1] opens SoundTest; Start activates it only once GameSave reaches 5.
    /// </summary>
    [SerializeField]
    List<GameObject>    _titleMenu;
    [SerializeField]
    List<GameObject> _stageMenu;
    /// <summary>
    /// These are scene names for stage entries 1 and up: entry i loads _sceneName[i - 1], while
    /// entry 0 loads Openning.
    /// </summary>
    [SerializeField]
    List<string> _sceneName;

    [SerializeField]
    AudioClip _seEnter;
    [SerializeField]
    AudioClip _seCancel;
    [SerializeField]
    AudioClip _seStageSelect;

    /// <summary>
    /// Picks the mode: false for the title menu, true for stage selection.
    /// </summary>
    bool _selectingStage = false;
    /// <summary>
    /// Set while the camera tween runs or a scene change is pending; Update ignores all input while
    /// it is true.
    /// </summary>
    bool animating = false;
    /// <summary>
    /// Once a stage is confirmed, this stays true, so no further stage input is handled before the
    /// fade.
    /// </summary>
    bool _selectedStage = false;
    //押していない
    bool keyOut = true;
    //今選択しているところ
    int nowpoint = 0;
    int stagenowpoint = 0;
    int buttonSizeMax;
    int stageSizeMax;

    void Start ()
    {
        // On first run, this creates GameSave as 0 and writes it out, leaving only the default
        // entries active.
        if (!PlayerPrefs.HasKey("GameSave"))
        {
            PlayerPrefs.SetInt("GameSave", 0);
            PlayerPrefs.Save();
        }
        else
        {
            // Each unit of GameSave activates one more stage entry from index 1; a value of 2
            // activates _stageMenu[1] and [2].
            for(int i = 0; i < PlayerPrefs.GetInt("GameSave"); i++)
            {
                _stageMenu[i + 1].SetActive(true);
            }
            if(PlayerPrefs.GetInt("GameSave") >= 5)
            {
                _titleMenu[1].SetActive(true);
            }
        }

        buttonSizeMax = _titleMenu.Count;
        stageSizeMax = _stageMenu.Count;
    }

    void Update ()
    {
        if (animating)
        {
            return;
        }

        // タイトル
        if (_selectingStage == false)
        {
            MoveTitleFrame();
            if (Input.GetButtonDown("Jump") || Input.GetButtonDown("Attack"))
            {
                if (nowpoint == 0)
                {
                    // _selectingStage must be set before DelphiniumMoving starts, because the
                    // coroutine picks its branch from it immediately.
                    _selectingStage = true;
                    StartCoroutine(DelphiniumMoving());
                    // The camera slides to x 8 over 1 s; OniTweenAnimEnd then clears animating,
                    // and input resumes.
                    iTween.MoveTo(_camera, iTween.Hash("x", 8, "time", 1f, "easetype", iTween.EaseType.easeOutBack, 
                        "oncomplete", "OniTweenAnimEnd", "oncompletetarget", gameObject));
                    GetComponent<AudioSource>().PlayOneShot(_seEnter);
                    animating = true;
                    stagenowpoint = 0;
                    // Snaps the stage frame to entry 0, whose y of 4 matches what MoveStageFrame
                    // computes for index 0.
                    _stageFrame.transform.position = new Vector3 (14.3f, 4f, -0.01f);
                }
                else if (nowpoint == 1)
                {
                    GetComponent<AudioSource>().PlayOneShot(_seEnter);
                    // No tween clears animating here, so input stays locked until the scene
                    // changes.
                    animating = true;
                    _delphinium.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "Yeah", false);
                    GetComponent<AudioSource>().PlayOneShot(_seStageSelect);
                    // Waits twenty frames' worth of the current frame time, about 0.33 s at 60
                    // fps, letting the cheer start before the fade.
                    Observable.Timer(TimeSpan.FromSeconds(Time.deltaTime * 20)).Subscribe(_ => {
                        GamesEnvironment.PostEffect().SceneFade("SoundTest");
                    });
                }
                else if (nowpoint == 2)
                {
                    GetComponent<AudioSource>().PlayOneShot(_seEnter);
                    animating = true;
                    _delphinium.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "Jump", true);
                    GetComponent<AudioSource>().PlayOneShot(_seStageSelect);
                    GamesEnvironment.PostEffect().SceneFade("none");
                    // Quits after 120 frames' worth of frame time, about 2 s at 60 fps.
                    Observable.Timer(TimeSpan.FromSeconds(Time.deltaTime * 120)).Subscribe(_ => {
                        Application.Quit();
                    });
                }
            }
        }

        // ステージ選択画面
        else if(_selectedStage == false)
        {
            MoveStageFrame();

            // Pause, or confirming entry 5, returns to the title view as the camera moves back to
            // x 0.
            if (Input.GetButtonDown("Pause") || ((Input.GetButtonDown("Jump") || Input.GetButtonDown("Attack")) && stagenowpoint == 5))
            {
                _selectingStage = false;
                StartCoroutine(DelphiniumMoving());
                iTween.MoveTo(_camera, iTween.Hash("x", 0, "time", 1f, "easetype", iTween.EaseType.easeOutBack,
                    "oncomplete", "OniTweenAnimEnd", "oncompletetarget", gameObject));
                GetComponent<AudioSource>().PlayOneShot(_seCancel);
                animating = true;
            }
            else if (Input.GetButtonDown("Jump") || Input.GetButtonDown("Attack"))
            {
                _selectedStage = true;

                _delphinium.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "Yeah", false);
                GetComponent<AudioSource>().PlayOneShot(_seStageSelect);

                Observable.Timer(TimeSpan.FromSeconds(Time.deltaTime * 20)).Subscribe(_ => {
                    // stagenowpoint is read when the timer fires, and _selectedStage has already
                    // frozen it; entry 3 loads _sceneName[2].
                    if (stagenowpoint == 0)
                    {
                        GamesEnvironment.PostEffect().SceneFade("Openning");
                    }
                    else
                    {
                        GamesEnvironment.PostEffect().SceneFade(_sceneName[stagenowpoint - 1]);
                    }
                });
            }
        }
    }

    /// <summary>
    /// Moves the title cursor one active entry per tilt and wraps at both ends; keyOut, shared with
    /// MoveStageFrame, blocks repeats until the axis settles.
    /// </summary>
    private void MoveTitleFrame()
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
                    if (rec + nowpoint >= buttonSizeMax)
                    {
                        rec = -nowpoint;
                        break;
                    }
                } while (_titleMenu[rec + nowpoint].activeInHierarchy == false);

                // Frame y is -1 minus 1.5 per entry: index 0 gives -1, index 2 gives -4.
                iTween.MoveTo(_titleFrame, iTween.Hash("y", -1-(nowpoint + rec) * 1.5f, "time", 0.2f, "easetype", iTween.EaseType.easeOutBack));
                _titleFrame.GetComponent<AudioSource>().Play();
                nowpoint += rec;
            }
            else if (Input.GetAxisRaw("Vertical") > 0.5f)
            {
                keyOut = false;

                do
                {
                    rec--;
                    if (rec + nowpoint < 0)
                    {
                        rec = buttonSizeMax - 1 - nowpoint;
                        break;
                    }
                } while (_titleMenu[rec + nowpoint].activeInHierarchy == false);

                iTween.MoveTo(_titleFrame, iTween.Hash("y", -1 - (nowpoint + rec) * 1.5f, "time", 0.2f, "easetype", iTween.EaseType.easeOutBack));
                _titleFrame.GetComponent<AudioSource>().Play();
                nowpoint += rec;
            }
        }
        else if (Mathf.Abs(Input.GetAxisRaw("Vertical")) < 0.1f)
        {
            keyOut = true;
        }
    }

    /// <summary>
    /// Uses the same stepping as MoveTitleFrame, but over _stageMenu with its own cursor.
    /// </summary>
    private void MoveStageFrame()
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
                    if (rec + stagenowpoint >= stageSizeMax)
                    {
                        rec = -stagenowpoint;
                        break;
                    }
                } while (_stageMenu[rec + stagenowpoint].activeInHierarchy == false);

                // Stage frame y is 4 minus the index, one unit per entry: index 3 gives 1.
                iTween.MoveTo(_stageFrame, iTween.Hash("y", 4- (stagenowpoint + rec), "time", 0.2f, "easetype", iTween.EaseType.easeOutBack));
                _stageFrame.GetComponent<AudioSource>().Play();
                stagenowpoint += rec;
            }
            else if (Input.GetAxisRaw("Vertical") > 0.5f)
            {
                keyOut = false;

                do
                {
                    rec--;
                    if (rec + stagenowpoint < 0)
                    {
                        rec = stageSizeMax - 1 - stagenowpoint;
                        break;
                    }
                } while (_stageMenu[rec + stagenowpoint].activeInHierarchy == false);

                iTween.MoveTo(_stageFrame, iTween.Hash("y", 4 - (stagenowpoint + rec), "time", 0.2f, "easetype", iTween.EaseType.easeOutBack));
                _stageFrame.GetComponent<AudioSource>().Play();
                stagenowpoint += rec;
            }
        }
        else if (Mathf.Abs(Input.GetAxisRaw("Vertical")) < 0.1f)
        {
            keyOut = true;
        }
    }

    /// <summary>
    /// Flips the character's x scale to 3 when entering stage selection or to -3 when leaving. It
    /// loops Walk for 0.95 s, then settles into a resting animation.
    /// </summary>
    IEnumerator DelphiniumMoving()
    {
        Spine.Unity.SkeletonAnimation spineAnim = _delphinium.GetComponent<SkeletonAnimation>();

        if (_selectingStage){
            iTween.ScaleTo(_delphinium, iTween.Hash("x", 3, "time", 0.75f));

            spineAnim.state.SetAnimation(0, "Walk", true);
            yield return new WaitForSeconds(0.95f);

            float rnd = UnityEngine.Random.Range(0f, 1f);

            // There are even odds between Idle2 and Squat each time stage selection opens.
            if (rnd < 0.5)
            {
                spineAnim.state.SetAnimation(0, "Idle2", true);
            }
            else
            {
                spineAnim.state.SetAnimation(0, "Squat", true);
            }
        }
        else{
            iTween.ScaleTo(_delphinium, iTween.Hash("x", -3, "time", 0.75f));

            spineAnim.state.SetAnimation(0, "Walk", true);
            yield return new WaitForSeconds(0.95f);

            float rnd = UnityEngine.Random.Range(0f, 1f);

            spineAnim.state.SetAnimation(0, "Idle", true);
        }

        yield return null;
    }
    /// <summary>
    /// iTween calls this by the name given as oncomplete, so renaming it would leave animating set
    /// and input locked.
    /// </summary>
    void OniTweenAnimEnd()
    {
        animating = false;
    }
}
