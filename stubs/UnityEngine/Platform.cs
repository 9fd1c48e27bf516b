// Stand-in of the Unity engine (UnityEngine): the platform (application, screen, log, immediate-mode GUI)
// and the Android bridge, whose current activity stands in for the host app.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
    }

    /// <summary>The host sets these as the player it stands for would have them.</summary>
    public static class Application
    {
        public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "RCVU3D");
        public static bool isEditor { get; set; }
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
    }

    public static class Screen
    {
        public static int width { get; set; } = 480;
        public static int height { get; set; } = 800;
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
    }

    public static class GUI
    {
        public static Color color { get; set; } = Color.white;
    }

    /// <summary>
    /// Nothing is drawn: the host clicks a control by its label (Click) or types into the text area (Type),
    /// and the next OnGUI pass sees it.
    /// </summary>
    public static class GUILayout
    {
        private static readonly HashSet<string> clicks = new HashSet<string>();
        private static string typed;

        public static void Click(string label) { lock (clicks) clicks.Add(label); }

        public static void Type(string text) { typed = text; }

        public static bool Button(string text) { lock (clicks) return clicks.Remove(text); }

        public static bool Toggle(bool value, string text) { return Button(text) ? !value : value; }

        public static string TextArea(string text)
        {
            string result = typed ?? text;
            typed = null;
            return result;
        }

        internal static void EndOnGUI() { lock (clicks) clicks.Clear(); }
    }

    public class AndroidJavaObject
    {
        /// <summary>Every call the scripts made to the app, as "method arg1 arg2 ...".</summary>
        public static readonly List<string> Calls = new List<string>();

        public void Call(string methodName, params object[] args)
        {
            string line = string.Join(" ", new[] { methodName }.Concat(args.Select(p => Convert.ToString(p))));
            lock (Calls) Calls.Add(line);
            Console.WriteLine("[app] " + line);
        }

        public T Call<T>(string methodName, params object[] args)
        {
            Call(methodName, args);
            return default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        private static readonly AndroidJavaObject currentActivity = new AndroidJavaObject();

        public AndroidJavaClass(string className) { }

        public T GetStatic<T>(string fieldName) { return (T)(object)currentActivity; }
    }
}
