// Stand-in for the Spine runtime (Spine, Spine.Unity): SkeletonAnimation plays named animations on
// tracks and raises Start, End, Complete and Event as time passes. Skeleton data is art and does not
// ship: the scene gives each animation its length and event times with Define; an animation it did
// not define lasts one second and has no events.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    public class Animation
    {
        public string Name { get; internal set; }
        internal float Duration;
        internal List<Event> events = new List<Event>();
    }

    public class EventData
    {
        public string Name { get; internal set; }
    }

    public class Event
    {
        public EventData Data { get; internal set; }
        internal float Time;
    }

    public class TrackEntry
    {
        public Animation Animation { get; internal set; }
        internal bool Loop;
        internal float TrackTime;
        internal bool completed;
    }

    public class Skeleton
    {
        public float G = 1;
        public float B = 1;
        public float A = 1;
    }

    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);
        public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Event e);

        public event TrackEntryDelegate Start;
        public event TrackEntryDelegate End;
        public event TrackEntryDelegate Complete;
        public event TrackEntryEventDelegate Event;

        readonly Func<string, Animation> _find;
        readonly Dictionary<int, TrackEntry> _tracks = new Dictionary<int, TrackEntry>();

        internal AnimationState(Func<string, Animation> find)
        {
            _find = find;
        }

        internal TrackEntry GetCurrent(int trackIndex)
        {
            return _tracks.TryGetValue(trackIndex, out var entry) ? entry : null;
        }

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            var old = GetCurrent(trackIndex);
            var entry = new TrackEntry { Animation = _find(animationName), Loop = loop };
            _tracks[trackIndex] = entry;
            if (old != null)
            {
                End?.Invoke(old);
            }
            Start?.Invoke(entry);
            return entry;
        }

        // Moves every track on by delta seconds, firing the events passed and Complete at each end.
        internal void Update(float delta)
        {
            foreach (var pair in new List<KeyValuePair<int, TrackEntry>>(_tracks))
            {
                var entry = pair.Value;
                float duration = entry.Animation.Duration;
                if (entry.completed && !entry.Loop)
                {
                    continue;
                }
                float from = entry.TrackTime;
                float to = from + delta;
                entry.TrackTime = to;
                int cycle = (int)(from / duration);
                while (GetCurrent(pair.Key) == entry)
                {
                    float start = cycle * duration;
                    foreach (var e in entry.Animation.events)
                    {
                        float at = start + e.Time;
                        if (at > from && at <= to && GetCurrent(pair.Key) == entry)
                        {
                            Event?.Invoke(entry, e);
                        }
                    }
                    float end = start + duration;
                    if (end > to || GetCurrent(pair.Key) != entry)
                    {
                        break;
                    }
                    if (end > from || duration <= 0)
                    {
                        entry.completed = true;
                        Complete?.Invoke(entry);
                    }
                    if (!entry.Loop || duration <= 0)
                    {
                        break;
                    }
                    cycle++;
                }
            }
        }
    }
}

namespace Spine.Unity
{
    public class SkeletonAnimation : MonoBehaviour
    {
        Dictionary<string, Spine.Animation> _animations = new Dictionary<string, Spine.Animation>();
        [NonSerialized] Spine.AnimationState _state;
        [NonSerialized] Skeleton _skeleton = new Skeleton();
        [SerializeField] string _animationName;
        public float timeScale = 1;

        public Spine.AnimationState state
        {
            get
            {
                if (_state == null)
                {
                    _state = new Spine.AnimationState(Find);
                    if (!string.IsNullOrEmpty(_animationName))
                    {
                        _state.SetAnimation(0, _animationName, true);
                    }
                }
                return _state;
            }
        }

        public Skeleton skeleton
        {
            get { return _skeleton; }
        }

        /// <summary>The animation on track 0; set, it loops that animation as the scene's starting one.</summary>
        public string AnimationName
        {
            get
            {
                var entry = state.GetCurrent(0);
                return entry == null ? null : entry.Animation.Name;
            }
            set
            {
                _animationName = value;
                state.SetAnimation(0, value, true);
            }
        }

        /// <summary>Scene side: the length of an animation and the times of its named events.</summary>
        public void Define(string animationName, float duration, params (string name, float time)[] events)
        {
            var animation = new Spine.Animation { Name = animationName, Duration = duration };
            foreach (var e in events)
            {
                animation.events.Add(new Spine.Event { Data = new EventData { Name = e.name }, Time = e.time });
            }
            _animations[animationName] = animation;
        }

        Spine.Animation Find(string animationName)
        {
            if (_animations.TryGetValue(animationName, out var animation))
            {
                return animation;
            }
            return new Spine.Animation { Name = animationName, Duration = 1 };
        }

        void Update()
        {
            state.Update(Time.deltaTime * timeScale);
        }
    }
}
