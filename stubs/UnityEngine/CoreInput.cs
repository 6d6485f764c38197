// Stand-in for UnityEngine.Input, SceneManager, Application and Debug (Unity engine): input is a device the host
// sets (SetButton, SetAxis, SetKey); scene loads go through Host; Debug.Log writes to standard output.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Numbered from 0 in declaration order, not with Unity's values (Unity gives Backspace 8 and A
    /// 97), so casting KeyCode to or from int differs.
    /// </summary>
    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space, Delete,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow, DownArrow, RightArrow, LeftArrow, LeftShift, RightShift, LeftControl, RightControl
    }

    public static class Input
    {
        static readonly HashSet<string> buttons = new HashSet<string>(), lastButtons = new HashSet<string>();
        static readonly HashSet<string> buttonsDown = new HashSet<string>(), buttonsUp = new HashSet<string>();
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), lastKeys = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static void SetButton(string name, bool pressed) { if (pressed) buttons.Add(name); else buttons.Remove(name); }
        public static void SetAxis(string name, float value) { axes[name] = value; }
        public static void SetKey(KeyCode key, bool pressed) { if (pressed) keys.Add(key); else keys.Remove(key); }

        /// <summary>
        /// Unknown names read false or 0 here, where Unity throws for a button or axis missing from
        /// the Input Manager. GetAxis returns the set value unsmoothed, the same as GetAxisRaw.
        /// </summary>
        public static bool GetButton(string name) { return buttons.Contains(name); }
        public static bool GetButtonDown(string name) { return buttonsDown.Contains(name); }
        public static bool GetButtonUp(string name) { return buttonsUp.Contains(name); }
        public static float GetAxis(string name) { return axes.TryGetValue(name, out float v) ? v : 0f; }
        public static float GetAxisRaw(string name) { return GetAxis(name); }
        public static bool GetKey(KeyCode key) { return keys.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }

        internal static void Advance()
        {
            Edges(buttons, lastButtons, buttonsDown, buttonsUp);
            Edges(keys, lastKeys, keysDown, keysUp);
        }

        static void Edges<T>(HashSet<T> now, HashSet<T> last, HashSet<T> down, HashSet<T> up)
        {
            down.Clear(); up.Clear();
            foreach (T k in now) if (!last.Contains(k)) down.Add(k);
            foreach (T k in last) if (!now.Contains(k)) up.Add(k);
            last.Clear(); last.UnionWith(now);
        }

        internal static void Reset()
        {
            foreach (var s in new[] { buttons, lastButtons, buttonsDown, buttonsUp }) s.Clear();
            foreach (var s in new[] { keys, lastKeys, keysDown, keysUp }) s.Clear();
            axes.Clear();
        }
    }

    public static class Application
    {
        static string dataPath;
        // One folder per user for this game, as Unity's: created when first asked for, kept across runs; the host may set
        // another (ES3.Save creates that one).
        public static string persistentDataPath
        {
            get
            {
                if (dataPath == null)
                {
                    dataPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Game");
                    System.IO.Directory.CreateDirectory(dataPath);
                }
                return dataPath;
            }
            set { dataPath = value; }
        }
        public static int targetFrameRate { get; set; } = -1;
        public static bool isPlaying { get { return true; } }
        public static void Quit() { Host.quit = true; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.WriteLine(message); }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { Host.RequestScene(sceneName); }
        /// <summary>
        /// The index is passed on as its digits, so 2 becomes the scene name "2", while Unity loads
        /// the scene at that build index.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex) { Host.RequestScene(sceneBuildIndex.ToString()); }
        public static Scene GetActiveScene() { return new Scene { name = Host.activeScene }; }
    }
}
