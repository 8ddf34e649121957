using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine's state is static, so tests run one at a time, each from a reset engine.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class EngineTest
{
    readonly StringWriter log = new StringWriter();

    protected EngineTest()
    {
        Host.Reset();
        Console.SetOut(log);
    }

    protected static T Add<T>(string name) where T : Component, new()
    {
        return new GameObject(name).AddComponent<T>();
    }

    protected static T AddChild<T>(string name, Component parent) where T : Component, new()
    {
        T child = Add<T>(name);
        child.transform.SetParent(parent.transform);
        return child;
    }

    protected static GameObject Player()
    {
        GameObject player = new GameObject("Player") { tag = "Player" };
        player.AddComponent<Collider>();
        return player;
    }

    // The ad plugin's calls, in the order they were made.
    protected string[] AdCalls()
    {
        return log.ToString().Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith("AdInitializer."))
            .Select(l => l.Substring("AdInitializer.".Length)).ToArray();
    }

    protected string Log()
    {
        return log.ToString();
    }
}
