using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test runs in its own working directory holding a copy of the shipped "Movie Data" folder;
/// the program is started as Program does and driven by the start's commands in engine time.
/// </summary>
public abstract class Station : IDisposable
{
    readonly string home = Directory.GetCurrentDirectory();
    protected readonly string dir = Directory.CreateTempSubdirectory("tv").FullName;

    protected Station()
    {
        string root = AppContext.BaseDirectory;
        while (!Directory.Exists(Path.Combine(root, "src", "Movie Data"))) root = Path.GetDirectoryName(root);
        Directory.CreateDirectory(Path.Combine(dir, "Movie Data"));
        foreach (string file in Directory.GetFiles(Path.Combine(root, "src", "Movie Data"))) File.Copy(file, Path.Combine(dir, "Movie Data", Path.GetFileName(file)));
        Directory.SetCurrentDirectory(dir);
    }

    protected static string Clip(string name) => Path.Combine(AppContext.BaseDirectory, "data", name);

    protected static string Data(string file) => File.ReadAllText(Path.Combine("Movie Data", file));

    /// <summary>
    /// Runs the lines one a frame, each frame a tenth of a second of engine time.
    /// </summary>
    protected static void Run(params string[] lines) => Host.Run(new StringReader(string.Join("\n", lines)), 0.1f);

    protected static string Show(string path) => Host.Show(path);

    public void Dispose()
    {
        Engine.Reset();
        Directory.SetCurrentDirectory(home);
        Directory.Delete(dir, true);
    }
}
