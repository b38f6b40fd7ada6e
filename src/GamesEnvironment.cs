/*
 * Provides a lazily created singleton, a plain class rather than a component, holding shared
 * state: the camera effect component, the pause flag, the sound-effect volume and the player's HP.
 * The static accessors all go through GetInstance. Because the instance is static, the HP values
 * persist across scene loads. For the same reason, PostEffect looks the camera up again when the
 * cached reference compares as null after its camera object was destroyed. ChangeCamera forces
 * that refresh.
 */
using UnityEngine;

namespace GameEnv
{
    public class GamesEnvironment
    {
        private static GamesEnvironment _instance;

        public GameObject _camera;
        public GameObject _music;
        public MainCamera _postFx;
        public bool _pause;
        public GameObject _canvas;

        public float _volumeSE = 1.0f;

        /// <summary>
        /// Both HP values start at 6 when the instance is first created.
        /// </summary>
        public int _playerHP = 6;
        public int _playerHPMax = 6;

        GamesEnvironment()
        {
            // Requires an object tagged MainCamera with a MainCamera component to exist when
            // GetInstance is first called.
            _postFx = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<MainCamera>();
        }

        public static GamesEnvironment GetInstance()
        {
            if (_instance == null)
            {
                _instance = new GamesEnvironment();
            }
            return _instance;
        }

        public void ChangeCamera()
        {
            _postFx = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<MainCamera>();
        }

        public static float VolumeSE()
        {
            return GetInstance()._volumeSE;
        }

        public static int PlayerHP()
        {
            return GetInstance()._playerHP;
        }

        public static int PlayerHPMax()
        {
            return GetInstance()._playerHPMax;
        }

        public static void SetPlayerHP(int value)
        {
            GetInstance()._playerHP = value;
        }

        public static bool Pause()
        {
            return GetInstance()._pause;
        }

        /// <summary>
        /// The overload with a bool sets the flag, and the parameterless one reads it.
        /// </summary>
        public static void Pause(bool pause)
        {
            GetInstance()._pause = pause;
        }

        public static MainCamera PostEffect()
        {
            // Unity's overloaded equality makes a destroyed component compare equal to null, so a
            // camera lost to a scene load is found again here.
            if (GetInstance()._postFx == null)
            {
                GetInstance()._postFx = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<MainCamera>();
            }

            return GetInstance()._postFx;
        }
    }
}
