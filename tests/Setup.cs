using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Points the save and cache folders at fresh temporary ones before any test runs.
/// </summary>
public static class Setup {

    static Setup() {
        Application.persistentDataPath = NewFolder();
        Application.temporaryCachePath = NewFolder();
    }

    public static void Init() { }

    public static string NewFolder() {
        var dir = Path.Combine(Path.GetTempPath(), "tests-" + Guid.NewGuid());
        Directory.CreateDirectory(dir);
        return dir;
    }

    /// <summary>
    /// Runs action and returns what it wrote to the console.
    /// </summary>
    public static string Log(Action action) {
        var old = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try {
            action();
        } finally {
            Console.SetOut(old);
        }
        return log.ToString();
    }
}
