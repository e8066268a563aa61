// Stand-in for the FairyGUI UI library: GComponent (a container with controllers and transitions) and its kinds: button, label, progress bar, combo box.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FairyGUI
{
    public class GComponent : GObject
    {
        internal readonly List<GObject> children = new List<GObject>();

        public List<Controller> Controllers { get; } = new List<Controller>();
        public List<Transition> Transitions { get; } = new List<Transition>();

        public int numChildren { get { return children.Count; } }

        // How far the content is scrolled (lists); children's positions are content positions.
        internal virtual Vector2 scrollOffset { get { return Vector2.zero; } }

        public GObject AddChild(GObject child)
        {
            return AddChildAt(child, children.Count);
        }

        public GObject AddChildAt(GObject child, int index)
        {
            if (child.parent == this)
            {
                SetChildIndex(child, index);
                return child;
            }
            child.RemoveFromParent();
            child.parent = this;
            children.Insert(index, child);
            ChildrenChanged();
            return child;
        }

        public GObject RemoveChild(GObject child, bool dispose = false)
        {
            int i = children.IndexOf(child);
            if (i >= 0)
            {
                RemoveChildAt(i, dispose);
            }
            return child;
        }

        public GObject RemoveChildAt(int index, bool dispose = false)
        {
            GObject child = children[index];
            children.RemoveAt(index);
            child.parent = null;
            ChildrenChanged();
            if (dispose)
            {
                child.Dispose();
            }
            return child;
        }

        public void RemoveChildren(int beginIndex = 0, int endIndex = -1, bool dispose = false)
        {
            if (endIndex < 0 || endIndex >= children.Count)
            {
                endIndex = children.Count - 1;
            }
            for (int i = beginIndex; i <= endIndex; i++)
            {
                RemoveChildAt(beginIndex, dispose);
            }
        }

        // The first direct child with that name; null if none.
        public GObject GetChild(string name)
        {
            return children.Find(c => c.name == name);
        }

        public GObject GetChildAt(int index)
        {
            return children[index];
        }

        public int GetChildIndex(GObject child)
        {
            return children.IndexOf(child);
        }

        public GObject[] GetChildren()
        {
            return children.ToArray();
        }

        public void SetChildIndex(GObject child, int index)
        {
            int old = children.IndexOf(child);
            if (old < 0)
            {
                throw new ArgumentException("Not a child of this container");
            }
            children.RemoveAt(old);
            children.Insert(Math.Max(0, Math.Min(index, children.Count)), child);
            ChildrenChanged();
        }

        // Puts child just before the object now at index.
        public int SetChildIndexBefore(GObject child, int index)
        {
            if (children.IndexOf(child) < index)
            {
                index--;
            }
            SetChildIndex(child, index);
            return index;
        }

        public Controller GetController(string name)
        {
            return Controllers.Find(c => c.name == name);
        }

        public Transition GetTransition(string name)
        {
            return Transitions.Find(t => t.name == name);
        }

        internal virtual void ChildrenChanged()
        {
        }

        // The title/icon parts of buttons and labels: the child of that name, when there is one, holds the value.
        internal string GetPart(string part, string own, bool isIcon)
        {
            GObject c = GetChild(part);
            return c == null ? own : isIcon ? c.icon : c.text;
        }

        internal void SetPart(string part, string value, bool isIcon)
        {
            GObject c = GetChild(part);
            if (c != null && isIcon)
            {
                c.icon = value;
            }
            else if (c != null)
            {
                c.text = value;
            }
        }

        public override void Dispose()
        {
            if (isDisposed)
            {
                return;
            }
            foreach (Transition t in Transitions)
            {
                t.Stop();
            }
            foreach (GObject c in children.ToArray())
            {
                c.parent = null;
                c.Dispose();
            }
            children.Clear();
            base.Dispose();
        }
    }

    public enum ButtonMode
    {
        Common,
        Check,
        Radio
    }

    public class GButton : GComponent
    {
        public ButtonMode mode;
        // A button tied to a controller page (view attributes controller/page) selects that page when clicked.
        internal string controllerName;
        internal int page;

        string _title, _icon;
        bool _selected;
        EventListener _onChanged;

        public EventListener onChanged { get { return _onChanged ?? (_onChanged = new EventListener(this)); } }

        public string title { get { return GetPart("title", _title, false); } set { _title = value; SetPart("title", value, false); } }
        public override string text { get { return title; } set { title = value; } }
        public override string icon { get { return GetPart("icon", _icon, true); } set { _icon = value; SetPart("icon", value, true); } }

        // A common button is never selected; a button tied to a controller is selected on its page.
        public bool selected
        {
            get
            {
                Controller c = relatedController;
                return c != null ? c.selectedIndex == page : _selected;
            }
            // FairyGUI's setter also moves the button's own "button" controller to its up or down
            // page. This stub only stores the flag and, when true, selects the page of the related
            // controller.
            set
            {
                if (mode == ButtonMode.Common)
                {
                    return;
                }
                _selected = value;
                Controller c = relatedController;
                if (value && c != null)
                {
                    c.selectedIndex = page;
                }
            }
        }

        Controller relatedController
        {
            get
            {
                for (GComponent p = parent; controllerName != null && p != null; p = p.parent)
                {
                    Controller c = p.GetController(controllerName);
                    if (c != null)
                    {
                        return c;
                    }
                }
                return null;
            }
        }

        internal override void OnTap()
        {
            if (mode == ButtonMode.Check)
            {
                _selected = !_selected;
                _onChanged?.Call();
            }
            else if (mode == ButtonMode.Radio)
            {
                if (!selected)
                {
                    selected = true;
                    _onChanged?.Call();
                }
            }
            else if (relatedController != null)
            {
                relatedController.selectedIndex = page;
            }
        }
    }

    public class GLabel : GComponent
    {
        string _title, _icon;

        public string title { get { return GetPart("title", _title, false); } set { _title = value; SetPart("title", value, false); } }
        public override string text { get { return title; } set { title = value; } }
        public override string icon { get { return GetPart("icon", _icon, true); } set { _icon = value; SetPart("icon", value, true); } }
    }

    /// <summary>
    /// FairyGUI's max and value are properties whose setters redraw the bar, and value can also be
    /// tweened. Here they are plain fields that change nothing on screen.
    /// </summary>
    public class GProgressBar : GComponent
    {
        public double max = 100;
        public double value;
    }

    public class GComboBox : GComponent
    {
        /// <summary>
        /// In FairyGUI, setting items or values refreshes the shown text for the current selection.
        /// These plain arrays do not, so text changes only when selectedIndex or value is set.
        /// </summary>
        public string[] items = new string[0];
        public string[] values = new string[0];

        int _selectedIndex = -1;
        EventListener _onChanged;

        public EventListener onChanged { get { return _onChanged ?? (_onChanged = new EventListener(this)); } }

        // Setting it does not fire onChanged (only the player's choice does).
        public int selectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                _selectedIndex = value;
                text = value >= 0 && value < items.Length ? items[value] : "";
            }
        }

        public string value
        {
            get { return _selectedIndex >= 0 && _selectedIndex < values.Length ? values[_selectedIndex] : null; }
            set { selectedIndex = Array.IndexOf(values, value); }
        }

        // Stand-in's own (host input): the player picks an entry of the drop-down.
        public void SimulateSelect(int index)
        {
            if (index != _selectedIndex)
            {
                selectedIndex = index;
                _onChanged?.Call();
            }
        }
    }
}
