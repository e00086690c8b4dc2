// Stand-in for UnityEngine's renderers, Animator, ParticleSystem, AudioSource, Canvas, CanvasGroup, Font and TextAnchor (Unity engine, not available here): they hold what the scripts set and read.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Audio;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
        public string sortingLayerName = "Default";
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX;
    }

    public class TrailRenderer : Renderer
    {
        public float startWidth = 1f;
        public Color startColor = Color.white, endColor = Color.white;
    }

    public class LineRenderer : Renderer
    {
        public Color startColor = Color.white, endColor = Color.white;
        internal Vector3[] positions = new Vector3[2];

        public void SetPosition(int index, Vector3 position) { positions[index] = position; }
        public void SetPositions(Vector3[] newPositions)
        {
            for (int i = 0; i < positions.Length && i < newPositions.Length; i++) positions[i] = newPositions[i];
        }
    }

    public class Animator : Behaviour
    {
        private RuntimeAnimatorController controller;
        private string playedState;
        private float clipTime;
        internal readonly HashSet<string> triggers = new HashSet<string>();
        public bool applyRootMotion;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return controller; }
            set { controller = value; playedState = null; clipTime = 0; triggers.Clear(); }
        }
        // Host-facing: the state last played, or the controller's first (default) state.
        public string currentStateName { get { return playedState ?? controller?.states.FirstOrDefault(); } }

        public static int StringToHash(string name)
        {
            int hash = unchecked((int)2166136261);
            foreach (char c in name) hash = unchecked((hash ^ c) * 16777619);
            return hash;
        }
        public bool HasState(int layerIndex, int stateID)
        {
            return layerIndex == 0 && controller != null && controller.states.Any(s => StringToHash(s) == stateID);
        }
        public void Play(string stateName)
        {
            if (!HasState(0, StringToHash(stateName))) return;
            if (stateName != currentStateName) clipTime = 0;
            playedState = stateName;
        }
        // A trigger that names a state of the controller leads to it, as a transition from Any State does.
        public void SetTrigger(string name) { triggers.Add(name); Play(name); }

        // Animation events: the playing state's clip time runs on, looping at the clip's length, and each event passed
        // calls its method on the components of this object, as SendMessage does.
        private void Update()
        {
            if (controller == null || !controller.clips.TryGetValue(currentStateName, out var clip) || clip.Item1 <= 0) return;
            float to = clipTime + Time.deltaTime;
            foreach (var e in clip.Item2)
                for (float t = e.Item2; t <= to; t += clip.Item1)
                    if (t > clipTime)
                        foreach (MonoBehaviour m in gameObject.GetComponents<MonoBehaviour>()) Host.Send(m, e.Item1);
            clipTime = to % clip.Item1;
        }
    }

    public class ParticleSystem : Component
    {
        [SerializeField] internal float duration = 5f;
        [SerializeField] internal MinMaxGradient startColor = new MinMaxGradient(Color.white), colorOverLifetimeColor = new MinMaxGradient(Color.white);

        public MainModule main { get { return new MainModule { system = this }; } }
        public ColorOverLifetimeModule colorOverLifetime { get { return new ColorOverLifetimeModule { system = this }; } }

        public struct MainModule
        {
            internal ParticleSystem system;
            public float duration { get { return system.duration; } }
            public MinMaxGradient startColor { get { return system.startColor; } set { system.startColor = value; } }
        }

        public struct ColorOverLifetimeModule
        {
            internal ParticleSystem system;
            public MinMaxGradient color { get { return system.colorOverLifetimeColor; } set { system.colorOverLifetimeColor = value; } }
        }

        public struct MinMaxGradient
        {
            public Color colorMin, colorMax;
            public MinMaxGradient(Color color) { colorMin = colorMax = color; }
            public MinMaxGradient(Color min, Color max) { colorMin = min; colorMax = max; }
            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public AudioMixerGroup outputAudioMixerGroup;
        private bool playing;
        private float startedAt;

        static AudioSource() { Host.ResetHooks += Host.SoundsStarted.Clear; }

        public bool isPlaying { get { return playing && clip != null && Time.unscaledTime - startedAt < clip.length; } }

        public void Play()
        {
            playing = true;
            startedAt = Time.unscaledTime;
            if (clip != null) Host.SoundsStarted.Add(clip.name);
        }
        public void Stop() { playing = false; }
    }

    public class Canvas : Behaviour { }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
    }

    public class Font : Object { }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public static partial class Host
    {
        // The names of the clips AudioSources started; the host empties it when it reports them.
        public static readonly List<string> SoundsStarted = new List<string>();
    }
}
