// Stands in for the Unity engine's services (UnityEngine.dll): logging, random numbers, the application's facts,
// PlayerPrefs and JsonUtility. Only the members that src/ calls, with plain working behaviour.
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public static class Random
    {
        private static readonly System.Random random = new System.Random();

        /// <summary>
        /// Excludes max, as Unity's int overload does.
        /// </summary>
        public static int Range(int min, int max)
        {
            return random.Next(min, max);
        }
    }

    public enum RuntimePlatform
    {
        LinuxPlayer
    }

    /// <summary>
    /// Plain values: this is no Unity build, so no integrity check is available and none is passed.
    /// </summary>
    public static class Application
    {
        public static string version
        {
            get { return "1.0"; }
        }

        public static string buildGUID
        {
            get { return ""; }
        }

        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.LinuxPlayer; }
        }

        public static bool genuine
        {
            get { return false; }
        }

        public static bool genuineCheckAvailable
        {
            get { return false; }
        }

        /// <summary>
        /// There is no browser: writes the address that it would open.
        /// </summary>
        public static void OpenURL(string url)
        {
            Console.WriteLine("OpenURL: " + url);
        }
    }

    /// <summary>
    /// Kept in memory for as long as the process runs; an absent key gives 0 or "".
    /// </summary>
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        private static readonly Dictionary<string, string> strings = new Dictionary<string, string>();

        public static int GetInt(string key)
        {
            return ints.TryGetValue(key, out int value) ? value : 0;
        }

        public static void SetInt(string key, int value)
        {
            ints[key] = value;
        }

        public static string GetString(string key)
        {
            return strings.TryGetValue(key, out string value) ? value : "";
        }

        public static void SetString(string key, string value)
        {
            strings[key] = value;
        }
    }

    /// <summary>
    /// Public fields, named as written, handed on to System.Text.Json.
    /// </summary>
    public static class JsonUtility
    {
        private static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        public static string ToJson(object obj)
        {
            return JsonSerializer.Serialize(obj, obj.GetType(), options);
        }

        public static T FromJson<T>(string json)
        {
            return JsonSerializer.Deserialize<T>(json, options);
        }
    }
}
