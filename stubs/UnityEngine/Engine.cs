// Stand-in for Unity's player loop and scene handling. Engine is the host's handle on it (not a
// Unity API): the host registers scene builders with SceneManager, starts a scene and plays frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal class Pending
        {
            public MonoBehaviour owner;
            public string method;
            public double due;
        }

        internal class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public double due;
            public int dueFrame;
        }

        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Object> destroyQueue = new List<Object>();
        internal static List<Pending> invokes = new List<Pending>();
        internal static List<Routine> routines = new List<Routine>();
        internal static bool building;
        internal static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static string pendingScene;

        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        public static int frameCount { get; private set; }

        /// <summary>
        /// Frames a second; the physics steps keep to Time.fixedDeltaTime whatever it is.
        /// </summary>
        public static int frameRate = 60;

        /// <summary>
        /// The objects of the scene now loaded, prefabs left out.
        /// </summary>
        public static IEnumerable<GameObject> sceneObjects
        {
            get
            {
                foreach (var go in objects.ToArray())
                {
                    if (!go.destroyed && !go.IsPrefab)
                    {
                        yield return go;
                    }
                }
            }
        }

        /// <summary>
        /// The name of the scene now loaded.
        /// </summary>
        public static string sceneName { get; private set; }

        /// <summary>
        /// Marks an object the host built as a prefab: it and its children never run, and
        /// Instantiate of it gives an active copy.
        /// </summary>
        public static GameObject MakePrefab(GameObject go)
        {
            go.prefab = true;
            return go;
        }

        /// <summary>
        /// Replaces the scene now: every object goes, the builder lays out the new one, then Awake and
        /// OnEnable run once all of its objects exist and their fields are set.
        /// </summary>
        public static void LoadScene(string name)
        {
            if (!scenes.TryGetValue(name, out Action build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded: it is not registered.");
                return;
            }
            foreach (var go in objects)
            {
                go.destroyed = true;
                foreach (var c in go.components)
                {
                    c.destroyed = true;
                }
            }
            objects.Clear();
            destroyQueue.Clear();
            invokes.Clear();
            routines.Clear();
            Physics.ResetContacts();
            pendingScene = null;
            sceneName = name;
            building = true;
            try
            {
                build();
            }
            finally
            {
                building = false;
            }
            foreach (var go in objects.ToArray())
            {
                if (go.transform.parentTransform == null)
                {
                    ActivateTree(go);
                }
            }
        }

        /// <summary>
        /// One frame: pending Starts, the physics steps that are due (FixedUpdate, then the step),
        /// Update, due Invokes and coroutines, LateUpdate, destroys, then a pending scene load.
        /// </summary>
        public static void Frame()
        {
            frameCount++;
            Time.timeD += Time.deltaTime;

            foreach (var mb in Behaviours())
            {
                if (!mb.started)
                {
                    mb.started = true;
                    Call(mb, "Start");
                }
            }

            while (Time.fixedTimeD + Time.fixedDeltaTime <= Time.timeD + 1e-6)
            {
                Time.fixedTimeD += Time.fixedDeltaTime;
                CallStarted("FixedUpdate");
                Physics.Step(Time.fixedDeltaTime);
            }

            CallStarted("Update");

            foreach (var p in invokes.ToArray())
            {
                if (Object.IsNull(p.owner))
                {
                    invokes.Remove(p);
                }
                else if (Time.timeD + 1e-6 >= p.due)
                {
                    invokes.Remove(p);
                    Call(p.owner, p.method);
                }
            }

            foreach (var r in routines.ToArray())
            {
                if (Object.IsNull(r.owner) || !r.owner.gameObject.activeInHierarchy)
                {
                    routines.Remove(r);
                }
                else if (frameCount >= r.dueFrame && Time.timeD + 1e-6 >= r.due && !Advance(r))
                {
                    routines.Remove(r);
                }
            }

            CallStarted("LateUpdate");

            Input.EndFrame();
            FlushDestroys();

            if (pendingScene != null)
            {
                LoadScene(pendingScene);
            }
        }

        /// <summary>
        /// Calls the handler on every started behaviour that still runs.
        /// </summary>
        static void CallStarted(string name)
        {
            foreach (var mb in Behaviours())
            {
                if (mb.started && Runs(mb))
                {
                    Call(mb, name);
                }
            }
        }

        static bool Runs(MonoBehaviour mb)
        {
            return !mb.destroyed && mb.enabled && mb.awoken && mb.gameObject.activeInHierarchy;
        }

        /// <summary>
        /// The scene's objects that are active in the hierarchy, prefabs left out.
        /// </summary>
        internal static IEnumerable<GameObject> ActiveObjects()
        {
            foreach (var go in objects.ToArray())
            {
                if (go.activeInHierarchy && !go.IsPrefab)
                {
                    yield return go;
                }
            }
        }

        static List<MonoBehaviour> Behaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (var go in ActiveObjects())
            {
                foreach (var c in go.components)
                {
                    if (c is MonoBehaviour mb && Runs(mb))
                    {
                        list.Add(mb);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Runs a coroutine to its next yield; false once it has ended.
        /// </summary>
        internal static bool Advance(Routine r)
        {
            bool more;
            try
            {
                more = r.body.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());
                return false;
            }
            if (!more)
            {
                return false;
            }
            r.dueFrame = frameCount + 1;
            r.due = r.body.Current is WaitForSeconds wait ? Time.timeD + wait.seconds : 0;
            return true;
        }

        static void FlushDestroys()
        {
            var queue = destroyQueue.ToArray();
            destroyQueue.Clear();
            foreach (var obj in queue)
            {
                if (obj is GameObject go)
                {
                    DestroyTree(go);
                    if (go.transform.parentTransform != null)
                    {
                        go.transform.parentTransform.children.Remove(go.transform);
                    }
                }
                else if (obj is Component c && !c.destroyed)
                {
                    c.destroyed = true;
                    c.gameObject.components.Remove(c);
                }
            }
        }

        static void DestroyTree(GameObject go)
        {
            foreach (var child in go.transform.children.ToArray())
            {
                DestroyTree(child.gameObject);
            }
            go.destroyed = true;
            foreach (var c in go.components)
            {
                c.destroyed = true;
            }
            objects.Remove(go);
        }

        /// <summary>
        /// Wakes every component of an object that is now active in the hierarchy, and of its
        /// active children.
        /// </summary>
        internal static void ActivateTree(GameObject go)
        {
            if (building || !go.activeInHierarchy || go.IsPrefab)
            {
                return;
            }
            foreach (var c in go.components.ToArray())
            {
                ActivateComponent(c);
            }
            foreach (var child in go.transform.children.ToArray())
            {
                ActivateTree(child.gameObject);
            }
        }

        /// <summary>
        /// Awake the first time, then OnEnable for an enabled behaviour.
        /// </summary>
        internal static void ActivateComponent(Component c)
        {
            if (c.destroyed || !c.gameObject.activeInHierarchy)
            {
                return;
            }
            c.OnEngineEnable();
            if (!(c is MonoBehaviour mb))
            {
                c.awoken = true;
                return;
            }
            if (!mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake");
            }
            if (mb.enabled && mb.gameObject.activeInHierarchy)
            {
                Call(mb, "OnEnable");
            }
        }

        /// <summary>
        /// The handler of that name, whatever its access, found up the class chain.
        /// </summary>
        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo found))
            {
                return found;
            }
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (var m in t.GetMethods(flags))
                {
                    if (m.Name == name && m.GetParameters().Length <= 1)
                    {
                        found = m;
                        break;
                    }
                }
            }
            methods[(type, name)] = found;
            return found;
        }

        /// <summary>
        /// Calls a handler if the behaviour has one; an exception is logged and the frame goes on,
        /// as in Unity.
        /// </summary>
        internal static void Call(MonoBehaviour mb, string name, object arg = null)
        {
            MethodInfo m = FindMethod(mb.GetType(), name);
            if (m == null)
            {
                return;
            }
            try
            {
                m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException.ToString());
            }
        }

        internal static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            bool wasBuilding = building;
            building = true;
            var copy = new GameObject(source.name);
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy.active = source.active;
            foreach (var c in source.components)
            {
                Component clone = c == source.transform && !(c is RectTransform)
                    ? copy.transform
                    : (Component)Activator.CreateInstance(c.GetType());
                if (clone != copy.transform)
                {
                    copy.Attach(clone);
                }
                map[c] = clone;
            }
            map[source] = copy;
            foreach (var child in source.transform.children)
            {
                GameObject childCopy = CloneTree(child.gameObject, map);
                childCopy.transform.parentTransform = copy.transform;
                copy.transform.children.Add(childCopy.transform);
            }
            building = wasBuilding;
            return copy;
        }

        /// <summary>
        /// Copies what Unity serializes: every field of the engine's own components, and the public
        /// or [SerializeField] fields of scripts. References into the copied tree go to the copies.
        /// </summary>
        internal static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            bool engineType = from.GetType().Assembly == typeof(Engine).Assembly;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = from.GetType(); t != typeof(Object); t = t.BaseType)
            {
                bool engineField = t.Assembly == typeof(Engine).Assembly;
                foreach (var f in t.GetFields(flags))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly)
                    {
                        continue;
                    }
                    if (!engineField && !engineType && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)
                    {
                        continue;
                    }
                    f.SetValue(to, Remap(f.GetValue(from), map));
                }
            }
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o)
            {
                return map.TryGetValue(o, out Object mapped) ? mapped : o;
            }
            if (value is Array array && array.Rank == 1)
            {
                var copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++)
                {
                    copy.SetValue(Remap(copy.GetValue(i), map), i);
                }
                return copy;
            }
            return value;
        }
    }

    public static class Time
    {
        internal static double timeD;
        internal static double fixedTimeD;

        /// <summary>
        /// 1 / Engine.frameRate s a frame.
        /// </summary>
        public static float deltaTime => 1f / Engine.frameRate;
        public static float fixedDeltaTime => 1f / 60f;
        public static float time => (float)timeD;
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.WriteLine("[Error] " + message); }
    }

    public static class Application
    {
        /// <summary>
        /// Set by the host: the folder that plays the part of Unity's Assets folder.
        /// </summary>
        public static string dataPath { get; set; } = ".";

        /// <summary>
        /// Set by Quit; the host ends the run when it sees it.
        /// </summary>
        public static bool quitRequested { get; set; }

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            quitRequested = true;
        }
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, int> ints = new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue = 0)
        {
            return ints.TryGetValue(key, out int v) ? v : defaultValue;
        }

        public static void SetInt(string key, int value) { ints[key] = value; }
        public static void DeleteAll() { ints.Clear(); }
    }

    public static class Resources
    {
        /// <summary>
        /// A TextAsset read from Resources/path with the ending .bytes or .txt, or null.
        /// </summary>
        public static Object Load(string path)
        {
            foreach (string ending in new[] { ".bytes", ".txt" })
            {
                string file = System.IO.Path.Combine(Application.dataPath, "Resources", path + ending);
                if (System.IO.File.Exists(file))
                {
                    return new TextAsset(System.IO.File.ReadAllBytes(file)) { name = System.IO.Path.GetFileName(path) };
                }
            }
            return null;
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(byte[] bytes) { this.bytes = bytes; }
        public byte[] bytes { get; }
        public string text => System.Text.Encoding.UTF8.GetString(bytes);
    }

    public class WaitForSeconds
    {
        public readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class Coroutine { }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public readonly Type type;
        public RequireComponent(Type type) { this.type = type; }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// The host's part: the builder that lays out the scene of that name.
        /// </summary>
        public static void Register(string sceneName, Action build) { Engine.scenes[sceneName] = build; }

        /// <summary>
        /// Replaces the scene at the end of the frame.
        /// </summary>
        public static void LoadScene(string sceneName) { Engine.pendingScene = sceneName; }
    }
}
