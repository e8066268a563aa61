// Stand-in for the FairyGUI UI library: GObject (the display tree node), its display object and the plain kinds.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FairyGUI
{
    // What a renderer would draw for an object; here only whether it is alive.
    public class DisplayObject
    {
        public bool isDisposed { get; private set; }

        public virtual void Dispose()
        {
            isDisposed = true;
        }
    }

    // Shows an engine object inside the UI; disposing the wrapper destroys the object, as its parent would.
    public class GoWrapper : DisplayObject
    {
        public GameObject wrapTarget { get; private set; }

        public GoWrapper(GameObject go)
        {
            wrapTarget = go;
        }

        public override void Dispose()
        {
            if (!isDisposed && wrapTarget)
            {
                UnityEngine.Object.Destroy(wrapTarget);
            }
            base.Dispose();
        }
    }

    public class GObject
    {
        public string name = "";
        public object data;
        public bool draggable;
        public bool fairyBatching;
        public bool grayed;
        public bool touchable = true;
        public bool visible = true;
        public float rotation;
        public float alpha = 1;

        float _x, _y, _width, _height;
        bool _enabled = true;
        EventListener _onClick, _onTouchBegin, _onDragStart, _onDragEnd;

        public GComponent parent { get; internal set; }
        public string resourceURL { get; internal set; }
        public DisplayObject displayObject { get; protected set; } = new DisplayObject();
        public bool isDisposed { get; private set; }
        public Vector2 scale { get; set; } = Vector2.one;
        public Vector2 pivot { get; set; }

        public virtual string text { get; set; }
        public virtual string icon { get; set; }

        public float x { get { return _x; } set { SetXY(value, _y); } }
        public float y { get { return _y; } set { SetXY(_x, value); } }
        public Vector2 xy { get { return new Vector2(_x, _y); } set { SetXY(value.x, value.y); } }
        public Vector3 position { get { return new Vector3(_x, _y, 0); } set { SetXY(value.x, value.y); } }
        public float width { get { return _width; } set { SetSize(value, _height); } }
        public float height { get { return _height; } set { SetSize(_width, value); } }
        public Vector2 size { get { return new Vector2(_width, _height); } set { SetSize(value.x, value.y); } }

        // Disabling also greys the object and keeps touches from it and its children.
        public bool enabled { get { return _enabled; } set { _enabled = value; grayed = !value; } }

        public EventListener onClick { get { return _onClick ?? (_onClick = new EventListener(this)); } }
        public EventListener onTouchBegin { get { return _onTouchBegin ?? (_onTouchBegin = new EventListener(this)); } }
        public EventListener onDragStart { get { return _onDragStart ?? (_onDragStart = new EventListener(this)); } }
        public EventListener onDragEnd { get { return _onDragEnd ?? (_onDragEnd = new EventListener(this)); } }

        public GComponent asCom { get { return this as GComponent; } }
        public GButton asButton { get { return this as GButton; } }
        public GLabel asLabel { get { return this as GLabel; } }
        public GProgressBar asProgress { get { return this as GProgressBar; } }
        public GComboBox asComboBox { get { return this as GComboBox; } }
        public GList asList { get { return this as GList; } }
        public GTextField asTextField { get { return this as GTextField; } }
        public GRichTextField asRichTextField { get { return this as GRichTextField; } }
        public GTextInput asTextInput { get { return this as GTextInput; } }
        public GLoader asLoader { get { return this as GLoader; } }
        public GGraph asGraph { get { return this as GGraph; } }
        public GImage asImage { get { return this as GImage; } }

        public void SetXY(float xv, float yv)
        {
            _x = xv;
            _y = yv;
        }

        public void SetSize(float wv, float hv, bool ignorePivot = false)
        {
            _width = wv;
            _height = hv;
        }

        public void SetScale(float sx, float sy)
        {
            scale = new Vector2(sx, sy);
        }

        public void SetPivot(float px, float py, bool asAnchor = false)
        {
            pivot = new Vector2(px, py);
        }

        // Batching is a renderer matter; there is nothing to rebuild here.
        public void InvalidateBatchingState()
        {
        }

        // Global = root (GRoot) space: the positions of the object and its ancestors, less the scroll of lists on the way.
        public Vector2 LocalToGlobal(Vector2 pt)
        {
            for (GObject o = this; o != null && !(o is GRoot); o = o.parent)
            {
                pt += o.xy;
                if (o.parent != null)
                {
                    pt -= o.parent.scrollOffset;
                }
            }
            return pt;
        }

        public Vector2 GlobalToLocal(Vector2 pt)
        {
            return pt - LocalToGlobal(Vector2.zero);
        }

        public void RemoveFromParent()
        {
            if (parent != null)
            {
                parent.RemoveChild(this);
            }
        }

        public GTweener TweenMove(Vector2 endValue, float duration)
        {
            Vector2 s = xy;
            return new GTweener(this, duration, t => xy = s + (endValue - s) * t);
        }

        public GTweener TweenMoveX(float endValue, float duration)
        {
            float s = _x;
            return new GTweener(this, duration, t => x = s + (endValue - s) * t);
        }

        public GTweener TweenMoveY(float endValue, float duration)
        {
            float s = _y;
            return new GTweener(this, duration, t => y = s + (endValue - s) * t);
        }

        public GTweener TweenScale(Vector2 endValue, float duration)
        {
            Vector2 s = scale;
            return new GTweener(this, duration, t => scale = s + (endValue - s) * t);
        }

        public GTweener TweenResize(Vector2 endValue, float duration)
        {
            Vector2 s = size;
            return new GTweener(this, duration, t => size = s + (endValue - s) * t);
        }

        public GTweener TweenRotate(float endValue, float duration)
        {
            float s = rotation;
            return new GTweener(this, duration, t => rotation = s + (endValue - s) * t);
        }

        // Leaves its parent, stops its tweens and drops its display object.
        public virtual void Dispose()
        {
            if (isDisposed)
            {
                return;
            }
            isDisposed = true;
            RemoveFromParent();
            GTweener.KillAll(this);
            displayObject.Dispose();
        }

        // The display gear (view attribute gear="controller:page,page"): the object shows only while the
        // controller of that name on the nearest ancestor having it is on one of those pages.
        internal string gearController;
        internal int[] gearPages;

        // Visible and shown by its display gear.
        public bool internalVisible
        {
            get
            {
                if (!visible)
                {
                    return false;
                }
                for (GComponent p = parent; gearController != null && p != null; p = p.parent)
                {
                    Controller c = p.GetController(gearController);
                    if (c != null)
                    {
                        return Array.IndexOf(gearPages, c.selectedIndex) >= 0;
                    }
                }
                return true;
            }
        }

        // Stand-in's own (host input): true when a touch can reach the object: it is under GRoot, it and
        // its ancestors are shown, touchable and enabled, and no touchable graph covering the whole
        // screen (a modal blocker) is drawn above it.
        public bool canTouch
        {
            get
            {
                for (GObject o = this; o != null; o = o.parent)
                {
                    if (!o.internalVisible || !o.touchable || !o._enabled)
                    {
                        return false;
                    }
                    if (o is GRoot)
                    {
                        bool above = false;
                        return !BlockedAbove(GRoot.inst, ref above);
                    }
                }
                return false;
            }
        }

        // Walks the tree in drawing order; after this object, a shown, touchable full-screen graph blocks it.
        bool BlockedAbove(GObject o, ref bool above)
        {
            if (o == this)
            {
                above = true;
                return false;
            }
            if (!o.internalVisible || !o.touchable)
            {
                return false;
            }
            if (above && o is GGraph)
            {
                Vector2 p = o.LocalToGlobal(Vector2.zero);
                return p.x <= 0 && p.y <= 0 && p.x + o.width >= GRoot.inst.width && p.y + o.height >= GRoot.inst.height;
            }
            GComponent com = o as GComponent;
            for (int i = 0; com != null && i < com.numChildren; i++)
            {
                if (BlockedAbove(com.GetChildAt(i), ref above))
                {
                    return true;
                }
            }
            return false;
        }

        // Stand-in's own (host input): a touch at a global point (default: the object's centre) sets
        // Stage.inst.touchPosition and fires onTouchBegin here and on every ancestor. False if it cannot be touched.
        public bool SimulateTouchBegin(Vector2? at = null)
        {
            if (!canTouch)
            {
                return false;
            }
            Stage.inst.touchPosition = at ?? LocalToGlobal(size / 2);
            Bubble(o => o._onTouchBegin);
            return true;
        }

        // Stand-in's own (host input): a tap: touch begin, the object's own reaction (a button toggles or
        // selects), then onClick here and on every ancestor. False if it cannot be touched.
        public bool SimulateClick(Vector2? at = null)
        {
            if (!SimulateTouchBegin(at))
            {
                return false;
            }
            if (!isDisposed)
            {
                OnTap();
                Bubble(o => o._onClick);
            }
            return true;
        }

        // Stand-in's own (host input): drags a draggable object so its centre lands on a global point:
        // touch begin, onDragStart, the move, onDragEnd. False if it is not draggable or cannot be touched.
        public bool SimulateDrag(Vector2 to)
        {
            if (!draggable || !SimulateTouchBegin())
            {
                return false;
            }
            _onDragStart?.Call();
            if (isDisposed || !draggable)
            {
                return true;
            }
            xy = (parent != null ? parent.GlobalToLocal(to) : to) - size / 2;
            Stage.inst.touchPosition = to;
            _onDragEnd?.Call();
            return true;
        }

        internal virtual void OnTap()
        {
        }

        void Bubble(Func<GObject, EventListener> pick)
        {
            var chain = new List<GObject>();
            for (GObject o = this; o != null; o = o.parent)
            {
                chain.Add(o);
            }
            foreach (GObject o in chain)
            {
                pick(o)?.Dispatch(this, null);
            }
        }
    }

    public class GTextField : GObject
    {
    }

    public class GRichTextField : GTextField
    {
    }

    public class GTextInput : GTextField
    {
        EventListener _onChanged;

        public EventListener onChanged { get { return _onChanged ?? (_onChanged = new EventListener(this)); } }

        // Stand-in's own (host input): the player types a new text.
        public void SimulateInput(string value)
        {
            text = value;
            _onChanged?.Call();
        }
    }

    public class GImage : GObject
    {
        public float fillAmount = 1;
    }

    public class GLoader : GObject
    {
        public string url;

        public override string icon { get { return url; } set { url = value; } }
    }

    public class GGraph : GObject
    {
        // The object shown instead of the graph's own display; the previous one is disposed.
        public void SetNativeObject(DisplayObject obj)
        {
            if (displayObject != obj)
            {
                displayObject.Dispose();
            }
            displayObject = obj ?? new DisplayObject();
        }
    }
}
