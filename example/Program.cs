// The start: hosts the game from a terminal, one command a line (see README.md).
// Usage: example [prefs file] [--test] [--fps]   (--test and --fps turn on the game's test panel and FPS display)
using System;
using System.IO;
using System.Linq;
using HitBall;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        GameTest.isEnabled = args.Contains("--test");
        GameCtrl.isFpsToolEnabled = args.Contains("--fps");
        string prefs = args.FirstOrDefault(a => !a.StartsWith("--")) ?? Path.Combine(AppContext.BaseDirectory, "prefs.xml");
        GameHost.Start(prefs);
        string line;
        while (!EngineHost.quitRequested && (line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            Console.Write(GameHost.Execute(line));
        }
        return 0;
    }
}
