// Stand-ins for the engine's value types and static services: vectors, colours, time, input,
// random numbers, the application's paths and network state, the log and the device's Java calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SystemLanguage
    {
        Arabic,
        English,
        French,
        Portuguese,
        Spanish
    }

    public enum KeyCode
    {
        Escape = 27
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero
        {
            get { return new Vector2(0, 0); }
        }

        public static Vector2 operator +(Vector2 a, Vector2 b)
        {
            return new Vector2(a.x + b.x, a.y + b.y);
        }

        public static Vector2 operator *(Vector2 a, float d)
        {
            return new Vector2(a.x * d, a.y * d);
        }

        public static bool operator ==(Vector2 a, Vector2 b)
        {
            // The comparison is exact, unlike Unity, whose vector == treats values within a tiny
            // tolerance as equal.
            return a.x == b.x && a.y == b.y;
        }

        public static bool operator !=(Vector2 a, Vector2 b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Vector2 v && this == v;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(x, y);
        }

        public static float Distance(Vector2 a, Vector2 b)
        {
            return (float)Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));
        }

        public override string ToString()
        {
            return "(" + x + ", " + y + ")";
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 one
        {
            get { return new Vector3(1, 1, 1); }
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static Vector3 Scale(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        }

        internal static Vector3 Inverse(Vector3 v)
        {
            return new Vector3(1 / v.x, 1 / v.y, 1 / v.z);
        }
    }

    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white
        {
            get { return new Color(1, 1, 1, 1); }
        }
    }

    public static class Mathf
    {
        public static float Abs(float f)
        {
            return Math.Abs(f);
        }
    }

    public static class Random
    {
        /// <summary>
        /// The seed is fixed, so every run and every Reset gives the same sequence, unlike Unity,
        /// whose sequence differs from one run to the next.
        /// </summary>
        static System.Random random = new System.Random(1);

        internal static void Reset()
        {
            random = new System.Random(1);
        }

        /// <summary>
        /// The upper bound is excluded.
        /// </summary>
        public static int Range(int min, int max)
        {
            return min < max ? random.Next(min, max) : min;
        }

        /// <summary>
        /// Both bounds are included.
        /// </summary>
        public static float Range(float min, float max)
        {
            return min + (float)random.NextDouble() * (max - min);
        }
    }

    public static class Time
    {
        public static float time
        {
            get { return (float)Engine.time; }
        }

        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        /// <summary>
        /// Survives scene loads.
        /// </summary>
        public static float timeScale { get; set; } = 1;
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode key)
        {
            return down.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return up.Contains(key);
        }
    }

    public static class Application
    {
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        /// <summary>
        /// Set by the start: where the database is kept.
        /// </summary>
        public static string persistentDataPath { get; set; }
        /// <summary>
        /// Set by the start: where the data file that ships with the game is read.
        /// </summary>
        public static string streamingAssetsPath { get; set; }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            // Messages go to standard output, which the tests capture and search, and not to
            // Unity's log.
            Console.WriteLine(message);
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class WaitForSecondsRealtime
    {
        internal readonly float seconds;

        public WaitForSecondsRealtime(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class TouchScreenKeyboard
    {
    }

    /// <summary>
    /// The device's Java side: each call is printed and answers nothing.
    /// </summary>
    public class AndroidJavaObject
    {
        readonly string className;

        public AndroidJavaObject(string className)
        {
            this.className = className;
        }

        public T GetStatic<T>(string fieldName)
        {
            Debug.Log("Android: " + className + "." + fieldName);
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(fieldName) : default(T);
        }

        public T Call<T>(string methodName, params object[] args)
        {
            Debug.Log("Android: " + className + "." + methodName + "(" + string.Join(", ", args) + ")");
            return default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
