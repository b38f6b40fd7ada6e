// Stand-in for UnityEngine.MonoBehaviour and its coroutines (Coroutine, WaitForSeconds), plus the
// attributes the scripts carry (SerializeField, RequireComponent).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool _awoken;
        [NonSerialized] internal bool _started;
        [NonSerialized] internal readonly List<Coroutine> _coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine(this, routine);
            _coroutines.Add(co);
            co.Step();
            return co;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                routine.done = true;
            }
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var co in _coroutines)
            {
                if (co.routine == routine)
                {
                    co.done = true;
                }
            }
        }

        public void StopAllCoroutines()
        {
            foreach (var co in _coroutines)
            {
                co.done = true;
            }
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal bool done;
        double _resumeTime;
        int _lastFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        // Runs the routine up to its next yield and notes when it wants to go on.
        internal void Step()
        {
            _lastFrame = Time.frameCount;
            if (done || !routine.MoveNext())
            {
                done = true;
                return;
            }
            // Only WaitForSeconds delays the next step; any other yield, a Coroutine included,
            // resumes next frame, whereas Unity waits for a yielded Coroutine to finish.
            var wait = routine.Current as WaitForSeconds;
            _resumeTime = wait != null ? Time._time + wait.seconds : Time._time;
        }

        internal void Resume()
        {
            if (done || owner._destroyed || !owner.gameObject.activeInHierarchy)
            {
                done = true;
                return;
            }
            if (_lastFrame < Time.frameCount && Time._time + 1e-6 >= _resumeTime)
            {
                Step();
            }
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        /// <summary>
        /// The type is ignored, so nothing is added, unlike Unity, which adds the required
        /// component alongside the script.
        /// </summary>
        public RequireComponent(Type type)
        {
        }
    }
}
