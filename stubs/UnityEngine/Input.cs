// Stand-in for Unity's Input, Time, Screen, Camera and Debug: a 1024x768 screen, an orthographic camera with one
// world unit to a pixel and the origin at the screen centre, a pointer and typed text fed by EngineLoop.
using System;

namespace UnityEngine
{
    public static class Input
    {
        static bool _held, _down, _up;

        public static Vector3 mousePosition { get; private set; }
        public static string inputString { get; private set; } = string.Empty;

        /// <summary>
        /// Only button 0 is tracked: buttons 1 and 2 always read false here, unlike Unity, where
        /// they report the right and middle buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && _down;
        public static bool GetMouseButtonUp(int button) => button == 0 && _up;
        public static bool GetMouseButton(int button) => button == 0 && _held;

        internal static void Next(bool held, Vector3 position, string typed)
        {
            _down = held && !_held;
            _up = !held && _held;
            _held = held;
            mousePosition = position;
            inputString = typed;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float timeScale { get; set; } = 1f;
    }

    public static class Screen
    {
        public static int width => 1024;
        public static int height => 768;
    }

    public class Camera
    {
        public static Camera main { get; } = new Camera();

        public Vector3 ScreenToWorldPoint(Vector3 p) => new Vector3(p.x - Screen.width / 2f, p.y - Screen.height / 2f, p.z);

        public Ray ScreenPointToRay(Vector3 p)
        {
            Vector3 w = ScreenToWorldPoint(p);
            return new Ray(new Vector3(w.x, w.y, -1000f), new Vector3(0, 0, 1));
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("[warning] " + message);
        public static void LogError(object message) => Console.WriteLine("[error] " + message);
    }
}
