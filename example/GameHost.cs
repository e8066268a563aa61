// The engine's part for the game in src/: registers what each scene holds, runs the frames and turns
// typed commands into the input the engine and the UI library would deliver. The tests use it too.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using FairyGUI;
using HitBall;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Builds and drives the game without a window. Start resets engine and UI state, registers a
/// builder for the main scene and for each battle scene, loads the main scene and lets it settle;
/// Execute and Show only work on the scene Start or the game has loaded. Execute splits a typed
/// line, turns it into simulated UI or engine input, then runs a few frames. The engine mouse is
/// shared state here: touch, click and drag move it to the object's centre before acting. Show and
/// the UI lookups share one naming scheme, so any label Show prints can be passed back as a path.
/// </summary>
public static class GameHost
{
    /// <summary>
    /// Seconds per engine step; Run turns a duration into a count of these steps.
    /// </summary>
    public const float FRAME = 1f / 30;

    // A fresh start: clean engine and UI, the given prefs file, the scenes registered, Hitball_Main loaded.
    public static void Start(string prefsPath)
    {
        EngineHost.Reset();
        Stage.Reset();
        EngineHost.prefsPath = prefsPath;
        // The builder runs when this scene loads: a camera first, then GameCtrl and HitBallUI.
        EngineHost.RegisterScene("Hitball_Main", () =>
        {
            AddCamera();
            new GameObject("GameCtrl").AddComponent<GameCtrl>();
            new GameObject("HitBallUI").AddComponent<HitBallUI>();
        });
        // One battle scene per map row, all built by BuildBattle. For example, three rows give
        // Hitball_Battle1 to Hitball_Battle3.
        for (int id = 1; id <= DataConfig.LV_CHENG_COUNT; id++)
        {
            EngineHost.RegisterScene("Hitball_Battle" + id, BuildBattle);
        }
        SceneManager.LoadScene("Hitball_Main");
        // Half a second is 15 frames, so the main scene's components have started before the first
        // command arrives.
        Run(0.5f);
    }

    static void AddCamera()
    {
        var cam = new GameObject("Main Camera");
        // Unity's Camera.main finds a camera by this tag.
        cam.tag = "MainCamera";
        cam.transform.position = new Vector3(0, 0.3f, -1);
        cam.AddComponent<Camera>();
    }

    static Transform AddChild(Transform parent, string name)
    {
        var t = new GameObject(name).transform;
        // Passing false keeps the new child at its parent's origin rather than at its old world
        // position.
        t.SetParent(parent, false);
        return t;
    }

    // A battle scene: camera, the "changjing" set (tank mount, shell mount, chapter mount, bounds), a ground,
    // then BattleCtrl (which finds "changjing" in its Awake) and the UI.
    static void BuildBattle()
    {
        AddCamera();
        var env = new GameObject("changjing").transform;
        var tank = AddChild(env, "tank");
        AddChild(tank, "tankPos");
        AddChild(tank, "paodanPos");
        AddChild(env, "jiazi");
        AddChild(env, "bounds");
        var ground = new GameObject("ground");
        // BattleAmmo ends a shell's flight when it touches an object with this tag.
        ground.tag = "xxtk_ground";
        ground.transform.position = new Vector3(0, -1, 5);
        ground.AddComponent<BoxCollider>();
        new GameObject("BattleCtrl").AddComponent<BattleCtrl>();
        new GameObject("HitBallUI").AddComponent<HitBallUI>();
    }

    // Lets the given seconds pass in frames of FRAME seconds; stops when the game quits.
    public static void Run(float seconds)
    {
        // The small epsilon keeps float error from adding a frame: 0.5 s gives ceil(15 - 0.001) =
        // 15 frames. Zero or negative seconds runs no frame. A quit is checked before each frame.
        for (int i = (int)Math.Ceiling(seconds / FRAME - 1e-3); i > 0 && !EngineHost.quitRequested; i--)
        {
            EngineHost.Step(FRAME);
        }
    }

    // Runs one typed command, then a few frames; returns what it prints.
    public static string Execute(string line)
    {
        // At most three parts: the command, the first argument, and the rest kept whole, so text
        // for "type" may contain spaces. A blank line runs no frames.
        string[] a = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
        if (a.Length == 0)
        {
            return "";
        }
        try
        {
            string output = Command(a);
            // Frames run only after a command succeeds. A failing command returns its message and
            // leaves time standing still.
            Run(0.2f);
            return output;
        }
        catch (Exception e)
        {
            return "error: " + e.Message + "\n";
        }
    }

    static string Command(string[] a)
    {
        // A missing argument becomes "", which then fails in the lookup that needs it.
        string arg = a.Length > 1 ? a[1] : "";
        switch (a[0])
        {
            case "show":
                return Show();
            case "wait":
                // Invariant culture, so "0.5" parses the same under any system locale.
                Run(float.Parse(arg, CultureInfo.InvariantCulture));
                return "";
            case "key":
                if (arg != "escape")
                {
                    throw new Exception("unknown key " + arg);
                }
                EngineHost.PressKey(KeyCode.Escape);
                return "";
            case "click":
                Check(Touch(FindUI(arg)).SimulateClick(), arg);
                return "";
            case "touch":
                Check(Touch(FindUI(arg)).SimulateTouchBegin(), arg);
                return "";
            case "drag":
                // The first argument is the object dragged, the third the object it is dropped on,
                // at that object's centre.
                GObject target = FindUI(Third(a));
                Check(Touch(FindUI(arg)).SimulateDrag(target.LocalToGlobal(target.size / 2)), arg);
                return "";
            case "select":
                GComboBox combo = FindUI(arg) as GComboBox ?? throw new Exception(arg + " is no combo box");
                int i = Array.IndexOf(combo.values, Third(a));
                // A value match is tried first, then the shown item text. When neither matches,
                // the index passed on is -1.
                combo.SimulateSelect(i >= 0 ? i : Array.IndexOf(combo.items, Third(a)));
                return "";
            case "type":
                GTextInput input = FindUI(arg) as GTextInput ?? throw new Exception(arg + " is no text input");
                input.SimulateInput(a.Length > 2 ? a[2] : "");
                return "";
            case "scroll":
                GList list = FindUI(arg) as GList ?? throw new Exception(arg + " is no list");
                // The third argument is the item index to bring into view.
                list.ScrollToView(int.Parse(Third(a), CultureInfo.InvariantCulture));
                return "";
            case "contact":
                EngineHost.Contact(FindScene(arg), FindScene(Third(a)));
                return "";
            default:
                throw new Exception("unknown command " + a[0] + " (show, click, touch, drag, select, type, scroll, key, contact, wait, quit)");
        }
    }

    static string Third(string[] a)
    {
        // Used by every command that needs a second argument, so they all fail the same way.
        return a.Length > 2 ? a[2] : throw new Exception("missing argument");
    }

    static void Check(bool done, string path)
    {
        if (!done)
        {
            throw new Exception(path + " cannot be touched");
        }
    }

    // The engine's mouse follows the touch (screen origin bottom-left), as the battle aims with it.
    static GObject Touch(GObject obj)
    {
        Vector2 p = obj.LocalToGlobal(obj.size / 2);
        // UI y grows down from the top while the engine's mouse y grows up from the bottom. On a
        // 480-pixel-high screen, a UI point at y = 100 becomes mouse y = 380.
        EngineHost.mousePosition = new Vector3(p.x, Screen.height - p.y, 0);
        return obj;
    }

    // Names as show prints them: the object's name (its kind when it has none), and "#n" for the n-th of
    // a name in reading order (top to bottom, left to right), which stays put when the game reorders layers.
    static List<KeyValuePair<string, GObject>> Named(GComponent com)
    {
        GObject[] children = com.GetChildren();
        Func<GObject, string> baseName = o => string.IsNullOrEmpty(o.name) ? Kind(o) : o.name;
        var list = new List<KeyValuePair<string, GObject>>();
        foreach (GObject c in children)
        {
            // Only visible children with the same base name count, sorted by y and then x. Two
            // visible "btn" at y = 10 and y = 50 become btn#0 and btn#1, and a lone one keeps its
            // plain name.
            GObject[] twins = children.Where(o => o.internalVisible && baseName(o) == baseName(c)).OrderBy(o => o.y).ThenBy(o => o.x).ToArray();
            list.Add(new KeyValuePair<string, GObject>(twins.Length > 1 ? baseName(c) + "#" + Array.IndexOf(twins, c) : baseName(c), c));
        }
        return list;
    }

    public static GObject FindUI(string path)
    {
        GObject cur = GRoot.inst;
        foreach (string part in path.Split('/'))
        {
            GComponent com = cur as GComponent;
            // Each path segment picks the first visible child with that label. Stepping into
            // something that is not a component gives null, which is reported as nothing on
            // screen.
            cur = com == null ? null : Named(com).FirstOrDefault(p => p.Key == part && p.Value.internalVisible).Value;
            if (cur == null)
            {
                throw new Exception("nothing on screen at " + path);
            }
        }
        return cur;
    }

    public static GameObject FindScene(string path)
    {
        // The first segment names a root object. The rest goes to Transform.Find as a relative
        // path, tried on each root of that name until one matches.
        string[] parts = path.Split(new[] { '/' }, 2);
        foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
        {
            if (t.parent == null && t.name == parts[0])
            {
                Transform found = parts.Length > 1 ? t.Find(parts[1]) : t;
                if (found != null)
                {
                    return found.gameObject;
                }
            }
        }
        throw new Exception("no scene object at " + path);
    }

    static string Kind(GObject o)
    {
        // Subclasses are tested before their bases: the button, label, progress, combo and list
        // checks come before the plain component check, and text input comes before text field.
        return o is GButton ? "button" : o is GLabel ? "label" : o is GProgressBar ? "progress" : o is GComboBox ? "combo"
            : o is GList ? "list" : o is GComponent ? "com" : o is GLoader ? "loader" : o is GGraph ? "graph"
            : o is GImage ? "image" : o is GTextInput ? "input" : o is GRichTextField ? "richtext" : o is GTextField ? "text" : "object";
    }

    // The visible UI tree (layers first), then the scene's objects, the ads on screen and the music playing.
    public static string Show()
    {
        var sb = new StringBuilder();
        foreach (var p in Named(GRoot.inst))
        {
            ShowUI(sb, p.Key, p.Value, 0);
        }
        sb.AppendLine("scene " + SceneManager.GetActiveScene().name + ":");
        foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
        {
            if (t.parent == null)
            {
                ShowScene(sb, t, 1);
            }
        }
        sb.AppendLine("ads: " + string.Join(", ", ADManager.Instance.openAds));
        // Only playing sources are listed, each with its clip name and volume, for example "vol
        // 0.5".
        sb.AppendLine("music: " + string.Join(", ", UnityEngine.Object.FindObjectsOfType<AudioSource>().Where(a => a.isPlaying)
            .Select(a => a.clip.name + " vol " + a.volume.ToString("0.##", CultureInfo.InvariantCulture))));
        return sb.ToString();
    }

    static void ShowUI(StringBuilder sb, string label, GObject o, int depth)
    {
        if (!o.internalVisible)
        {
            return;
        }
        sb.Append(' ', depth * 2).Append(label).Append(" [").Append(Kind(o)).Append(']');
        // A combo box shows its selected value rather than its text.
        string text = o is GComboBox cb ? cb.value : o.text;
        if (!string.IsNullOrEmpty(text))
        {
            sb.Append(" \"").Append(text.Replace("\n", "\\n")).Append('"');
        }
        if (!string.IsNullOrEmpty(o.icon))
        {
            // Only the part after the last '/' is shown, so "a/b/c" prints as "c".
            sb.Append(" icon=").Append(o.icon.Substring(o.icon.LastIndexOf('/') + 1));
        }
        // Selection is printed only for buttons that are not in common mode, since a common button
        // has no lasting selected state.
        if (o is GButton b && b.mode != ButtonMode.Common && b.selected)
        {
            sb.Append(" selected");
        }
        if (!o.enabled)
        {
            sb.Append(" disabled");
        }
        if (o is GProgressBar pb)
        {
            sb.Append(' ').Append(pb.value.ToString("0.##", CultureInfo.InvariantCulture)).Append('/').Append(pb.max.ToString("0.##", CultureInfo.InvariantCulture));
        }
        // Fill is printed only for a partly filled image.
        if (o is GImage img && img.fillAmount < 1)
        {
            sb.Append(" fill=").Append(img.fillAmount.ToString("0.##", CultureInfo.InvariantCulture));
        }
        GComponent com = o as GComponent;
        if (com != null && com.Controllers.Count > 0)
        {
            // Each controller prints as name=selectedIndex/pageCount.
            sb.Append(" {").Append(string.Join(", ", com.Controllers.Select(c => c.name + "=" + c.selectedIndex + "/" + c.pageCount))).Append('}');
        }
        sb.AppendLine();
        if (com != null)
        {
            foreach (var p in Named(com))
            {
                ShowUI(sb, p.Key, p.Value, depth + 1);
            }
        }
    }

    static void ShowScene(StringBuilder sb, Transform t, int depth)
    {
        // An inactive object hides its whole subtree from the listing.
        if (!t.gameObject.activeSelf)
        {
            return;
        }
        sb.Append(' ', depth * 2).Append(t.name);
        // The default tag is left out to keep the listing short.
        if (t.tag != "Untagged")
        {
            sb.Append(" <").Append(t.tag).Append('>');
        }
        sb.AppendLine();
        for (int i = 0; i < t.childCount; i++)
        {
            ShowScene(sb, t.GetChild(i), depth + 1);
        }
    }
}
