using System.Collections.Generic;
using FairyGUI;
using UnityEngine;

namespace SuperFramework.FairyGUI3
{
    /// <summary>
    /// Logic attached to a UI object (or to none). Its event listeners, timers and the components
    /// added with AddComp end with its Dispose.
    /// </summary>
    public class BaseComponent
    {
        public GObject obj { get; protected set; }
        public GComponent comp { get { return obj as GComponent; } }

        protected bool disposed;
        List<BaseComponent> children;
        List<KeyValuePair<string, Callback<object>>> listeners;
        // Keyed by the caller's delegate, so passing the same method group again finds the timer.
        Dictionary<Callback<object>, TimerCallback> timers;

        public BaseComponent()
        {
        }

        public BaseComponent(GObject obj)
        {
            this.obj = obj;
        }

        /// <summary>
        /// Follows a path of child names ("a/b") from this object; null when a part is missing.
        /// </summary>
        public GObject GetChild(string path)
        {
            return GetChild(obj, path);
        }

        public GObject GetChild(GObject parent, string path)
        {
            GObject cur = parent;
            foreach (string part in path.Split('/'))
            {
                GComponent c = cur as GComponent;
                if (c == null)
                {
                    return null;
                }
                cur = c.GetChild(part);
            }
            return cur;
        }

        public BaseComponent AddComp(BaseComponent c)
        {
            if (children == null)
            {
                children = new List<BaseComponent>();
            }
            children.Add(c);
            return c;
        }

        public T asComponent<T>() where T : BaseComponent
        {
            return this as T;
        }

        public void AddEventListener(string name, Callback<object> callback)
        {
            if (listeners == null)
            {
                listeners = new List<KeyValuePair<string, Callback<object>>>();
            }
            listeners.Add(new KeyValuePair<string, Callback<object>>(name, callback));
            EventManager.GetInstance.AddEventListener(name, callback);
        }

        public void DispatchEvent(string name, object data = null)
        {
            EventManager.GetInstance.DispatchEvent(name, data);
        }

        public void doOnce(float seconds, Callback<object> callback)
        {
            addTimer(seconds, 1, callback);
        }

        /// <summary>
        /// Calls every interval seconds, repeat times (0 = until cleared).
        /// </summary>
        public void doLoop(float seconds, Callback<object> callback, int repeat = 0)
        {
            addTimer(seconds, repeat, callback);
        }

        /// <summary>
        /// Calls now, then every interval seconds until cleared.
        /// </summary>
        public void doLoopBegin(float seconds, Callback<object> callback)
        {
            addTimer(seconds, 0, callback);
            if (!disposed)
            {
                callback(null);
            }
        }

        public void clearTimer(Callback<object> callback)
        {
            TimerCallback t;
            if (timers != null && timers.TryGetValue(callback, out t))
            {
                timers.Remove(callback);
                Timers.inst.Remove(t);
            }
        }

        void addTimer(float seconds, int repeat, Callback<object> callback)
        {
            if (disposed)
            {
                return;
            }
            clearTimer(callback);
            if (timers == null)
            {
                timers = new Dictionary<Callback<object>, TimerCallback>();
            }
            int left = repeat;
            TimerCallback t = param =>
            {
                // The last call forgets the timer first, so the callback may start it again.
                if (repeat > 0 && --left <= 0)
                {
                    clearTimer(callback);
                }
                callback(param);
            };
            timers[callback] = t;
            Timers.inst.Add(seconds, repeat, t, null);
        }

        public void SetVisible(bool value)
        {
            if (obj != null)
            {
                obj.visible = value;
            }
        }

        public void SetEnabled(bool value)
        {
            if (obj != null)
            {
                obj.enabled = value;
            }
        }

        public virtual void Dispose()
        {
            if (disposed)
            {
                return;
            }
            disposed = true;
            if (timers != null)
            {
                foreach (TimerCallback t in timers.Values)
                {
                    Timers.inst.Remove(t);
                }
                timers = null;
            }
            if (listeners != null)
            {
                foreach (var l in listeners)
                {
                    EventManager.GetInstance.RemoveEventListener(l.Key, l.Value);
                }
                listeners = null;
            }
            if (children != null)
            {
                foreach (BaseComponent c in children)
                {
                    c.Dispose();
                }
                children = null;
            }
        }
    }

    /// <summary>
    /// Logic that creates its own view from a package and owns it: the view goes with Dispose.
    /// </summary>
    public class BaseSprite : BaseComponent
    {
        public GComponent view { get { return comp; } }
        // The root view of the created component.
        public GComponent mainView { get { return comp; } }

        GGraph blocker;
        protected GTweener openCloseTween;

        /// <summary>
        /// Creates the view on the next frame in layer, then calls onComplete. modal puts a
        /// full-screen blocker below it; touchThrough lets touches pass to what is below (guides,
        /// which point at a control of the screen underneath).
        /// </summary>
        protected void createUIAsync(string pkg, string name, Callback onComplete, bool modal = false, string layer = "Main", bool touchThrough = false)
        {
            Timers.inst.CallLater(p =>
            {
                if (disposed)
                {
                    return;
                }
                build(pkg, name, layer, modal);
                view.touchable = !touchThrough;
                onComplete?.Invoke();
            }, null);
        }

        protected void build(string pkg, string name, string layerName, bool modal)
        {
            if (UIPackage.GetByName(pkg) == null)
            {
                UIPackage.AddPackage("UI/" + pkg);
            }
            GComponent layer = LayerManager.getInst().getLayer(layerName);
            if (modal)
            {
                blocker = new GGraph();
                blocker.name = "modal";
                blocker.SetSize(layer.width, layer.height);
                layer.AddChild(blocker);
            }
            obj = UIPackage.CreateObject(pkg, name);
            layer.AddChild(obj);
        }

        public override void Dispose()
        {
            if (disposed)
            {
                return;
            }
            base.Dispose();
            openCloseTween?.Kill();
            openCloseTween = null;
            blocker?.Dispose();
            blocker = null;
            obj?.Dispose();
        }
    }

    /// <summary>
    /// A dialog centred in its layer ("Window", or "Top" for createUI_Top).
    /// </summary>
    public class BaseWindow : BaseSprite
    {
        /// <summary>Dispatched (with the window as data) by every window that opens with notify.</summary>
        public static string eventNameOnOpen;

        public bool showCloseAnimation;
        bool closing;

        /// <summary>
        /// modal: a full-screen blocker below the window. anim: open (and close) scale animation;
        /// windows that stop time pass false. notify: dispatch eventNameOnOpen, so other windows
        /// close their ads (false for overlays: loading, floating tip, last-chapter animation).
        /// onShown runs after OnShown, once the window is shown.
        /// </summary>
        protected void createUI(string pkg, string name, Callback onComplete, bool modal = true, bool anim = true, bool notify = true, Callback onShown = null)
        {
            open(pkg, name, "Window", onComplete, modal, anim, notify, onShown);
        }

        protected void createUI_Top(string pkg, string name, Callback onComplete, bool modal = true, bool anim = true, bool notify = true, Callback onShown = null)
        {
            open(pkg, name, "Top", onComplete, modal, anim, notify, onShown);
        }

        void open(string pkg, string name, string layerName, Callback onComplete, bool modal, bool anim, bool notify, Callback onShown)
        {
            build(pkg, name, layerName, modal);
            GComponent layer = view.parent;
            view.SetXY((int)((layer.width - view.width) / 2), (int)((layer.height - view.height) / 2));
            showCloseAnimation = anim;
            // Dispatched before onComplete, so the listeners a window adds there hear only later windows.
            if (notify && !string.IsNullOrEmpty(eventNameOnOpen))
            {
                EventManager.GetInstance.DispatchEvent(eventNameOnOpen, this);
            }
            onComplete?.Invoke();
            if (disposed || closing)
            {
                return;
            }
            Callback shown = () =>
            {
                openCloseTween = null;
                OnShown();
                onShown?.Invoke();
            };
            if (anim)
            {
                view.SetPivot(0.5f, 0.5f);
                view.scale = new Vector2(0.8f, 0.8f);
                openCloseTween = view.TweenScale(Vector2.one, 0.2f).OnComplete(() => shown());
            }
            else
            {
                shown();
            }
        }

        public virtual void OnShown()
        {
        }

        public void Close()
        {
            if (disposed || closing)
            {
                return;
            }
            closing = true;
            openCloseTween?.Kill();
            openCloseTween = null;
            if (showCloseAnimation && view != null)
            {
                openCloseTween = view.TweenScale(new Vector2(0.8f, 0.8f), 0.15f).OnComplete(() => Dispose());
            }
            else
            {
                Dispose();
            }
        }

        public void CloseImmediate()
        {
            Dispose();
        }
    }
}
