// Stands in for the Unity engine: what the game's scripts call, and the frame loop and input that the
// start and the tests drive. No renderer, sound device or scene files.
using System.Collections;
using System.Reflection;

namespace UnityEngine;

public record struct Vector2(float x, float y)
{
    public static Vector2 right => new(1, 0);
    public static Vector2 operator *(Vector2 a, float d) => new(a.x * d, a.y * d);
    public static implicit operator Vector3(Vector2 v) => new(v.x, v.y, 0);
    public static implicit operator Vector2(Vector3 v) => new(v.x, v.y);
}

public record struct Vector3(float x, float y, float z)
{
    /// <summary>
    /// Below length 1e-5 this scales the vector up by 1e5 instead of returning zero as Unity does.
    /// </summary>
    public Vector3 normalized => this * (1 / MathF.Max(MathF.Sqrt(x * x + y * y + z * z), 1e-5f));
    public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => a + b * -1;
    public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
}

public record struct Color32(byte r, byte g, byte b, byte a);

public record struct LayerMask(int value);

public class GameObject
{
    public string tag;
    public int layer;
    public readonly Transform transform;
    internal readonly List<Component> components = new();

    /// <summary>
    /// The name is dropped, whereas Unity keeps it as the object's name.
    /// </summary>
    public GameObject(string name)
    {
        transform = AddComponent<Transform>();
        Engine.objects.Add(this);
    }

    public T AddComponent<T>() where T : Component, new()
    {
        var component = new T { gameObject = this };
        components.Add(component);
        return component;
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
}

public class Component
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public T GetComponent<T>() => gameObject.GetComponent<T>();
}

public class Transform : Component
{
    public Vector3 position;
    public Vector3 localScale = new(1, 1, 1);
}

public class MonoBehaviour : Component
{
    internal bool started;
    public void StartCoroutine(IEnumerator routine) => Engine.Resume(routine);
}

public record WaitForSeconds(float seconds);

// The player loop, one 0.02 s frame a call; a scene load asked for in a frame happens at its end.
public static class Engine
{
    internal static readonly List<GameObject> objects = new();
    internal static int load = -1;
    static readonly List<(IEnumerator routine, int frame)> waiting = new();
    static int frame;

    public static void Reset()
    {
        objects.Clear();
        waiting.Clear();
        frame = SceneManagement.SceneManager.index = 0;
    }

    public static void Frame()
    {
        Time.time = ++frame * Time.deltaTime;
        var behaviours = Components<MonoBehaviour>().ToList();
        foreach (var behaviour in behaviours.Where(b => !b.started))
        {
            behaviour.started = true;
            Call(behaviour, "Start");
        }
        behaviours.ForEach(b => Call(b, "FixedUpdate"));
        Physics2D.Step(Time.deltaTime);
        behaviours.ForEach(b => Call(b, "Update"));
        var due = waiting.FindAll(w => w.frame <= frame);
        waiting.RemoveAll(due.Contains);
        due.ForEach(w => Resume(w.routine));
        if (load >= 0)
        {
            objects.Clear();
            waiting.Clear();
            (SceneManagement.SceneManager.index, load) = (load, -1);
        }
    }

    internal static IEnumerable<T> Components<T>() => objects.SelectMany(o => o.components.OfType<T>());

    internal static void Resume(IEnumerator routine)
    {
        if (routine.MoveNext())
        {
            // Every yielded value is cast to WaitForSeconds, so yield return null throws here,
            // where Unity waits one frame.
            waiting.Add((routine, frame + (int)MathF.Round(((WaitForSeconds)routine.Current).seconds / Time.deltaTime)));
        }
    }

    static void Call(MonoBehaviour behaviour, string name) => behaviour.GetType()
        .GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(behaviour, null);
}

public static class Time
{
    public static float time;
    /// <summary>
    /// A fixed 0.02 s frame; Unity's deltaTime varies from frame to frame.
    /// </summary>
    public const float deltaTime = 0.02f;
}

public static class Input
{
    public static readonly HashSet<string> held = new();
    public static bool mouseHeld;
    public static Vector3 mousePosition;
    public static bool GetKey(string name) => held.Contains(name);
    public static bool GetMouseButton(int button) => button == 0 && mouseHeld;
}

public class Camera : Component
{
    /// <summary>
    /// The first Camera found, whatever its tag, unlike Unity, which wants the MainCamera tag.
    /// </summary>
    public static Camera main => Engine.Components<Camera>().FirstOrDefault();

    // No screen: the mouse position is read as world units from the camera's position.
    public Vector3 ScreenToWorldPoint(Vector3 position) => transform.position + position;
}

public class BoxCollider2D : Component
{
    public Vector2 size = new(1, 1);
}

public class Rigidbody2D : Component
{
    public Vector2 velocity;
}

public record struct RaycastHit2D(BoxCollider2D collider);

public static class Physics2D
{
    public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, LayerMask layerMask)
    {
        Vector2 d = ((Vector3)direction).normalized * distance;
        BoxCollider2D hit = null;
        float nearest = float.MaxValue;
        foreach (var box in Engine.Components<BoxCollider2D>().Where(b => (layerMask.value & 1 << b.gameObject.layer) != 0))
        {
            // The part [t0, t1] of the segment within the box, an axis at a time.
            float t0 = 0, t1 = 1;
            Vector2 low = box.transform.position - box.size * 0.5f, high = (Vector3)low + box.size;
            foreach (var (o, s, a, b) in new[] { (origin.x, d.x, low.x, high.x), (origin.y, d.y, low.y, high.y) })
            {
                t0 = MathF.Max(t0, MathF.Min((a - o) / s, (b - o) / s));
                t1 = MathF.Min(t1, MathF.Max((a - o) / s, (b - o) / s));
            }
            if (t0 <= t1 && t0 < nearest)
            {
                (nearest, hit) = (t0, box);
            }
        }
        return new RaycastHit2D(hit);
    }

    // A box falling onto the top of another box lands on it.
    internal static void Step(float dt)
    {
        foreach (var body in Engine.Components<Rigidbody2D>())
        {
            body.velocity.y -= 9.81f * dt;
            Transform t = body.transform;
            float from = t.position.y;
            t.position = t.position + body.velocity * dt;
            var box = body.GetComponent<BoxCollider2D>();
            if (box == null || body.velocity.y > 0)
            {
                continue;
            }
            foreach (var other in Engine.Components<BoxCollider2D>().Where(o => o != box))
            {
                Vector3 c = other.transform.position;
                float top = c.y + other.size.y / 2, half = box.size.y / 2;
                if (from - half >= top - 0.02f && t.position.y - half < top && MathF.Abs(t.position.x - c.x) < (box.size.x + other.size.x) / 2)
                {
                    t.position = new Vector3(t.position.x, top + half, t.position.z);
                    body.velocity.y = 0;
                }
            }
        }
    }
}

public class Animator : Component
{
    public readonly SortedSet<string> bools = new();
    public readonly List<string> triggers = new();
    public void SetBool(string name, bool value) => _ = value ? bools.Add(name) : bools.Remove(name);
    public void SetTrigger(string name) => triggers.Add(name);
}

public class ParticleSystem : Component
{
    public bool isPlaying;
    public void Play() => isPlaying = true;
}

public record AudioClip(string name);

public class AudioSource : Component
{
    public readonly List<string> played = new();
    public void PlayOneShot(AudioClip clip) => played.Add(clip.name);
}

public static class Debug
{
    /// <summary>
    /// Draws nothing; Unity draws the ray in the Scene view.
    /// </summary>
    public static void DrawRay(Vector3 start, Vector3 dir, Color32 color)
    {
    }
}
