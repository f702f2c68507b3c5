// Stand-in for the Unity engine (UnityEngine): a live scene of GameObjects with their components,
// coroutines and a frame loop that the host steps, so the plug-in and the game stand-ins run
// outside Unity.
using System.Collections;
using System.Reflection;

namespace UnityEngine;

public class Object
{
    public virtual string name { get; set; } = "";

    public static T[] FindObjectsOfType<T>() where T : Object =>
        Engine.scene.SelectMany(o => o.components).OfType<T>().ToArray();
}

public class GameObject : Object
{
    internal readonly List<Component> components = [];

    public Transform transform { get; }

    public GameObject(string name = "")
    {
        this.name = name;
        transform = new Transform { gameObject = this };
        Engine.scene.Add(this);
    }

    /// <summary>
    /// As in the engine, the new component's Awake runs before this returns.
    /// </summary>
    public T AddComponent<T>() where T : Component
    {
        var component = (T)Activator.CreateInstance(typeof(T), nonPublic: true)!;
        component.gameObject = this;
        components.Add(component);
        Engine.Call(component, "Awake");
        return component;
    }

    public T? GetComponent<T>() where T : class => components.OfType<T>().FirstOrDefault();

    public bool TryGetComponent<T>(out T component) where T : class => (component = GetComponent<T>()!) != null;

    public T[] GetComponentsInChildren<T>() where T : class =>
        components.OfType<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>())).ToArray();

    public T? GetComponentInParent<T>() where T : class =>
        GetComponent<T>() ?? transform.parent?.gameObject.GetComponentInParent<T>();

    /// <summary>
    /// Finds an object by the path of names from a root, such as "/A/B/C".
    /// </summary>
    public static GameObject? Find(string path)
    {
        var names = path.Trim('/').Split('/');
        var found = Engine.scene.FirstOrDefault(o => o.transform.parent == null && o.name == names[0]);
        foreach (var name in names.Skip(1))
        {
            found = found?.transform.children.Select(c => c.gameObject).FirstOrDefault(o => o.name == name);
        }
        return found;
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; } = null!;

    public Transform transform => gameObject.transform;

    public override string name { get => gameObject.name; set => gameObject.name = value; }

    public bool TryGetComponent<T>(out T component) where T : class => gameObject.TryGetComponent(out component);

    public T? GetComponentInParent<T>() where T : class => gameObject.GetComponentInParent<T>();
}

public class Transform : Component
{
    internal readonly List<Transform> children = [];
    private Transform? parentTransform;

    /// <summary>
    /// The world position. A new parent leaves it where it is.
    /// </summary>
    public Vector3 position { get; set; }

    public Transform? parent
    {
        get => parentTransform;
        set
        {
            parentTransform?.children.Remove(this);
            parentTransform = value;
            value?.children.Add(this);
        }
    }
}

public class RectTransform : Transform
{
}

public class MonoBehaviour : Component
{
    /// <summary>
    /// Runs the routine to its first yield at once; the frame loop resumes it later.
    /// </summary>
    public void StartCoroutine(IEnumerator routine) => Engine.Resume(routine);
}

public class ScriptableObject : Object
{
}

public class WaitForSeconds(float seconds)
{
    internal readonly float seconds = seconds;
}

public class WaitForEndOfFrame
{
}

public static class Time
{
    public static float deltaTime { get; internal set; }

    public static float realtimeSinceStartup { get; internal set; }
}

/// <summary>
/// The host's handle on the engine: it steps frames and empties the scene.
/// </summary>
public static class Engine
{
    internal static readonly List<GameObject> scene = [];
    private static readonly List<(IEnumerator routine, int frame, float resumeAt)> waiting = [];
    private static int frame;

    public static int RunningCoroutines => waiting.Count;

    /// <summary>
    /// Advances time, calls Update on each live MonoBehaviour that has one, resumes the coroutines
    /// that are due (null on a later frame, WaitForSeconds once that time has passed), then those
    /// waiting for the end of this frame.
    /// </summary>
    public static void Step(float deltaTime = 1f / 60f)
    {
        frame += 1;
        Time.deltaTime = deltaTime;
        Time.realtimeSinceStartup += deltaTime;
        foreach (var behaviour in Object.FindObjectsOfType<MonoBehaviour>())
        {
            Call(behaviour, "Update");
        }
        ResumeWhere(w => w.routine.Current is not WaitForEndOfFrame
            && w.frame < frame && w.resumeAt <= Time.realtimeSinceStartup);
        ResumeWhere(w => w.routine.Current is WaitForEndOfFrame);
    }

    public static void Clear()
    {
        scene.Clear();
        waiting.Clear();
    }

    internal static void Call(Component component, string method) =>
        component.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            ?.Invoke(component, null);

    internal static void Resume(IEnumerator routine)
    {
        if (routine.MoveNext())
        {
            var seconds = routine.Current is WaitForSeconds wait ? wait.seconds : 0f;
            waiting.Add((routine, frame, Time.realtimeSinceStartup + seconds));
        }
    }

    private static void ResumeWhere(Predicate<(IEnumerator routine, int frame, float resumeAt)> due)
    {
        var resumed = waiting.FindAll(due);
        waiting.RemoveAll(resumed.Contains);
        foreach (var w in resumed)
        {
            Resume(w.routine);
        }
    }
}

public struct Vector3(float x, float y, float z)
{
    public float x = x, y = y, z = z;

    public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);

    public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);

    public static float Distance(Vector3 a, Vector3 b)
    {
        var d = a - b;
        return MathF.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
    }
}

public struct Bounds(Vector3 center, Vector3 size)
{
    public Vector3 center = center, size = size;

    public readonly bool Contains(Vector3 point) =>
        MathF.Abs(point.x - center.x) <= size.x / 2
        && MathF.Abs(point.y - center.y) <= size.y / 2
        && MathF.Abs(point.z - center.z) <= size.z / 2;
}

public static class Mathf
{
    public static float Round(float f) => MathF.Round(f);
}

/// <summary>
/// A perspective camera at its transform's position, looking along +z.
/// </summary>
public class Camera : MonoBehaviour
{
    private const float FieldOfView = 60f; // vertical, in degrees
    private const float Aspect = 16f / 9f;

    /// <summary>
    /// x and y run from 0 to 1 across the view; z is the depth, negative behind the camera.
    /// </summary>
    public Vector3 WorldToViewportPoint(Vector3 position)
    {
        var d = position - transform.position;
        var halfHeight = MathF.Tan(FieldOfView * MathF.PI / 360f) * d.z;
        return new(0.5f + d.x / (2 * halfHeight * Aspect), 0.5f + d.y / (2 * halfHeight), d.z);
    }
}
