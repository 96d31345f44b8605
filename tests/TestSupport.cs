using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A fresh launch of the program with its own data folder for each test, and the log it printed.</summary>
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

    /// <summary>Sets a static field of the game's code back, as a fresh start of the program would.</summary>
    protected static void ResetStatic(Type type, string field, object value = null)
    {
        type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).SetValue(null, value);
    }
}
