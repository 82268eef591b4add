using System;
using System.IO;
using UnityEngine;

// Base of every test: a fresh engine world, empty prefs and no saved game before and after each test.
public abstract class GameTest : IDisposable
{
    static GameTest()
    {
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH",
            Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId));
    }

    protected GameTest()
    {
        Clean();
    }

    public virtual void Dispose()
    {
        Clean();
    }

    private static void Clean()
    {
        EngineHost.Reset();
        GameData.Unload();
        foreach (string file in Directory.GetFiles(Application.persistentDataPath))
        {
            File.Delete(file);
        }
    }

    protected static GameObject Make<T>(out T component, string name = "object") where T : Component
    {
        GameObject go = new GameObject(name);
        component = go.AddComponent<T>();
        return go;
    }
}
