// The engine's own part in this stand-in for the Unity engine, not an engine API: it runs frames
// (starts, updates, invokes, destroys and scene loads), keys, input axes and trigger contacts.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        internal class Invocation
        {
            public MonoBehaviour target;
            public string method;
            public float due, rate;
        }

        public static readonly List<GameObject> Objects = new List<GameObject>();
        // Each scene's builder, by the name that Application.LoadLevel opens.
        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        public static bool QuitRequested;
        internal static string pendingLevel;
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<KeyValuePair<float, Object>> destroys = new List<KeyValuePair<float, Object>>();
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> keysPressed = new HashSet<KeyCode>();
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static void Frame(float seconds)
        {
            Time.deltaTime = seconds * Time.timeScale;
            Time.time += Time.deltaTime;
            keysDown.Clear();
            keysDown.UnionWith(keysPressed);
            keysPressed.Clear();

            // Frames call only Start, Update, invoked methods and, through Enter, OnTriggerEnter.
            // Awake, OnEnable, LateUpdate and OnDestroy never run here, whereas Unity calls them.
            List<MonoBehaviour> behaviours = Objects.SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
            foreach (MonoBehaviour b in behaviours.Where(b => !b.started && Runs(b)).ToList())
            {
                b.started = true;
                Call(b, "Start");
            }
            foreach (MonoBehaviour b in behaviours.Where(b => b.started && Runs(b)).ToList()) Call(b, "Update");

            foreach (Invocation i in invokes.Where(i => i.due <= Time.time).ToList())
            {
                if (i.rate < 0f || !i.target) invokes.Remove(i);
                else i.due += i.rate;
                if (i.target) Call(i.target, i.method);
            }
            foreach (KeyValuePair<float, Object> d in destroys.Where(d => d.Key <= Time.time).ToList())
            {
                destroys.Remove(d);
                DestroyNow(d.Value);
            }

            if (pendingLevel != null)
            {
                string level = pendingLevel;
                pendingLevel = null;
                // Every object is destroyed on a load, whereas Unity keeps objects marked with
                // DontDestroyOnLoad.
                foreach (GameObject o in Objects.ToList()) DestroyNow(o);
                invokes.Clear();
                destroys.Clear();
                Application.loadedLevelName = level;
                Action build;
                // A name with no builder still becomes loadedLevelName and leaves an empty scene,
                // whereas Unity logs an error and loads nothing.
                if (Scenes.TryGetValue(level, out build)) build();
            }
        }

        // Frames of 0.02 s for that long.
        public static void Run(float seconds)
        {
            for (int frame = (int)Math.Round(seconds / 0.02f); frame > 0; frame--) Frame(0.02f);
        }

        // GetKeyDown answers true in the next frame only.
        public static void Press(KeyCode key)
        {
            keysPressed.Add(key);
        }

        public static void SetAxis(string axisName, float value)
        {
            axes[axisName] = value;
        }

        // Calls OnTriggerEnter with other's Collider on the trigger's behaviours.
        public static void Enter(GameObject trigger, GameObject other)
        {
            Collider collider = other.GetComponent<Collider>();
            foreach (MonoBehaviour b in trigger.components.OfType<MonoBehaviour>().ToList()) Call(b, "OnTriggerEnter", collider);
        }

        public static void Reset()
        {
            foreach (GameObject o in Objects.ToList()) DestroyNow(o);
            Scenes.Clear();
            invokes.Clear();
            destroys.Clear();
            PlayerPrefs.DeleteAll();
            axes.Clear();
            keysPressed.Clear();
            keysDown.Clear();
            Time.time = 0f;
            Time.deltaTime = 0f;
            Time.timeScale = 1f;
            pendingLevel = null;
            Application.loadedLevelName = "";
            QuitRequested = false;
        }

        static bool Runs(MonoBehaviour b)
        {
            return b && b.enabled && b.gameObject.activeInHierarchy;
        }

        static void Call(MonoBehaviour b, string method, params object[] args)
        {
            MethodInfo m = b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (m != null) m.Invoke(b, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : args, null);
        }

        // A game object goes with its children and components.
        static void DestroyNow(Object obj)
        {
            if (!obj) return;
            obj.destroyed = true;
            GameObject go = obj as GameObject;
            if (go != null)
            {
                foreach (Transform child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                foreach (Component c in go.components) c.destroyed = true;
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                Objects.Remove(go);
            }
            else ((Component)obj).gameObject.components.Remove((Component)obj);
        }
    }
}
