// Stand-in for the Unity engine (UnityEngine): time, input, screen, the application, the log, JSON,
// and inside it the Android device bridge and the platform's leaderboards (Social), which are plain
// stand-ins that answer as the game needs to go on.
using System;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>The frame's step times timeScale.</summary>
        public static float deltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1;
    }

    /// <summary>The host sets the pointer; the game reads it.</summary>
    public static class Input
    {
        public static Vector3 mousePosition { get; set; }
        public static bool mouseButtonHeld { get; set; }

        public static bool GetMouseButton(int button) => button == 0 && mouseButtonHeld;
    }

    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
    }

    public static class Application
    {
        // The game runs as on a device, so ads, analytics and the device check run.
        public static bool isEditor => false;
        public static string persistentDataPath { get; set; } = ".";

        public static void OpenURL(string url)
        {
            Debug.Log("Open URL: " + url);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
    }

    // The platform's leaderboards and achievements: every report is written and succeeds.
    public static class Social
    {
        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Debug.Log("Leaderboard " + board + ": " + score);
            callback(true);
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Debug.Log("Achievement " + achievementID + ": " + progress);
            callback(true);
        }
    }

    // The Android device: answers the Wi-Fi chain with the device's MAC address.
    public class AndroidJavaObject : IDisposable
    {
        public static string macAddress = "02:00:00:00:00:00";

        public T GetStatic<T>(string fieldName) => (T)(object)new AndroidJavaObject();

        public T Call<T>(string methodName, params object[] args)
        {
            return methodName == "getMacAddress" ? (T)(object)macAddress : (T)(object)new AndroidJavaObject();
        }

        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) { }
    }
}
