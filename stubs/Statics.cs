// Stand-in for the Unity engine's static services: time, input set by the host, the log, player
// prefs kept in memory, the project's layers and scene loading through the host's builder.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime, time;
        public static float timeScale = 1.0f;
    }

    public enum KeyCode { None, A, D }

    /// <summary>
    /// The host sets the mouse and the key pressed; a button's down and up last one frame.
    /// </summary>
    public static class Input
    {
        public static Vector3 mousePosition;
        public static bool mouseHeld;
        public static KeyCode key;
        private static bool wasHeld;

        public static bool GetMouseButtonDown(int button) { return mouseHeld && !wasHeld; }
        public static bool GetMouseButton(int button) { return mouseHeld; }
        public static bool GetMouseButtonUp(int button) { return !mouseHeld && wasHeld; }
        public static bool GetKeyDown(KeyCode code) { return key == code; }

        internal static void EndFrame()
        {
            wasHeld = mouseHeld;
            key = KeyCode.None;
        }
    }

    public static class Debug
    {
        public static void Log(object message) { System.Console.WriteLine(message); }
    }

    public static class PlayerPrefs
    {
        internal static Dictionary<string, object> values = new Dictionary<string, object>();

        public static string GetString(string key, string defaultValue) { return values.TryGetValue(key, out object v) ? (string)v : defaultValue; }
        public static void SetString(string key, string value) { values[key] = value; }
        public static int GetInt(string key, int defaultValue) { return values.TryGetValue(key, out object v) ? (int)v : defaultValue; }
        public static void SetInt(string key, int value) { values[key] = value; }
    }

    public static class LayerMask
    {
        private static readonly string[] layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "EnemyArrow", "IgnoreAllExceptGround" };

        public static int NameToLayer(string layerName) { return System.Array.IndexOf(layers, layerName); }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// Set by the host: lays out the named scene.
        /// </summary>
        public static System.Action<string> sceneBuilder;
        internal static string pending;

        /// <summary>
        /// At the end of the frame every object but those kept on load ends and the scene is built.
        /// </summary>
        public static void LoadScene(string sceneName) { pending = sceneName; }
    }
}
