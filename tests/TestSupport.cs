using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A fresh engine and data folder for each test, and the log it printed.</summary>
public abstract class GameTest : IDisposable
{
    protected readonly GameHost host;
    protected readonly List<string> log = new List<string>();
    protected readonly string dataPath;
    private readonly Action<string, string> onLog;

    protected GameTest()
    {
        dataPath = Path.Combine(Path.GetTempPath(), "citybuilder-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dataPath);
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", dataPath);
        onLog = (level, text) => log.Add(level + ": " + text);
        Debug.OnLog += onLog;
        host = new GameHost(TextWriter.Null);
    }

    public virtual void Dispose()
    {
        Debug.OnLog -= onLog;
        Engine.Reset();
        Resources.root = Path.Combine(AppContext.BaseDirectory, "Resources");
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", null);
        try { Directory.Delete(dataPath, true); } catch (IOException) { }
    }

    /// <summary>Sets a static field of the game's code back, as a fresh start of the program would.</summary>
    protected static void ResetStatic(Type type, string field, object value = null)
    {
        type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).SetValue(null, value);
    }
}
