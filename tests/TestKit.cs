using System;
using System.Linq;
using UnityEngine;
using strange.extensions.context.impl;
using TabTale;
using TabTale.Publishing;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Boots the game as the host does and builds the objects a scene would hold.
public static class Kit
{
    public static GameRoot Root;

    // A fresh engine, no purchases, no analytics, and the game's start object.
    public static GameRoot Boot()
    {
        Engine.Reset();
        Unibiller.clearTransactions();
        AnalyticsSink.Clear();
        Root = new GameObject("GameRoot").AddComponent<GameRoot>();
        return Root;
    }

    public static T Get<T>() { return Context.firstContext.injectionBinder.GetInstance<T>(); }

    // Adds a component on a new object the way a scene does: serialized fields are set before it wakes.
    public static T Make<T>(string name, Action<T> setup = null, Transform parent = null) where T : Component
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        if (parent != null) go.transform.SetParent(parent);
        T c = go.AddComponent<T>();
        if (setup != null) setup(c);
        go.SetActive(true);
        return c;
    }

    public static GameObject Child(Transform parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent);
        return go;
    }

    // A blank prefab under a Resources path.
    public static GameObject Prefab(string path)
    {
        GameObject p = Engine.CreatePrefab(path.Substring(path.LastIndexOf('/') + 1));
        Engine.AddResource(path, p);
        return p;
    }

    public static bool Logged(string part) { return Engine.Logs.Any(l => l.Contains(part)); }

    public static string[] Errors() { return Engine.Logs.Where(l => l.StartsWith("Error:")).ToArray(); }
}
