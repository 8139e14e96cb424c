// Stand-in for the Unity engine's player loop, scene loading, time, input and saved settings
// (UnityEngine). Host is the stand-in's own small driver: one frame step and the keys of the next
// frame; the program that plays the game gives it the scenes and builds them.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        internal class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public int frame;
            public float wakeAt;
        }

        /// <summary>
        /// The scenes in build order, and the program's builder of a named scene.
        /// </summary>
        public static string[] Scenes = new string[0];
        public static System.Action<string> Build;
        public const float FrameTime = 0.02f;
        internal static List<GameObject> objects = new List<GameObject>();
        private static List<Routine> routines = new List<Routine>();
        private static int frame;

        /// <summary>
        /// One frame: Start once for each new MonoBehaviour, Update on the active ones, then the
        /// coroutines that are due.
        /// </summary>
        public static void Step()
        {
            frame++;
            Time.timeSinceLevelLoad = frame * FrameTime;
            List<GameObject> active = objects.FindAll(o => o.activeInHierarchy);
            foreach (GameObject go in active)
                foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
                    if (!mb.started && go.activeInHierarchy)
                    {
                        mb.started = true;
                        Call(mb, "Start", null);
                    }
            foreach (GameObject go in active)
                if (go.activeInHierarchy)
                    go.SendMessage("Update");
            foreach (Routine r in routines.ToArray())
                if (routines.Contains(r) && frame >= r.frame && Time.timeSinceLevelLoad + 0.001f >= r.wakeAt)
                    Resume(r);
            Input.down.Clear();
            Input.up.Clear();
        }
        public static void Press(KeyCode key) { Input.down.Add(key); }
        public static void Release(KeyCode key) { Input.up.Add(key); }

        internal static void Call(MonoBehaviour mb, string methodName, object value)
        {
            MethodInfo m = mb.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (m != null)
                m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : new[] { value }, null);
        }
        /// <summary>
        /// Runs a coroutine to its next yield: null waits a frame, WaitForSeconds waits game time.
        /// </summary>
        internal static void Resume(Routine r)
        {
            routines.Remove(r);
            if (!r.body.MoveNext())
                return;
            WaitForSeconds wait = r.body.Current as WaitForSeconds;
            r.frame = frame + 1;
            r.wakeAt = Time.timeSinceLevelLoad + (wait == null ? 0 : wait.seconds);
            if (r.owner.gameObject.activeInHierarchy)
                routines.Add(r);
        }
        /// <summary>
        /// An inactive or destroyed object's coroutines stop.
        /// </summary>
        internal static void StopInactive()
        {
            routines.RemoveAll(r => !r.owner.gameObject.activeInHierarchy);
        }
        internal static void Load(string name)
        {
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed)
                    Object.Destroy(go);
            routines.Clear();
            frame = 0;
            Time.timeSinceLevelLoad = 0;
            Build(name);
        }
    }

    public static class Time
    {
        public static float timeSinceLevelLoad { get; internal set; }
    }

    public enum KeyCode { Space, F, LeftArrow, RightArrow }

    public static class Input
    {
        internal static HashSet<KeyCode> down = new HashSet<KeyCode>();
        internal static HashSet<KeyCode> up = new HashSet<KeyCode>();
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
    }

    public static class Application
    {
        public static int loadedLevel { get; private set; }
        public static string loadedLevelName { get; private set; }

        /// <summary>
        /// Clears the scene, restarts the level time and has the host build the named scene.
        /// </summary>
        public static void LoadLevel(string name)
        {
            int index = System.Array.IndexOf(Host.Scenes, name);
            if (index < 0)
                throw new System.ArgumentException("scene " + name + " is not in the build");
            loadedLevel = index;
            loadedLevelName = name;
            Host.Load(name);
        }
    }

    /// <summary>
    /// Kept in memory for the run.
    /// </summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> values = new Dictionary<string, object>();
        public static int GetInt(string key, int defaultValue) { return values.ContainsKey(key) ? (int)values[key] : defaultValue; }
        public static void SetInt(string key, int value) { values[key] = value; }
        public static float GetFloat(string key, float defaultValue) { return values.ContainsKey(key) ? (float)values[key] : defaultValue; }
        public static void SetFloat(string key, float value) { values[key] = value; }
        public static void Save() { }
        public static void DeleteAll() { values.Clear(); }
    }
}
