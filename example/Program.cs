// The start: does the engine's part and no more. It builds the scenes (Scenes.cs), loads MenuScene,
// steps frames and takes a person's input as commands on standard input, one a line:
//   tap PATH METHOD   a press on a button wired to METHOD of the active object at PATH
//   type TEXT         typed into the focused input field, one character a frame
//   set PATH VALUE    a toggle on or off, or a dropdown's option by its text
//   key Escape        the back key, down then up
//   wait SECONDS      that many frames at 60 a second
//   show              prints the screen
// A PATH is object names joined by /, or the last of them.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    public static void Main(string[] args)
    {
        if (args.Length > 1)
        {
            Scenes.Aspect = float.Parse(args[1], System.Globalization.CultureInfo.InvariantCulture);
        }
        Start(args.Length > 0 ? args[0] : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".wordpop"));
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Run(line);
        }
    }

    /// <summary>
    /// A new engine, the database in dataFolder, MenuScene loaded.
    /// </summary>
    public static void Start(string dataFolder)
    {
        Engine.Reset();
        Directory.CreateDirectory(dataFolder);
        Application.persistentDataPath = dataFolder;
        Application.streamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        Scenes.Register();
        SceneManager.LoadScene("MenuScene");
        Engine.Step();
    }

    public static void Run(string line)
    {
        string[] words = line.Trim().Split(' ', 3);
        string argument = line.Trim().Length > words[0].Length ? line.Trim().Substring(words[0].Length + 1) : string.Empty;
        switch (words[0])
        {
            case "tap":
                Tap(words[1], words.Length > 2 ? words[2] : string.Empty);
                break;
            case "type":
                Type(argument);
                break;
            case "set":
                Set(words[1], words[2]);
                break;
            case "key":
                Engine.Key(Enum.Parse<KeyCode>(argument));
                break;
            case "wait":
                Engine.Steps((int)Math.Round(float.Parse(argument, System.Globalization.CultureInfo.InvariantCulture) * 60));
                break;
            case "show":
                Show();
                break;
            case "":
                break;
            default:
                Console.WriteLine("Commands: tap PATH METHOD, type TEXT, set PATH VALUE, key Escape, wait SECONDS, show");
                break;
        }
    }

    static GameObject Find(string path)
    {
        GameObject go = Engine.Find(path);
        if (go == null)
        {
            Console.WriteLine("No active object at " + path);
        }
        return go;
    }

    /// <summary>
    /// A press elsewhere than on the input field takes its focus, as the engine's event system does.
    /// </summary>
    static void Tap(string path, string method)
    {
        GameObject go = Find(path);
        if (go == null)
        {
            return;
        }
        if (go.GetComponent<InputField>() == null)
        {
            foreach (InputField field in Engine.Objects.Select(g => g.GetComponent<InputField>()).Where(f => f != null))
            {
                field.DeactivateInputField();
            }
        }
        if (Scenes.AlsoOnPress.ContainsKey(go.name + " " + method))
        {
            Engine.Invoke(Scenes.AlsoOnPress[go.name + " " + method]);
        }
        go.SendMessage(method);
        Engine.Step();
    }

    static void Type(string text)
    {
        foreach (char c in text)
        {
            InputField field = Engine.Objects.Where(g => g.activeInHierarchy).Select(g => g.GetComponent<InputField>()).FirstOrDefault(f => f != null && f.isFocused);
            if (field == null)
            {
                Console.WriteLine("No focused input field: '" + c + "' is lost");
            }
            else
            {
                Engine.Invoke(() => field.text += c);
            }
            Engine.Step();
        }
    }

    static void Set(string path, string value)
    {
        GameObject go = Find(path);
        if (go == null)
        {
            return;
        }
        if (go.GetComponent<Toggle>() != null)
        {
            Engine.Invoke(() => go.GetComponent<Toggle>().isOn = value == "on" || value == "true");
        }
        else
        {
            Dropdown dropdown = go.GetComponent<Dropdown>();
            int index = dropdown.options.FindIndex(o => o.text == value);
            if (index < 0)
            {
                Console.WriteLine("No option " + value + " at " + path);
                return;
            }
            Engine.Invoke(() => dropdown.value = index);
        }
        Engine.Step();
    }

    /// <summary>
    /// Each active object's path with what it shows, a falling word as one line, and the music.
    /// </summary>
    public static void Show()
    {
        foreach (GameObject go in Engine.Objects.Where(g => g.activeInHierarchy && g.transform.GetComponentInParent<WordView>() == null))
        {
            string shown = string.Join(" ", new[]
            {
                Shown(go.GetComponent<Text>(), t => t.enabled ? "\"" + t.text + "\"" + (t.color.a < 1 ? " (dim)" : string.Empty) : null),
                Shown(go.GetComponent<Image>(), i => i.overrideSprite != null ? "[" + i.overrideSprite.name + "]" : null),
                Shown(go.GetComponent<Toggle>(), t => t.isOn ? "on" : "off"),
                Shown(go.GetComponent<Button>(), b => b.interactable ? "(button)" : "(button, not interactable)"),
                Shown(go.GetComponent<Dropdown>(), d => "<" + (d.options.Count > 0 ? d.options[d.value].text : string.Empty) + ">"),
                Shown(go.GetComponent<InputField>(), f => "input \"" + f.text + "\"" + (f.isFocused ? " (focused)" : string.Empty)),
                Shown(go.GetComponent<ScrollRect>(), s => "scrolled to " + s.horizontalNormalizedPosition + ", content at x " + ((RectTransform)s.transform.GetChild(0)).anchoredPosition.x),
            }.Where(s => s != null));
            foreach (Transform child in Enumerable.Range(0, go.transform.childCount).Select(go.transform.GetChild).Where(c => c.gameObject.activeInHierarchy && c.GetComponent<WordView>() != null))
            {
                WordView word = child.GetComponent<WordView>();
                Text[] letters = word.Letters.Select(l => l.transform.GetChild(0).GetComponent<Text>()).ToArray();
                Console.WriteLine(Engine.PathOf(child.gameObject) + ": word \"" + string.Concat(word.Letters.Select((l, i) => l.Popped ? "_" : letters[i].text + Special(l.Image)))
                                  + "\" at y " + (int)((RectTransform)child).anchoredPosition.y
                                  + (word.Popped ? " (popped)" : letters.Any(t => t.color.a >= 1) ? " (current)" : string.Empty)
                                  + (word.GetComponent<Animator>().GetBool("Shake") ? " (shaking)" : string.Empty));
            }
            if (shown.Length > 0)
            {
                Console.WriteLine(Engine.PathOf(go) + ": " + shown);
            }
        }
        foreach (AudioSource source in Engine.Objects.Select(g => g.GetComponent<AudioSource>()).Where(s => s != null && s.isPlaying))
        {
            Console.WriteLine("music playing: " + source.clip.name);
        }
    }

    /// <summary>
    /// The name of a sprite a letter bubble shows instead of the plain bubble, in brackets.
    /// </summary>
    static string Special(Image image)
    {
        return image.overrideSprite != image.sprite ? "[" + image.overrideSprite.name + "]" : string.Empty;
    }

    static string Shown<T>(T component, Func<T, string> show) where T : class
    {
        return component == null ? null : show(component);
    }
}
