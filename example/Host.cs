using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The host's part that Unity plays: it registers the scenes, plays frames and feeds the typed
/// input to the engine stand-in.
/// </summary>
public static class Host
{
    /// <summary>
    /// Registers the scenes, points Application.dataPath at the scripts' folder and makes the
    /// data/Stage folder that StageManager writes into.
    /// </summary>
    public static void Setup(string dataPath)
    {
        Application.dataPath = dataPath;
        Application.quitRequested = false;
        Directory.CreateDirectory(Path.Combine("data", "Stage"));
        Scenes.Register();
    }

    public static void Start(string scene)
    {
        Engine.LoadScene(scene);
    }

    /// <summary>
    /// Takes commands until the input ends or the game quits.
    /// </summary>
    public static void Run(TextReader input)
    {
        string line;
        while (!Application.quitRequested && (line = input.ReadLine()) != null)
        {
            Execute(line);
        }
    }

    public static void Execute(string line)
    {
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#"))
        {
            return;
        }
        Debug.Log("> " + line.Trim());
        switch (words[0])
        {
            case "wait":
                Play(int.Parse(words[1]));
                break;
            case "mouse":
                var world = new Vector3(Number(words[1]), Number(words[2]), 0f);
                Input.mousePosition = Camera.main.WorldToScreenPoint(world);
                break;
            case "click":
            case "rclick":
                int button = words[0] == "click" ? 0 : 1;
                Input.SetMouseButton(button, true);
                Play(1);
                Input.SetMouseButton(button, false);
                break;
            case "wheel":
                Input.SetWheel(Number(words[1]));
                Play(1);
                break;
            case "key":
                Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1]));
                Play(1);
                break;
            case "button":
                PressButton(words[1], words.Length > 2 ? int.Parse(words[2]) : (int?)null);
                break;
            case "set":
                SetField(words[1], words[2]);
                break;
            case "screen":
                Screen();
                break;
            default:
                Debug.Log("unknown command: " + words[0]);
                break;
        }
    }

    static float Number(string word)
    {
        return float.Parse(word, CultureInfo.InvariantCulture);
    }

    static void Play(int frames)
    {
        for (int i = 0; i < frames && !Application.quitRequested; i++)
        {
            Engine.Frame();
        }
    }

    /// <summary>
    /// Calls the method on the scene's behaviour that has it, as the scene's Button would.
    /// </summary>
    static void PressButton(string method, int? argument)
    {
        foreach (var go in Engine.sceneObjects)
        {
            if (!go.activeInHierarchy)
            {
                continue;
            }
            foreach (var mb in go.GetComponents<MonoBehaviour>())
            {
                MethodInfo m = mb.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public);
                if (m != null)
                {
                    m.Invoke(mb, argument.HasValue ? new object[] { argument.Value } : null);
                    return;
                }
            }
        }
        Debug.Log("no button for " + method);
    }

    /// <summary>
    /// The inspector: sets the field on the scene's components of that type.
    /// </summary>
    static void SetField(string target, string value)
    {
        string[] parts = target.Split('.');
        foreach (var go in Engine.sceneObjects)
        {
            foreach (var c in go.GetComponents<Component>())
            {
                if (c.GetType().Name != parts[0])
                {
                    continue;
                }
                FieldInfo f = c.GetType().GetField(parts[1]);
                f.SetValue(c, Convert.ChangeType(value, f.FieldType, CultureInfo.InvariantCulture));
            }
        }
    }

    /// <summary>
    /// In place of a drawn screen: the text of every active UI Text (marked where a fade has scaled
    /// it to nothing), and the main camera.
    /// </summary>
    static void Screen()
    {
        foreach (var go in Engine.sceneObjects)
        {
            var text = go.GetComponent<Text>();
            if (go.activeInHierarchy && text != null && text.enabled && text.text != string.Empty)
            {
                Vector3 scale = go.transform.lossyScale;
                string hidden = scale.x == 0f || scale.y == 0f ? " (scaled to 0)" : "";
                Debug.Log("[text] " + go.name + ": " + text.text + hidden);
            }
        }
        Camera cam = Camera.main;
        Debug.Log("[camera] position " + cam.transform.position + " fieldOfView " + cam.fieldOfView.ToString("F1"));
    }
}
