// Stand-in for the Unity engine: only the members that src/ calls, plus UnityPlayer, a small frame
// driver that does the engine's part (Start, coroutines, the native plugins' messages).
using System.Collections;
using System.Reflection;
using StbImageSharp;
using UnityEngine.Events;

namespace UnityEngine;

public class DisallowMultipleComponent : Attribute { }
/// <summary>
/// The required component is never added here, unlike Unity, which adds it along with the component
/// that carries this attribute.
/// </summary>
public class RequireComponent : Attribute { public RequireComponent(Type type) { } }
public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
public class SerializeField : Attribute { }

public record struct Vector2(float x, float y)
{
    public static Vector2 zero => new(0, 0);
    public static Vector2 one => new(1, 1);
    public static Vector2 operator +(Vector2 a, Vector2 b) => new(a.x + b.x, a.y + b.y);
    public static Vector2 operator *(Vector2 a, float d) => new(a.x * d, a.y * d);
    public static Vector2 operator /(Vector2 a, float d) => a * (1 / d);
}

public record struct Vector3(float x, float y, float z) { public static Vector3 one => new(1, 1, 1); }
public record struct Rect(float x, float y, float width, float height);

public record struct Color(float r, float g, float b, float a)
{
    public static Color white => new(1, 1, 1, 1);
    public static Color gray => new(0.5f, 0.5f, 0.5f, 1);
}

public class Object
{
    bool m_Destroyed;
    public string name;

    public static implicit operator bool(Object obj) => obj != null && !obj.m_Destroyed;

    public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false)
    {
        if (obj is GameObject gameObject)
        {
            // Each OnDestroy runs while all the components stand; the children go after.
            gameObject.m_Components.ForEach(c => c.Call("OnDestroy"));
            gameObject.m_Components.ForEach(c => c.m_Destroyed = true);
            UnityPlayer.s_Objects.Remove(gameObject);
            gameObject.transform.m_Children.ForEach(t => DestroyImmediate(t.gameObject));
        }
        obj.m_Destroyed = true;
    }
}

public class GameObject : Object
{
    internal readonly List<Component> m_Components = new();
    public Transform transform { get; }

    public GameObject(string name)
    {
        this.name = name;
        // Every GameObject here is a UI one.
        transform = new RectTransform { gameObject = this };
        UnityPlayer.s_Objects.Add(this);
    }

    public T AddComponent<T>() where T : Component, new()
    {
        T component = new T { gameObject = this };
        // As Unity's serializer does.
        foreach (FieldInfo field in typeof(T).GetFields().Where(f => f.FieldType == typeof(UnityEvent)))
            field.SetValue(component, new UnityEvent());
        m_Components.Add(component);
        // Awake and OnEnable never run in this stub, whereas Unity calls them inside AddComponent
        // before it returns.
        UnityPlayer.s_Pending.Add(() => component.Call("Start"));
        return component;
    }

    public T GetComponent<T>() => m_Components.OfType<T>().FirstOrDefault();
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public T GetComponent<T>() => gameObject.GetComponent<T>();

    // Private ones too, as Unity calls them.
    internal void Call(string method, params object[] args) => GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, args);
}

public class Transform : Component
{
    internal readonly List<Transform> m_Children = new();
    public Vector3 position, localScale = Vector3.one;

    /// <summary>
    /// The transform stays listed under any earlier parent, unlike Unity, which moves it from the
    /// old parent to the new one.
    /// </summary>
    public void SetParent(Transform parent) => parent.m_Children.Add(this);
    /// <summary>
    /// Only direct children match, and only by exact name, whereas Unity's Find also takes a
    /// slash-separated path.
    /// </summary>
    public Transform Find(string name) => m_Children.Find(t => t.gameObject.name == name);
}

public class RectTransform : Transform { public Vector2 anchorMin, anchorMax, anchoredPosition, sizeDelta; }

public class MonoBehaviour : Component
{
    readonly Dictionary<IEnumerator, double> m_Coroutines = new();

    // A WaitForSeconds resumes the routine once that much time has passed, anything else next frame.
    public void StartCoroutine(IEnumerator routine)
    {
        // A yielded nested routine is not waited for here: the outer one resumes next frame,
        // unlike Unity, which waits until the nested routine finishes.
        if (routine.MoveNext())
            m_Coroutines[routine] = UnityPlayer.s_Time + ((routine.Current as WaitForSeconds)?.seconds ?? 0);
    }

    public void StopCoroutine(IEnumerator routine) => m_Coroutines.Remove(routine);
    public void StopAllCoroutines() => m_Coroutines.Clear();

    internal void Resume()
    {
        foreach (var c in m_Coroutines.Where(c => c.Value <= UnityPlayer.s_Time).ToArray())
        {
            if (m_Coroutines.Remove(c.Key))
                StartCoroutine(c.Key);
        }
    }
}

public record WaitForSeconds(float seconds);
public enum SpriteMeshType { FullRect }
public class Material : Object { }
public class AudioClip : Object { }
public class Texture2D : Object { public int width, height; }

public class Sprite : Object
{
    public Texture2D texture;
    public Rect rect;

    public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType) => new Sprite { texture = texture, rect = rect };
}

/// <summary>
/// Picks the first live Camera of any name or tag, whereas Unity's Camera.main looks for the
/// MainCamera tag.
/// </summary>
public class Camera : Component { public static Camera main => UnityPlayer.s_Objects.Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c); }

// There is no sound device here.
public class AudioSource : Component { public static void PlayClipAtPoint(AudioClip clip, Vector3 position) => Console.WriteLine("Playing sound " + clip.name); }

public class CanvasRenderer { internal float m_Alpha = 1; public float GetAlpha() => m_Alpha; }

// Reads a local file at once: it is done by the next frame.
public class WWW : IDisposable
{
    public bool isDone => true;
    public string error;
    public Texture2D textureNonReadable;

    public WWW(string url)
    {
        try
        {
            // Every URL loses its first seven characters and is read as a local file, whereas
            // Unity's WWW also fetches over HTTP.
            ImageResult image = ImageResult.FromMemory(File.ReadAllBytes(url.Substring("file://".Length)));
            textureNonReadable = new Texture2D { width = image.Width, height = image.Height };
        }
        catch (Exception e)
        {
            error = e.Message;
        }
    }

    public void Dispose() { }
}

public static class UnityPlayer
{
    internal static readonly List<GameObject> s_Objects = new();
    // Start of new components and the plugins' messages, run in the next frame.
    internal static readonly List<Action> s_Pending = new();

    internal static double s_Time;

    public static void UnitySendMessage(string objectName, string methodName, string message) => s_Pending.Add(() => s_Objects.Find(o => o.name == objectName)?.m_Components.ForEach(c => c.Call(methodName, message)));

    public static void Update(float deltaTime)
    {
        s_Time += deltaTime;
        // Coroutines go first, so that none resumes in the frame that started it.
        foreach (MonoBehaviour behaviour in s_Objects.SelectMany(o => o.m_Components.OfType<MonoBehaviour>()).ToArray())
            behaviour.Resume();
        Action[] pending = s_Pending.ToArray();
        s_Pending.Clear();
        Array.ForEach(pending, run => run());
    }
}
