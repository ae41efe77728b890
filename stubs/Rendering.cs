// Stand-in for the Unity engine (rendering, animation, sound, immediate GUI): nothing is drawn or
// heard. Cameras, renderers, materials, meshes, animators, particle systems, audio sources and mixers
// keep the state the game sets (parameters, playing flags, floats) so the start and tests can read it;
// GUI.Label records its text for the host.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On }
    public enum LightProbeUsage { Off = 0, BlendProbes = 1 }
    public enum ReflectionProbeUsage { Off, BlendProbes }
}

namespace UnityEngine.Audio
{
    // Keeps the exposed parameters the game sets.
    public class AudioMixer : Object
    {
        [NonSerialized] readonly Dictionary<string, float> values = new Dictionary<string, float>();
        public bool SetFloat(string name, float value) { values[name] = value; return true; }
        public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
    }
}

namespace UnityEngine
{
    // Main camera: the first enabled camera, on an active object, tagged "MainCamera".
    public class Camera : Behaviour
    {
        float[] cullDistances = new float[32];
        public float[] layerCullDistances
        {
            get => (float[])cullDistances.Clone();
            set => cullDistances = (float[])value.Clone();
        }
        public static Camera main => World.LiveComponents().OfType<Camera>().FirstOrDefault(c => c.isActiveAndEnabled && c.tag == "MainCamera");
    }

    public class Shader : Object
    {
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        [NonSerialized] Dictionary<string, float> floats = new Dictionary<string, float>();
        public Shader shader;
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; name = source.name; CopyPropertiesFrom(source); }
        internal Material() { }
        public void SetFloat(string name, float value) => floats[name] = value;
        public void CopyPropertiesFrom(Material m) { floats = new Dictionary<string, float>(m.floats); }
    }

    public class Renderer : Component
    {
        bool enabledFlag = true;
        public bool enabled { get => enabledFlag; set => enabledFlag = value; }
        Material[] shared = new Material[0];
        [NonSerialized] bool instanced;
        public Rendering.ShadowCastingMode shadowCastingMode = Rendering.ShadowCastingMode.On;
        public bool receiveShadows = true;
        public Rendering.LightProbeUsage lightProbeUsage = Rendering.LightProbeUsage.BlendProbes;
        public Rendering.ReflectionProbeUsage reflectionProbeUsage = Rendering.ReflectionProbeUsage.BlendProbes;

        public Material[] sharedMaterials { get => (Material[])shared.Clone(); set { shared = (Material[])(value ?? new Material[0]).Clone(); instanced = false; } }
        public Material sharedMaterial { get => shared.Length > 0 ? shared[0] : null; set => sharedMaterials = new[] { value }; }
        // As in Unity, reading materials gives this renderer its own copies, made once.
        public Material[] materials
        {
            get
            {
                if (!instanced)
                {
                    shared = shared.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray();
                    instanced = true;
                }
                return (Material[])shared.Clone();
            }
            set => sharedMaterials = value;
        }
        public Material material
        {
            get { Material[] m = materials; return m.Length > 0 ? m[0] : null; }
            set { var m = (Material[])shared.Clone(); if (m.Length == 0) m = new Material[1]; m[0] = value; shared = m; }
        }
    }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }

    public class Mesh : Object
    {
        Vector3[] verts = new Vector3[0];
        List<int[]> subMeshes = new List<int[]> { new int[0] };
        public Vector3[] vertices { get => (Vector3[])verts.Clone(); set => verts = (Vector3[])(value ?? new Vector3[0]).Clone(); }
        public int[] triangles { get => subMeshes.SelectMany(s => s).ToArray(); set => subMeshes = new List<int[]> { (int[])(value ?? new int[0]).Clone() }; }
        public int subMeshCount => subMeshes.Count;
        public int[] GetTriangles(int submesh) => (int[])subMeshes[submesh].Clone();
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        [NonSerialized] bool instanced;
        // Reading mesh gives this filter its own copy, made once, as in Unity.
        public Mesh mesh
        {
            get
            {
                if (!instanced && sharedMesh != null) { sharedMesh = Object.Instantiate(sharedMesh); instanced = true; }
                return sharedMesh;
            }
            set { sharedMesh = value; instanced = true; }
        }
    }

    public class Sprite : Object { }

    public struct AnimatorStateInfo
    {
        internal string state;
        public float normalizedTime { get; internal set; }
    }

    // Keeps parameters, speed and the state last played; nothing is animated. Triggers stay set (no
    // state machine consumes them); GetTrigger is the stand-in's way to read one.
    public class Animator : Behaviour
    {
        [NonSerialized] readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        [NonSerialized] string currentState;
        [NonSerialized] float stateTime;
        [NonSerialized] float speedValue = 1f;
        public float speed { get => speedValue; set => speedValue = value; }
        public void SetFloat(string name, float value) => parameters[name] = value;
        public float GetFloat(string name) => parameters.TryGetValue(name, out object v) && v is float f ? f : 0f;
        public void SetBool(string name, bool value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out object v) && v is bool b && b;
        public void SetTrigger(string name) => parameters["trigger:" + name] = true;
        public bool GetTrigger(string name) => parameters.ContainsKey("trigger:" + name);
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            currentState = stateName;
            stateTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
        }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { state = currentState, normalizedTime = stateTime };
    }

    // Play/Pause/Stop set the flags (children included, as Unity's defaults do); playOnAwake starts it
    // when its object becomes active, and deactivation stops it.
    public class ParticleSystem : Component
    {
        public bool playOnAwake = true;
        [NonSerialized] bool playing, paused;
        public bool isPlaying => playing && !paused;
        public bool isPaused => paused;
        IEnumerable<ParticleSystem> Systems(bool withChildren) => withChildren ? go.GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        public void Play(bool withChildren = true) { foreach (var p in Systems(withChildren)) { p.playing = true; p.paused = false; } }
        public void Pause(bool withChildren = true) { foreach (var p in Systems(withChildren)) if (p.playing) p.paused = true; }
        public void Stop(bool withChildren = true) { foreach (var p in Systems(withChildren)) { p.playing = false; p.paused = false; } }
        internal override void OnActiveChanged(bool active)
        {
            if (active && playOnAwake) { playing = true; paused = false; }
            else if (!active) { playing = false; paused = false; }
        }
    }

    public class AudioClip : Object { }

    // isPlaying stays true until Stop/Pause or deactivation: sounds never end on their own here.
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool playOnAwake = true;
        [NonSerialized] bool playing;
        public bool isPlaying => playing && isActiveAndEnabled;
        public void Play() { if (isActiveAndEnabled && clip != null) playing = true; }
        public void Stop() => playing = false;
        internal override void OnActiveChanged(bool active)
        {
            if (!active) playing = false;
            else if (playOnAwake && enabled && clip != null) playing = true;
        }
    }

    public enum TextAnchor { UpperRight = 2 }
    public enum FontStyle { Bold = 1 }

    public class GUIStyleState { public Color textColor = Color.black; }

    public class GUIStyle
    {
        public TextAnchor alignment;
        public int fontSize;
        public FontStyle fontStyle;
        public GUIStyleState normal = new GUIStyleState();
    }

    // Records the labels of one OnGUI pass; UnityHost.GuiLabels shows the last complete pass.
    public static class GUI
    {
        internal static List<string> lastLabels = new List<string>();
        static List<string> pass;
        internal static void BeginPass() => pass = new List<string>();
        internal static void EndPass() { lastLabels = pass; pass = null; }
        public static void Label(Rect position, string text, GUIStyle style) => pass?.Add(text);
    }
}
