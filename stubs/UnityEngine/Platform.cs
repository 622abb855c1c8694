// Stand-in for the Unity engine's platform classes: Application, Screen, PlayerPrefs, SystemInfo,
// Debug, the Android Java bridge and Unity Analytics. What a person would see on the device is one
// console line. Settings come from environment variables (see the README).
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    internal static class Settings
    {
        public static string Get(string name, string fallback) => Environment.GetEnvironmentVariable(name) is string value && value != "" ? value : fallback;
    }

    public static class Application
    {
        public static string version => Settings.Get("LUDO_VERSION", "1.0");
        public static bool runInBackground;
        public static NetworkReachability internetReachability => Engine.network;
        public static void OpenURL(string url) => Console.WriteLine("[open url] " + url);

        public static void Quit()
        {
            Console.WriteLine("[quit]");
            Engine.quitRequested = true;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed height, unlike Unity, whose Screen.height is the current screen height in
        /// pixels.
        /// </summary>
        public static int height => 1920;
        public static int sleepTimeout;
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier => Settings.Get("LUDO_DEVICE_ID", "device-1");
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogException(Exception e) => Console.WriteLine("[error] " + e);
    }

    /// <summary>Kept in a JSON file, so what a game saves survives a restart.</summary>
    public static class PlayerPrefs
    {
        static string loadedFrom;
        static Dictionary<string, object> values;

        static string FilePath => Settings.Get("LUDO_PREFS", Path.Combine(Path.GetTempPath(), "ludo-prefs-" + SystemInfo.deviceUniqueIdentifier + ".json"));

        static Dictionary<string, object> Values()
        {
            if (loadedFrom != FilePath)
            {
                loadedFrom = FilePath;
                values = File.Exists(loadedFrom) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(loadedFrom)) : new Dictionary<string, object>();
            }
            return values;
        }

        /// <summary>
        /// Every set rewrites the whole file at once, unlike Unity, which can keep changes in
        /// memory until PlayerPrefs.Save or quit.
        /// </summary>
        static void Set(string key, object value)
        {
            Values()[key] = value;
            File.WriteAllText(loadedFrom, JsonConvert.SerializeObject(values));
        }

        public static int GetInt(string key) => Values().TryGetValue(key, out object value) ? Convert.ToInt32(value) : 0;
        public static void SetInt(string key, int value) => Set(key, value);
        public static string GetString(string key) => Values().TryGetValue(key, out object value) ? (string)value : "";
        public static void SetString(string key, string value) => Set(key, value);
    }

    /// <summary>Answers the Java calls that the splash makes, as an Android device would.</summary>
    public class AndroidJavaObject : IDisposable
    {
        readonly string kind;
        public AndroidJavaObject(string kind) { this.kind = kind; }

        public T GetStatic<T>(string field) => Answer<T>(kind + "." + field);
        public T Get<T>(string field) => Answer<T>(kind + "." + field);
        /// <summary>
        /// The arguments are ignored and only the method name picks the answer, unlike Unity, which
        /// passes them to the Java method.
        /// </summary>
        public T Call<T>(string method, params object[] args) => Answer<T>(kind + "." + method + "()");
        // The stand-in holds no Java reference to release.
        public void Dispose() { }

        static T Answer<T>(string what)
        {
            object answer = what switch
            {
                "com.unity3d.player.UnityPlayer.currentActivity" => new AndroidJavaObject("activity"),
                "activity.getPackageManager()" => new AndroidJavaObject("packageManager"),
                "activity.getPackageName()" => "com.example.ludo",
                "packageManager.getPackageInfo()" => new AndroidJavaObject("packageInfo"),
                "packageInfo.versionCode" => int.Parse(Settings.Get("LUDO_VERSION_CODE", "1")),
                _ => throw new NotSupportedException("No Java answer for " + what),
            };
            return (T)answer;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void CustomEvent(string customEventName) => Console.WriteLine("[unity analytics] " + customEventName);
    }
}
