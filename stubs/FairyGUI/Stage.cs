// Stand-in for the FairyGUI UI library: Stage (touch point, audio object, the per-frame update), GRoot and small settings (UIConfig, UIContentScaler, FontManager, BlendMode, ShaderConfig).
using System;
using UnityEngine;

namespace FairyGUI
{
    public class Stage
    {
        static Stage _inst;
        static bool hooked;
        GameObject _gameObject;

        public static Stage inst { get { return _inst ?? (_inst = new Stage()); } }

        // In GRoot (global) coordinates; a host sets it before a touch, the Simulate* calls set it too.
        public Vector2 touchPosition;

        // A "Stage" object with an AudioSource, kept across scenes, made again if it was destroyed.
        public GameObject gameObject
        {
            get
            {
                if (_gameObject == null)
                {
                    _gameObject = new GameObject("Stage");
                    _gameObject.AddComponent<AudioSource>();
                    UnityEngine.Object.DontDestroyOnLoad(_gameObject);
                }
                return _gameObject;
            }
        }

        // Joins the engine's frame: timers in unscaled time, then tweens and transitions in scaled time.
        internal static void Hook()
        {
            if (!hooked)
            {
                hooked = true;
                EngineHost.onFrame += Update;
            }
        }

        static void Update()
        {
            Timers.inst.Update(Time.unscaledDeltaTime);
            GTweener.Update(Time.deltaTime);
            Transition.Update(Time.deltaTime);
        }

        // One failing callback is logged and does not stop the others of the frame.
        internal static void Safely(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());
            }
        }

        // Stand-in's own: disposes GRoot with everything under it (a new one comes on next use) and drops
        // timers, tweens, transitions and packages (tests call it between tests, with EngineHost.Reset).
        public static void Reset()
        {
            GRoot.inst.Dispose();
            Timers.inst.Clear();
            GTweener.KillAll(null);
            Transition.Clear();
            UIPackage.RemoveAllPackages();
            inst.touchPosition = Vector2.zero;
        }
    }

    public class GRoot : GComponent
    {
        static GRoot _inst;

        public static GRoot inst { get { return _inst != null && !_inst.isDisposed ? _inst : (_inst = new GRoot()); } }

        GRoot()
        {
            name = "GRoot";
            SetSize(Screen.width, Screen.height);
        }

        // The root takes the design size scaled to fit the screen (750x1334 on the stand-in screen).
        public void SetContentScaleFactor(int designResolutionX, int designResolutionY, UIContentScaler.ScreenMatchMode screenMatchMode)
        {
            float sx = (float)Screen.width / designResolutionX, sy = (float)Screen.height / designResolutionY;
            float s = Math.Min(sx, sy);
            SetSize(Screen.width / s, Screen.height / s);
        }
    }

    public static class UIConfig
    {
        public static string defaultFont = "";
    }

    public static class UIContentScaler
    {
        public enum ScreenMatchMode
        {
            MatchWidthOrHeight
        }
    }

    public class BaseFont
    {
        public string name { get; internal set; }
    }

    public static class FontManager
    {
        static readonly System.Collections.Generic.Dictionary<string, BaseFont> fonts = new System.Collections.Generic.Dictionary<string, BaseFont>();

        public static BaseFont GetFont(string name)
        {
            BaseFont f;
            if (!fonts.TryGetValue(name, out f))
            {
                fonts[name] = f = new BaseFont { name = name };
            }
            return f;
        }
    }

    // Same order as BlendModeUtils.Factors.
    public enum BlendMode
    {
        Normal,
        None,
        Add,
        Multiply,
        Screen,
        Erase,
        Mask,
        Below,
        Off,
        One_OneMinusSrcAlpha,
        Custom1,
        Custom2
    }

    public static class ShaderConfig
    {
        public class PropertyIDs
        {
            public int _BlendSrcFactor = Shader.PropertyToID("_BlendSrcFactor");
            public int _BlendDstFactor = Shader.PropertyToID("_BlendDstFactor");
            public int _ColorOption = Shader.PropertyToID("_ColorOption");
        }

        public static PropertyIDs _properyIDs = new PropertyIDs();
    }
}
