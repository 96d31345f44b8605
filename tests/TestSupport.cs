using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A fresh launch of the program with its own data folder for each test, and the log it printed.</summary>
public abstract class GameTest : IDisposable
{
    // The intro scene's play button, world (3.5, -2.5) under the orthographic camera, on screen.
    private const float PlayX = 781f, PlayY = 192f;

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
        ResetStatics(typeof(GoogleIAB));
        Relaunch();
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

    /// <summary>A new launch of the program: a fresh engine, every static of the game's code, of the
    /// store's manager and of the player prefs back to its start value (the prefs are read again from
    /// the data folder), and the same random numbers. The store's account is kept, as it lives on the
    /// store's side.</summary>
    protected void Relaunch()
    {
        Engine.Reset();
        log.Clear();
        foreach (Type type in typeof(MapData).Assembly.GetTypes())
        {
            if (!type.ContainsGenericParameters) ResetStatics(type);
        }
        ResetStatics(typeof(GoogleIABManager));
        ResetStatics(typeof(PlayerPrefs));
        UnityEngine.Random.seed = 0;
    }

    private static void ResetStatics(Type type)
    {
        foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
        {
            if (!field.IsLiteral && !field.IsInitOnly) field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
        }
        if (type.TypeInitializer == null) return;
        // Reflection's Invoke skips a type initializer that has run; a call from IL runs it again.
        DynamicMethod rerun = new DynamicMethod("Rerun" + type.Name, null, Type.EmptyTypes, type.Module, true);
        ILGenerator il = rerun.GetILGenerator();
        il.Emit(OpCodes.Call, type.TypeInitializer);
        il.Emit(OpCodes.Ret);
        rerun.Invoke(null, null);
    }

    protected static MapCell Cell(int x, int y) { return MapData.GetInstance().GetCellAt(x, y); }

    /// <summary>The title's play button, after the launch's splash: a first play loads a new city,
    /// a later one pans up to the list of saves.</summary>
    protected void TapPlay()
    {
        host.Wait(7);
        host.Tap(PlayX, PlayY);
        host.Wait(2);
    }

    /// <summary>Frames until the condition holds; worker threads and web answers get real time.</summary>
    protected void WaitFor(Func<bool> condition)
    {
        for (int i = 0; i < 600 && !condition(); i++) { host.Frames(1); Thread.Sleep(2); }
        Assert.True(condition());
    }

    /// <summary>Taps the parents' gate's close button, the right answer or a wrong one, as a player reads the screen.</summary>
    protected void TapGate(string choice)
    {
        int right = 0;
        foreach (string line in host.Look())
        {
            Match q = Regex.Match(line, @"(\d+) x (\d+) = \?");
            if (q.Success) right = int.Parse(q.Groups[1].Value) * int.Parse(q.Groups[2].Value);
        }
        foreach (string line in host.Look())
        {
            Match b = Regex.Match(line, @"/(Answer\d|Close) at \((\d+), (\d+)\) text ""(\w+)""");
            if (!b.Success) continue;
            string text = b.Groups[4].Value;
            bool pick = choice == "close" ? text == "X" : text != "X" && (text == right.ToString()) == (choice == "right");
            if (!pick) continue;
            host.Tap(float.Parse(b.Groups[2].Value), float.Parse(b.Groups[3].Value));
            return;
        }
        Assert.Fail("no " + choice + " button on screen");
    }

    /// <summary>Sets a static field of the game's code back, as a fresh start of the program would.</summary>
    protected static void ResetStatic(Type type, string field, object value = null)
    {
        type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).SetValue(null, value);
    }
}
