// The start: builds the game's scene and runs it with a text-mode player (the host's part; Unity scenes are not written).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Program
{
    public static void Main(string[] args)
    {
        Console.OutputEncoding = System.Text.Encoding.UTF8;
        // "Test" and "kit" run in place of the game; any other arguments start the text-mode
        // player.
        if (args.Length > 0 && args[0] == "Test") { Listen(); return; }
        if (args.Length > 0 && args[0] == "kit") { KitExample.Run(); return; }
        Scene.Build();
        Engine.Run(1);
        Console.WriteLine("命令: show | click <path> [n] | press <x> <y> | release | wait <seconds> | quit");
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // Empty tokens are dropped, so runs of spaces collapse: "click  A   B" names the path
            // "A B".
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
            case "click":
                // The last token counts as the index only if it parses, is above zero and follows
                // a path: "click Play Button 2" taps the second "Play Button", "click Row 0" the
                // first "Row 0", "click 3" the first "3".
                var n = a.Length > 2 && int.TryParse(a[^1], out var i) ? i : 0;
                Click(string.Join(" ", a.Skip(1).Take(a.Length - (n > 0 ? 2 : 1))), Math.Max(n, 1));
                Engine.Frame();
                return "";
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
        // The 1e-4 slack keeps float round-off in the summed steps from running one frame too
        // many.
        for (float t = 0; t < seconds - 1e-4f; t += Engine.Step)
        {
            Engine.Frame();
            // Simulated time after this frame less real time; while behind, frames run back to
            // back without sleeping until they catch up.
            var ahead = t + Engine.Step - clock.Elapsed.TotalSeconds;
            if (ahead > 0) System.Threading.Thread.Sleep(TimeSpan.FromSeconds(ahead));
        }
    }

    // The UDP listener's own tiny scene, at the pace of the clock: it prints each datagram that has come by its frame.
    static void Listen()
    {
        new GameObject("Test", typeof(Test));
        while (true) Wait(1);
    }

    static string PathOf(Transform t) => t.parent == null ? "/" + t.name : PathOf(t.parent) + "/" + t.name;

    /// <summary>A tap as the event system sends it: a held finger lifts, then every click handler of the n-th visible
    /// object of that name or path gets the click, unless the top-most panel doesn't hold it.</summary>
    public static void Click(string path, int n = 1)
    {
        // A path must match after a "/" so "Button" never matches "PlayButton"; n counts from 1
        // over visible matches in the order FindObjectsOfType returns them.
        var g = Object.FindObjectsOfType<Transform>().Select(t => t.gameObject)
            .Where(g => (g.name == path || PathOf(g.transform).EndsWith("/" + path)) && Visible(g.transform)).Skip(n - 1).FirstOrDefault()
            ?? throw new ArgumentException("看不见: " + path);
        // Refresh first: commands since the last frame may have opened or closed a window.
        Track();
        // OrderBy is stable, so the consent screen sorts after every window, and otherwise the
        // last opened is on top; with nothing open nothing blocks.
        var top = opened.OrderBy(t => t.GetComponent<FirstStart>() != null).LastOrDefault();
        // GetComponentsInParent includes the object itself, so the top panel's own handlers count
        // as inside it.
        if (top != null && !g.GetComponentsInParent<Transform>().Contains(top)) throw new ArgumentException("被 " + top.name + " 挡住: " + path);
        // A finger still down from `press` lifts first, as a real tap would.
        if (Input.touchCount > 0) Input.SetPointer(false, Input.mousePosition);
        foreach (var h in g.GetComponents<IPointerClickHandler>()) h.OnPointerClick(new PointerEventData());
    }

    /// <summary>
    /// An object under no Canvas counts as visible.
    /// </summary>
    static bool Visible(Transform t) => t.GetComponentsInParent<Canvas>().All(c => c.enabled);

    // The open windows in the order they opened (those of one frame in scene order), the consent screen over them all.
    static readonly List<Transform> opened = new List<Transform>();
    static Program() => Engine.AfterUpdate += Track;

    static void Track()
    {
        var now = Panels().ToList();
        // Closed panels drop out first, so one that reopens goes to the end as newly opened.
        opened.RemoveAll(t => !now.Contains(t));
        opened.AddRange(now.Except(opened));
    }

    // The scene's windows and consent screen, found once a scene (it makes no new ones), so a frame only checks which show.
    static GameObject panelsRoot;
    static Transform[] panels = new Transform[0];
    static IEnumerable<Transform> Panels()
    {
        // Compared by reference, so a rebuilt scene is scanned again; true includes inactive
        // objects, so windows hidden now are still found.
        if (panelsRoot != Scene.Root)
            (panelsRoot, panels) = (Scene.Root, Object.FindObjectsOfType<MonoBehaviour>(true)
                .Where(m => m is FirstStart || IsWindow(m.GetType())).Select(m => m.transform).Distinct().ToArray());
        // The null check drops destroyed objects.
        return panels.Where(t => t != null && t.gameObject.activeInHierarchy && Visible(t));
    }

    /// <summary>The open windows (and the consent screen) with every visible text and button, and the toast.</summary>
    public static string Show()
    {
        var sb = new System.Text.StringBuilder();
        foreach (var p in Panels())
        {
            sb.AppendLine("[" + p.name + "]");
            foreach (var c in p.GetComponentsInChildren<Component>())
            {
                if (!Visible(c.transform)) continue;
                // Texts inside a button, toggle or slider are skipped here; Caption prints them
                // with their control.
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
        if (GamePlayingWindow.Instance != null && GamePlayingWindow.Instance.logicOpenState)
        {
            sb.AppendLine($"[游戏区] 战机 {At(Player.Instance.transform)} 暂停遮罩 {(GamePlayingWindow.Instance.pauseMask.enabled ? "开" : "关")} 时间 ×{Time.timeScale:0.##}");
            // The bool test drops fruits destroyed but still listed.
            foreach (var v in Creater.Instance.virusesLive.Where(v => v))
                sb.AppendLine($"  水果 {v.name} HP {v.Hp} 大小 {v.SizeLevel} {At(v.transform)} {v.GetComponent<VirusAttrBase>()?.GetType().Name}");
            foreach (var t in Object.FindObjectsOfType<ToolItem>())
                sb.AppendLine($"  道具 {t.toolType} {At(t.transform)}");
            foreach (var c in Object.FindObjectsOfType<Transform>().Where(c => c.name == "FlyCoin(Clone)"))
                sb.AppendLine($"  金币 {At(c)}");
        }
        if (ShowInfo.Instance != null && ShowInfo.Instance.text.enabled)
            sb.AppendLine("提示: " + ShowInfo.Instance.text.text);
        return sb.ToString();
    }

    // A world position as the screen point that `press` takes (the camera is orthographic).
    static string At(Transform t)
    {
        var cam = GameArea.Instance.gameCamera;
        // Orthographic size is half the view height in units, so k is pixels per unit: a 1920-high
        // screen at size 8 gives 120, and an object 2 units right of the camera on a 1080-wide
        // screen reads (780, 960).
        var k = Screen.height / (2 * cam.orthographicSize);
        var p = (t.position - cam.transform.position) * k;
        return $"({Screen.width / 2 + p.x:0}, {Screen.height / 2 + p.y:0})";
    }

    static string Caption(Component c) =>
        string.Concat(c.GetComponentsInChildren<Text>().Where(t => t.enabled && t.text != "").Select(t => " " + t.text.Replace("\n", " ")));

    static bool IsWindow(Type t)
    {
        // Walks the base types, so a class deriving from GameWindowBase<> at any depth counts.
        for (; t != null; t = t.BaseType)
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(GameWindowBase<>)) return true;
        return false;
    }
}
