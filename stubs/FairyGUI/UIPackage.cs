// Stand-in for the FairyGUI UI library: UIPackage (the XML view file: items and the objects built from them), PackageItem, NAudioClip and FairyGUI.Utils.XML.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using UnityEngine;
using FairyGUI.Utils;

namespace FairyGUI
{
    /// <summary>
    /// Reads a package's XML text from Resources, keeps each child element of its root as a
    /// PackageItem, and builds GObjects from those items on request. All packages sit in one static
    /// list and are looked up by name, so CreateObject and CreateObjectFromURL find only packages
    /// added earlier. Build picks the object kind from the element name and first applies the item
    /// named by src, if any, and then the element itself. Setup adds controllers, transitions and
    /// child objects before it sets the attributes.
    /// </summary>
    public class PackageItem
    {
        public string name;
        public bool translated;
        public UIPackage owner { get; internal set; }
        internal XmlElement xml;
        internal NAudioClip audio;
    }

    public class NAudioClip
    {
        public AudioClip nativeClip;

        public NAudioClip(AudioClip clip)
        {
            nativeClip = clip;
        }
    }

    // A package is one view file: <package name="..."> holding items (<component>, <image>, <sound>, ...),
    // addressed by the URL ui://<package>/<item>. Element names of children give the kind of object.
    public class UIPackage
    {
        static readonly List<UIPackage> packages = new List<UIPackage>();
        static XML stringsSource;

        readonly List<PackageItem> items = new List<PackageItem>();

        public string name { get; private set; }

        // Loads the TextAsset at assetPath (Resources); a package already added by that name is returned as is.
        public static UIPackage AddPackage(string assetPath)
        {
            // FairyGUI reads a binary package from the asset at assetPath plus "_fui"; this stub
            // loads the TextAsset at assetPath itself and parses it as XML.
            TextAsset asset = Resources.Load<TextAsset>(assetPath);
            if (asset == null)
            {
                throw new Exception("FairyGUI: Cannot load ui package in '" + assetPath + "'");
            }
            var doc = new XmlDocument();
            doc.LoadXml(asset.text);
            string pkgName = doc.DocumentElement.GetAttribute("name");
            UIPackage pkg = GetByName(pkgName);
            if (pkg != null)
            {
                return pkg;
            }
            pkg = new UIPackage { name = pkgName };
            foreach (XmlNode n in doc.DocumentElement.ChildNodes)
            {
                if (n is XmlElement e)
                {
                    pkg.items.Add(new PackageItem { name = e.GetAttribute("name"), owner = pkg, xml = e });
                }
            }
            packages.Add(pkg);
            return pkg;
        }

        public static UIPackage GetByName(string name)
        {
            return packages.Find(p => p.name == name);
        }

        public static List<UIPackage> GetPackages()
        {
            return new List<UIPackage>(packages);
        }

        internal static void RemoveAllPackages()
        {
            packages.Clear();
        }

        public static void SetStringsSource(XML source)
        {
            // This stub only stores the source and never reads it, so built objects keep their
            // untranslated text, unlike FairyGUI, which applies these strings to objects built
            // afterwards.
            stringsSource = source;
        }

        public List<PackageItem> GetItems()
        {
            return items;
        }

        PackageItem GetItem(string itemName)
        {
            return items.Find(i => i.name == itemName);
        }

        static PackageItem GetItem(string pkgName, string itemName)
        {
            UIPackage pkg = GetByName(pkgName);
            return pkg != null ? pkg.GetItem(itemName) : null;
        }

        public static string GetItemURL(string pkgName, string resName)
        {
            return GetItem(pkgName, resName) != null ? "ui://" + pkgName + "/" + resName : null;
        }

        // A <sound> item gives an NAudioClip (the same each time); any other item null.
        public static object GetItemAsset(string pkgName, string resName)
        {
            PackageItem item = GetItem(pkgName, resName);
            // Every item except a sound gives null here, unlike FairyGUI, which also gives assets
            // such as textures for image items.
            if (item == null || item.xml.Name != "sound")
            {
                return null;
            }
            return item.audio ?? (item.audio = new NAudioClip(new AudioClip(resName)));
        }

        // Null when the package (added before) or the item is missing, or the item is not a display object.
        public static GObject CreateObject(string pkgName, string resName)
        {
            PackageItem item = GetItem(pkgName, resName);
            return item != null ? item.owner.Build(item.xml, item) : null;
        }

        public static GObject CreateObjectFromURL(string url)
        {
            if (url == null || !url.StartsWith("ui://"))
            {
                return null;
            }
            int i = url.IndexOf('/', 5);
            return i < 0 ? null : CreateObject(url.Substring(5, i - 5), url.Substring(i + 1));
        }

        static GObject NewObject(string kind)
        {
            switch (kind)
            {
                case "com": return new GComponent();
                case "button": return new GButton();
                case "label": return new GLabel();
                case "progress": return new GProgressBar();
                case "combo": return new GComboBox();
                case "list": return new GList();
                case "loader": return new GLoader();
                case "graph": return new GGraph();
                case "image": return new GImage();
                case "text": return new GTextField();
                case "richtext": return new GRichTextField();
                case "input": return new GTextInput();
                default: return null;
            }
        }

        // Builds a package item (self) or a child element: the kind from the element name (a <component>'s
        // "extends", default com; a plain com with src takes the kind its source extends), 100x100, then the
        // source item's definition, then the element's own.
        GObject Build(XmlElement el, PackageItem self)
        {
            string kind = el.Name == "component" ? el.GetAttribute("extends") : el.Name;
            PackageItem src = self;
            if (el.HasAttribute("src"))
            {
                src = GetItem(el.GetAttribute("src"));
                if (src == null)
                {
                    throw new Exception("FairyGUI: package " + name + " has no item '" + el.GetAttribute("src") + "'");
                }
                if (kind == "com" && src.xml.Name == "component" && src.xml.GetAttribute("extends") != "")
                {
                    kind = src.xml.GetAttribute("extends");
                }
            }
            GObject obj = NewObject(kind == "" ? "com" : kind);
            if (obj == null)
            {
                return null;
            }
            // Each object starts at 100x100 until a width or height attribute sets its size,
            // unlike FairyGUI, which takes the size from the package item.
            obj.SetSize(100, 100);
            if (src != null)
            {
                obj.resourceURL = "ui://" + name + "/" + src.name;
                if (src != self)
                {
                    Setup(obj, src.xml);
                }
            }
            Setup(obj, el);
            return obj;
        }

        // Children first (so a title or icon reaches its part), then the attributes.
        void Setup(GObject obj, XmlElement el)
        {
            GComponent com = obj as GComponent;
            foreach (XmlNode n in el.ChildNodes)
            {
                XmlElement c = n as XmlElement;
                if (c == null)
                {
                    continue;
                }
                if (com == null)
                {
                    throw new Exception("FairyGUI: '" + el.GetAttribute("name") + "' is not a component and cannot hold <" + c.Name + ">");
                }
                if (c.Name == "controller")
                {
                    int pages = c.HasAttribute("pages") ? int.Parse(c.GetAttribute("pages")) : 2;
                    com.Controllers.Add(new Controller(c.GetAttribute("name"), pages) { parent = com });
                }
                else if (c.Name == "transition")
                {
                    com.Transitions.Add(new Transition(com, c.GetAttribute("name"), Num(c.GetAttribute("duration"))));
                }
                else
                {
                    GObject child = Build(c, null);
                    if (child == null)
                    {
                        throw new Exception("FairyGUI: unknown element <" + c.Name + "> in package " + name);
                    }
                    com.AddChild(child);
                }
            }
            foreach (XmlAttribute a in el.Attributes)
            {
                try
                {
                    SetAttribute(obj, a.Name, a.Value);
                }
                catch (InvalidCastException)
                {
                    throw new Exception("FairyGUI: attribute " + a.Name + " does not fit <" + el.Name + " name=\"" + el.GetAttribute("name") + "\">");
                }
            }
        }

        void SetAttribute(GObject obj, string attr, string v)
        {
            switch (attr)
            {
                case "name": obj.name = v; break;
                case "x": obj.x = Num(v); break;
                case "y": obj.y = Num(v); break;
                case "width": obj.width = Num(v); break;
                case "height": obj.height = Num(v); break;
                case "visible": obj.visible = v == "true"; break;
                case "text":
                case "title": obj.text = v; break;
                case "icon": obj.icon = v; break;
                case "pivotX": obj.pivot = new Vector2(Num(v), obj.pivot.y); break;
                case "pivotY": obj.pivot = new Vector2(obj.pivot.x, Num(v)); break;
                case "max": ((GProgressBar)obj).max = Num(v); break;
                case "value": ((GProgressBar)obj).value = Num(v); break;
                case "mode": ((GButton)obj).mode = v == "check" ? ButtonMode.Check : v == "radio" ? ButtonMode.Radio : ButtonMode.Common; break;
                case "controller": ((GButton)obj).controllerName = v; break;
                case "page": ((GButton)obj).page = int.Parse(v); break;
                case "gear":
                    obj.gearController = v.Substring(0, v.IndexOf(':'));
                    obj.gearPages = v.Substring(v.IndexOf(':') + 1).Split(',').Select(int.Parse).ToArray();
                    break;
                case "item": ((GList)obj).defaultItem = v.StartsWith("ui://") ? v : "ui://" + name + "/" + v; break;
                case "layout":
                    ((GList)obj).horizontal = v == "row";
                    ((GList)obj).ChildrenChanged();
                    break;
            }
        }

        static float Num(string v)
        {
            return v == "" ? 0 : float.Parse(v, CultureInfo.InvariantCulture);
        }
    }
}

namespace FairyGUI.Utils
{
    // A parsed XML text (the strings source of UIPackage.SetStringsSource).
    public class XML
    {
        internal readonly XmlElement root;

        public XML(string text)
        {
            var doc = new XmlDocument();
            doc.LoadXml(text);
            root = doc.DocumentElement;
        }
    }
}
