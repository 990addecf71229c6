// Stand-in for the Unity engine (not Unity's code): Time, Debug, Application, ScriptableObject and the script attributes,
// written from Unity's documented behaviour.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        internal static double timeD, fixedTimeD, unscaledTimeD;
        static float frameDelta, unscaledFrameDelta;
        static bool inFixedStep;

        public static float time => (float)(inFixedStep ? fixedTimeD : timeD);
        public static float deltaTime => inFixedStep ? fixedDeltaTime : frameDelta;
        public static float unscaledDeltaTime => inFixedStep ? fixedDeltaTime : unscaledFrameDelta;
        public static float fixedTime => (float)fixedTimeD;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        public static float realtimeSinceStartup => (float)unscaledTimeD;

        internal static void BeginFrame(float delta)
        {
            frameCount++;
            unscaledFrameDelta = delta;
            unscaledTimeD += delta;
            frameDelta = delta * timeScale;
            timeD += frameDelta;
        }

        internal static void BeginFixedStep() { fixedTimeD += fixedDeltaTime; inFixedStep = true; }
        internal static void EndFixedStep() => inFixedStep = false;

        internal static void Reset()
        {
            timeD = fixedTimeD = unscaledTimeD = 0;
            frameDelta = unscaledFrameDelta = 0;
            frameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
            inFixedStep = false;
        }
    }

    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        public static void Log(object message) => Write(LogType.Log, message);
        /// <summary>
        /// The context argument is dropped by this stub. Unity uses it only to highlight the object
        /// when the console entry is selected in the editor.
        /// </summary>
        public static void Log(object message, Object context) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogError(object message, Object context) => Write(LogType.Error, message);
        public static void LogException(Exception exception) => LogException(exception, null);

        // Lines drawn in the scene view: nothing is drawn.
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }

        public static void LogException(Exception exception, Object context) =>
            Write(LogType.Exception, exception.GetType().FullName + ": " + exception.Message, exception.StackTrace);

        /// <summary>
        /// Log, warning and error calls reach logMessageReceived with an empty stack trace in this
        /// stub, whereas Unity passes the caller's trace. Only LogException supplies one here.
        /// </summary>
        static void Write(LogType type, object message, string stackTrace = "")
        {
            string text = message == null ? "Null" : message.ToString();
            Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
            Application.RaiseLog(text, stackTrace ?? "", type);
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        /// <summary>The stand-in's setting: this environment variable, when set, is the persistent data folder.</summary>
        public const string PersistentDataPathVariable = "UNITY_PERSISTENT_DATA_PATH";

        internal static bool quitRequested;

        public static event LogCallback logMessageReceived;
        public static event Action quitting;

        /// <summary>
        /// Both names are fixed here, while Unity reads them from the player settings, so the
        /// default data folder below always ends in DefaultCompany and Game.
        /// </summary>
        public static string productName => "Game";
        public static string companyName => "DefaultCompany";
        public static bool isPlaying => true;
        public static bool isEditor => false;
        public static int targetFrameRate { get; set; } = -1;
        // The page the player runs in (a WebGL build's URL; empty elsewhere, as in Unity).
        public static string absoluteURL { get; set; } = "";
        /// <summary>The stand-in's record of the URLs the player asked the browser or the system to open (the latest last).</summary>
        public static readonly System.Collections.Generic.List<string> OpenedURLs = new System.Collections.Generic.List<string>();

        /// <summary>
        /// Unlike Unity, nothing is opened; the URL is only added to OpenedURLs.
        /// </summary>
        public static void OpenURL(string url) => OpenedURLs.Add(url);

        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable(PersistentDataPathVariable);
                // Without the variable, the folder sits under the local application-data folder.
                // On Windows, Unity uses the LocalLow folder instead.
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), companyName, productName);
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static bool CanStreamedLevelBeLoaded(string levelName) => SceneManagement.SceneManager.IndexOf(levelName) >= 0;

        /// <summary>
        /// The process never exits here: the flag only stops EngineLoop.Run, and quitting is raised
        /// at once.
        /// </summary>
        public static void Quit()
        {
            if (quitRequested) return;
            quitRequested = true;
            PlayerPrefs.Save();
            quitting?.Invoke();
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type) => logMessageReceived?.Invoke(condition, stackTrace, type);
    }

    public class ScriptableObject : Object
    {
        // Every instance made in this run of the player: EngineLoop.Reset destroys them with the rest of the world.
        internal static readonly System.Collections.Generic.List<ScriptableObject> Instances = new System.Collections.Generic.List<ScriptableObject>();

        public ScriptableObject() { Instances.Add(this); }

        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var instance = (ScriptableObject)Activator.CreateInstance(type, true);
            Serialization.Fill(instance);
            return instance;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) : this(requiredComponent) { m_Type1 = requiredComponent2; }
    }

    public abstract class PropertyAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : PropertyAttribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : PropertyAttribute
    {
        public readonly string tooltip;
        public TooltipAttribute(string tooltip) { this.tooltip = tooltip; }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class SpaceAttribute : PropertyAttribute
    {
        public readonly float height;
        public SpaceAttribute() { height = 8f; }
        public SpaceAttribute(float height) { this.height = height; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : PropertyAttribute
    {
        public readonly float min, max;
        public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class MultilineAttribute : PropertyAttribute
    {
        public readonly int lines;
        public MultilineAttribute() { lines = 3; }
        public MultilineAttribute(int lines) { this.lines = lines; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TextAreaAttribute : PropertyAttribute
    {
        public readonly int minLines, maxLines;
        public TextAreaAttribute() { minLines = 3; maxLines = 3; }
        public TextAreaAttribute(int minLines, int maxLines) { this.minLines = minLines; this.maxLines = maxLines; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class MinAttribute : PropertyAttribute
    {
        public readonly float min;
        public MinAttribute(float min) { this.min = min; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DisallowMultipleComponent : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string menuName { get; set; }
        public string fileName { get; set; }
        public int order { get; set; }
    }
}
