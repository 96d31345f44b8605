// Stand-in for the Unity engine's legacy Animation, AnimationCurve, AudioSource and ParticleSystem.
// Clips are data: a name, a length, a wrap mode, events, and an optional pose function that the
// host gives in place of curves. Playing advances time every frame and calls each event's method
// by name; audio and particles keep their state and time, with no sound and no drawing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Legacy animation, curves, audio and particles are kept as plain state that the engine steps
    /// once a frame, with no sound or drawing. Unlike Unity, a clip holds no curves: its look comes
    /// only from the host's pose function. There are no weights or blending, and Play stops every
    /// other state.
    /// </summary>
    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
    public enum AnimationPlayMode { Stop = 0, Queue = 1, Mix = 2 }
    public enum AnimationCullingType { AlwaysAnimate = 0, BasedOnRenderers = 1 }

    public class AnimationEvent
    {
        public float time;
        public string functionName;
        public string stringParameter;
        public float floatParameter;
        public int intParameter;
        public Object objectReferenceParameter;
    }

    public class AnimationClip : Object
    {
        public float length;
        public WrapMode wrapMode;
        public readonly List<AnimationEvent> events = new List<AnimationEvent>();
        /// <summary>The pose at a time in seconds, in place of the clip's curves (set by the host).</summary>
        public Action<GameObject, float> pose;
        public void AddEvent(AnimationEvent e) { events.Add(e); events.Sort((a, b) => a.time.CompareTo(b.time)); }
    }

    public class AnimationState
    {
        public AnimationClip clip { get; internal set; }
        public float time;
        public float speed = 1f;
        public bool enabled;
        public WrapMode wrapMode;
        public float length { get { return clip.length; } }
        public float normalizedTime
        {
            get { return clip.length > 0f ? time / clip.length : 0f; }
            set { time = value * clip.length; }
        }
        internal bool fresh;
    }

    public class Animation : Behaviour
    {
        public AnimationClip clip;
        public bool playAutomatically = true;
        public AnimationCullingType cullingType;
        public List<AnimationClip> clips = new List<AnimationClip>();
        private readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

        public AnimationState this[string name]
        {
            get
            {
                AnimationState s = State(name);
                return s;
            }
        }

        private AnimationState State(string name)
        {
            AnimationState s;
            if (states.TryGetValue(name, out s)) return s;
            AnimationClip c = GetClip(name);
            if (c == null) return null;
            s = new AnimationState { clip = c, wrapMode = c.wrapMode };
            states[name] = s;
            return s;
        }

        public AnimationClip GetClip(string name)
        {
            if (clip != null && clip.name == name) return clip;
            foreach (AnimationClip c in clips) if (c != null && c.name == name) return c;
            return null;
        }

        public bool isPlaying { get { foreach (AnimationState s in states.Values) if (s.enabled) return true; return false; } }

        public bool Play() { return clip != null && Play(clip.name, PlayMode.StopSameLayer); }
        public bool Play(AnimationPlayMode mode) { return Play(); }
        public bool Play(string name) { return Play(name, PlayMode.StopSameLayer); }
        /// <summary>
        /// The PlayMode is ignored and every other state stops. With no layers here, this matches
        /// Unity's StopSameLayer when every state is on one layer.
        /// </summary>
        public bool Play(string name, PlayMode mode)
        {
            AnimationState s = State(name);
            if (s == null)
            {
                Debug.LogWarning("The animation state " + name + " could not be played because it couldn't be found!");
                return false;
            }
            foreach (AnimationState other in states.Values) if (other != s && other.enabled) { other.enabled = false; other.time = 0f; }
            if (!s.enabled)
            {
                s.enabled = true;
                s.fresh = true;
                bool atEnd = s.speed >= 0f ? s.time >= s.length : s.time <= 0f;
                if (atEnd && s.wrapMode != WrapMode.ClampForever) s.time = s.speed >= 0f ? 0f : s.length;
            }
            return true;
        }
        /// <summary>
        /// Switches at once, where Unity fades this state in and the others out over a blend time
        /// of 0.3 seconds by default.
        /// </summary>
        public void CrossFade(string name) { Play(name); }
        public void Stop() { foreach (AnimationState s in states.Values) { s.enabled = false; s.time = 0f; } }
        public void Rewind() { foreach (AnimationState s in states.Values) s.time = 0f; }
        /// <summary>Applies the pose of every enabled state (or of the default clip) at its time.</summary>
        public void Sample()
        {
            bool any = false;
            foreach (AnimationState s in states.Values) if (s.enabled) { Pose(s); any = true; }
            if (!any && clip != null) Pose(State(clip.name));
        }

        private void Pose(AnimationState s)
        {
            if (s.clip.pose != null) s.clip.pose(gameObject, Mathf.Clamp(s.time, 0f, s.length));
        }

        private void Awake()
        {
            if (clip != null) State(clip.name);
        }

        private void Start()
        {
            if (playAutomatically && clip != null && !isPlaying) Play();
        }

        internal static void TickAll(float dt)
        {
            foreach (Animation a in FindObjectsOfType<Animation>())
            {
                if (a.enabled) a.Tick(dt);
            }
        }

        private void Tick(float dt)
        {
            foreach (AnimationState s in new List<AnimationState>(states.Values))
            {
                if (!s.enabled || destroyed) continue;
                float prev = s.time;
                bool fresh = s.fresh;
                s.fresh = false;
                s.time += dt * s.speed;
                float len = s.length;
                bool forward = s.speed >= 0f;
                if (s.wrapMode == WrapMode.Loop || s.wrapMode == WrapMode.PingPong)
                {
                    if (len <= 0f) { s.time = 0f; continue; }
                    if (forward && s.time >= len)
                    {
                        Fire(s, prev, len, fresh);
                        s.time -= len;
                        Fire(s, 0f, s.time, true);
                    }
                    else if (!forward && s.time <= 0f)
                    {
                        Fire(s, prev, 0f, fresh);
                        s.time += len;
                        Fire(s, len, s.time, true);
                    }
                    else Fire(s, prev, s.time, fresh);
                    Pose(s);
                    continue;
                }
                bool ended = forward ? s.time >= len : s.time <= 0f;
                if (ended) s.time = forward ? len : 0f;
                Fire(s, prev, s.time, fresh);
                if (!s.enabled) continue;
                Pose(s);
                if (ended && s.wrapMode != WrapMode.ClampForever)
                {
                    s.enabled = false;
                    s.time = 0f;
                }
            }
        }

        // Events in (from, to], or [from, to] on the first frame; backwards when to < from.
        private void Fire(AnimationState s, float from, float to, bool includeStart)
        {
            foreach (AnimationEvent e in s.clip.events.ToArray())
            {
                bool hit = to >= from
                    ? (e.time > from || includeStart && e.time == from) && e.time <= to
                    : (e.time < from || includeStart && e.time == from) && e.time >= to;
                if (!hit) continue;
                object arg = e;
                bool received = false;
                foreach (Component c in gameObject.GetComponents<MonoBehaviour>())
                {
                    System.Reflection.MethodInfo m = Engine.FindMethod(c.GetType(), e.functionName, e);
                    if (m == null) m = Engine.FindMethod(c.GetType(), e.functionName, null);
                    if (m == null) continue;
                    received = true;
                    System.Reflection.ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 1)
                    {
                        Type pt = ps[0].ParameterType;
                        arg = pt == typeof(AnimationEvent) ? e : pt == typeof(string) ? e.stringParameter
                            : pt == typeof(float) ? (object)e.floatParameter : pt == typeof(int) ? (object)e.intParameter
                            : e.objectReferenceParameter;
                    }
                    Engine.Invoke(m, c, arg);
                }
                if (!received) Debug.LogError("AnimationEvent '" + e.functionName + "' has no receiver! Are you missing a component?");
            }
        }
    }

    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = outTangent = 0f; }
    }

    /// <summary>Hermite curve through its keys, as Unity evaluates it; clamped outside.</summary>
    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
        /// <summary>
        /// There is no preWrapMode or postWrapMode here: outside its keys the curve always holds
        /// the end values.
        /// </summary>
        public float Evaluate(float t)
        {
            if (keys == null || keys.Length == 0) return 0f;
            if (t <= keys[0].time) return keys[0].value;
            Keyframe last = keys[keys.Length - 1];
            if (t >= last.time) return last.value;
            for (int i = 0; i < keys.Length - 1; i++)
            {
                Keyframe a = keys[i], b = keys[i + 1];
                if (t > b.time) continue;
                float dt = b.time - a.time, u = (t - a.time) / dt;
                float u2 = u * u, u3 = u2 * u;
                return (2 * u3 - 3 * u2 + 1) * a.value + (u3 - 2 * u2 + u) * a.outTangent * dt
                    + (-2 * u3 + 3 * u2) * b.value + (u3 - u2) * b.inTangent * dt;
            }
            return last.value;
        }
    }

    public class AudioClip : Object
    {
        public float length = 1f;
        /// <summary>A WAV file: the length is the sound data's size over the header's bytes a second.</summary>
        internal static AudioClip FromWav(byte[] data)
        {
            AudioClip clip = new AudioClip();
            int byteRate = data.Length >= 44 ? BitConverter.ToInt32(data, 28) : 0;
            if (byteRate > 0) clip.length = (float)(data.Length - 44) / byteRate;
            return clip;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool playOnAwake = true;
        public float time;
        private bool playing;
        private float delay;

        public bool isPlaying { get { return playing && delay <= 0f; } }
        public void Play() { playing = clip != null; delay = 0f; time = 0f; }
        public void PlayDelayed(float seconds) { playing = clip != null; delay = seconds; time = 0f; }
        public void Stop() { playing = false; time = 0f; }

        private void Awake() { if (playOnAwake && clip != null) Play(); }

        internal static void TickAll(float dt)
        {
            foreach (AudioSource a in FindObjectsOfType<AudioSource>())
            {
                if (!a.playing || !a.enabled) continue;
                if (a.delay > 0f) { a.delay -= dt; continue; }
                a.time += dt * Mathf.Abs(a.pitch);
                if (a.time >= a.clip.length)
                {
                    if (a.loop) a.time -= a.clip.length;
                    else { a.playing = false; a.time = 0f; }
                }
            }
        }
    }

    public class ParticleSystem : Component
    {
        public bool loop = true;
        public bool playOnAwake = true;
        public float duration = 1f;
        public float startLifetime = 1f;
        public float startRotation;
        public float time;
        private bool playing, paused;
        private readonly List<float> particles = new List<float>();
        private bool awoken;

        public bool isPlaying { get { return playing && !paused; } }
        public int particleCount { get { return particles.Count; } }
        /// <summary>
        /// Playing only advances time. Unlike Unity, a system emits no particles on its own, so
        /// particleCount rises only through Emit.
        /// </summary>
        public void Play() { if (!playing) time = 0f; playing = true; paused = false; }
        public void Stop() { playing = false; paused = false; }
        public void Pause() { paused = true; }
        public void Clear() { particles.Clear(); }
        public void Emit(int count) { for (int i = 0; i < count; i++) particles.Add(startLifetime); }

        internal static void TickAll(float dt)
        {
            foreach (ParticleSystem p in FindObjectsOfType<ParticleSystem>())
            {
                // A system set to play on awake starts on its first tick, in the frame's animation
                // step after Update, rather than at Awake as in Unity.
                if (!p.awoken) { p.awoken = true; if (p.playOnAwake) p.Play(); }
                if (p.paused) continue;
                for (int i = p.particles.Count - 1; i >= 0; i--)
                {
                    p.particles[i] -= dt;
                    if (p.particles[i] <= 0f) p.particles.RemoveAt(i);
                }
                if (!p.playing) continue;
                p.time += dt;
                if (p.time >= p.duration)
                {
                    if (p.loop) p.time -= p.duration;
                    else { p.time = p.duration; p.playing = false; }
                }
            }
        }
    }
}
