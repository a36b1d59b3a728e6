// Stand-in for the Unity engine (namespace UnityEngine): only the members the game's scripts call, plus
// Host, which the example and the tests use to run frames. The screen is standard output.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        public static List<GameObject> scene = new List<GameObject>();
        public static Action<int> build;
        static List<Coroutine> coroutines = new List<Coroutine>();
        static int frame;

        public static void Say(string line) { Console.WriteLine(line); }

        // Start, then Update, for the scripts of active objects; then the coroutines; then the clock moves.
        public static void Frame()
        {
            // Only Start and Update are called here, with no Awake or OnEnable as in Unity. The
            // clock moves a fixed 0.02 s per frame times timeScale, where Unity follows real time.
            frame++;
            foreach (var b in Behaviours())
                if (!b.started && b.gameObject.activeInHierarchy) { b.started = true; Call(b, "Start", null); }
            foreach (var b in Behaviours())
                if (b.gameObject.activeInHierarchy) Call(b, "Update", null);
            foreach (var c in coroutines.ToList())
                if (coroutines.Contains(c) && frame > c.frame && Time.timeSinceLevelLoad >= c.until && !Step(c)) coroutines.Remove(c);
            Input.pointer = null;
            Input.escape = false;
            Time.timeSinceLevelLoad += 0.02f * Time.timeScale;
        }

        // The app leaves and comes back.
        public static void Pause()
        {
            foreach (var b in Behaviours()) { Call(b, "OnApplicationPause", true); Call(b, "OnApplicationPause", false); }
        }

        internal static void Load(int level)
        {
            foreach (var g in scene) g.active = false;
            scene.Clear();
            coroutines.Clear();
            Time.timeSinceLevelLoad = 0;
            Application.loadedLevel = level;
            Say("level " + level + " loaded");
            build(level);
        }

        static List<MonoBehaviour> Behaviours()
        {
            return scene.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
        }

        internal static bool Call(MonoBehaviour b, string name, object arg)
        {
            var m = b.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (m == null) return false;
            try { m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e) { Say(e.InnerException.GetType().Name + ": " + e.InnerException.Message); }
            return true;
        }

        internal static Coroutine Start(IEnumerator routine)
        {
            var c = new Coroutine { routine = routine };
            if (Step(c)) coroutines.Add(c);
            return c;
        }

        // Runs the coroutine to its next yield; false when it has ended.
        static bool Step(Coroutine c)
        {
            try { if (!c.routine.MoveNext()) return false; }
            catch (Exception e) { Say(e.GetType().Name + ": " + e.Message); return false; }
            c.frame = frame;
            var wait = c.routine.Current as WaitForSeconds;
            c.until = wait == null ? 0 : Time.timeSinceLevelLoad + wait.seconds;
            return true;
        }
    }

    public class Coroutine
    {
        internal IEnumerator routine;
        internal int frame;
        internal float until;
    }

    public class Object
    {
        public string name;

        /// <summary>
        /// Only null converts to false here; in Unity a destroyed object also converts to false.
        /// </summary>
        public static implicit operator bool(Object o) { return o != null; }

        public static GameObject Instantiate(GameObject original)
        {
            // The copy is a bare object with only a Transform and no parent, unlike Unity, which
            // copies the original's components and children.
            return new GameObject(original.name + "(Clone)", null, original.activeSelf);
        }

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var g = Instantiate(original);
            g.transform.position = position;
            return g;
        }

        // The object leaves the scene at once (Unity lets it go at the frame's end).
        public static void Destroy(Object obj)
        {
            // Only a GameObject may be passed; Unity also accepts a component and removes just
            // that component.
            var g = (GameObject)obj;
            g.active = false;
            Host.scene.Remove(g);
            Host.Say(g.name + " destroyed");
        }
    }

    public class GameObject : Object
    {
        internal bool active;
        internal List<Component> components = new List<Component>();
        public Transform transform;

        // A prefab belongs to no scene: it is never found, hit or updated.
        public GameObject(string name, GameObject parent = null, bool active = true, bool prefab = false)
        {
            this.name = name;
            this.active = active;
            transform = AddComponent<Transform>();
            transform.parentObject = parent == null ? null : parent.transform;
            if (!prefab) Host.scene.Add(this);
        }

        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy
        {
            get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (active != value) Host.Say(name + (value ? " shown" : " hidden"));
            active = value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            return c;
        }

        public T GetComponent<T>() where T : Component
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public static GameObject Find(string name)
        {
            return Host.scene.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        public void SendMessage(string methodName, object value = null)
        {
            bool received = false;
            if (activeInHierarchy)
                foreach (var b in components.OfType<MonoBehaviour>().ToList()) received |= Host.Call(b, methodName, value);
            if (!received) Host.Say("SendMessage " + methodName + " has no receiver!");
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public string tag;
        public Transform transform { get { return gameObject.transform; } }
        public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
    }

    public class Transform : Component
    {
        internal Transform parentObject;
        public Vector3 position;
        public Vector3 localPosition;

        public Transform parent
        {
            get { return parentObject; }
            set { parentObject = value; Host.Say(gameObject.name + " -> " + value.gameObject.name); }
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine) { return Host.Start(routine); }

        public static void print(object message) { Debug.Log(message); }
    }

    public class TextMesh : Component
    {
        string value;
        public string text
        {
            get { return value; }
            set { this.value = value; Host.Say(gameObject.name + ": " + value); }
        }
    }

    public class Animation : Component
    {
        public void Play(string animation) { Host.Say(gameObject.name + " plays " + animation); }
    }

    public class SerializeField : Attribute { }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    }

    public struct Quaternion
    {
        /// <summary>
        /// Left at its default of all zeros, while Unity's identity has w equal to 1.
        /// </summary>
        public static Quaternion identity;
    }

    public struct Ray { }

    public struct RaycastHit
    {
        public Transform transform;
    }

    public class Camera
    {
        public static Camera main = new Camera();
        /// <summary>
        /// The screen point is ignored and an empty ray is returned; Unity casts the ray from the
        /// camera through that point.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 position) { return new Ray(); }
    }

    // The pointer answers with the object it was pressed on, if that object is active.
    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hit)
        {
            var g = Input.pointer;
            hit = new RaycastHit { transform = g == null ? null : g.transform };
            return g != null && g.activeInHierarchy;
        }
    }

    public enum KeyCode { Escape }

    // One frame's input: the object the pointer is pressed on, or the Escape key.
    public static class Input
    {
        public static GameObject pointer;
        public static bool escape;
        public static Vector3 mousePosition;
        /// <summary>
        /// The button number is ignored, while Unity tells the left, right and middle buttons
        /// apart.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return pointer != null; }
        public static bool GetKeyDown(KeyCode key) { return escape; }
    }

    public static class Time
    {
        public static float timeScale = 1;
        public static float timeSinceLevelLoad;
    }

    public static class Application
    {
        public static int loadedLevel;
        public static void LoadLevel(int level) { Host.Load(level); }
    }

    public static class AudioListener
    {
        public static float volume;
    }

    public static class Debug
    {
        public static void Log(object message) { Host.Say(message.ToString()); }
    }

    public static class Random
    {
        static System.Random random = new System.Random();
        public static int Range(int min, int max) { return random.Next(min, max); }
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Values live only in memory for this process, while Unity keeps them on disk between
        /// runs.
        /// </summary>
        static Dictionary<string, object> prefs = new Dictionary<string, object>();
        public static bool HasKey(string key) { return prefs.ContainsKey(key); }
        public static int GetInt(string key, int defaultValue = 0) { return prefs.TryGetValue(key, out var v) && v is int i ? i : defaultValue; }
        public static void SetInt(string key, int value) { prefs[key] = value; }
        public static string GetString(string key) { return prefs.TryGetValue(key, out var v) && v is string s ? s : ""; }
        public static void SetString(string key, string value) { prefs[key] = value; }
        public static void DeleteAll() { prefs.Clear(); }
    }

    // A real HTTP GET, done when the object is made.
    public class WWW
    {
        static System.Net.Http.HttpClient client = new System.Net.Http.HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        public string url, text, error;

        public WWW(string url)
        {
            this.url = url;
            try
            {
                var answer = client.GetAsync(url).Result;
                text = answer.Content.ReadAsStringAsync().Result;
                if (!answer.IsSuccessStatusCode) error = (int)answer.StatusCode + " " + answer.ReasonPhrase;
            }
            catch (Exception e) { error = e.GetBaseException().Message; }
        }

        public static string EscapeURL(string s) { return System.Net.WebUtility.UrlEncode(s); }
    }
}
