/*
 * Plays the credits. Start gathers the children of _staffRoll, and a coroutine scrolls them one at
 * a time, then the last one, before stopping the music and fading to the Title scene. Meanwhile
 * Update drifts two characters rightward at one unit per second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Spine.Unity;
using UniRx;
using GameEnv;

public class StaffRoll : MonoBehaviour
{
    [SerializeField]
    GameObject _delphinium;

    [SerializeField]
    GameObject _ranunculus;

    [SerializeField]
    GameObject _staffRoll;

    List<GameObject> _credits = new List<GameObject>();

    void Start()
    {
        foreach (Transform credit in _staffRoll.transform)
        {
            _credits.Add(credit.gameObject);
        }
        
        Music.Instance.NoLoop();
        StartCoroutine(CreditMove());
    }

    void Update()
    {
        _delphinium.transform.position += Vector3.right * Time.deltaTime;
        _ranunculus.transform.position += Vector3.right * Time.deltaTime;
    }

    IEnumerator CreditMove()
    {
        // Every child but the last gets one 10-second linear move to the negative of its starting
        // local y, so y -300 ends at 300.
        for (int i = 0; i < _credits.Count - 1; i++)
        {
            float py = _credits[i].GetComponent<RectTransform>().localPosition.y;
            iTween.MoveTo(_credits[i], iTween.Hash("y", -py, "time", 10f, "isLocal", true, "easetype", iTween.EaseType.linear));
            yield return new WaitForSeconds(10f);
        }
        // The last child rises to local y 80 over 20 s, but the music stops after 12 s.
        iTween.MoveTo(_credits[_credits.Count - 1], iTween.Hash("y", 80f, "time", 20f, "isLocal", true, "easetype", iTween.EaseType.easeOutBack));
        yield return new WaitForSeconds(12f);
        Music.Instance.StopMusic();
        yield return new WaitForSeconds(0.5f);
        Music.Instance.NoLoop();
        GamesEnvironment.PostEffect().SceneFade("Title");
    }

}
