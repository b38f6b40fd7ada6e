// Stand-in for Unity's runtime services: Time, Input, Debug, Application, PlayerPrefs, Resources
// and SceneManager. What a player would hear or see leave the game (sounds, loads, quitting) is
// reported through Debug.Log.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        public const float FrameTime = 1f / 60f;
        internal static double _time;
        static double _realTime;

        internal static int frameCount;
        public static float timeScale = 1;

        // Fixed when the frame starts, as in Unity: a timeScale set during a frame shows next frame.
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get { return FrameTime; } }
        public static float realtimeSinceStartup { get { return (float)_realTime; } }

        internal static void Advance()
        {
            frameCount++;
            deltaTime = FrameTime * timeScale;
            _time += deltaTime;
            _realTime += FrameTime;
        }

        internal static void Reset()
        {
            frameCount = 0;
            timeScale = 1;
            deltaTime = FrameTime;
            _time = 0;
            _realTime = 0;
        }
    }

    public static class Input
    {
        static readonly Dictionary<string, float> _axes = new Dictionary<string, float>();
        static readonly HashSet<string> _held = new HashSet<string>();
        static readonly HashSet<string> _wasHeld = new HashSet<string>();
        static readonly HashSet<string> _down = new HashSet<string>();
        static readonly HashSet<string> _up = new HashSet<string>();

        /// <summary>Host side: holds an axis ("Horizontal", "Vertical") at a value from -1 to 1.</summary>
        public static void SetAxis(string axis, float value)
        {
            _axes[axis] = value;
        }

        /// <summary>Host side: holds or lets go of a button ("Jump", "Attack", "Pause") from the next frame.</summary>
        public static void SetButton(string button, bool held)
        {
            if (held)
            {
                _held.Add(button);
            }
            else
            {
                _held.Remove(button);
            }
        }

        internal static void BeginFrame()
        {
            _down.Clear();
            _up.Clear();
            foreach (var b in _held)
            {
                if (!_wasHeld.Contains(b))
                {
                    _down.Add(b);
                }
            }
            foreach (var b in _wasHeld)
            {
                if (!_held.Contains(b))
                {
                    _up.Add(b);
                }
            }
            _wasHeld.Clear();
            _wasHeld.UnionWith(_held);
        }

        internal static void Reset()
        {
            _axes.Clear();
            _held.Clear();
            _wasHeld.Clear();
            _down.Clear();
            _up.Clear();
        }

        public static float GetAxisRaw(string axis)
        {
            return _axes.TryGetValue(axis, out var v) ? v : 0;
        }

        public static bool GetButton(string button) { return _wasHeld.Contains(button); }
        public static bool GetButtonDown(string button) { return _down.Contains(button); }
        public static bool GetButtonUp(string button) { return _up.Contains(button); }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Engine.Report(message == null ? "Null" : message.ToString());
        }

        public static void LogError(object message)
        {
            Log("[error] " + message);
        }
    }

    public static class Application
    {
        public static void Quit()
        {
            Debug.Log("[app] quit");
            Engine.Quit = true;
        }
    }

    /// <summary>
    /// Ints kept by key. Save writes them to the file at FilePath, which the next run reads back.
    /// </summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, int> _values;

        /// <summary>Host side: the file the prefs are kept in.</summary>
        public static string FilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "unity3d", "PlayerPrefs.txt");

        static Dictionary<string, int> Values
        {
            get
            {
                if (_values == null)
                {
                    _values = new Dictionary<string, int>();
                    if (File.Exists(FilePath))
                    {
                        foreach (var line in File.ReadAllLines(FilePath))
                        {
                            int eq = line.LastIndexOf('=');
                            if (eq > 0 && int.TryParse(line.Substring(eq + 1), out int v))
                            {
                                _values[line.Substring(0, eq)] = v;
                            }
                        }
                    }
                }
                return _values;
            }
        }

        // Forgets what is in memory, as a new run starts; the file stays.
        internal static void Reset()
        {
            _values = null;
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static int GetInt(string key) { return Values.TryGetValue(key, out var v) ? v : 0; }
        public static void SetInt(string key, int value) { Values[key] = value; }

        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
            var lines = new List<string>();
            foreach (var pair in Values)
            {
                lines.Add(pair.Key + "=" + pair.Value);
            }
            File.WriteAllLines(FilePath, lines);
        }
    }

    /// <summary>
    /// No assets ship with the scripts: a path the host gave Engine.Prefab gives that prefab, an
    /// Audio/ path gives a blank clip named after the file, and other paths give nothing.
    /// </summary>
    public static class Resources
    {
        static readonly Dictionary<string, AudioClip> _clips = new Dictionary<string, AudioClip>();
        internal static readonly Dictionary<string, Object> _assets = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            if (_assets.TryGetValue(path, out var asset))
            {
                return asset;
            }
            if (!path.StartsWith("Audio/"))
            {
                return null;
            }
            if (!_clips.TryGetValue(path, out var clip))
            {
                clip = new AudioClip { name = path.Substring(path.LastIndexOf('/') + 1) };
                _clips[path] = clip;
            }
            return clip;
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path) as T;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        internal static string _activeScene = "";

        public static Scene GetActiveScene()
        {
            return new Scene { name = _activeScene };
        }

        /// <summary>Takes effect at the end of the frame, as in Unity.</summary>
        public static void LoadScene(string sceneName)
        {
            Debug.Log("[scene] load " + sceneName);
            Engine._pendingScene = sceneName;
        }
    }
}
