// Stand-in for Unity's Animator. The animator controller's graph is not run: parameters (bools,
// floats and triggers) are kept for the scripts and the host to read, and the host calls a
// StateMachineBehaviour's OnStateEnter where the controller would enter its state.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        readonly Dictionary<string, float> _parameters = new Dictionary<string, float>();

        public bool GetBool(string name) { return GetFloat(name) != 0; }
        public void SetBool(string name, bool value) { _parameters[name] = value ? 1 : 0; }
        public float GetFloat(string name) { return _parameters.TryGetValue(name, out var v) ? v : 0; }
        public void SetFloat(string name, float value) { _parameters[name] = value; }
        // A trigger stays set until reset, since no controller consumes it; GetBool reads it.
        public void SetTrigger(string name) { SetBool(name, true); }
        public void ResetTrigger(string name) { SetBool(name, false); }
    }

    public struct AnimatorStateInfo
    {
    }

    public class ScriptableObject : Object
    {
    }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }
}
