// A stand-in for the Unity engine: objects and components, the scene, frames and coroutines,
// input, time, scenes by name, PlayerPrefs, Application and JsonUtility.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>
        /// Copies keep the original's name, while Unity appends "(Clone)"; children of the original
        /// are not copied here, unlike Unity, which clones the whole hierarchy.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent = null)
        {
            var copy = new GameObject(original.name) { tag = original.tag };
            copy.transform.parent = parent;
            copy.transform.position = position;
            copy.transform.localRotation = rotation;
            var copies = new Dictionary<Component, Component> { [original.transform] = copy.transform };
            foreach (Component c in original.components)
            {
                if (c is Transform) continue;
                Component k = c.clone();
                k.gameObject = copy;
                copy.components.Add(k);
                copies[c] = k;
            }
            foreach (Component k in copy.components)
                foreach (FieldInfo f in k.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
                    if (f.GetValue(k) is Component v && copies.TryGetValue(v, out Component to)) f.SetValue(k, to);
            return copy;
        }

        public static void Destroy(GameObject obj)
        {
            // Removes the object from the scene at once and leaves its children in it, while Unity
            // destroys the object with its children after the current frame's updates.
            Engine.objects.Remove(obj);
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public readonly Transform transform;
        internal readonly List<Component> components = new List<Component>();
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        // stand-in only: an object outside the scene, as a prefab asset is
        public static GameObject Prefab(string name)
        {
            var prefab = new GameObject(name);
            Engine.objects.Remove(prefab);
            return prefab;
        }

        public void SetActive(bool value) { activeSelf = value; }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T t) return t;
            return default;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            return c;
        }

        public static GameObject Find(string name) => Engine.objects.Find(o => o.name == name && o.activeInHierarchy);
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        internal virtual Component clone() => (Component)MemberwiseClone();
    }

    public class Transform : Component
    {
        /// <summary>
        /// A plain field here: setting a parent keeps localPosition, so the world position moves,
        /// while Unity's parent setter keeps the world position.
        /// </summary>
        public Transform parent;
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;

        public Quaternion rotation => parent == null ? localRotation : parent.rotation * localRotation;
        public Vector3 localEulerAngles { set { localRotation = Quaternion.Euler(value); } }

        public Vector3 position
        {
            get { return parent == null ? localPosition : parent.position + parent.rotation * localPosition; }
            set
            {
                if (parent == null) { localPosition = value; return; }
                Quaternion r = parent.rotation;
                localPosition = new Quaternion(-r.x, -r.y, -r.z, r.w) * (value - parent.position);
            }
        }

        public Vector3 TransformDirection(Vector3 direction) => rotation * direction;
    }

    public class RectTransform : Component
    {
        public Vector2 anchoredPosition;
        public Rect rect;
    }

    public class MonoBehaviour : Component
    {
        internal bool started;
        const BindingFlags ANY = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

        internal object call(string method) => GetType().GetMethod(method, ANY, Type.EmptyTypes)?.Invoke(this, null);

        public Coroutine StartCoroutine(string methodName)
        {
            var co = new Coroutine { routine = (IEnumerator)call(methodName) };
            Engine.coroutines.Add(co);
            co.step();
            return co;
        }

        public static void print(object message) { Console.WriteLine(message); }
    }

    public class Coroutine
    {
        internal IEnumerator routine;
        internal float resume;

        internal void step()
        {
            if (!routine.MoveNext()) Engine.coroutines.Remove(this);
            else resume = Time.time + (routine.Current is WaitForSeconds w ? w.seconds : 0f);
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    // stand-in only: the player loop that the host and the tests drive
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();

        // the scene must not change while this is enumerated
        public static IEnumerable<T> FindAll<T>()
        {
            foreach (GameObject o in objects)
                if (o.activeInHierarchy)
                    foreach (Component c in o.components)
                        if (c is T t) yield return t;
        }

        public static void Step()
        {
            Time.time += Time.deltaTime;
            var behaviours = new List<MonoBehaviour>(FindAll<MonoBehaviour>());
            foreach (MonoBehaviour m in behaviours)
                if (!m.started) { m.started = true; m.call("Start"); }
            foreach (MonoBehaviour m in behaviours) m.call("Update");
            foreach (Coroutine co in coroutines.ToArray())
                if (Time.time >= co.resume) co.step();
            if (SceneManager.pending != null)
            {
                objects.Clear();
                coroutines.Clear();
                string scene = SceneManager.pending;
                SceneManager.pending = null;
                SceneManager.scenes[scene]();
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // stand-in only: the host registers a builder for each scene name
        public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static string pending;
        public static void LoadScene(string sceneName) { pending = sceneName; }
    }
}

namespace UnityEngine
{
    public static class Time
    {
        public static float time;
        public static float deltaTime = 1f / 60f;
    }

    public static class Screen
    {
        public static int width = 800;
        public static int height = 600;
        public static int sleepTimeout;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public enum KeyCode { Space, LeftShift, RightShift, LeftControl, W, A, S, D }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    public static class Input
    {
        public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        public static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        public static readonly bool[] mouseButtons = new bool[3];
        public static Vector3 mousePosition;
        public static Touch[] touches = new Touch[0];

        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float v) ? v : 0f;
        public static bool GetKey(KeyCode key) => keys.Contains(key);
        public static bool GetMouseButton(int button) => mouseButtons[button];
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Values live only in memory for this process, while Unity's PlayerPrefs keeps them
        /// between runs.
        /// </summary>
        static readonly Dictionary<string, string> values = new Dictionary<string, string>();
        public static void SetString(string key, string value) { values[key] = value; }
        public static string GetString(string key) => values.TryGetValue(key, out string v) ? v : "";
    }

    public static class Application
    {
        public static string persistentDataPath { get; set; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "BlockWorld");
        public static event Action quitting;
        /// <summary>
        /// Only raises quitting and keeps running, while Unity quits the player.
        /// </summary>
        public static void Quit() { quitting?.Invoke(); }
    }

    public static class JsonUtility
    {
        // public fields only, as Unity's
        static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            IncludeFields = true,
            TypeInfoResolver = new DefaultJsonTypeInfoResolver
            {
                Modifiers = { info => { foreach (var p in info.Properties.ToArray()) if (!(p.AttributeProvider is FieldInfo)) info.Properties.Remove(p); } }
            }
        };
        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        event UnityAction listeners;
        public void AddListener(UnityAction call) { listeners += call; }
        public void Invoke() { listeners?.Invoke(); }
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = "";
    }

    public class Button : Component
    {
        public Events.UnityEvent onClick = new Events.UnityEvent();
        internal override Component clone()
        {
            var copy = (Button)base.clone();
            copy.onClick = new Events.UnityEvent();
            return copy;
        }
    }
}
