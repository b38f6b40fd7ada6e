// Stand-in for iTween: tweens of position, scale and shake, run as a component on the tweened
// object. A tween takes "time" seconds (scaled time unless "ignoretimescale"), follows its ease,
// ends exactly on its target and then sends "oncomplete" to "oncompletetarget" (else to the
// tweened object). A new tween of the same kind on an object replaces the running one.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
    /// <summary>
    /// Only seven ease types exist in this stub; iTween defines many more, such as the quad, quart
    /// and elastic families.
    /// </summary>
    public enum EaseType
    {
        linear,
        easeInCubic,
        easeOutCubic,
        easeOutSine,
        easeInOutSine,
        easeOutExpo,
        easeOutBack
    }

    enum Kind
    {
        MoveTo,
        MoveAdd,
        Scale,
        Shake
    }

    [NonSerialized] Kind _kind;
    [NonSerialized] Hashtable _args;
    [NonSerialized] float _time;
    [NonSerialized] float _elapsed;
    [NonSerialized] bool _paused;
    [NonSerialized] bool _local;
    [NonSerialized] Vector3 _from;
    [NonSerialized] Vector3 _to;
    [NonSerialized] Vector3[] _path;
    [NonSerialized] Vector3 _applied;
    [NonSerialized] EaseType _ease;

    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            table[args[i]] = args[i + 1];
        }
        return table;
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        Launch(target, Kind.MoveTo, args);
    }

    public static void MoveAdd(GameObject target, Hashtable args)
    {
        Launch(target, Kind.MoveAdd, args);
    }

    public static void MoveBy(GameObject target, Vector3 amount, float time)
    {
        Launch(target, Kind.MoveAdd, Hash("amount", amount, "time", time));
    }

    public static void ScaleTo(GameObject target, Hashtable args)
    {
        Launch(target, Kind.Scale, args);
    }

    public static void ShakePosition(GameObject target, Hashtable args)
    {
        Launch(target, Kind.Shake, args);
    }

    public static void ShakePosition(GameObject target, Vector3 amount, float time)
    {
        Launch(target, Kind.Shake, Hash("amount", amount, "time", time));
    }

    public static void Pause(GameObject target)
    {
        foreach (var tween in target.GetComponents<iTween>())
        {
            tween._paused = true;
        }
    }

    public static void Resume(GameObject target)
    {
        foreach (var tween in target.GetComponents<iTween>())
        {
            tween._paused = false;
        }
    }

    public static void Stop(GameObject target)
    {
        foreach (var tween in target.GetComponents<iTween>())
        {
            tween.Finish(false);
        }
    }

    static void Launch(GameObject target, Kind kind, Hashtable args)
    {
        foreach (var running in target.GetComponents<iTween>())
        {
            if (running.enabled && (running._kind == kind || (kind <= Kind.MoveAdd && running._kind <= Kind.MoveAdd)))
            {
                // The same tween asked for again, as from an Update, lets the running one go on.
                if (running._kind == kind && Same(running._args, args))
                {
                    return;
                }
                running.Finish(false);
            }
        }
        var tween = target.AddComponent<iTween>();
        tween._kind = kind;
        tween._args = args;
        // Only time, isLocal, easetype, amount, x, y, z, path, ignoretimescale, oncomplete and
        // oncompletetarget are read; iTween's other keys, such as delay, looptype, speed and
        // oncompleteparams, are ignored in this stub.
        tween._time = args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1f;
        tween._local = args.ContainsKey("isLocal") && (bool)args["isLocal"];
        var ease = args["easetype"];
        tween._ease = ease == null ? EaseType.easeOutExpo : ease is string name ? (EaseType)Enum.Parse(typeof(EaseType), name) : (EaseType)ease;
        tween.Begin();
    }

    static bool Same(Hashtable a, Hashtable b)
    {
        if (a.Count != b.Count)
        {
            return false;
        }
        foreach (DictionaryEntry entry in a)
        {
            if (!b.ContainsKey(entry.Key) || !Equals(entry.Value, b[entry.Key]))
            {
                return false;
            }
        }
        return true;
    }

    float Arg(string key, float current)
    {
        return _args.ContainsKey(key) ? Convert.ToSingle(_args[key]) : current;
    }

    Vector3 Position
    {
        get { return _local ? transform.localPosition : transform.position; }
        set
        {
            if (_local)
            {
                transform.localPosition = value;
            }
            else
            {
                transform.position = value;
            }
        }
    }

    void Begin()
    {
        Vector3 amount = _args.ContainsKey("amount") ? (Vector3)_args["amount"] : Vector3.zero;
        switch (_kind)
        {
            case Kind.MoveTo:
                _from = Position;
                _path = _args["path"] as Vector3[];
                _to = _path != null ? _path[_path.Length - 1] : new Vector3(Arg("x", _from.x), Arg("y", _from.y), Arg("z", _from.z));
                break;
            case Kind.MoveAdd:
                _from = Vector3.zero;
                _to = new Vector3(Arg("x", amount.x), Arg("y", amount.y), Arg("z", amount.z));
                break;
            case Kind.Scale:
                _from = transform.localScale;
                _to = new Vector3(Arg("x", _from.x), Arg("y", _from.y), Arg("z", _from.z));
                break;
            case Kind.Shake:
                _to = new Vector3(Arg("x", amount.x), Arg("y", amount.y), Arg("z", amount.z));
                break;
        }
    }

    void Update()
    {
        if (_paused)
        {
            return;
        }
        bool unscaled = _args.ContainsKey("ignoretimescale") && (bool)_args["ignoretimescale"];
        _elapsed += unscaled ? Time.FrameTime : Time.deltaTime;
        if (_elapsed + 1e-5f >= _time)
        {
            Finish(true);
            return;
        }
        Apply(Ease(_elapsed / _time));
    }

    void Apply(float t)
    {
        switch (_kind)
        {
            case Kind.MoveTo:
                Position = _path != null ? AlongPath(t) : _from + (_to - _from) * t;
                break;
            case Kind.MoveAdd:
                // Moves by the change since the last frame, so other motion adds to it.
                Vector3 offset = _to * t;
                transform.position += offset - _applied;
                _applied = offset;
                break;
            case Kind.Scale:
                transform.localScale = _from + (_to - _from) * t;
                break;
            case Kind.Shake:
                Vector3 shake = t >= 1 ? Vector3.zero : new Vector3(
                    UnityEngine.Random.Range(-_to.x, _to.x), UnityEngine.Random.Range(-_to.y, _to.y), UnityEngine.Random.Range(-_to.z, _to.z)) * (1 - t);
                transform.position += shake - _applied;
                _applied = shake;
                break;
        }
    }

    /// <summary>
    /// This stub runs straight segments that start at the first path point; iTween instead follows
    /// a curved spline through the points and by default starts it at the object's current
    /// position.
    /// </summary>
    Vector3 AlongPath(float t)
    {
        float at = Mathf.Clamp01(t) * (_path.Length - 1);
        int i = Math.Min((int)at, _path.Length - 2);
        return _path[i] + (_path[i + 1] - _path[i]) * (at - i);
    }

    void Finish(bool complete)
    {
        if (complete || _kind == Kind.Shake)
        {
            Apply(1);
        }
        Destroy(this);
        enabled = false;
        if (complete && _args.ContainsKey("oncomplete"))
        {
            var target = _args["oncompletetarget"] as GameObject ?? gameObject;
            target.SendMessage((string)_args["oncomplete"]);
        }
    }

    float Ease(float t)
    {
        switch (_ease)
        {
            case EaseType.easeInCubic:
                return t * t * t;
            case EaseType.easeOutCubic:
                return 1 - (1 - t) * (1 - t) * (1 - t);
            case EaseType.easeOutSine:
                return Mathf.Sin(t * Mathf.PI / 2);
            case EaseType.easeInOutSine:
                return -(Mathf.Cos(Mathf.PI * t) - 1) / 2;
            case EaseType.easeOutExpo:
                return 1 - (float)Math.Pow(2, -10 * t);
            case EaseType.easeOutBack:
                const float s = 1.70158f;
                return 1 + (s + 1) * (t - 1) * (t - 1) * (t - 1) + s * (t - 1) * (t - 1);
            default:
                return t;
        }
    }
}
