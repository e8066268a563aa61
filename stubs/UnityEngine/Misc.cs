// Stand-in for the UnityEngine engine: Debug, Application, Screen, Input, KeyCode, Handheld, Rendering.BlendMode.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
    }

    public enum RuntimePlatform
    {
        WindowsPlayer = 2,
        LinuxPlayer = 13,
    }

    public static class Application
    {
        // The stand-in runs on this machine, a Linux player.
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

        public static void Quit() { EngineHost.quitRequested = true; }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 750;
        public static int height { get; private set; } = 1334;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public enum KeyCode
    {
        Escape = 27,
    }

    public static class Input
    {
        public static bool multiTouchEnabled { get; set; } = true;
        public static Vector3 mousePosition { get { return EngineHost.mousePosition; } }
        public static bool GetKeyDown(KeyCode key) { return EngineHost.keysDown.Contains(key); }
    }

    public static class Handheld
    {
        // No vibration motor here: the request is logged.
        public static void Vibrate() { Debug.Log("[vibrate]"); }
    }
}

namespace UnityEngine.Rendering
{
    // The engine's numeric values: BlendModeUtils casts them to floats for the material.
    public enum BlendMode
    {
        Zero = 0,
        One = 1,
        DstColor = 2,
        SrcAlpha = 5,
        OneMinusSrcColor = 6,
        DstAlpha = 7,
        OneMinusDstAlpha = 8,
        OneMinusSrcAlpha = 10,
    }
}
