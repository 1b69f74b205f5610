// The start: builds the game's scene and runs it with a text-mode player (the host's part; Unity scenes are not written).
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Program
{
    public static void Main()
    {
        Console.OutputEncoding = System.Text.Encoding.UTF8;
        Scene.Build();
        Engine.Run(1);
        Console.WriteLine("命令: show | click <path> | press <x> <y> | release | wait <seconds> | quit");
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            var a = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (a.Length == 0) continue;
            if (a[0] == "quit") break;
            Console.WriteLine("> " + line.Trim());
            try { Console.Write(Command(a)); }
            catch (Exception e) { Console.WriteLine(e.Message); }
        }
    }

    /// <summary>Runs one command of the text-mode player and returns what it shows.</summary>
    public static string Command(params string[] a)
    {
        switch (a[0])
        {
            case "show": return Show();
            case "click": Click(string.Join(" ", a.Skip(1))); Engine.Frame(); return "";
            case "press": Input.SetPointer(true, new Vector3(float.Parse(a[1]), float.Parse(a[2]))); Engine.Frame(); return "";
            case "release": Input.SetPointer(false, Input.mousePosition); Engine.Frame(); return "";
            case "key": Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), a[1])); Engine.Frame(); return "";
            case "wait": Wait(float.Parse(a[1])); return "";
        }
        return "未知命令: " + a[0] + "\n";
    }

    /// <summary>Runs frames at the pace of the clock, as a player would: the offline coins count real time.</summary>
    static void Wait(float seconds)
    {
        var clock = System.Diagnostics.Stopwatch.StartNew();
        for (float t = 0; t < seconds - 1e-4f; t += Engine.Step)
        {
            Engine.Frame();
            var ahead = t + Engine.Step - clock.Elapsed.TotalSeconds;
            if (ahead > 0) System.Threading.Thread.Sleep(TimeSpan.FromSeconds(ahead));
        }
    }

    public static GameObject Find(string path) =>
        Object.FindObjectsOfType<Transform>().Select(t => t.gameObject)
            .FirstOrDefault(g => g.name == path || PathOf(g.transform).EndsWith("/" + path))
        ?? throw new ArgumentException("找不到: " + path);

    static string PathOf(Transform t) => t.parent == null ? "/" + t.name : PathOf(t.parent) + "/" + t.name;

    /// <summary>A click as the event system sends it: to every click handler of a visible object.</summary>
    public static void Click(string path)
    {
        var g = Find(path);
        if (!g.activeInHierarchy || !Visible(g.transform)) throw new ArgumentException("看不见: " + path);
        foreach (var h in g.GetComponents<IPointerClickHandler>()) h.OnPointerClick(new PointerEventData());
    }

    static bool Visible(Transform t) => t.GetComponentsInParent<Canvas>().All(c => c.enabled);

    /// <summary>The open windows (and the consent screen) with every visible text and button, and the toast.</summary>
    public static string Show()
    {
        var sb = new System.Text.StringBuilder();
        var panels = Object.FindObjectsOfType<MonoBehaviour>()
            .Where(m => (m is FirstStart || IsWindow(m.GetType())) && Visible(m.transform)).Select(m => m.transform).Distinct();
        foreach (var p in panels)
        {
            sb.AppendLine("[" + p.name + "]");
            foreach (var c in p.GetComponentsInChildren<Component>())
            {
                if (!Visible(c.transform)) continue;
                if (c is Text t && t.enabled && !string.IsNullOrEmpty(t.text) && t.GetComponentInParent<Selectable>() == null)
                    sb.AppendLine("  " + t.name + ": " + t.text.Replace("\n", " "));
                else if (c is Button b)
                    sb.AppendLine("  (" + b.name + ")" + Caption(b) + (b.interactable ? "" : " 不可用"));
                else if (c is Toggle tg)
                    sb.AppendLine("  [" + (tg.isOn ? "x" : " ") + "] " + tg.name + Caption(tg));
                else if (c is Slider s)
                    sb.AppendLine("  " + s.name + " = " + s.value);
            }
        }
        if (ShowInfo.Instance != null && ShowInfo.Instance.text.enabled)
            sb.AppendLine("提示: " + ShowInfo.Instance.text.text);
        return sb.ToString();
    }

    static string Caption(Component c) =>
        string.Concat(c.GetComponentsInChildren<Text>().Where(t => t.enabled && t.text != "").Select(t => " " + t.text.Replace("\n", " ")));

    static bool IsWindow(Type t)
    {
        for (; t != null; t = t.BaseType)
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(GameWindowBase<>)) return true;
        return false;
    }
}
