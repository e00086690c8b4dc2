// Stand-in for UnityEngine's Time, Application, Debug, attributes and KeyCode (Unity engine, not available here).
using System;

namespace UnityEngine
{
    public static class Time
    {
        private static float scaledDelta;
        internal static bool inFixedStep;
        public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : scaledDelta; } internal set { scaledDelta = value; } }
        public static float fixedDeltaTime = 0.02f;
        public static float unscaledDeltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float time { get; internal set; }
        public static float timeSinceLevelLoad { get; internal set; }
        public static float timeScale = 1f;
        internal static void Reset() { scaledDelta = 0; unscaledDeltaTime = unscaledTime = time = timeSinceLevelLoad = 0; timeScale = 1; inFixedStep = false; }
    }

    public static class Application
    {
        public static string streamingAssetsPath { get { return System.IO.Path.Combine(Host.DataPath, "StreamingAssets"); } }
        public static void Quit() { Host.Quit(); }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class PropertyAttribute : Attribute { }

    public class HeaderAttribute : PropertyAttribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        internal readonly Type m_Type0, m_Type1;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
    }
}

namespace UnityEditor { }

namespace UnityEngine
{
    // The keys that the project's input configuration binds.
    public enum KeyCode { None, A, D, F, G, K, L, P, R, S, W, Tab, Return, UpArrow, DownArrow, RightArrow, LeftArrow }
}
