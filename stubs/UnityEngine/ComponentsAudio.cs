// Stand-in for UnityEngine's AudioClip, AudioSource, AudioListener, Animation, AnimationState, AnimationClip and ParticleSystem (engine replacement; see README).
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; }
        public AudioClip(string name, float seconds) { this.name = name; length = seconds; }
        /// <summary>
        /// Takes a length in seconds, while Unity's AudioClip.Create takes a sample count, channels
        /// and frequency and derives the length from them.
        /// </summary>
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
        public AnimationClip(string name) { this.name = name; }
    }

    public class AnimationState
    {
        public float speed = 1f;
    }

    // Plays no pose: keeps a state, with its speed, for each clip.
    public class Animation : Behaviour
    {
        public AnimationClip[] clips = new AnimationClip[0];
        Dictionary<string, AnimationState> states;

        public AnimationState this[string name]
        {
            get
            {
                if (states == null)
                {
                    states = new Dictionary<string, AnimationState>();
                    foreach (AnimationClip c in clips) states[c.name] = new AnimationState();
                }
                AnimationState s;
                return states.TryGetValue(name, out s) ? s : null;
            }
        }

        public bool Play(string name) { return this[name] != null; }
    }

    // Counts particles by time: each lives startLifetime seconds; emission adds emissionRate a second while playing.
    public class ParticleSystem : Component
    {
        public float emissionRate = 10f, startLifetime = 1f;
        [SerializeField] bool m_EnableEmission = true;
        /// <summary>
        /// No cap is kept on this list, unlike Unity's maxParticles limit on how many particles are
        /// alive at once.
        /// </summary>
        readonly List<float> deaths = new List<float>();
        bool started, playing = true;
        float last, owed;

        void Advance()
        {
            float now = Time.time;
            if (!started) { started = true; last = now; }
            if (playing && m_EnableEmission && emissionRate > 0f && now > last)
            {
                if (now - last > startLifetime) { last = now - startLifetime; owed = 0f; }
                owed += (now - last) * emissionRate;
                for (float t = last; owed >= 1f; owed -= 1f)
                {
                    t += 1f / emissionRate;
                    deaths.Add(t + startLifetime);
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
            for (int i = 0; i < count; i++) deaths.Add(Time.time + startLifetime);
        }
    }
}
