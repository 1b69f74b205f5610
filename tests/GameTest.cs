using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

// The engine is one global world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test gets a fresh world and its own save folder; errors logged by the game are collected.</summary>
public abstract class GameTest : IDisposable
{
    protected readonly List<string> errors = new List<string>(), logs = new List<string>();
    /// <summary>
    /// A new folder per test, so saves written by one test never reach another; Dispose deletes it.
    /// </summary>
    readonly string dir = Path.Combine(Path.GetTempPath(), "fruit-test-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        // This is set before Engine.Clear, so the PlayerPrefs of the fresh world live in this
        // test's folder.
        Environment.SetEnvironmentVariable("PLAYERPREFS_DIR", dir);
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture; // the times the tests write read as the game writes them
        Engine.Clear();
        Application.logMessageReceived += OnLog;
    }

    void OnLog(string text, string trace, LogType type)
    {
        logs.Add(text);
        // Log and Warning lines are only kept in logs; any other type counts as an error and
        // carries its trace.
        if (type != LogType.Log && type != LogType.Warning) errors.Add(text + "\n" + trace);
    }

    protected static SaveData2 Save => GameManager.Instance.saveData;

    /// <summary>Starts the game past the consent screen, optionally from a given save (JSON fields of SaveData2).</summary>
    protected void StartGame(string saveJson = null)
    {
        // A set FirstStart is what takes the game past the consent screen.
        PlayerPrefs.SetInt("FirstStart", 1);
        if (saveJson != null) PlayerPrefs.SetString("SaveData", saveJson);
        Scene.Build();
        // This leaves room for the online config, which lands a second after the start.
        Engine.Run(1.5f);
    }

    protected static string Do(params string[] command) => Program.Command(command);
    protected static string Screen() => Program.Show();

    protected void NoErrors() => Assert.Empty(errors);

    public void Dispose()
    {
        // The event is static, so without this a disposed test would go on collecting the next
        // test's logs.
        Application.logMessageReceived -= OnLog;
        Engine.Clear();
        if (Directory.Exists(dir)) Directory.Delete(dir, true);
    }
}
