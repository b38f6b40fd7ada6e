/*
 * Opens and runs a two-entry pause menu. Pressing Pause while the player is keyable scales the
 * panel up, pauses music, GamesEnvironment and the post effect, sets time scale to 0 and takes
 * input from the player. While the menu is open, the vertical axis moves a selection frame between
 * the entries. Entry 0 resumes and entry 1 resumes and fades to the Title scene. Every tween
 * passes ignoretimescale so it still runs while time is stopped. A second branch closes the panel
 * when the environment is already paused with pauseShading on.
 */
using UnityEngine;
using UniRx;
using GameEnv;
using Pixelplacement;

public class Pause : MonoBehaviour
{
    GameObject _player;
    GameObject _pauseObj;
    GameObject _frame;
    /// <summary>
    /// keyOut lets one push of the vertical axis move the selection only once; it is re-armed when
    /// the axis falls below 0.1.
    /// </summary>
    bool keyOut = true;
    bool isPauseActive;
    /// <summary>
    /// nowPos is the selected entry, either 0 or 1.
    /// </summary>
    int nowPos;

    // Start is called before the first frame update
    void Start()
    {
        _player = GameObject.FindWithTag("Player");
        _pauseObj = transform.Find("PauseCanvas/Background").gameObject;
        _frame = _pauseObj.transform.Find("Frame").gameObject;
        // The panel starts with a y scale of 0, so it stays hidden until a ScaleTo tween grows it
        // to 1.
        _pauseObj.transform.localScale = new Vector3(1, 0, 1);
    }

    // Update is called once per frame
    void Update()
    {
        if (isPauseActive) {
            if (Mathf.Abs(Input.GetAxisRaw("Vertical")) > 0.5f && keyOut) {
                keyOut = false;

                // Toggling works because the menu has exactly two entries.
                nowPos = nowPos == 0 ? 1 : 0;
                
                // Frame y is -40 - 70 * nowPos, so -40 for entry 0 and -110 for entry 1.
                iTween.MoveTo(_frame, iTween.Hash("y", -40f-70f*nowPos, 
                    "time", 0.2f, "easetype", iTween.EaseType.easeOutBack, "ignoretimescale", true, "isLocal", true));

                _frame.GetComponent<AudioSource>().Play();
            }
            else if ((Input.GetButtonDown("Jump") || Input.GetButtonDown("Attack")) && nowPos == 0 || Input.GetButtonDown("Pause")) {
                // Reached on Jump or Attack with entry 0 selected, or on Pause with either entry,
                // because && binds tighter than ||.
                isPauseActive = false;
                iTween.ScaleTo(_pauseObj, iTween.Hash("y", 0f,
                    "time", 0.5f, "easetype", iTween.EaseType.easeOutCubic, "ignoretimescale", true));
                
                Music.Instance.GetComponent<AudioSource>().Play();
                GetComponent<AudioSource>().Play();
                GamesEnvironment.Pause(false);
                GamesEnvironment.PostEffect().Pause(false);
                Time.timeScale = 1;

                // Input is given back about 20 frames later (this frame's unscaled delta times 20,
                // as deltaTime is 0 this frame), so the button that closed the menu does not also
                // make the player jump or attack.
                Observable.Timer(System.TimeSpan.FromSeconds(Time.unscaledDeltaTime * 20)).Subscribe(_ => {
                    _player.GetComponent<Player>().keyable = true;
                });
            }
            else if ((Input.GetButtonDown("Jump") || Input.GetButtonDown("Attack")) && nowPos == 1) {
                // Entry 1 unpauses time and the environment, starts a fade to the Title scene and
                // calls Recover(6, true) on the player.
                isPauseActive = false;
                Time.timeScale = 1;
                GetComponent<AudioSource>().Play();
                GamesEnvironment.Pause(false);
                GamesEnvironment.PostEffect().Pause(false);
                GamesEnvironment.PostEffect().SceneFade("Title");
                _player.GetComponent<Player>().Recover(6, true);

                // Uses the same delay of 20 unscaled frame times before input returns.
                Observable.Timer(System.TimeSpan.FromSeconds(Time.unscaledDeltaTime * 20)).Subscribe(_ => {
                    _player.GetComponent<Player>().keyable = true;
                });
            }
            else if(Mathf.Abs(Input.GetAxisRaw("Vertical")) < 0.1f) {
                // Once the axis is back near neutral, the next push can move the selection.
                keyOut = true;
            }
            
        }

        // keyable stays false while the menu is open and until the timer after closing, so the
        // press that closes the menu cannot reopen it in the same frame.
        if (Input.GetButtonDown("Pause") && _player.GetComponent<Player>().keyable) { 
            if (!GamesEnvironment.Pause()) {
                // pauseShading is on while the camera still shows the pause effect; the menu opens
                // only when it is off.
                if (!GamesEnvironment.PostEffect().pauseShading) {
                    // The panel is activated before the scale tween so the tween is visible.
                    _pauseObj.SetActive(true);
                    iTween.ScaleTo(_pauseObj, iTween.Hash("y", 1f,
                        "time", 0.5f, "easetype", iTween.EaseType.easeOutBack, "ignoretimescale", true));

                    Music.Instance.GetComponent<AudioSource>().Pause();
                    GetComponent<AudioSource>().Play();
                    GamesEnvironment.Pause(true);
                    GamesEnvironment.PostEffect().Pause(true);
                    // A time scale of 0 stops scaled time for the game, which is why every menu
                    // tween ignores time scale.
                    Time.timeScale = 0;
                    isPauseActive = true;
                    // Player input is off while paused and is restored by one of the closing
                    // paths.
                    _player.GetComponent<Player>().keyable = false;
                }
            }
            else if (GamesEnvironment.PostEffect().pauseShading) {
                // The environment is already paused with shading on: this closes the menu like the
                // resume path, but gives input back at once.
                isPauseActive = false;
                iTween.ScaleTo(_pauseObj, iTween.Hash("y", 0f,
                    "time", 0.5f, "easetype", iTween.EaseType.easeOutCubic, "ignoretimescale", true));
                
                Music.Instance.GetComponent<AudioSource>().Play();
                GetComponent<AudioSource>().Play();
                GamesEnvironment.Pause(false);
                GamesEnvironment.PostEffect().Pause(false);
                Time.timeScale = 1;
                _player.GetComponent<Player>().keyable = true;
            }
        }
    }
}
