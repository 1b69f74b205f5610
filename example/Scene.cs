// The game's one scene, built in code as the Unity editor would have saved it (the host's part).
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static partial class Scene
{
    /// <summary>Everything hangs under this root, inactive while it is built, so every Awake sees its fields set.</summary>
    public static GameObject Root;
    static GameObject prefabs;

    public static void Build()
    {
        TimeEx.values.Clear();
        TimeEx.values.Add(new object(), 1);
        Root = new GameObject("Scene");
        Root.SetActive(false);
        prefabs = Node("Prefabs", Root.transform);
        prefabs.SetActive(false);
        BuildWorld();
        BuildWindows();
        foreach (var c in Root.GetComponentsInChildren<MonoBehaviour>(true)) FillBlanks(c);
        Root.SetActive(true);
    }

    /// <summary>A new GameObject under a parent, then its components, so they wake with the scene.</summary>
    public static GameObject Node(string name, Transform parent, params Type[] components)
    {
        var g = new GameObject(name);
        g.transform.SetParent(parent, false);
        foreach (var c in components) g.AddComponent(c);
        return g;
    }

    /// <summary>A new child holding one component.</summary>
    public static T Add<T>(Transform parent, string name) where T : Component => (T)Add(parent, name, typeof(T));

    public static Text Label(Transform parent, string name, string text = "")
    {
        var t = Add<Text>(parent, name);
        t.text = text;
        return t;
    }

    public static Button Btn(Transform parent, string name, string caption, UnityAction onClick)
    {
        var b = Add<Button>(parent, name);
        b.image = b.gameObject.AddComponent<Image>();
        if (caption != null) Label(b.transform, "Text", caption);
        if (onClick != null) b.onClick.AddListener(onClick);
        return b;
    }

    /// <summary>A prefab: kept under the inactive Prefabs node, registered for Resources.Load when a path is given.</summary>
    public static GameObject Prefab(string name, string resourcePath = null, params Type[] components)
    {
        var g = Node(name, prefabs.transform, components);
        if (resourcePath != null) Engine.RegisterPrefab(resourcePath, g);
        return g;
    }

    /// <summary>Fills each reference the inspector left unset with a blank placeholder child (art is blank).</summary>
    public static void FillBlanks(object o, Transform owner = null, int depth = 0)
    {
        owner ??= ((Component)o).transform;
        for (var t = o.GetType(); t != null && t.Assembly != typeof(Engine).Assembly; t = t.BaseType)
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsNotSerialized) continue;
                var v = f.GetValue(o);
                var ft = f.FieldType;
                if (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract && ft != typeof(Transform) && (Component)v == null && !typeof(MonoBehaviour).IsAssignableFrom(ft))
                    f.SetValue(o, Add(owner, f.Name, ft));
                else if (ft == typeof(Transform) && (Component)v == null)
                    f.SetValue(o, Node(f.Name, owner).transform);
                else if (ft == typeof(GameObject) && (GameObject)v == null)
                    f.SetValue(o, Node(f.Name, owner));
                else if (ft.IsClass && v != null && depth < 2 && ft.IsDefined(typeof(SerializableAttribute), false) && !ft.IsArray && ft.Assembly != typeof(Engine).Assembly)
                    FillBlanks(v, owner, depth + 1);
            }
    }

    static Component Add(Transform parent, string name, Type t) => Node(name, parent).AddComponent(t);
}
