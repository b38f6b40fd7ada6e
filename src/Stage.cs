/*
 * Sets up each stage scene. Awake spawns the Player and Main Camera prefabs from Resources when
 * they are absent. Start switches the music, calls ChangeCamera, and compares this scene with the
 * previous one through the static _sceneName, which persists across scene loads.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using GameEnv;

public class Stage : MonoBehaviour {

    public bool isTransitionScene { get; private set; }
    public GameObject _player;
    public GameObject _mainCamera;

    [SerializeField]
    Vector2 _playerPosition;

    [SerializeField]
    AudioClip _clip;

    public static string _sceneName = string.Empty;

    void Awake()
    {
        // The value stays true from Awake until Start decides otherwise.
        isTransitionScene = true;

        if (!GameObject.FindGameObjectWithTag("Player"))
        {
            Instantiate(Resources.Load("Prefabs/Player"));
        }

        if (!GameObject.Find("Main Camera"))
        {
            Instantiate(Resources.Load("Prefabs/Main Camera"));
        }
    }

    void Start()
    {
        Music.Instance.ChangeMusic(_clip);
        GamesEnvironment.GetInstance().ChangeCamera();

        // Reloading the same scene gives false; arriving from another scene, or the first stage
        // run, gives true.
        if (_sceneName != SceneManager.GetActiveScene().name)
        {
            isTransitionScene = true;
        }
        else
        {
            isTransitionScene = false;
        }

        _sceneName = SceneManager.GetActiveScene().name;
    }
}
