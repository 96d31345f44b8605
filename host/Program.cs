using System;
using UnityEngine;

/// <summary>The start: loads a scene (default "intro") and reads commands from standard input.</summary>
public static class Program
{
    public static int Main(string[] args)
    {
        GameHost host = new GameHost(Console.Out);
        string scene = args.Length > 0 ? args[0] : GameHost.DefaultScene;
        host.Start(scene);
        string line;
        while (!host.QuitRequested && (line = Console.ReadLine()) != null)
        {
            if (!host.Execute(line)) break;
        }
        return 0;
    }
}
