// Stand-in for the Unity engine (UnityEngine): plays Unity's part for Gunpowder and no more.
// A scene is code registered under its name in Application.scenes. Application.LoadLevel builds it and
// calls Start() on its behaviours; coroutines run to their end at once, a WaitForSeconds moving Time.time on.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Coroutine { }

    public class WaitForSeconds
    {
        public float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class MonoBehaviour
    {
        // Runs the routine through, so a nested coroutine has finished by the time it is yielded.
        public Coroutine StartCoroutine_Auto(IEnumerator routine)
        {
            while (routine.MoveNext())
                if (routine.Current is WaitForSeconds wait) Time.time += wait.seconds;
            return new Coroutine();
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static float Distance(Vector3 a, Vector3 b) =>
            MathF.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) + (a.z - b.z) * (a.z - b.z));

        public override string ToString() => $"({x:F1}, {y:F1}, {z:F1})";
    }

    public class Transform
    {
        public Vector3 position;
    }

    public class Renderer
    {
        public bool enabled = true;
    }

    public class GameObject
    {
        internal static List<GameObject> scene = new List<GameObject>();
        internal MonoBehaviour[] behaviours;
        public string name;
        public Transform transform = new Transform();
        public Renderer renderer = new Renderer();

        // Puts the object, with its behaviours, in the scene being built.
        public GameObject(string name, params MonoBehaviour[] behaviours)
        {
            this.name = name;
            this.behaviours = behaviours;
            scene.Add(this);
        }

        public static GameObject Find(string name) => scene.Find(found => found.name == name);
    }

    public static class Application
    {
        public static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static string next;
        static bool loading;

        // Called from a Start(), the load waits until that Start() has returned.
        public static void LoadLevel(string name)
        {
            next = name;
            if (loading) return;
            loading = true;
            try
            {
                while (next != null)
                {
                    Action build = scenes[next];
                    next = null;
                    GameObject.scene.Clear();
                    build();
                    foreach (GameObject loaded in GameObject.scene.ToArray())
                        foreach (MonoBehaviour behaviour in loaded.behaviours)
                            if (behaviour.GetType().GetMethod("Start")?.Invoke(behaviour, null) is IEnumerator routine)
                                behaviour.StartCoroutine_Auto(routine);
                }
            }
            finally { loading = false; }
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogError(object message) => Console.Error.WriteLine(message);
    }

    public static class Time
    {
        public static float time;
    }

    // Nothing is pressed unless a test's own call puts it here.
    public static class Input
    {
        public static Dictionary<string, float> axes = new Dictionary<string, float>();
        public static HashSet<string> buttons = new HashSet<string>(), keys = new HashSet<string>();

        public static float GetAxis(string name) => axes.TryGetValue(name, out float value) ? value : 0;

        public static bool GetButton(string name) => buttons.Contains(name);

        public static bool GetKey(string name) => keys.Contains(name);
    }
}
