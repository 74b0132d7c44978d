/*
 * Turns text commands into host calls. It registers the scenes, loads the main menu and steps one
 * frame so the menu's OnGUI has drawn a screen to query. Each line is then split into words and
 * dispatched on its first word, and a malformed line is reported without stopping the loop.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The start: loads the main menu, then runs frames between commands read from standard input,
/// one a line, until the input ends or the game quits.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Scenes.Register();
        Host.Load("Main Menu");
        Host.Step(1);
        string line;
        while (!Host.quit && (line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            try
            {
                // Blank lines are skipped. A bad number raises FormatException, Enum.Parse rejects
                // an unknown name with ArgumentException and a missing word raises
                // IndexOutOfRangeException, all caught below.
                if (words.Length > 0) Run(words);
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
            {
                Console.WriteLine("Could not read '" + line + "': " + e.Message);
            }
        }
    }

    /// <summary>
    /// Invariant culture, so "1.5" reads as one and a half on any machine.
    /// </summary>
    static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

    static void Run(string[] words)
    {
        switch (words[0])
        {
            case "tap":
                string style = string.Join(" ", words.Skip(1));
                if (!Host.Tap(style)) Console.WriteLine("Nothing on the screen has the style " + style);
                // Two frames, because the tap's touch begins in the first and ends in the second.
                Host.Step(2);
                break;
            case "touch":
                Host.Touch(new Vector2(Number(words[1]), Number(words[2])), Enum.Parse<TouchPhase>(words[3], true), words.Length > 4 ? int.Parse(words[4]) : 0);
                Host.Step(1);
                break;
            case "key":
                Host.Key(Enum.Parse<KeyCode>(words[1], true));
                Host.Step(1);
                break;
            case "wait":
                // Seconds become 0.02-second frames, so "wait 1" steps 50.
                Host.Run(Number(words[1]));
                break;
            case "screen":
                Console.WriteLine("Scene: " + SceneManager.GetActiveScene().name);
                foreach (ScreenItem item in Host.screen) Console.WriteLine("  " + item);
                break;
            default:
                Console.WriteLine("Unknown command: " + words[0]);
                break;
        }
    }
}
