// Stand-in for the engine's player loop: the start steps frames of a fixed 1/60 s. Each frame: a
// requested scene load, Start, Update, coroutines, animator clip messages, LateUpdate, end-of-frame
// destroys. An exception thrown by a script is printed and counted, and the frame goes on.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 1f / 60f;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> pendingDestroys = new List<Object>();
        internal static bool building;
        internal static double time;
        internal static double realtime;
        static int frameCount;
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>
        /// Exceptions thrown by scripts since the last Reset.
        /// </summary>
        public static int Errors { get; private set; }

        /// <summary>
        /// Destroys every object and starts time, input and scenes anew.
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToList())
            {
                Kill(go);
            }
            pendingDestroys.Clear();
            time = realtime = 0;
            frameCount = 0;
            Time.timeScale = 1;
            Random.Reset();
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            SceneManager.Reset();
            Errors = 0;
        }

        public static void Step()
        {
            frameCount++;
            Time.unscaledDeltaTime = FrameTime;
            Time.deltaTime = FrameTime * Time.timeScale;
            time += Time.deltaTime;
            realtime += FrameTime;
            SceneManager.LoadPending();

            List<Behaviour> behaviours = objects.SelectMany(g => g.components.OfType<Behaviour>()).ToList();
            List<MonoBehaviour> scripts = behaviours.OfType<MonoBehaviour>().ToList();
            foreach (MonoBehaviour script in scripts.Where(s => !s.started))
            {
                if (IsLive(script))
                {
                    script.started = true;
                    Call(script, "Start");
                }
            }
            foreach (MonoBehaviour script in scripts.Where(s => s.started))
            {
                if (IsLive(script))
                {
                    Call(script, "Update");
                }
            }
            foreach (MonoBehaviour script in scripts)
            {
                foreach (Routine r in script.routines.ToList())
                {
                    if (!r.stopped && IsLive(script) && (r.until < 0 ? frameCount > r.frame : (r.realtime ? realtime : time) + 1e-6 >= r.until))
                    {
                        Advance(r);
                    }
                }
            }
            foreach (Animator animator in behaviours.OfType<Animator>())
            {
                if (IsLive(animator))
                {
                    animator.Step();
                }
            }
            foreach (MonoBehaviour script in scripts.Where(s => s.started))
            {
                if (IsLive(script))
                {
                    Call(script, "LateUpdate");
                }
            }
            foreach (Object o in pendingDestroys.ToList())
            {
                Kill(o);
            }
            pendingDestroys.Clear();
            Input.down.Clear();
            Input.up.Clear();
        }

        public static void Steps(int count)
        {
            for (int i = 0; i < count; i++)
            {
                Step();
            }
        }

        /// <summary>
        /// The back or another key: down for one frame, then up for the next.
        /// </summary>
        public static void Key(KeyCode key)
        {
            Input.down.Add(key);
            Step();
            Input.up.Add(key);
            Step();
        }

        /// <summary>
        /// The active object whose path (object names joined by /) is, or ends with, the one given.
        /// </summary>
        public static GameObject Find(string path)
        {
            return objects.FirstOrDefault(g => g.activeInHierarchy && ("/" + PathOf(g)).EndsWith("/" + path));
        }

        public static string PathOf(GameObject go)
        {
            return go.transform.parent is null ? go.name : PathOf(go.transform.parent.gameObject) + "/" + go.name;
        }

        public static IEnumerable<GameObject> Objects
        {
            get { return objects.ToList(); }
        }

        /// <summary>
        /// Runs a callback the way the engine runs scripts: an exception is printed and counted.
        /// </summary>
        public static void Invoke(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Report(e);
            }
        }

        internal static void Report(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null)
            {
                e = e.InnerException;
            }
            Errors++;
            Console.WriteLine("Exception: " + e);
        }

        static bool IsLive(Behaviour b)
        {
            return !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;
        }

        /// <summary>
        /// Calls a script's message by name, public or private; false when the script has none.
        /// </summary>
        internal static bool Call(MonoBehaviour script, string name)
        {
            var key = (script.GetType(), name);
            if (!methods.TryGetValue(key, out MethodInfo method))
            {
                for (Type t = script.GetType(); method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                methods[key] = method;
            }
            if (method == null)
            {
                return false;
            }
            // The value the method returns is dropped, so a Start declared as a coroutine never
            // runs its body here, unlike Unity, which runs such a Start as a coroutine.
            Invoke(() => method.Invoke(script, null));
            return true;
        }

        internal static void Advance(Routine r)
        {
            bool more = false;
            Invoke(() => more = r.enumerator.MoveNext());
            if (!more || r.stopped)
            {
                r.Stop();
                return;
            }
            object current = r.enumerator.Current;
            r.realtime = current is WaitForSecondsRealtime;
            r.frame = frameCount;
            r.until = current is WaitForSeconds wait ? time + wait.seconds : current is WaitForSecondsRealtime real ? realtime + real.seconds : -1;
        }

        /// <summary>
        /// Awake and OnEnable for the behaviours that became active, and the end of coroutines for
        /// those that did not stay so, in the object and its children.
        /// </summary>
        internal static void Refresh(GameObject go)
        {
            if (building || go.destroyed)
            {
                return;
            }
            bool active = go.activeInHierarchy;
            foreach (Behaviour b in go.components.OfType<Behaviour>().ToList())
            {
                if (active && !b.awake)
                {
                    b.awake = true;
                    if (b is MonoBehaviour script)
                    {
                        Call(script, "Awake");
                    }
                }
                if (active && b.enabled && !b.live && !b.destroyed)
                {
                    b.live = true;
                    b.OnEnabled();
                }
                else if (!active && b.live)
                {
                    // A behaviour whose object goes inactive only loses its coroutines here; Unity
                    // also calls its OnDisable, which this stub never calls.
                    b.live = false;
                    if (b is MonoBehaviour script)
                    {
                        script.StopAllCoroutines();
                    }
                }
            }
            foreach (Transform child in go.transform.children.ToList())
            {
                Refresh(child.gameObject);
            }
        }

        /// <summary>
        /// The object, its children and its components go at once, and no OnDisable or OnDestroy is
        /// called on its scripts, though Unity calls both when it destroys an active object's
        /// behaviours.
        /// </summary>
        internal static void Kill(Object o)
        {
            if (o is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToList())
                {
                    Kill(child.gameObject);
                }
                foreach (Component c in go.components.ToList())
                {
                    Kill(c);
                }
                if (!(go.transform.parent is null))
                {
                    go.transform.parent.children.Remove(go.transform);
                }
                objects.Remove(go);
            }
            else if (o is Component c)
            {
                if (c is MonoBehaviour script)
                {
                    script.StopAllCoroutines();
                }
                if (!(c is Transform))
                {
                    c.gameObject.components.Remove(c);
                }
            }
            o.destroyed = true;
        }
    }
}
