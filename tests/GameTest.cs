using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine stand-in is global state: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A fresh database folder and the game started as the README starts it; a test fails when a
/// script threw during it.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string folder = Path.Combine(Path.GetTempPath(), "wordpop-test-" + Guid.NewGuid());
    readonly TextWriter console = Console.Out;
    readonly StringWriter output = new StringWriter();

    protected GameTest()
    {
        Console.SetOut(output);
        Program.Start(folder);
    }

    public void Dispose()
    {
        Console.SetOut(console);
        Directory.Delete(folder, true);
        Assert.True(Engine.Errors == 0, output.ToString());
    }

    /// <summary>
    /// What was printed so far.
    /// </summary>
    protected string Log
    {
        get { return output.ToString(); }
    }

    protected void Run(params string[] commands)
    {
        foreach (string command in commands)
        {
            Program.Run(command);
        }
    }

    /// <summary>
    /// The printed screen.
    /// </summary>
    protected string Screen()
    {
        int start = output.GetStringBuilder().Length;
        Program.Show();
        return output.ToString().Substring(start);
    }

    protected static DataContext Data()
    {
        return new DataContext();
    }

    protected void Restart()
    {
        Program.Start(folder);
    }

    protected void OpenLevel(int number)
    {
        Run("tap Canvas OnPlayButton", "tap Pos_" + (number - 1) + "/levelView StartLevel", "tap levelInfoPopup Play", "wait 3.5");
    }

    /// <summary>
    /// The word to type: the oldest word on screen not popped yet.
    /// </summary>
    protected static WordView CurrentWord()
    {
        return Engine.Objects.Select(g => g.GetComponent<WordView>()).FirstOrDefault(w => w != null && w.gameObject.activeInHierarchy && !w.Popped);
    }

    /// <summary>
    /// Types every word as it comes, after the wrong letters given, until the game-over popup shows;
    /// returns the words typed.
    /// </summary>
    protected List<string> PlayToWin(string wrongLetters = "")
    {
        var typed = new List<string>();
        for (int i = 0; i < 2000 && Engine.Find("gameOverPopup") == null; i++)
        {
            WordView word = CurrentWord();
            if (word != null && word.Word.CanType)
            {
                typed.Add(word.Word.Text);
                Run("type " + wrongLetters + word.Word.Text);
            }
            else
            {
                Run("wait 0.1");
            }
        }
        Run("wait 1");
        return typed;
    }

    protected static string Shown(string path)
    {
        return Engine.Find(path).GetComponent<Text>().text;
    }

    protected static T Field<T>(object target, string name)
    {
        return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
    }

    /// <summary>
    /// Changes the stored rows of one table before the next start.
    /// </summary>
    protected static void Change<T>(Action<T> change) where T : new()
    {
        using (DataContext db = Data())
        {
            foreach (T row in db.Table<T>().ToList())
            {
                change(row);
                db.Update(row);
            }
        }
    }

    protected void WaitFor(string path, float seconds)
    {
        for (int i = 0; i < seconds * 60 && Engine.Find(path) == null; i++)
        {
            Engine.Step();
        }
    }
}
