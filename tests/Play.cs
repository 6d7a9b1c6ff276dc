using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine's state is shared, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays scenes as the start program does, in a temporary copy of src/Resources, with the log
/// captured.
/// </summary>
public abstract class Play : IDisposable
{
    readonly StringWriter log = new StringWriter();
    readonly TextWriter console = Console.Out;
    readonly string home = Directory.GetCurrentDirectory();
    protected readonly string dir = Path.Combine(Path.GetTempPath(), "play_" + Guid.NewGuid().ToString("N"));

    protected Play()
    {
        string source = AppContext.BaseDirectory;
        while (!Directory.Exists(Path.Combine(source, "src", "Resources")))
        {
            source = Path.GetDirectoryName(source);
        }
        foreach (string file in Directory.GetFiles(Path.Combine(source, "src", "Resources"), "*", SearchOption.AllDirectories))
        {
            string target = Path.Combine(dir, "Resources", Path.GetRelativePath(Path.Combine(source, "src", "Resources"), file));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(file, target);
        }
        Directory.SetCurrentDirectory(dir);
        Console.SetOut(log);
        PlayerPrefs.DeleteAll();
        UnityEngine.Random.InitState(1);
        Engine.frameRate = 60;
        Host.Setup(dir);
    }

    public void Dispose()
    {
        Console.SetOut(console);
        Directory.SetCurrentDirectory(home);
        Directory.Delete(dir, true);
        // A script's exception is logged and play goes on, as in Unity; none is expected.
        Assert.DoesNotContain("Exception", Log);
    }

    protected string Log => log.ToString();

    protected static void Run(params string[] lines)
    {
        foreach (string line in lines)
        {
            Host.Execute(line);
        }
    }

    /// <summary>
    /// Plays frames until the condition holds; fails past the limit.
    /// </summary>
    protected static int WaitFor(Func<bool> condition, int limit = 2000)
    {
        int frames = 0;
        while (!condition())
        {
            Assert.True(++frames <= limit, "condition not met in " + limit + " frames");
            Engine.Frame();
        }
        return frames;
    }

    /// <summary>
    /// Lays out a scene of the test's own, as a host's scene file would.
    /// </summary>
    protected static void Scene(Action build)
    {
        SceneManager.Register("Test", build);
        Host.Start("Test");
    }

    protected static GameObject Obj(string name)
    {
        return Engine.sceneObjects.FirstOrDefault(go => go.name == name);
    }

    protected static T Find<T>()
    {
        return Engine.sceneObjects.Select(go => go.GetComponent<T>()).FirstOrDefault(c => c != null);
    }

    protected static string Text(string name)
    {
        return Obj(name).GetComponent<UnityEngine.UI.Text>().text;
    }
}
