// Shared test setup: one test at a time, each from a clean scene, clean saves and fresh singletons, with the Player's own boot and commands.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RaldaDor;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
    protected readonly string mDataPath = Directory.CreateTempSubdirectory("raldador").FullName;

    /// <summary>
    /// Every exception the log reported during the test.
    /// </summary>
    protected readonly List<string> mExceptions = new List<string>();

    protected GameTest()
    {
        Restart();
        Application.logMessageReceivedThreaded += OnLog;
    }

    private void OnLog(string message, string stackTrace, UnityEngine.LogType type)
    {
        if (type == UnityEngine.LogType.Exception)
        {
            mExceptions.Add(message + "\n" + stackTrace);
        }
    }

    /// <summary>
    /// Empties the scene and drops every game singleton; the saves in mDataPath stay, as over a restart.
    /// </summary>
    protected void Restart()
    {
        EngineLoop.Reset();
        EngineLoop.persistentDataPath = mDataPath;
        foreach (Type type in typeof(App).Assembly.GetTypes().Where(t => !t.IsGenericTypeDefinition))
        {
            Type singleton = type.BaseType;
            if (singleton != null && singleton.IsGenericType && singleton.GetGenericTypeDefinition() == typeof(Singleton<>))
            {
                singleton.GetMethod("DestroyInstance").Invoke(null, null);
            }
        }
    }

    /// <summary>
    /// Boots the game as the Player does and lets the loading finish.
    /// </summary>
    protected void Boot(float seconds = 5)
    {
        Player.Program.Boot();
        Player.Program.Wait(seconds);
    }

    /// <summary>
    /// Plays Player commands, one a line, and returns what they printed.
    /// </summary>
    protected string Play(params string[] lines)
    {
        StringWriter output = new StringWriter();
        foreach (string line in lines)
        {
            Player.Program.Execute(line, output);
        }
        return output.ToString();
    }

    /// <summary>
    /// The `screen` command's line for that path under UIMain, or null when it isn't shown.
    /// </summary>
    protected string Line(string path)
    {
        string full = "App/Canvas2D/UIMain/" + path;
        return Play("screen").Split('\n').Select(l => l.TrimEnd('\r'))
            .FirstOrDefault(l => l == full || l.StartsWith(full + " "));
    }

    public void Dispose()
    {
        Application.logMessageReceivedThreaded -= OnLog;
        EngineLoop.Reset();
        Directory.Delete(mDataPath, true);
    }
}
