// A plain stand-in of the Unity engine for the scripts in src/ (see README): time, input, coroutines,
// scene loads and the frame loop that the host runs. Not the engine: no rendering, no physics beyond boxes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Time
    {
        internal static int frame;

        /// <summary>
        /// Game time advances a fixed 0.02 s per frame in this stub, so 50 frames are one second;
        /// in Unity, time and deltaTime follow the real clock.
        /// </summary>
        public static float time => (float)(frame * 0.02);
        public static float deltaTime => 0.02f;
    }

    public static class Input
    {
        static HashSet<KeyCode> now = new HashSet<KeyCode>(), before = new HashSet<KeyCode>();
        static bool fire1;

        /// <summary>Set by the host: the pointer, in screen pixels.</summary>
        public static Vector3 mousePosition;

        /// <summary>Host: the keys and the left button held from the next frame on.</summary>
        public static void Hold(bool fire, params KeyCode[] keys)
        {
            now = new HashSet<KeyCode>(keys);
            fire1 = fire;
        }

        internal static void EndFrame() => before = new HashSet<KeyCode>(now);

        public static bool GetKey(KeyCode key) => now.Contains(key);
        public static bool GetKeyDown(KeyCode key) => now.Contains(key) && !before.Contains(key);
        public static bool GetKeyUp(KeyCode key) => before.Contains(key) && !now.Contains(key);
        public static bool GetButton(string button) => button == "Fire1" && fire1;

        /// <summary>
        /// Axes here jump straight to -1, 0 or 1 from D/A or W/S, unlike Unity's keyboard axes,
        /// which ramp toward the held direction.
        /// </summary>
        public static float GetAxis(string axis) =>
            axis == "Horizontal" ? Axis(KeyCode.D, KeyCode.A) : Axis(KeyCode.W, KeyCode.S);

        static float Axis(KeyCode plus, KeyCode minus) => (GetKey(plus) ? 1 : 0) - (GetKey(minus) ? 1 : 0);
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal bool done;
        internal int frame;
        readonly IEnumerator routine;
        object wait;
        float until;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        internal bool Ready => wait is WaitForSeconds ? Time.time >= until - 0.001f : !(wait is Coroutine inner) || inner.done;

        internal void Step()
        {
            frame = Time.frame;
            try
            {
                if (!routine.MoveNext()) done = true;
                wait = routine.Current;
                if (wait is WaitForSeconds seconds) until = Time.time + seconds.seconds;
            }
            catch (Exception e)
            {
                Engine.Report(e);
                done = true;
            }
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Engine.Print(message.ToString());
    }

    /// <summary>Host: the scene's objects, and one call a frame.</summary>
    public static class Engine
    {
        internal static List<GameObject> scene = new List<GameObject>();
        internal static List<Coroutine> routines = new List<Coroutine>();
        internal static bool inFrame;
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        public static IReadOnlyList<GameObject> Scene => scene;

        public static void Frame()
        {
            inFrame = true;
            // Only Start, FixedUpdate, Update and the trigger methods are called here; Unity also
            // calls Awake, OnEnable, LateUpdate and others.
            Call("Start");
            Call("FixedUpdate");
            // Bodies move by their velocity alone, with no gravity and no collisions, whereas a
            // Unity Rigidbody falls under gravity by default.
            foreach (Rigidbody body in scene.Select(g => g.GetComponent<Rigidbody>()).Where(b => b is not null))
                body.position += body.velocity * Time.deltaTime;
            // Any two overlapping colliders raise OnTriggerEnter and OnTriggerExit on both
            // objects, without the isTrigger flag or Rigidbody Unity needs.
            Triggers();
            Call("Update");
            foreach (Coroutine routine in routines.ToList())
                if (!routine.done && routine.frame != Time.frame && !routine.owner.gameObject.dying && routine.Ready)
                    routine.Step();
            foreach (GameObject g in scene) g.destroyed = g.dying;
            scene.RemoveAll(g => g.destroyed);
            routines.RemoveAll(r => r.done || r.owner.gameObject.destroyed);
            inFrame = false;
            if (SceneManagement.SceneManager.next != null) Load();
            Time.frame++;
            Input.EndFrame();
        }

        /// <summary>Start on the behaviours not started yet; any other method on the started ones.</summary>
        static void Call(string method)
        {
            foreach (GameObject g in scene.ToList())
                foreach (MonoBehaviour behaviour in g.components.OfType<MonoBehaviour>().ToList())
                    if (!g.dying && behaviour.started == (method != "Start"))
                    {
                        behaviour.started = true;
                        Call(behaviour, method);
                    }
        }

        static void Call(MonoBehaviour behaviour, string method, params object[] args)
        {
            MethodInfo found = behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try
            {
                found?.Invoke(behaviour, args);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException);
            }
        }

        static void Triggers()
        {
            List<Collider> colliders = scene.Where(g => !g.dying).Select(g => g.GetComponent<Collider>()).Where(c => c is not null).ToList();
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                    if (Overlap(colliders[i], colliders[j])) now.Add((colliders[i], colliders[j]));
            foreach ((Collider, Collider) pair in now.Except(touching).ToList()) Touch(pair, "OnTriggerEnter");
            foreach ((Collider, Collider) pair in touching.Except(now).ToList()) Touch(pair, "OnTriggerExit");
            touching = now;
        }

        static bool Overlap(Collider a, Collider b)
        {
            Vector3 distance = a.transform.position - b.transform.position, reach = (a.size + b.size) * 0.5f;
            return Math.Abs(distance.x) < reach.x && Math.Abs(distance.y) < reach.y && Math.Abs(distance.z) < reach.z;
        }

        static void Touch((Collider a, Collider b) pair, string method)
        {
            foreach ((Collider self, Collider other) in new[] { pair, (pair.b, pair.a) })
                foreach (MonoBehaviour behaviour in self.gameObject.components.OfType<MonoBehaviour>().ToList())
                    if (!self.gameObject.dying && !other.gameObject.dying) Call(behaviour, method, other);
        }

        internal static void Load()
        {
            string name = SceneManagement.SceneManager.next;
            SceneManagement.SceneManager.next = null;
            foreach (GameObject g in scene) g.destroyed = true;
            scene = new List<GameObject>();
            routines.Clear();
            touching.Clear();
            Print("Scene " + name);
            SceneManagement.SceneManager.scenes[name]();
        }

        internal static void Report(Exception e) => Print(e.GetType().Name + ": " + e.Message);

        internal static void Print(string line) => Console.WriteLine(Time.time.ToString("0.00", CultureInfo.InvariantCulture) + " " + line);
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Host: the builder of each scene, by name.</summary>
        public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static string next;

        /// <summary>Takes effect at the end of the frame; outside a frame (the host's first load), at once.</summary>
        public static void LoadScene(string name)
        {
            next = name;
            if (!Engine.inFrame) Engine.Load();
        }
    }
}
