// Stand-in of the Unity engine: only the members that the scripts in src/ call, and the frame loop
// (Engine) that a host drives in the engine's place. It is not an engine: no rendering, 2D boxes only.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public override string ToString() => $"({x:0.00}, {y:0.00}, {z:0.00})";
    }

    public struct Quaternion
    {
        public static Quaternion identity => new Quaternion();
    }

    public struct Color
    {
        public float r, g, b, a;
    }

    public struct Resolution
    {
        public int width, height;
    }

    public static class Screen
    {
        public static Resolution currentResolution = new Resolution { width = 1920, height = 1080 };
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public static class Input
    {
        internal static bool down;
        public static Vector3 mousePosition { get; internal set; }
        public static bool GetMouseButtonDown(int button) => down && button == 0;
    }

    public static class Random
    {
        static System.Random random = new System.Random();
        public static int Range(int min, int max) => random.Next(min, max);
        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Values live only in this dictionary for the life of the process, unlike Unity's
        /// PlayerPrefs, which keeps them on disk.
        /// </summary>
        static Dictionary<string, int> values = new Dictionary<string, int>();
        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetInt(string key, int value) => values[key] = value;
    }

    public class Object
    {
        public virtual string name { get; set; }

        /// <summary>
        /// Destroy removes a GameObject and its children at once and ignores a component, unlike
        /// Unity, which destroys either kind and defers it to the end of the frame.
        /// </summary>
        public static void Destroy(Object obj) => (obj as GameObject)?.Kill();

        // A copy of the object with its components (their field values copied) and its children, put in the scene.
        public static GameObject Instantiate(GameObject original)
        {
            var copy = new GameObject(original.name) { tag = original.tag };
            copy.SetActive(original.activeSelf);
            copy.components.Clear();
            foreach (var c in original.components)
            {
                var clone = (Component)c.MemberwiseClone();
                clone.gameObject = copy;
                if (clone is Transform t) { t.parent = null; t.children = new List<Transform>(); }
                if (clone is MonoBehaviour b) b.started = false;
                copy.components.Add(clone);
            }
            foreach (Transform child in original.transform)
                Instantiate(child.gameObject).transform.SetParent(copy.transform, false);
            copy.SendMessage("Awake");
            return copy;
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public bool activeSelf { get; private set; } = true;
        internal bool destroyed;
        internal List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            components.Add(new Transform { gameObject = this });
            Engine.scene.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public bool activeInHierarchy => !destroyed && activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        /// <summary>
        /// Only the flag changes: no OnEnable or OnDisable is sent, unlike Unity.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;
        // As in the engine, a destroyed object can no longer be used.
        public T GetComponent<T>() => destroyed ? throw new InvalidOperationException(name + " has been destroyed") : components.OfType<T>().FirstOrDefault();

        // Awake runs as the component is added.
        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            // Awake is called even when the object is inactive, unlike Unity, which delays it
            // until activation.
            Engine.Call(c, "Awake", null);
            return c;
        }

        public static GameObject Find(string name) => Engine.scene.Find(g => g.name == name && g.activeInHierarchy);

        // Calls the method of that name, public or not, on each script of the object.
        public void SendMessage(string methodName, object value = null)
        {
            // A method that no component has is skipped silently, while Unity's SendMessage logs
            // an error by default when nothing receives it.
            if (!destroyed)
                foreach (var c in components.ToList())
                    Engine.Call(c, methodName, value);
        }

        internal void Kill()
        {
            destroyed = true;
            Engine.scene.Remove(this);
            transform.parent?.children.Remove(transform);
            foreach (var child in transform.children.ToList())
                child.gameObject.Kill();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    // A child's position is its parent's position plus its localPosition: no scale, no rotation.
    public class Transform : Component, IEnumerable
    {
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Quaternion localRotation;
        public Transform parent { get; internal set; }
        internal List<Transform> children = new List<Transform>();

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            var world = position;
            parent?.children.Remove(this);
            parent = p;
            p?.children.Add(this);
            if (worldPositionStays)
                position = world;
        }

        // A path such as "back/group", found whether active or not; null when missing.
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (var part in path.Split('/'))
                t = t?.children.Find(c => c.name == part);
            return t;
        }

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        public void Invoke(string methodName, float time) => Engine.invokes.Add((this, methodName, Time.time + time));
        public void StartCoroutine(IEnumerator routine) => Engine.Step(this, routine);
        public void StopCoroutine(IEnumerator routine) => Engine.routines.RemoveAll(r => r.routine == routine);
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class TextAsset : Object
    {
        public string text;
    }

    public class Animator : Component
    {
        // Kept for the host, which plays the animator controller's part.
        public List<string> triggers = new List<string>();
        public void SetTrigger(string name) => triggers.Add(name);
    }

    public class AudioSource : Component
    {
        public float volume = 1;
    }

    public class SpriteRenderer : Component
    {
        public Color color = new Color { r = 1, g = 1, b = 1, a = 1 };
    }

    // An orthographic camera looking along +z.
    public class Camera : Component
    {
        public float orthographicSize = 5;

        public static Camera main => Engine.scene.Find(g => g.tag == "MainCamera" && g.activeInHierarchy)?.GetComponent<Camera>();

        public Ray ScreenPointToRay(Vector3 point)
        {
            var screen = Screen.currentResolution;
            var c = transform.position;
            float half = orthographicSize, halfWidth = half * screen.width / screen.height;
            return new Ray { origin = new Vector3(c.x + (2 * point.x / screen.width - 1) * halfWidth, c.y + (2 * point.y / screen.height - 1) * half, c.z) };
        }
    }

    public class Collider : Component
    {
        public Vector3 size = Vector3.one;
        public bool isTrigger;

        // Whether this box overlaps a box of that size at that point (a point when the size is 0).
        internal bool Overlaps(Vector3 point, Vector3 boxSize)
        {
            var p = transform.position;
            return Math.Abs(point.x - p.x) * 2 < size.x + boxSize.x && Math.Abs(point.y - p.y) * 2 < size.y + boxSize.y;
        }
    }

    // A ray along +z.
    public struct Ray
    {
        public Vector3 origin;
    }

    public struct RaycastHit
    {
        public Collider collider;
    }

    public static class Physics
    {
        // The nearest active collider under the ray.
        public static bool Raycast(Ray ray, out RaycastHit hit)
        {
            hit = new RaycastHit
            {
                collider = Engine.Colliders().Where(c => c.Overlaps(ray.origin, new Vector3()) && c.transform.position.z >= ray.origin.z)
                    .OrderBy(c => c.transform.position.z).FirstOrDefault()
            };
            return hit.collider != null;
        }
    }

    public static class Resources
    {
        static Dictionary<string, Object> prefabs = new Dictionary<string, Object>();

        // A TextAsset read from Resources/<path>.<any extension> beside the build's output.
        public static Object Load(string path)
        {
            // A missing folder makes GetFiles throw DirectoryNotFoundException, unlike Unity's
            // Resources.Load, which returns null for a path it cannot find.
            var folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            var file = Directory.GetFiles(folder, Path.GetFileName(path) + ".*").FirstOrDefault();
            return file == null ? null : new TextAsset { text = File.ReadAllText(file) };
        }

        public static T Load<T>(string path) where T : Object => prefabs.GetValueOrDefault(path) as T;

        // The host registers a prefab; it leaves the scene and gets no calls.
        public static void Add(string path, GameObject prefab)
        {
            prefabs[path] = prefab;
            void Leave(Transform t) { Engine.scene.Remove(t.gameObject); foreach (Transform c in t) Leave(c); }
            Leave(prefab.transform);
        }
    }

    // The engine's part, for the host: one call advances one frame.
    public static class Engine
    {
        internal static List<GameObject> scene = new List<GameObject>();
        internal static List<(MonoBehaviour owner, string method, float time)> invokes = new List<(MonoBehaviour, string, float)>();
        internal static List<(MonoBehaviour owner, IEnumerator routine, float time)> routines = new List<(MonoBehaviour, IEnumerator, float)>();
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        static bool click;

        // A click counts as GetMouseButtonDown(0) at that screen point for the next frame only.
        public static void Click(Vector3 screenPoint)
        {
            click = true;
            Input.mousePosition = screenPoint;
        }

        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Time.frameCount++;
            Input.down = click;
            click = false;
            var behaviours = scene.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
            foreach (var b in behaviours)
                if (!b.started && b.gameObject.activeInHierarchy) { b.started = true; Call(b, "Start", null); }
            foreach (var b in behaviours)
                if (b.gameObject.activeInHierarchy) Call(b, "Update", null);
            foreach (var i in invokes.ToList())
                if (i.time <= Time.time && invokes.Remove(i) && i.owner.gameObject.activeInHierarchy) Call(i.owner, i.method, null);
            foreach (var r in routines.ToList())
                if (r.time <= Time.time && routines.Remove(r) && r.owner.gameObject.activeInHierarchy) Step(r.owner, r.routine);
            // Trigger physics: OnTriggerEnter goes to both objects when two colliders, one a trigger, begin to overlap.
            var colliders = Colliders().ToList();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    if (!(a.isTrigger || b.isTrigger) || !a.Overlaps(b.transform.position, b.size)) continue;
                    now.Add((a, b));
                    if (!touching.Contains((a, b)))
                    {
                        a.gameObject.SendMessage("OnTriggerEnter", b);
                        b.gameObject.SendMessage("OnTriggerEnter", a);
                    }
                }
            touching = now;
        }

        internal static IEnumerable<Collider> Colliders() => scene.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Collider>());

        // Runs a coroutine to its next yield; a WaitForSeconds holds it that long.
        internal static void Step(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine.MoveNext())
                routines.Add((owner, routine, Time.time + ((routine.Current as WaitForSeconds)?.seconds ?? 0)));
        }

        internal static void Call(object target, string method, object value)
        {
            var m = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            m?.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { value });
        }

        // Loading a scene ends the current one.
        internal static void Clear()
        {
            foreach (var g in scene.ToList())
                g.Kill();
            invokes.Clear();
            routines.Clear();
            touching.Clear();
        }
    }
}

namespace UnityEngine.UI
{
    public class CanvasScaler : Component
    {
        public float matchWidthOrHeight;
    }

    public class Text : Component
    {
        public string text;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        static Scene active;
        public static Scene GetActiveScene() => active;

        // The current scene's objects are destroyed and sceneName becomes the active scene.
        public static void LoadScene(string sceneName)
        {
            // The old scene is cleared at once, unlike Unity, where LoadScene takes effect in the
            // next frame.
            Engine.Clear();
            active = new Scene { name = sceneName };
        }
    }
}
