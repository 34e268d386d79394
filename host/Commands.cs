// The host's commands: tap, click, drag, key, call, wait, show, pause, quit (README lists them).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Commands
{
    const float Step = 0.02f;

    /// <summary>Runs one command line; false when the host should end.</summary>
    public static bool Run(string line)
    {
        var words = Split(line);
        // The verb is lowercased, so commands match in any case, while the arguments keep their
        // case for object paths and names.
        string verb = words[0].ToLowerInvariant();
        var rest = words.Skip(1).ToArray();
        try
        {
            switch (verb)
            {
                case "tap":
                    var target = Need(rest[0]);
                    var p = target.transform.position;
                    // The tap point is the target's world x and z. For example, "tap
                    // BattleTerrain/D4/Slot" taps (0, -300): column D gives -30 + 10 * 3 = 0, row
                    // 4 gives -30 + 30 = 0, and the terrain itself sits at z -300.
                    Input.Tap(new Vector2(p.x, p.z));
                    Engine.Frame(Step);
                    Engine.Frame(Step);
                    break;
                case "click":
                    // Pressable first checks that the object is shown and interactable; then the
                    // Button's onClick listeners are invoked directly rather than through a
                    // pointer event.
                    Pressable(rest[0]).GetComponent<Button>().onClick.Invoke();
                    Engine.Frame(Step);
                    break;
                case "drag":
                    EventSystem.Drag(Pressable(rest[0]), Need(rest[1]));
                    Engine.Frame(Step);
                    break;
                case "type":
                    // Every word after the path is joined with single spaces, so "type Name hello
                    // world" sets "hello world"; quoting keeps runs of spaces inside one word.
                    Pressable(rest[0]).GetComponent<InputField>().text = string.Join(" ", rest.Skip(1));
                    break;
                case "key":
                    // The key name is parsed ignoring case, so "key escape" gives KeyCode.Escape;
                    // an unknown name throws and is printed by the catch below.
                    Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), rest[0], true));
                    Engine.Frame(Step);
                    Engine.Frame(Step);
                    break;
                case "call":
                    Call(rest[0], rest.Skip(1).ToArray());
                    Engine.Frame(Step);
                    break;
                case "wait":
                    // The seconds are parsed with the invariant culture, so "1.5" means one and a
                    // half whatever the machine's locale.
                    Engine.Run(float.Parse(rest[0], CultureInfo.InvariantCulture));
                    break;
                case "show":
                    Show(Need(rest[0]).transform, 0);
                    break;
                case "pause":
                    Engine.Pause(true);
                    Engine.Pause(false);
                    break;
                case "quit":
                    Engine.Quit();
                    // Returning false is what makes Program stop reading lines.
                    return false;
                default:
                    Console.WriteLine("unknown command: " + verb);
                    break;
            }
        }
        catch (Exception e)
        {
            // A reflective Invoke wraps the method's own exception in a TargetInvocationException,
            // so the inner one carries the useful message; only the first stack-trace line is
            // printed.
            var cause = e.InnerException ?? e;
            Console.WriteLine("error: " + cause.Message + " " + (cause.StackTrace ?? "").Split('\n')[0].Trim());
        }
        return true;
    }

    /// <summary>
    /// Words are split on spaces outside double quotes, and the quotes themselves are dropped. For
    /// example, tap "Canvas/My Button" gives ["tap", "Canvas/My Button"]. The flag any lets ""
    /// become an empty word, while repeated spaces add nothing.
    /// </summary>
    static List<string> Split(string line)
    {
        var words = new List<string>();
        var word = new StringBuilder();
        bool quoted = false, any = false;
        foreach (char c in line)
        {
            if (c == '"') { quoted = !quoted; any = true; }
            else if (c == ' ' && !quoted)
            {
                if (any) words.Add(word.ToString());
                word.Clear();
                any = false;
            }
            else { word.Append(c); any = true; }
        }
        if (any) words.Add(word.ToString());
        return words;
    }

    /// <summary>A scene object by its path from a root ("Canvas/Shop/Button") or by its name; active ones first.</summary>
    public static GameObject Find(string path)
    {
        // Active objects are sorted first; OrderBy is stable, so the engine's order is kept within
        // each group.
        var all = Engine.AllSceneGameObjects().OrderBy(g => g.activeInHierarchy ? 0 : 1).ToArray();
        var parts = path.Split('/');
        // Lookup runs in three stages. First, each root named like the first part is tried, with
        // the rest resolved by Transform.Find. Next comes an exact name anywhere. Last is any full
        // path ending in "/" + path, so "Shop/Button" finds "Canvas/Shop/Button".
        foreach (var root in all.Where(g => g.transform.parent == null && g.name == parts[0]))
        {
            var found = parts.Length == 1 ? root.transform : root.transform.Find(string.Join("/", parts.Skip(1)));
            if (found != null) return found.gameObject;
        }
        return all.FirstOrDefault(g => g.name == path) ?? all.FirstOrDefault(g => PathOf(g.transform).EndsWith("/" + path));
    }

    static GameObject Need(string path)
    {
        var go = Find(path);
        if (go == null) throw new ArgumentException("no object " + path);
        return go;
    }

    /// <summary>A UI object that a player could press: shown, and interactable where it is a selectable.</summary>
    static GameObject Pressable(string path)
    {
        var go = Need(path);
        // activeInHierarchy is false when this object or any parent is inactive.
        if (!go.activeInHierarchy) throw new InvalidOperationException(path + " is not shown");
        var selectable = go.GetComponent<Selectable>();
        if (selectable != null && !selectable.interactable) throw new InvalidOperationException(path + " is not interactable");
        return go;
    }

    static string PathOf(Transform t) { return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name; }

    static void Call(string target, string[] args)
    {
        // The split is at the last dot, so "Name.Space.Type.Method" gives the type
        // "Name.Space.Type".
        int dot = target.LastIndexOf('.');
        string typeName = target.Substring(0, dot), methodName = target.Substring(dot + 1);
        // The type name is tried first as a full name in All's assembly, then as a simple name
        // among Engine's assembly's types.
        var type = typeof(All).Assembly.GetType(typeName) ?? typeof(Engine).Assembly.GetTypes().FirstOrDefault(t => t.Name == typeName);
        if (type == null) throw new ArgumentException("no type " + typeName);
        // A method qualifies when the given arguments cover all its required parameters and do not
        // exceed its total. The one with the fewest parameters wins, so with one argument Foo(int)
        // beats Foo(int, int = 0).
        var method = type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
            .Where(m => m.Name == methodName && m.GetParameters().Count(p => !p.IsOptional) <= args.Length && m.GetParameters().Length >= args.Length)
            .OrderBy(m => m.GetParameters().Length).FirstOrDefault();
        if (method == null) throw new ArgumentException("no method " + target + " taking " + args.Length + " arguments");
        object instance = null;
        if (!method.IsStatic)
        {
            // An instance method runs on the first component of that type in the scene, with
            // active objects searched first.
            instance = Engine.AllSceneGameObjects().OrderBy(g => g.activeInHierarchy ? 0 : 1)
                .Select(g => g.GetComponent(type)).FirstOrDefault(c => c != null);
            if (instance == null) throw new ArgumentException("no " + typeName + " in the scene");
        }
        var ps = method.GetParameters();
        var values = new object[ps.Length];
        // Parameters left without an argument take their declared default values.
        for (int i = 0; i < ps.Length; i++) values[i] = i < args.Length ? Convert(args[i], ps[i].ParameterType) : ps[i].DefaultValue;
        var result = method.Invoke(instance, values);
        // A returned IEnumerator is started as a coroutine on the instance, so it runs over the
        // following frames; any other non-void result is printed after "= ".
        if (result is System.Collections.IEnumerator routine && instance is MonoBehaviour mb) mb.StartCoroutine(routine);
        else if (method.ReturnType != typeof(void)) Console.WriteLine("= " + result);
    }

    /// <summary>
    /// Strings pass through unchanged, enums are parsed by name ignoring case, GameObjects and
    /// components are resolved by scene path, and anything else goes through ChangeType with the
    /// invariant culture.
    /// </summary>
    static object Convert(string text, Type type)
    {
        if (type == typeof(string)) return text;
        if (type.IsEnum) return Enum.Parse(type, text, true);
        if (type == typeof(GameObject)) return Need(text);
        if (typeof(Component).IsAssignableFrom(type)) return Need(text).GetComponent(type);
        return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Each level is indented two spaces and children are visited recursively, inactive ones
    /// included; "(inactive)" reflects only the object's own activeSelf flag.
    /// </summary>
    static void Show(Transform t, int depth)
    {
        var go = t.gameObject;
        var line = new StringBuilder(new string(' ', depth * 2) + go.name);
        if (!go.activeSelf) line.Append(" (inactive)");
        var selectable = go.GetComponent<Selectable>();
        if (selectable != null && !selectable.interactable) line.Append(" (not interactable)");
        var text = go.GetComponent<Text>();
        if (text != null) line.Append(": \"" + text.text + "\"");
        var field = go.GetComponent<InputField>();
        if (field != null) line.Append(" [input \"" + field.text + "\"]");
        var slider = go.GetComponent<Slider>();
        if (slider != null) line.Append(" [value " + slider.value.ToString(CultureInfo.InvariantCulture) + "]");
        var particles = go.GetComponent<ParticleSystem>();
        if (particles != null) line.Append(" [emission " + particles.emission.rateOverTime.constant.ToString(CultureInfo.InvariantCulture) + "]");
        Console.WriteLine(line);
        foreach (Transform child in t) Show(child, depth + 1);
    }
}
