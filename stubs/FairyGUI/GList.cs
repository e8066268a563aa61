// Stand-in for the FairyGUI UI library: GList (pooled and virtual lists in one row or column) and its ScrollPane.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FairyGUI
{
    /// <summary>
    /// Imitates FairyGUI's list: pooled children laid out in one row or column, and a virtual mode
    /// that keeps only the items in view and renders them again as the scroll position changes.
    /// </summary>
    public delegate void ListItemRenderer(int index, GObject item);

    public class ScrollPane
    {
        readonly GList owner;

        internal ScrollPane(GList owner)
        {
            this.owner = owner;
            onScroll = new EventListener(this);
        }

        public float posX { get; internal set; }
        public float posY { get; internal set; }
        public EventListener onScroll { get; private set; }

    }

    // Items sit one after another from 0 along x (layout "row") or y ("column", the default), in content
    // positions; the scroll moves the content. A virtual list holds only the items in view.
    public class GList : GComponent
    {
        public string defaultItem;
        public ListItemRenderer itemRenderer;
        internal bool horizontal;

        bool isVirtual;
        int _numItems;
        float itemLength;
        readonly List<GObject> pool = new List<GObject>();
        readonly Dictionary<GObject, int> itemIndex = new Dictionary<GObject, int>();

        public GList()
        {
            scrollPane = new ScrollPane(this);
        }

        public ScrollPane scrollPane { get; private set; }
        public float viewWidth { get { return width; } }

        internal override Vector2 scrollOffset { get { return new Vector2(scrollPane.posX, scrollPane.posY); } }

        float scrollPos { get { return horizontal ? scrollPane.posX : scrollPane.posY; } }
        float viewLength { get { return horizontal ? width : height; } }
        int count { get { return isVirtual ? _numItems : children.Count; } }

        float ItemStart(int i)
        {
            return isVirtual ? i * itemLength : horizontal ? children[i].x : children[i].y;
        }

        float ItemLength(int i)
        {
            return isVirtual ? itemLength : horizontal ? children[i].width : children[i].height;
        }

        float contentLength { get { return count == 0 ? 0 : ItemStart(count - 1) + ItemLength(count - 1); } }

        public void SetVirtual()
        {
            if (isVirtual)
            {
                return;
            }
            RemoveChildrenToPool();
            isVirtual = true;
            GObject sample = GetFromPool(null);
            itemLength = Math.Max(1, horizontal ? sample.width : sample.height);
            pool.Add(sample);
        }

        // Virtual: how many items the list shows through itemRenderer. Otherwise: its children, made
        // (or pooled) to that count and each rendered.
        public int numItems
        {
            get { return count; }
            set
            {
                if (isVirtual)
                {
                    _numItems = value;
                    Refresh(true);
                    return;
                }
                while (children.Count < value)
                {
                    AddItemFromPool();
                }
                RemoveChildrenToPool(value);
                for (int i = 0; itemRenderer != null && i < value; i++)
                {
                    itemRenderer(i, children[i]);
                }
            }
        }

        public GObject AddItemFromPool(string url = null)
        {
            return AddChild(GetFromPool(url));
        }

        internal GObject GetFromPool(string url)
        {
            url = url ?? defaultItem;
            GObject obj = pool.Find(o => o.resourceURL == url);
            if (obj != null)
            {
                pool.Remove(obj);
                return obj;
            }
            obj = UIPackage.CreateObjectFromURL(url);
            if (obj == null)
            {
                throw new Exception("FairyGUI: list '" + name + "' cannot create item '" + url + "'");
            }
            return obj;
        }

        public void RemoveChildToPool(GObject child)
        {
            RemoveChild(child);
            pool.Add(child);
        }

        public void RemoveChildrenToPool(int beginIndex = 0, int endIndex = -1)
        {
            if (endIndex < 0 || endIndex >= children.Count)
            {
                endIndex = children.Count - 1;
            }
            for (int i = beginIndex; i <= endIndex; i++)
            {
                RemoveChildToPool(children[beginIndex]);
            }
        }

        // Virtual: the index of the first item in view; otherwise the child index.
        public int GetFirstChildInView()
        {
            float pos = scrollPos;
            for (int i = 0; i < count; i++)
            {
                if (ItemStart(i) + ItemLength(i) > pos + 0.01f)
                {
                    return i;
                }
            }
            return -1;
        }

        // Scrolls so that the item is the first in view (as far as the content allows); onScroll fires if the position changed.
        public void ScrollToView(int index, bool ani = false, bool setFirst = false)
        {
            // Here ani and setFirst are ignored and the item is always put first at once, whereas
            // FairyGUI animates the scroll when ani is true and, without setFirst, scrolls only as
            // far as needed to show the item.
            if (index >= 0 && index < count)
            {
                SetScroll(horizontal, ItemStart(index));
            }
        }

        internal void SetScroll(bool xAxis, float value)
        {
            float max = xAxis == horizontal ? Math.Max(0, contentLength - viewLength) : 0;
            value = Math.Max(0, Math.Min(max, value));
            if (Math.Abs(value - (xAxis ? scrollPane.posX : scrollPane.posY)) < 0.001f)
            {
                return;
            }
            if (xAxis)
            {
                scrollPane.posX = value;
            }
            else
            {
                scrollPane.posY = value;
            }
            if (isVirtual)
            {
                Refresh(false);
            }
            scrollPane.onScroll.Call();
        }

        // Lays out the children of a list that is not virtual.
        internal override void ChildrenChanged()
        {
            if (isVirtual)
            {
                return;
            }
            // Items follow one another with no gap; FairyGUI can space lines and columns with
            // lineGap and columnGap, which this stub lacks.
            float p = 0;
            foreach (GObject c in children)
            {
                c.SetXY(horizontal ? p : 0, horizontal ? 0 : p);
                p += horizontal ? c.width : c.height;
            }
        }

        // Keeps the children of the items in view: items staying in view are kept (and rendered again
        // when all), the others go back to the pool, new ones come from it and are rendered.
        void Refresh(bool all)
        {
            float max = Math.Max(0, _numItems * itemLength - viewLength);
            if (scrollPos > max)
            {
                scrollPane.posX = horizontal ? max : 0;
                scrollPane.posY = horizontal ? 0 : max;
            }
            int first = (int)(scrollPos / itemLength + 0.001f);
            int end = first;
            while (end < _numItems && end * itemLength < scrollPos + viewLength - 0.01f)
            {
                end++;
            }
            var keep = new Dictionary<int, GObject>();
            foreach (GObject c in children)
            {
                int i;
                if (itemIndex.TryGetValue(c, out i) && i >= first && i < end && !keep.ContainsKey(i))
                {
                    keep[i] = c;
                }
                else
                {
                    c.parent = null;
                    itemIndex.Remove(c);
                    pool.Add(c);
                }
            }
            children.Clear();
            for (int i = first; i < end; i++)
            {
                GObject c;
                bool fresh = !keep.TryGetValue(i, out c);
                if (fresh)
                {
                    c = GetFromPool(null);
                    c.parent = this;
                }
                children.Add(c);
                itemIndex[c] = i;
                c.SetXY(horizontal ? i * itemLength : 0, horizontal ? 0 : i * itemLength);
                if ((fresh || all) && itemRenderer != null)
                {
                    itemRenderer(i, c);
                }
            }
        }

        public override void Dispose()
        {
            if (isDisposed)
            {
                return;
            }
            base.Dispose();
            foreach (GObject o in pool)
            {
                o.Dispose();
            }
            pool.Clear();
        }
    }
}
