// A plain stand-in for the Unity engine, written for this game: not Unity's code. The values, input,
// time, assets, application and scenes that the game's scripts and the example host use; no
// renderer, no layout, no physics.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public record struct Vector2(float x, float y)
    {
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
    }

    public record struct Vector3(float x, float y, float z)
    {
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            t = Math.Clamp(t, 0f, 1f);
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }
    }

    public record struct Color(float r, float g, float b, float a)
    {
        public Color(float r, float g, float b) : this(r, g, b, 1)
        {
        }

        public static Color white => new Color(1, 1, 1, 1);
    }

    public static class Mathf
    {
        public static float Sin(float f) => (float)Math.Sin(f);
    }

    public static class Random
    {
        private static readonly System.Random s_Random = new System.Random();

        /// <summary>
        /// The int form excludes the max.
        /// </summary>
        public static int Range(int minInclusive, int maxExclusive) => s_Random.Next(minInclusive, maxExclusive);
    }

    public static class Time
    {
        public static float time => (float)PlayerLoop.s_Time;
    }

    public enum KeyCode
    {
        Escape
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();

        /// <summary>
        /// Set by the host.
        /// </summary>
        public static Vector3 mousePosition { get; set; }

        public static bool GetKeyDown(KeyCode key) => s_KeysDown.Contains(key);

        /// <summary>
        /// For the host: the key counts as pressed in the next frame.
        /// </summary>
        public static void PressKey(KeyCode key) => s_KeysDown.Add(key);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);

        public static void LogError(object message) => Console.Error.WriteLine(message);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    public static class Application
    {
        private static bool s_CancelQuit;

        /// <summary>
        /// The host may set it; the current directory by default.
        /// </summary>
        public static string persistentDataPath { get; set; } = Directory.GetCurrentDirectory();

        /// <summary>
        /// False once the game has quit.
        /// </summary>
        public static bool isPlaying { get; private set; } = true;

        /// <summary>
        /// Sends OnApplicationQuit to every live MonoBehaviour and quits unless one of them cancels.
        /// </summary>
        public static void Quit()
        {
            s_CancelQuit = false;
            foreach (MonoBehaviour behaviour in PlayerLoop.s_Behaviours.ToArray())
            {
                behaviour.Send("OnApplicationQuit");
            }
            if (!s_CancelQuit)
            {
                isPlaying = false;
            }
        }

        public static void CancelQuit() => s_CancelQuit = true;
    }

    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; }
    }

    /// <summary>
    /// A blank placeholder that carries its path as its name; the game's art isn't here.
    /// </summary>
    public class Sprite : Object
    {
    }

    public static class Resources
    {
        /// <summary>
        /// A TextAsset is the file under Resources beside the program whose name without its last
        /// extension is the path; a missing one is null.
        /// </summary>
        public static T Load<T>(string path) where T : Object
        {
            if (typeof(T) == typeof(Sprite))
            {
                return new Sprite { name = path } as T;
            }
            string tmpFolder = Path.GetDirectoryName(Path.Combine(AppContext.BaseDirectory, "Resources", path));
            string tmpFile = Directory.Exists(tmpFolder)
                ? Directory.GetFiles(tmpFolder).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path))
                : null;
            return tmpFile == null ? null : new TextAsset(File.ReadAllText(tmpFile)) as T;
        }
    }

    public class WaitForSeconds
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public class WaitForEndOfFrame
    {
    }

    /// <summary>
    /// Remembers the clip last played; nothing animates.
    /// </summary>
    public class Animation : Component
    {
        public string lastPlayed { get; private set; }

        public void Play() => Play("");

        public void Play(string animation) => lastPlayed = animation;
    }

    public class Camera : Component
    {
    }

    public class Canvas : Component
    {
        public Camera worldCamera;
    }

    public static class RectTransformUtility
    {
        /// <summary>
        /// Screen and world points are the same here, so this is the point relative to the rect.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = screenPoint - (Vector2)rect.position;
            return true;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        private static readonly Dictionary<int, Action> s_Builders = new Dictionary<int, Action>();

        /// <summary>
        /// For the host: the builder of scene index.
        /// </summary>
        public static void AddScene(int sceneBuildIndex, Action build) => s_Builders[sceneBuildIndex] = build;

        /// <summary>
        /// Destroys the whole scene and builds scene sceneBuildIndex again.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex)
        {
            foreach (Transform root in Transform.s_Roots.ToArray())
            {
                Object.DestroyImmediate(root.gameObject);
            }
            s_Builders[sceneBuildIndex]();
        }
    }
}
