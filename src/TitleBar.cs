/*
 * Moves this object as a highlight over a title menu from vertical input. It skips inactive
 * entries in _titleMenu and wraps at both ends. Each move tweens the object to y = -1 minus the
 * entry index and plays its AudioSource.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Spine.Unity;
using System.Collections.Generic;

public class TitleBar : MonoBehaviour
{
    [SerializeField]
    List<GameObject> _titleMenu;

    bool animating = false;
    //押していない
    bool keyOut = true;

    //今選択しているところ
    int nowpoint = 0;
    int buttonSizeMax;

    void Start()
    {
        buttonSizeMax = _titleMenu.Count;
    }

    void Update()
    {
        // keyOut makes each tilt move only once; the axis must return within 0.1 of rest before
        // the next move.
        if (keyOut)
        {
            int rec = 0;
            if (Input.GetAxisRaw("Vertical") < -0.5f)
            {
                keyOut = false;

                do
                {
                    rec++;
                    // A forward wrap lands on entry 0 without an activity check; with 4 entries at
                    // index 3, rec becomes -3.
                    if (rec + nowpoint >= buttonSizeMax)
                    {
                        rec = -nowpoint;
                        break;
                    }
                } while (_titleMenu[rec + nowpoint].activeInHierarchy == false);

                // Index 2 gives a target y of -3; when the tween finishes, iTween calls
                // OniTweenAnimEnd on this object.
                iTween.MoveTo(gameObject, iTween.Hash("y", -1 - (nowpoint + rec), "time", 0.2f, "easetype", iTween.EaseType.easeOutBack, "oncomplete", "OniTweenAnimEnd", "oncompletetarget", gameObject));
                GetComponent<AudioSource>().Play();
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

                iTween.MoveTo(gameObject, iTween.Hash("y", -1 - (nowpoint + rec), "time", 0.2f, "easetype", iTween.EaseType.easeOutBack, "oncomplete", "OniTweenAnimEnd", "oncompletetarget", gameObject));
                GetComponent<AudioSource>().Play();
                nowpoint += rec;
            }
        }
        else if (Mathf.Abs(Input.GetAxisRaw("Vertical")) < 0.1f)
        {
            keyOut = true;
        }
    }

    void OniTweenAnimEnd()
    {
        animating = false;
    }
}
