// Test helper: each test starts the game afresh through the start's own host (example/GameHost):
// a clean prefs file, the game's statics as at program start, a fresh engine, UI and scene.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using HitBall;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
    protected readonly string prefs = Path.Combine(Path.GetTempPath(), "hitball-test-" + Guid.NewGuid().ToString("N") + ".xml");

    protected GameTest()
    {
        ResetStatics();
        GameHost.Start(prefs);
    }

    public void Dispose()
    {
        File.Delete(prefs);
    }

    // The game's static state as a new process has it: every static field of the game's assembly
    // cleared, then each type's static initializer run again (called directly: the runtime runs one once).
    public static unsafe void ResetStatics()
    {
        foreach (Type t in typeof(GameCtrl).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters))
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!f.IsLiteral && !f.IsInitOnly)
                {
                    f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
                }
            }
            if (t.TypeInitializer != null)
            {
                ((delegate*<void>)t.TypeInitializer.MethodHandle.GetFunctionPointer())();
            }
        }
    }

    // Runs typed commands as the start does; returns what they print.
    protected static string Do(params string[] commands)
    {
        return string.Concat(commands.Select(GameHost.Execute));
    }

    protected static string Show()
    {
        return GameHost.Show();
    }

    // Restarts the game on the same prefs file, as a new run of the program would.
    protected void Restart()
    {
        UnityEngine.PlayerPrefs.Save();
        ResetStatics();
        GameHost.Start(prefs);
    }
}
