// Stands in for the engine's Application (paths, platform, language, URLs, quitting), Debug, Random and attributes.
using System;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXPlayer = 1, IPhonePlayer = 8, Android = 11 }

    public enum SystemLanguage
    {
        Chinese = 6, English = 10, French = 14, German = 15, Italian = 21, Japanese = 22, Korean = 23,
        Portuguese = 28, Russian = 30, Spanish = 34, Swedish = 35, Unknown = 42
    }

    public static class Application
    {
        public static string dataPath => EngineLoop.dataPath;
        public static string persistentDataPath => EngineLoop.persistentDataPath;
        /// <summary>
        /// Always false here; the engine gives true when running in the editor.
        /// </summary>
        public static bool isEditor => false;
        /// <summary>
        /// Fixed to Android here, whatever machine runs the code.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        /// <summary>
        /// Fixed values here; the engine reads the version and the product name from the player
        /// settings.
        /// </summary>
        public static string version => "1.0";
        public static string productName => "Game";
        public static int targetFrameRate { get; set; } = -1;

        // The device's language from the machine's locale (LANG, e.g. de_DE.UTF-8).
        public static SystemLanguage systemLanguage
        {
            get
            {
                string lang = Environment.GetEnvironmentVariable("LANG") ?? "";
                switch (lang.Length >= 2 ? lang.Substring(0, 2).ToLowerInvariant() : "")
                {
                    case "zh": return SystemLanguage.Chinese;
                    case "en": return SystemLanguage.English;
                    case "fr": return SystemLanguage.French;
                    case "de": return SystemLanguage.German;
                    case "it": return SystemLanguage.Italian;
                    case "ja": return SystemLanguage.Japanese;
                    case "ko": return SystemLanguage.Korean;
                    case "pt": return SystemLanguage.Portuguese;
                    case "ru": return SystemLanguage.Russian;
                    case "es": return SystemLanguage.Spanish;
                    case "sv": return SystemLanguage.Swedish;
                    default: return SystemLanguage.Unknown;
                }
            }
        }

        /// <summary>
        /// Only prints the URL; nothing is opened.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);
        public static void Quit() => EngineLoop.quit?.Invoke();
    }

    public static class Debug
    {
        /// <summary>
        /// Always false here; the engine gives true in the editor and in development builds.
        /// </summary>
        public static bool isDebugBuild => false;
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    // xorshift128 generator with a settable state.
    public static class Random
    {
        [Serializable]
        public struct State { public int s0, s1, s2, s3; }

        static State s = Seed(Environment.TickCount);

        public static State state { get => s; set => s = value; }
        public static void InitState(int seed) => s = Seed(seed);

        static State Seed(int seed)
        {
            uint x = (uint)seed;
            var st = new State();
            st.s0 = (int)(x = 1812433253u * (x ^ (x >> 30)) + 1);
            st.s1 = (int)(x = 1812433253u * (x ^ (x >> 30)) + 2);
            st.s2 = (int)(x = 1812433253u * (x ^ (x >> 30)) + 3);
            st.s3 = (int)(1812433253u * (x ^ (x >> 30)) + 4);
            return st;
        }

        static uint Next()
        {
            uint t = (uint)s.s0, w = (uint)s.s3;
            s.s0 = s.s1; s.s1 = s.s2; s.s2 = s.s3;
            t ^= t << 11;
            t ^= t >> 8;
            s.s3 = (int)(w ^ (w >> 19) ^ t);
            return (uint)s.s3;
        }

        public static float value => (Next() & 0x7FFFFF) / (float)0x7FFFFF;
        public static float Range(float min, float max) => min + (max - min) * value;
        public static int Range(int min, int max) => max <= min ? min : min + (int)(Next() % (uint)(max - min));
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        internal static string pending;

        // Loads at the end of the current frame: the scene is unloaded and the host builds the named one (Single mode only).
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            pending = sceneName;
        }
    }
}
