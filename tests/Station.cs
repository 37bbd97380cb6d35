using System;
using System.IO;
using TMPro;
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

    /// <summary>
    /// A library saved before the start: film i is the clip named i-th, its length taken from its name.
    /// </summary>
    protected static void Films(params string[] clips)
    {
        for (int i = 0; i < clips.Length; i++)
        {
            mData film = new mData { movieName = clips[i], url = Clip(clips[i]), volume = 1, duration = double.Parse(clips[i][4..^4]) };
            File.WriteAllText("Movie Data/mdata" + i + ".txt", JsonUtility.ToJson(film));
        }
    }

    protected static void Series(int index, string name, int current, params int[] films) =>
        File.WriteAllText("Movie Data/s-" + index.ToString("0000") + ".txt", name + "\r" + current + "\r" + string.Join(",", films));

    protected static string Data(string file) => File.ReadAllText(Path.Combine("Movie Data", file));

    /// <summary>
    /// Runs the lines one a frame, each frame a tenth of a second of engine time.
    /// </summary>
    protected static void Run(params string[] lines) => Host.Run(new StringReader(string.Join("\n", lines)), 0.1f);

    protected static string Show(string path) => Host.Show(path);

    /// <summary>
    /// The text in a field of the schedule panel.
    /// </summary>
    protected static string Field(string name) => Host.Find("LPanel/" + name).GetComponent<TMP_InputField>().text;

    /// <summary>
    /// The start: Program builds the scenes and loads scene 0.
    /// </summary>
    protected static void Start() => Program.Setup();

    public void Dispose()
    {
        Engine.Reset();
        Directory.SetCurrentDirectory(home);
        Directory.Delete(dir, true);
    }
}
