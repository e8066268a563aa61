using System.Collections.Generic;
using FairyGUI;
using UnityEngine;

namespace SuperFramework
{
    public delegate void Callback();
    public delegate void Callback<T>(T arg);
    public delegate void Callback<T1, T2>(T1 arg1, T2 arg2);

    /// <summary>
    /// Global events by name. A dispatch runs over a copy of the listener list, so handlers may add
    /// or remove listeners; a listener removed during the dispatch is not called any more.
    /// </summary>
    public class EventManager
    {
        static EventManager inst;
        public static EventManager GetInstance { get { return inst ?? (inst = new EventManager()); } }

        readonly Dictionary<string, List<Callback<object>>> listeners = new Dictionary<string, List<Callback<object>>>();

        public void AddEventListener(string name, Callback<object> callback)
        {
            List<Callback<object>> list;
            if (!listeners.TryGetValue(name, out list))
            {
                listeners[name] = list = new List<Callback<object>>();
            }
            list.Add(callback);
        }

        public void RemoveEventListener(string name, Callback<object> callback)
        {
            List<Callback<object>> list;
            if (listeners.TryGetValue(name, out list))
            {
                list.Remove(callback);
            }
        }

        public void DispatchEvent(string name, object data = null)
        {
            List<Callback<object>> list;
            if (!listeners.TryGetValue(name, out list))
            {
                return;
            }
            foreach (Callback<object> callback in list.ToArray())
            {
                if (list.Contains(callback))
                {
                    callback(data);
                }
            }
        }
    }

    /// <summary>
    /// One full-screen GComponent per name under GRoot, kept in the order of ORDER
    /// (unknown names go between "Window" and "Guide"), so guides and top windows draw above the rest.
    /// </summary>
    public class LayerManager
    {
        static readonly string[] ORDER = { "Main", "Window", "Guide", "Top" };
        static LayerManager inst;
        public static LayerManager getInst() { return inst ?? (inst = new LayerManager()); }

        readonly Dictionary<string, GComponent> layers = new Dictionary<string, GComponent>();

        static float rank(string name)
        {
            int i = System.Array.IndexOf(ORDER, name);
            return i >= 0 ? i : 1.5f;
        }

        public GComponent getLayer(string name)
        {
            GComponent layer;
            if (!layers.TryGetValue(name, out layer) || layer.isDisposed)
            {
                layer = new GComponent();
                layer.name = name;
                layers[name] = layer;
            }
            GRoot root = GRoot.inst;
            if (layer.parent != root)
            {
                layer.SetSize(root.width, root.height);
                // Before the first layer that ranks above this one.
                int index = root.numChildren;
                for (int i = 0; i < root.numChildren; i++)
                {
                    GObject child = root.GetChildAt(i);
                    if (child is GComponent c && layers.TryGetValue(c.name, out GComponent l) && l == c && rank(c.name) > rank(name))
                    {
                        index = i;
                        break;
                    }
                }
                root.AddChildAt(layer, index);
            }
            return layer;
        }
    }

    public static class Languages
    {
        public static string currLang = "cn";

        public static void SetLanguage(string lang)
        {
            currLang = lang;
        }
    }

    /// <summary>
    /// Once started, dispatches EVENT_NAME once per second of unscaled time with the number of frames
    /// of that second (an int), counted by a hidden MonoBehaviour kept across scenes.
    /// </summary>
    public static class FpsTool
    {
        public const string EVENT_NAME = "FPS_TOOL_UPDATE";
        static Counter counter;

        public static void Start()
        {
            if (counter != null)
            {
                return;
            }
            GameObject go = new GameObject("FpsTool");
            Object.DontDestroyOnLoad(go);
            counter = go.AddComponent<Counter>();
        }

        class Counter : MonoBehaviour
        {
            int frames;
            double seconds;

            void Update()
            {
                frames++;
                seconds += Time.unscaledDeltaTime;
                if (seconds >= 1)
                {
                    seconds -= 1;
                    int fps = frames;
                    frames = 0;
                    EventManager.GetInstance.DispatchEvent(EVENT_NAME, fps);
                }
            }
        }
    }
}
