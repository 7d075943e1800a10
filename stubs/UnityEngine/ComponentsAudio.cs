// Stand-in for UnityEngine's AudioClip, AudioSource, AudioListener, Animation, AnimationState, AnimationClip and ParticleSystem (engine replacement; see README).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    public class AudioClip : Object
    {
        public float length { get; private set; }
        public AudioClip(string name, float seconds) { this.name = name; length = seconds; }
        public static AudioClip Create(string name, float seconds) { return new AudioClip(name, seconds); }
    }

    public class AudioListener : Behaviour { }

    // Plays silently: a clip counts as playing for its length unless looping.
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        bool playing;
        float startTime;

        public void Play() { playing = clip != null; startTime = Time.time; }
        public void Stop() { playing = false; }
        public bool isPlaying
        {
            get
            {
                if (!playing || clip == null) return false;
                return loop || Time.time - startTime < clip.length;
            }
        }
    }

    public class AnimationClip : Object
    {
        public float length { get; private set; }
        public WrapMode wrapMode;
        public AnimationClip() { }
        public AnimationClip(string name, float length) { this.name = name; this.length = length; }
    }

    public class AnimationState
    {
        public string name;
        public AnimationClip clip;
        public float speed = 1f;
        public WrapMode wrapMode;
        internal bool playing;
        internal float startTime;
        public float length { get { return clip.length; } }
        public bool enabled { get { return playing; } }
        internal bool Running(WrapMode animWrap)
        {
            if (!playing) return false;
            WrapMode w = wrapMode != WrapMode.Default ? wrapMode : clip.wrapMode != WrapMode.Default ? clip.wrapMode : animWrap;
            return w == WrapMode.Loop || w == WrapMode.PingPong || w == WrapMode.ClampForever
                || (Time.time - startTime) * Mathf.Abs(speed) < clip.length;
        }
    }

    // Plays no pose: keeps which clip plays, from when, at what speed.
    public class Animation : Behaviour
    {
        public AnimationClip clip;
        public AnimationClip[] clips = new AnimationClip[0];
        public WrapMode wrapMode;
        Dictionary<string, AnimationState> states;

        Dictionary<string, AnimationState> States
        {
            get
            {
                if (states == null)
                {
                    states = new Dictionary<string, AnimationState>();
                    if (clip != null) Add(clip, clip.name);
                    foreach (AnimationClip c in clips) if (c != null) Add(c, c.name);
                }
                return states;
            }
        }
        void Add(AnimationClip c, string n) { states[n] = new AnimationState { name = n, clip = c }; }

        public AnimationState this[string name] { get { AnimationState s; return States.TryGetValue(name, out s) ? s : null; } }

        public bool Play(string name)
        {
            AnimationState s = this[name];
            if (s == null) return false;
            foreach (AnimationState o in States.Values) if (o != s) o.playing = false;
            if (!s.Running(wrapMode)) s.startTime = Time.time;
            s.playing = true;
            return true;
        }
        public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.Running(wrapMode); }
    }

    // Counts particles by time: each lives startLifetime seconds; emission adds emissionRate a second while playing.
    public class ParticleSystem : Component
    {
        public float emissionRate = 10f, startLifetime = 1f;
        public int maxParticles = 1000;
        public bool playOnAwake = true;
        [SerializeField] bool m_EnableEmission = true;
        readonly List<float> deaths = new List<float>();
        bool started, playing;
        float last, owed;

        void Advance()
        {
            float now = Time.time;
            if (!started) { started = true; playing = playOnAwake; last = now; }
            if (playing && m_EnableEmission && emissionRate > 0f && now > last)
            {
                if (now - last > startLifetime) { last = now - startLifetime; owed = 0f; }
                owed += (now - last) * emissionRate;
                for (float t = last; owed >= 1f; owed -= 1f)
                {
                    t += 1f / emissionRate;
                    if (deaths.Count < maxParticles) deaths.Add(t + startLifetime);
                }
            }
            last = now;
            deaths.RemoveAll(d => d <= now);
        }

        public bool enableEmission { get { return m_EnableEmission; } set { Advance(); m_EnableEmission = value; } }
        public int particleCount { get { Advance(); return deaths.Count; } }
        public void Play() { Advance(); playing = true; }
        public void Stop() { Advance(); playing = false; owed = 0f; }
        public void Clear() { Advance(); deaths.Clear(); }
        public void Emit(int count)
        {
            Advance();
            for (int i = 0; i < count && deaths.Count < maxParticles; i++) deaths.Add(Time.time + startLifetime);
        }
    }
}
