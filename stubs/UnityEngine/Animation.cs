// Stand-in for the Unity engine: animation, audio and particles. Animation has always finished; audio plays nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        internal RuntimeAnimatorController() { }
    }

    public class AnimationClip : Object
    {
        internal AnimationClip() { }

        public float length => 0f;
    }

    /// Every state asked about has been reached and played to its end.
    public struct AnimatorStateInfo
    {
        /// <summary>
        /// True for any name, where Unity compares it with the current state, so code waiting for a
        /// state finds it reached at once.
        /// </summary>
        public bool IsName(string name) => true;
        public float length => 0f;
        public float normalizedTime => 1f;
    }

    /// Keeps the parameters it is given; state machines are not run.
    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> _bools = new Dictionary<string, bool>();
        readonly Dictionary<string, int> _ints = new Dictionary<string, int>();
        internal readonly HashSet<string> triggers = new HashSet<string>();

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public bool applyRootMotion { get; set; }

        public void SetTrigger(string name) { triggers.Add(name); }
        public void SetBool(string name, bool value) { _bools[name] = value; }
        public bool GetBool(string name) => _bools.TryGetValue(name, out bool v) && v;
        public void SetInteger(string name, int value) { _ints[name] = value; }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo();
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo();
        public bool IsInTransition(int layerIndex) => false;
    }

    public class AnimationState
    {
        public float time { get; set; }
        public float length { get; internal set; }
        public float weight { get; set; }
        public bool enabled { get; set; }
    }

    /// Legacy animation: clips are blank (length 0), so nothing is ever still playing.
    public class Animation : Behaviour
    {
        /// <summary>The stand-in's own: how long this object's clips play, as their states report it (0 unless the scene gives it).</summary>
        [SerializeField] float clipLength = 0f;
        readonly Dictionary<string, AnimationState> _states = new Dictionary<string, AnimationState>();
        readonly Dictionary<string, AnimationClip> _clips = new Dictionary<string, AnimationClip>();
        AnimationClip _clip;

        public AnimationState this[string name]
        {
            get
            {
                // An unknown name gets a new state here, while Unity's indexer gives null for an
                // animation the component doesn't have.
                if (!_states.TryGetValue(name, out AnimationState s)) _states[name] = s = new AnimationState { length = clipLength };
                return s;
            }
        }

        public AnimationClip clip
        {
            get => _clip ??= new AnimationClip { name = name };
            set => _clip = value;
        }

        public bool isPlaying => false;

        public bool Play() => true;
        public bool Play(string animation) => true;
        public void CrossFade(string animation) { }
        public void CrossFade(string animation, float fadeLength) { }
        public AnimationState PlayQueued(string animation) => this[animation];
        public void Stop() { }

        public AnimationClip GetClip(string name)
        {
            // This also makes a clip for any name, where Unity's GetClip gives null when there is
            // none.
            if (!_clips.TryGetValue(name, out AnimationClip c)) _clips[name] = c = new AnimationClip { name = name };
            return c;
        }
    }

    public class AudioClip : Object
    {
        internal AudioClip() { }

        public float length => 0f;
    }

    /// Plays nothing; isPlaying is true from Play until Stop.
    public class AudioSource : Behaviour
    {
        bool _playing;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        /// <summary>
        /// Stays true until Stop even with no clip, while in Unity it turns false once a clip that
        /// doesn't loop has ended.
        /// </summary>
        public bool isPlaying => _playing;

        public void Play() { _playing = true; }
        public void Stop() { _playing = false; }
    }

    public class ParticleSystem : Component
    {
        public void Play() { }
        public void Play(bool withChildren) { }
        public void Stop() { }
        public void Stop(bool withChildren) { }
        public void Clear() { }
        public void Clear(bool withChildren) { }
        public void Simulate(float t, bool withChildren, bool restart) { }
    }
}
