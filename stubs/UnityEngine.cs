// Stand-in for the Unity engine: only the members that are called.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using N = System.Numerics;

namespace UnityEngine;

public class Object
{
    const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
    public string name;

    public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent = null)
    {
        var map = new Dictionary<Object, Object>();
        // The clone keeps the original's name and is always active; Unity appends "(Clone)" to the
        // name and keeps an inactive original's clone inactive.
        var clone = Copy(original, map);
        foreach (var (from, to) in map.Where(pair => pair.Key is Component))
        {
            foreach (var field in from.GetType().GetFields(Members).Where(field => !field.IsInitOnly))
            {
                var value = field.GetValue(from);
                field.SetValue(to, value is Object inside ? map.GetValueOrDefault(inside, inside) : value);
            }
        }
        (clone.transform.parent, clone.transform.position, clone.transform.rotation) = (parent, position, rotation);
        map.Values.OfType<MonoBehaviour>().ToList().ForEach(behaviour => Send(behaviour, "Awake"));
        return clone;
    }

    static GameObject Copy(GameObject original, Dictionary<Object, Object> map)
    {
        var clone = new GameObject(original.name) { layer = original.layer };
        map[original] = clone;
        foreach (var component in original.components)
            map[component] = component is Transform ? clone.transform : clone.Attach((Component)Activator.CreateInstance(component.GetType()));
        original.transform.children.ForEach(child => Copy(child.gameObject, map));
        return clone;
    }

    /// <summary>
    /// The object is deactivated and removed from the world at the end of Engine.Frame, which is
    /// close to Unity's end-of-frame destroy.
    /// </summary>
    public static void Destroy(GameObject obj) => Engine.destroyed.Add(obj);

    internal static void Send(MonoBehaviour behaviour, string message, params object[] args) => behaviour.GetType().GetMethod(message, Members)?.Invoke(behaviour, args);
}

public class GameObject : Object
{
    internal readonly List<Component> components = [];
    public int layer;
    public bool activeSelf = true;
    public Transform transform { get; }
    public bool activeInHierarchy => activeSelf && (transform.parent?.gameObject.activeInHierarchy ?? true);

    public GameObject(string name)
    {
        this.name = name;
        transform = (Transform)Attach(new Transform());
        Engine.objects.Add(this);
    }

    internal Component Attach(Component component)
    {
        component.gameObject = this;
        components.Add(component);
        return component;
    }

    public T AddComponent<T>() where T : Component, new()
    {
        var component = (T)Attach(new T());
        if (activeInHierarchy && component is MonoBehaviour behaviour)
            Send(behaviour, "Awake");
        return component;
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;

    public T GetComponent<T>() => gameObject.GetComponent<T>();
}

public class MonoBehaviour : Component
{
    bool started;
    readonly List<IEnumerator> routines = [];

    internal void Begin()
    {
        if (!started)
            Send(this, "Start");
        started = true;
    }

    public void StartCoroutine(IEnumerator routine)
    {
        if (routine.MoveNext())
            routines.Add(routine);
    }

    internal void Resume() => routines.RemoveAll(routine => !(routine.Current is WaitForSeconds wait && Time.time < wait.until) && !routine.MoveNext());
}

public class WaitForSeconds
{
    internal readonly float until;

    public WaitForSeconds(float seconds) => until = Time.time + seconds;
}

public class Transform : Component
{
    // A child follows its parent's moves, not turns.
    public Transform parent;
    public Vector3 localPosition, localScale = new(1, 1, 1);
    public Quaternion rotation;
    internal List<Transform> children => Engine.objects.Select(child => child.transform).Where(child => child.parent == this).ToList();

    public Vector3 position
    {
        get => localPosition + (parent?.position ?? default);
        set => localPosition = value - (parent?.position ?? default);
    }

    public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation.eulerAngles = value; }
    public Vector3 localEulerAngles { set => rotation.eulerAngles = value; }
    public Vector3 forward => rotation * Vector3.forward;
    public int childCount => children.Count;

    public Transform GetChild(int index) => children[index];

    public void Translate(Vector3 translation) => position += rotation * translation;
}

public class Collider : Component
{
    public float radius = 0.5f;
}

public struct Vector3
{
    public float x, y, z;

    public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);

    public static Vector3 forward => new(0, 0, 1);
    public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
    /// <summary>
    /// A zero vector gives NaN components here, while Unity returns a zero vector.
    /// </summary>
    public Vector3 normalized => this / magnitude;
    public static float Magnitude(Vector3 vector) => vector.magnitude;
    /// <summary>
    /// t is not clamped here, unlike Unity's Lerp, which clamps t to 0..1.
    /// </summary>
    public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * t;
    public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => a + b * -1;
    public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
    public static Vector3 operator /(Vector3 a, float d) => a * (1 / d);
    public override string ToString() => $"({x:0.00}, {y:0.00}, {z:0.00})";
}

// Unity's Euler angles, in degrees.
public struct Quaternion
{
    const float Degree = MathF.PI / 180;
    public Vector3 eulerAngles;

    public static Quaternion identity => default;
    public static Quaternion LookRotation(Vector3 forward) => new() { eulerAngles = new Vector3(-MathF.Asin(forward.normalized.y), MathF.Atan2(forward.x, forward.z), 0) / Degree };

    public static Vector3 operator *(Quaternion rotation, Vector3 point)
    {
        var angles = rotation.eulerAngles * Degree;
        var turned = N.Vector3.Transform(new(point.x, point.y, point.z), N.Quaternion.CreateFromYawPitchRoll(angles.y, angles.x, angles.z));
        return new(turned.X, turned.Y, turned.Z);
    }
}

public static class Mathf
{
    /// <summary>
    /// t is not clamped, unlike Unity's Mathf.Lerp.
    /// </summary>
    public static float Lerp(float a, float b, float t) => a + (b - a) * t;
    public static float Max(float a, float b) => Math.Max(a, b);
    public static float Min(float a, float b) => Math.Min(a, b);
    public static float Pow(float f, float p) => MathF.Pow(f, p);
    public static float Sin(float f) => MathF.Sin(f);
    public static float Cos(float f) => MathF.Cos(f);
}

public static class Random
{
    public static float Range(float a, float b) => a + System.Random.Shared.NextSingle() * (b - a);
}

public static class Time
{
    /// <summary>
    /// Fixed at 0.02 s here, while Unity's deltaTime is the measured length of each frame.
    /// </summary>
    public static float deltaTime => 0.02f;
    public static float time;
}

public class AudioClip : Object
{
    internal float[] data;
    internal int channels, frequency;
    internal int samples => data.Length / channels;

    public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
        new() { name = name, channels = channels, frequency = frequency, data = new float[lengthSamples * channels] };

    public void SetData(float[] data, int offsetSamples) => data.CopyTo(this.data, offsetSamples * channels);
}

public enum FFTWindow
{
    Blackman
}

public class AudioSource : Component
{
    public AudioClip clip;
    public bool loop, isPlaying;
    public float time;
    public readonly List<AudioClip> oneShots = [];

    /// <summary>
    /// Play only sets a flag, and PlayOneShot only records the clip in oneShots; nothing is heard,
    /// unlike Unity.
    /// </summary>
    public void Play() => isPlaying = true;

    public void PlayOneShot(AudioClip clip) => oneShots.Add(clip);

    public void GetSpectrumData(float[] samples, int channel, FFTWindow window)
    {
        var start = (int)(time * clip.frequency);
        var signal = Enumerable.Range(start, 2 * samples.Length).Select(i => isPlaying && (loop || i < clip.samples) ? clip.data[i % clip.samples * clip.channels + channel] : 0.0).ToArray();
        new FftSharp.Windows.Blackman().ApplyInPlace(signal);
        FftSharp.FFT.Magnitude(FftSharp.FFT.Forward(signal)).Select(bin => (float)bin).Take(samples.Length).ToArray().CopyTo(samples, 0);
    }
}

public class ParticleSystem : Component
{
    public bool isPlaying;

    public void Play() => isPlaying = true;
}

public class Animator : Component
{
    readonly Dictionary<string, bool> flags = new();

    public void SetBool(string name, bool value) => flags[name] = value;

    public bool GetBool(string name) => flags.GetValueOrDefault(name);
}

public static class Shader
{
    static readonly Dictionary<string, Vector3> globals = new();

    public static void SetGlobalVector(string name, Vector3 value) => globals[name] = value;

    public static Vector3 GetGlobalVector(string name) => globals.GetValueOrDefault(name);
}

public class HeaderAttribute(string header) : Attribute;

public class RequireComponent(Type requiredComponent) : Attribute;

public static class Engine
{
    public static readonly List<GameObject> objects = [];
    internal static readonly List<GameObject> destroyed = [];
    static readonly HashSet<(Collider, Collider)> touching = [];

    public static List<T> Live<T>() => objects.Where(live => live.activeInHierarchy).SelectMany(live => live.components.OfType<T>()).ToList();

    public static void Frame()
    {
        Time.time += Time.deltaTime;
        var behaviours = Live<MonoBehaviour>();
        behaviours.ForEach(behaviour => behaviour.Begin());
        foreach (var message in new[] { "FixedUpdate", "Update" })
            behaviours.ForEach(behaviour => Object.Send(behaviour, message));
        behaviours.ForEach(behaviour => behaviour.Resume());
        Live<AudioSource>().ForEach(source => source.time += source.isPlaying ? Time.deltaTime : 0);
        var colliders = Live<Collider>();
        foreach (var (a, b) in colliders.SelectMany(a => colliders.Where(b => b != a).Select(b => (a, b))))
        {
            if ((a.transform.position - b.transform.position).magnitude >= a.radius + b.radius)
                touching.Remove((a, b));
            else if (touching.Add((a, b)))
                a.gameObject.components.OfType<MonoBehaviour>().ToList().ForEach(behaviour => Object.Send(behaviour, "OnTriggerEnter", b));
        }
        destroyed.ForEach(gameObject => gameObject.activeSelf = false);
        objects.RemoveAll(destroyed.Contains);
        destroyed.Clear();
    }
}
