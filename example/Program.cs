// The console host: what the Unity player does. It starts in "MainMenu" (the command line passes
// through, so -isDedicatedServer works) and reads one command a line from standard input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Runs the read–command–report loop. The static fields remember what has been printed, so each
/// Report prints only what changed.
/// </summary>
public static class Program
{
    /// <summary>
    /// The count of Host.Log entries already printed; it only grows.
    /// </summary>
    static int logShown;
    /// <summary>
    /// Null at start, so the first Report always prints the scene and its controls.
    /// </summary>
    static string sceneShown;
    /// <summary>
    /// The last string printed for each Text. It is cleared on a scene change so that every text in
    /// the new scene is printed once.
    /// </summary>
    static readonly Dictionary<Text, string> textsShown = new Dictionary<Text, string>();
    /// <summary>
    /// The labels seen at the last report, replaced on each report. A label that goes away and
    /// comes back is printed again.
    /// </summary>
    static HashSet<string> labelsShown = new HashSet<string>();

    public static void Main(string[] _args)
    {
        Host.SetPrefsFile(Path.GetFullPath("PlayerPrefs.txt"));
        Host.SetDataPath(Environment.CurrentDirectory);
        // Scenes must be registered before LoadScene can resolve "MainMenu" by name.
        Scenes.Register();
        Host.LoadScene("MainMenu");
        Host.Step();
        Report();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // Splits off at most two parts: the command word and the rest. For example, "click
            // Button Host" gives "click" and "Button Host".
            string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                continue;
            }
            if (words[0] == "quit")
            {
                break;
            }
            // A failing command prints "? " and its message. The loop goes on and Report still
            // runs.
            try
            {
                Run(words[0], words.Length > 1 ? words[1] : "");
            }
            catch (Exception ex)
            {
                Console.WriteLine("? " + ex.Message);
            }
            Report();
        }
    }

    static void Run(string _command, string _rest)
    {
        string[] words = _rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (_command)
        {
            case "click":
                Console.WriteLine(Host.Click(_rest) ? "clicked " + _rest : "? no active button " + _rest);
                Host.Step();
                break;
            case "type":
                words = NameAndValue(_rest);
                Host.Type(Find<InputField>(words[0]), words[1]);
                Host.Step();
                break;
            case "set":
                words = NameAndValue(_rest);
                Set(words[0], words[1]);
                Host.Step();
                break;
            case "key":
                // A key tap: the press lasts exactly one Step before the release.
                Action release = Press(words);
                Host.Step();
                release();
                break;
            case "hold":
                // The last word is the seconds. For example, "hold W LeftShift 2" holds W and
                // LeftShift for 2 seconds, then releases them and steps once so the release is
                // seen.
                release = Press(words[..^1]);
                Host.Run(float.Parse(words[^1], CultureInfo.InvariantCulture));
                release();
                Host.Step();
                break;
            case "axis":
                // "<axis name> <value> <seconds>": the name may hold a space ("Mouse X").
                string axis = string.Join(" ", words[..^2]);
                Host.SetAxis(axis, float.Parse(words[^2], CultureInfo.InvariantCulture));
                Host.Run(float.Parse(words[^1], CultureInfo.InvariantCulture));
                // The axis goes back to 0 after the run, so it does not stay deflected.
                Host.SetAxis(axis, 0f);
                break;
            case "button":
                Host.TapButton(_rest);
                break;
            case "gui":
                Host.ClickGui(_rest);
                break;
            case "slider":
                Host.DragGui(float.Parse(_rest, CultureInfo.InvariantCulture));
                break;
            case "scene":
                // A mode word after the name sets the mode of this and the later "Level0_Lobby" loads.
                if (words.Length > 1)
                {
                    Scenes.lobbyMode = words[1];
                }
                Host.LoadScene(words[0]);
                Host.Step();
                break;
            case "host":
                Scenes.PloHost();
                Host.Step();
                break;
            case "show":
                // Find throws if no active object of that name has a Transform.
                Transform t = Find<Transform>(_rest);
                Console.WriteLine(_rest + ": position " + t.position + ", rotation " + t.eulerAngles + ", scale " + t.localScale);
                break;
            case "wait":
                Host.Run(float.Parse(_rest, CultureInfo.InvariantCulture));
                break;
            default:
                Console.WriteLine("? commands: click, type, set, key, hold, axis, button, gui, slider, scene, host, show, wait, quit");
                break;
        }
    }

    // "<object name> <value>": the value after the last space when the rest names an active object (names may
    // hold spaces), else after the first (typed text may hold spaces).
    static string[] NameAndValue(string _rest)
    {
        // An example: "Slider player sens 2" names an active object before the last space, so the
        // value is "2". For "inputFieldPlayerName John Smith", the prefix "inputFieldPlayerName
        // John" finds nothing, so the split falls back to the first space and the value is "John
        // Smith". With no space at all, the value is "".
        int at = _rest.LastIndexOf(' ');
        if (at > 0 && GameObject.Find(_rest.Substring(0, at)) == null)
        {
            at = _rest.IndexOf(' ');
        }
        return at > 0 ? new[] { _rest.Substring(0, at), _rest.Substring(at + 1) } : new[] { _rest, "" };
    }

    // Presses keys (KeyCode names), mouse buttons ("Mouse0" to "Mouse6") and input buttons; returns their release.
    static Action Press(string[] _inputs)
    {
        // Starting from an empty action lets each input add its release with +=. No inputs gives a
        // release that does nothing.
        Action release = () => { };
        foreach (string input in _inputs)
        {
            if (Enum.TryParse(input, out KeyCode key))
            {
                Host.Press(key);
                release += () => Host.Release(key);
            }
            else if (input.StartsWith("Mouse") && int.TryParse(input.Substring(5), out int mouse))
            {
                Host.PressMouse(mouse);
                release += () => Host.ReleaseMouse(mouse);
            }
            else
            {
                // An input that is neither a KeyCode name nor a mouse form is taken as an
                // input-manager button name.
                Host.PressButton(input);
                release += () => Host.ReleaseButton(input);
            }
        }
        return release;
    }

    static T Find<T>(string _name) where T : Component
    {
        GameObject gm = GameObject.Find(_name);
        // A missing object and a missing component both end in the same ArgumentException.
        T component = gm != null ? gm.GetComponent<T>() : null;
        if (component == null)
        {
            throw new ArgumentException("no active " + typeof(T).Name + " " + _name);
        }
        return component;
    }

    static void Set(string _name, string _value)
    {
        GameObject gm = GameObject.Find(_name);
        // A Slider is checked first, then a Toggle; anything else must be a Dropdown, or Find
        // throws. For a Toggle, only "true" or "1" turns it on.
        if (gm != null && gm.GetComponent<Slider>() != null)
        {
            gm.GetComponent<Slider>().value = float.Parse(_value, CultureInfo.InvariantCulture);
        }
        else if (gm != null && gm.GetComponent<Toggle>() != null)
        {
            gm.GetComponent<Toggle>().isOn = _value == "true" || _value == "1";
        }
        else
        {
            Find<Dropdown>(_name).value = int.Parse(_value);
        }
    }

    // The log lines, texts and GUI labels that changed since the last report; on a scene load, the
    // scene's active controls.
    static void Report()
    {
        IReadOnlyList<string> log = Host.Log;
        // Prints the log entries added since the last report.
        for (; logShown < log.Count; logShown++)
        {
            Console.WriteLine("log: " + log[logShown]);
        }
        if (sceneShown != Application.loadedLevelName)
        {
            sceneShown = Application.loadedLevelName;
            textsShown.Clear();
            Console.WriteLine("scene: " + sceneShown);
            Controls<Button>("buttons");
            Controls<InputField>("fields");
            Controls<Slider>("sliders");
            Controls<Toggle>("toggles");
            Controls<Dropdown>("dropdowns");
        }
        foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>())
        {
            // Only active, enabled texts are printed: ones not printed yet, or whose string
            // changed.
            if (text.isActiveAndEnabled && (!textsShown.TryGetValue(text, out string shown) || shown != text.text))
            {
                textsShown[text] = text.text;
                Console.WriteLine("text [" + text.name + "]: " + text.text);
            }
        }
        var labels = new HashSet<string>(Host.GuiLabels);
        foreach (string label in labels)
        {
            if (!labelsShown.Contains(label))
            {
                Console.WriteLine("gui: " + label);
            }
        }
        labelsShown = labels;
    }

    static void Controls<T>(string _kind) where T : Component
    {
        var names = new List<string>();
        foreach (T control in UnityEngine.Object.FindObjectsOfType<T>())
        {
            names.Add(control.name);
        }
        // An ordinal sort makes the listing the same whatever order FindObjectsOfType returns.
        names.Sort(StringComparer.Ordinal);
        Console.WriteLine("  " + _kind + ": " + string.Join(", ", names));
    }
}
