// A stand-in for the Unity engine: time, input, player prefs (in memory), the log and the
// application, with only the members that this project calls. Host drives them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        // Scaled by timeScale, as are time and invokes.
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float timeScale { get; set; } = 1f;
    }

    public enum KeyCode
    {
        None = 0,
        Escape = 27
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key)
        {
            return Host.keysDown.Contains(key);
        }

        public static float GetAxis(string axisName)
        {
            float value;
            return Host.axes.TryGetValue(axisName, out value) ? value : 0f;
        }
    }

    public static class PlayerPrefs
    {
        internal static readonly Dictionary<string, object> prefs = new Dictionary<string, object>();

        public static int GetInt(string key)
        {
            object value;
            return prefs.TryGetValue(key, out value) && value is int ? (int)value : 0;
        }

        public static void SetInt(string key, int value)
        {
            prefs[key] = value;
        }

        public static string GetString(string key)
        {
            object value;
            return prefs.TryGetValue(key, out value) && value is string ? (string)value : "";
        }

        public static void SetString(string key, string value)
        {
            prefs[key] = value;
        }

        public static void DeleteAll()
        {
            prefs.Clear();
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }

        public static void LogError(object message, Object context)
        {
            LogError(message);
        }

        // Nothing is drawn: the stand-in has no renderer.
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest)
        {
        }
    }

    public static class Application
    {
        public static string loadedLevelName { get; internal set; } = "";

        // Loads at the end of the frame, through the builder registered in Host.Scenes.
        public static void LoadLevel(string name)
        {
            Host.pendingLevel = name;
        }

        public static void Quit()
        {
            Host.QuitRequested = true;
        }
    }
}
