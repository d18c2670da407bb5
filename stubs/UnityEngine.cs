// A plain stand-in for the game engine: the members the scripts call, and the little a host needs to
// build a level and run its frames (Engine.Step, Engine.Unload). It renders nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class Object
{
    public string name { get; set; }
}

public class ScriptableObject : Object { }

public class Sprite : Object { }

public class Texture2D : Object { }

public class GameObject : Object
{
    internal readonly List<Component> components = new List<Component>();

    public GameObject(string name)
    {
        this.name = name;
        transform = new Transform { gameObject = this };
        Engine.Objects.Add(this);
    }

    public Transform transform { get; }

    /// <summary>
    /// Unity calls Awake on a new component at once when its object is active, but this stub defers
    /// Awake and Start to the next Engine.Step.
    /// </summary>
    public T AddComponent<T>() where T : Component, new()
    {
        var component = new T { gameObject = this };
        components.Add(component);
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

public class Behaviour : Component
{
    public bool enabled { get; set; } = true;
}

public class MonoBehaviour : Behaviour
{
    internal bool awoken;
}

/// <summary>
/// Position and a turn about the vertical axis, both relative to the parent.
/// </summary>
public class Transform : Component
{
    private float _localYaw;

    public Transform parent { get; private set; }
    public Vector3 localPosition { get; set; }

    private float yaw => (parent == null ? 0f : parent.yaw) + _localYaw;

    public Vector3 position
    {
        get => parent == null ? localPosition : parent.position + Turn(parent.yaw, localPosition);
        set => localPosition = parent == null ? value : Turn(-parent.yaw, value - parent.position);
    }

    public Vector3 forward => Turn(yaw, new Vector3(0f, 0f, 1f));

    /// <summary>
    /// Unity's SetParent keeps the world position by default; this one keeps the local position.
    /// </summary>
    public void SetParent(Transform newParent) => parent = newParent;

    /// <summary>
    /// Turns about the vertical axis only, while Unity's LookAt also pitches toward the target.
    /// </summary>
    public void LookAt(Vector3 worldPosition)
    {
        Vector3 direction = worldPosition - position;
        _localYaw = (float)Math.Atan2(direction.x, direction.z) - (parent == null ? 0f : parent.yaw);
    }

    private static Vector3 Turn(float yaw, Vector3 v)
    {
        float cos = (float)Math.Cos(yaw), sin = (float)Math.Sin(yaw);
        return new Vector3(v.x * cos + v.z * sin, v.y, v.z * cos - v.x * sin);
    }
}

public struct Vector2
{
    public float x, y;

    public Vector2(float x, float y) => (this.x, this.y) = (x, y);

    public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0f);
}

public struct Vector3
{
    public float x, y, z;

    public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);

    public static Vector3 zero => default;
    public float this[int axis] => axis == 0 ? x : axis == 1 ? y : z;
    public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
    public Vector3 normalized => magnitude > 1e-5f ? this * (1f / magnitude) : zero;

    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

    public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Math.Clamp(t, 0f, 1f);

    public override string ToString() => FormattableString.Invariant($"({x:F2}, {y:F2}, {z:F2})");
}

public struct Color
{
    public float r, g, b, a;

    public static Color green => new Color { g = 1f, a = 1f };
}

public struct Ray
{
    public Vector3 origin, direction;

    public Ray(Vector3 origin, Vector3 direction) => (this.origin, this.direction) = (origin, direction.normalized);
}

public struct RaycastHit
{
    public Vector3 point;
    public Transform transform;
}

/// <summary>
/// An axis-aligned box of the given size centred on its transform.
/// </summary>
public class Collider : Behaviour
{
    public Vector3 size { get; set; } = new Vector3(1f, 1f, 1f);

    internal bool Overlaps(Collider other)
    {
        Vector3 gap = transform.position - other.transform.position;
        return Enumerable.Range(0, 3).All(axis => Math.Abs(gap[axis]) < (size[axis] + other.size[axis]) / 2f);
    }
}

/// <summary>
/// Moves its transform freely, but never below the ground plane y = 0.
/// </summary>
public class CharacterController : Collider
{
    public bool isGrounded => transform.position.y <= 0f;

    public void Move(Vector3 motion)
    {
        Vector3 next = transform.position + motion;
        next.y = Math.Max(next.y, 0f);
        transform.position = next;
    }
}

public static class Physics
{
    /// <summary>
    /// The nearest enabled box that the ray meets within maxDistance.
    /// </summary>
    public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
    {
        hitInfo = default;
        bool found = false;
        // Unity misses colliders that contain the ray's origin, but here a box around the origin
        // is hit at distance 0.
        foreach (Collider collider in Engine.Components<Collider>().Where(c => c.enabled))
        {
            // Slabs: a zero direction divides to ±infinity, leaving that axis open inside the box.
            float near = 0f, far = maxDistance;
            for (int axis = 0; axis < 3; axis++)
            {
                float low = collider.transform.position[axis] - collider.size[axis] / 2f - ray.origin[axis];
                float t1 = low / ray.direction[axis], t2 = (low + collider.size[axis]) / ray.direction[axis];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            if (near <= far)
            {
                maxDistance = near;
                hitInfo = new RaycastHit { point = ray.origin + ray.direction * near, transform = collider.transform };
                found = true;
            }
        }
        return found;
    }
}

/// <summary>
/// A camera looking straight down at a screen of 800 × 600 pixels that shows 10 world units high.
/// </summary>
public class Camera : Behaviour
{
    private const float PixelsPerUnit = 60f;

    /// <summary>
    /// Returns the first camera of any tag; Unity's main is the first enabled camera tagged
    /// MainCamera.
    /// </summary>
    public static Camera main => Engine.Components<Camera>().FirstOrDefault();

    public Ray ScreenPointToRay(Vector3 pos)
    {
        Vector3 centre = transform.position;
        // A fixed top-down mapping stands in for the camera's projection: 60 pixels per unit about
        // the centre (400, 300), always aimed straight down, so pixel (600, 300) starts 3.33 units
        // along x from the camera.
        var origin = new Vector3(centre.x + (pos.x - 400f) / PixelsPerUnit, centre.y, centre.z + (pos.y - 300f) / PixelsPerUnit);
        return new Ray(origin, new Vector3(0f, -1f, 0f));
    }
}

public class Material : Object
{
    private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();

    public void SetFloat(string name, float value) => _floats[name] = value;

    public float GetFloat(string name) => _floats.GetValueOrDefault(name);
}

public class MeshRenderer : Component
{
    public Material material { get; } = new Material();
}

public class ParticleSystem : Component
{
    public bool isPlaying { get; private set; }

    public void Play() => isPlaying = true;
}

public static class Time
{
    public static float deltaTime { get; internal set; }
}

public static class Debug
{
    public static void Log(object message) => Console.WriteLine(message);

    /// <summary>
    /// Draws nothing: there is no renderer.
    /// </summary>
    public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
}

public sealed class SerializeField : Attribute { }

public sealed class HeaderAttribute : Attribute
{
    public HeaderAttribute(string header) { }
}

public sealed class CreateAssetMenuAttribute : Attribute
{
    public string fileName { get; set; }
    public string menuName { get; set; }
}

/// <summary>
/// The host's side of the engine: the frame loop and unloading the level.
/// </summary>
public static class Engine
{
    internal static readonly List<GameObject> Objects = new List<GameObject>();
    private static HashSet<(Collider, Collider)> _touching = new HashSet<(Collider, Collider)>();

    internal static IEnumerable<T> Components<T>() => Objects.ToList().SelectMany(o => o.components).OfType<T>();

    /// <summary>
    /// One frame: Awake then Start on what was added since the last frame, Update on every
    /// enabled MonoBehaviour, then OnTriggerEnter for each pair of boxes that begin to overlap.
    /// </summary>
    public static void Step(float deltaTime)
    {
        Time.deltaTime = deltaTime;
        List<MonoBehaviour> behaviours = Components<MonoBehaviour>().ToList();
        List<MonoBehaviour> added = behaviours.Where(b => !b.awoken).ToList();
        added.ForEach(b => b.awoken = true);
        added.ForEach(b => Send(b, "Awake"));
        // Start goes to disabled behaviours too, whereas Unity waits until they are enabled.
        added.ForEach(b => Send(b, "Start"));
        behaviours.Where(b => b.enabled).ToList().ForEach(b => Send(b, "Update"));

        List<Collider> colliders = Components<Collider>().Where(c => c.enabled).ToList();
        var touching = new HashSet<(Collider, Collider)>();
        for (int i = 0; i < colliders.Count; i++)
        {
            for (int j = i + 1; j < colliders.Count; j++)
            {
                Collider a = colliders[i], b = colliders[j];
                if (a.gameObject == b.gameObject || !a.Overlaps(b))
                {
                    continue;
                }
                touching.Add((a, b));
                if (!_touching.Contains((a, b)))
                {
                    // Any two overlapping enabled boxes on different objects get OnTriggerEnter
                    // here, with no trigger flag or Rigidbody needed as in Unity.
                    SendToObject(a.gameObject, "OnTriggerEnter", b);
                    SendToObject(b.gameObject, "OnTriggerEnter", a);
                }
            }
        }
        _touching = touching;
    }

    /// <summary>
    /// OnDestroy on every MonoBehaviour, then the level holds no object.
    /// </summary>
    public static void Unload()
    {
        Components<MonoBehaviour>().ToList().ForEach(b => Send(b, "OnDestroy"));
        Objects.Clear();
        _touching.Clear();
    }

    private static void SendToObject(GameObject target, string message, object arg)
    {
        target.components.OfType<MonoBehaviour>().ToList().ForEach(b => Send(b, message, arg));
    }

    /// <summary>
    /// Calls the message on the class that declares it, whatever its access.
    /// </summary>
    private static void Send(MonoBehaviour target, string message, params object[] args)
    {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        for (Type type = target.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
        {
            MethodInfo method = type.GetMethod(message, flags);
            if (method != null)
            {
                method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
                return;
            }
        }
    }
}
