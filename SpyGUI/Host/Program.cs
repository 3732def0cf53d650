/*
 * Drives the game from text commands. After the scenes are registered and MainMenu is loaded, each
 * input line is trimmed and passed to Run, which turns it into input events, timed waits or a
 * listing of drawn GUI items. Bad arguments print a "?" line and reading goes on; any other
 * exception ends the program.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The start: does the engine's part through the stand-in. Loads the main menu, then reads one
    /// command a line from standard input until the input ends or the game quits.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            // The invariant culture is set for both new threads and the current thread. As a
            // result, float.Parse and int.Parse called without a culture read "0.5" with a dot.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            Scenes.Register();
            Engine.LoadScene("MainMenu");
            string line;
            // QuitRequested is checked before each read, so no line is consumed once the game asks
            // to quit.
            while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
            {
                try { Run(line.Trim()); }
                catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
                {
                    Console.WriteLine("? " + line + " (" + e.Message + ")");
                }
            }
        }

        static void Run(string line)
        {
            // Splitting into at most two parts keeps the rest intact for "type". For example,
            // "click 100  200" gives command "click" and args ["100", "200"], because empty
            // entries are dropped.
            string[] words = line.Split(' ', 2);
            string rest = words.Length > 1 ? words[1] : string.Empty;
            string[] args = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            switch (words[0])
            {
                case "": break;
                case "wait": Engine.Run(float.Parse(args[0], CultureInfo.InvariantCulture)); break;
                case "down": Input.PressKey(Key(args[0])); Engine.Frame(); break;
                case "up": Input.ReleaseKey(Key(args[0])); Engine.Frame(); break;
                // Press and release fall in separate frames, so the key is seen held for one
                // frame.
                case "tap": Input.PressKey(Key(args[0])); Engine.Frame(); Input.ReleaseKey(Key(args[0])); Engine.Frame(); break;
                case "mouse": Input.MoveMouse(float.Parse(args[0]), float.Parse(args[1])); Engine.Frame(); break;
                case "mousedown": Input.PressMouse(0); Engine.Frame(); break;
                case "mouseup": Input.ReleaseMouse(0); Engine.Frame(); break;
                case "click":
                    Input.MoveMouse(float.Parse(args[0]), float.Parse(args[1]));
                    Input.PressMouse(0);
                    Engine.Frame();
                    Input.ReleaseMouse(0);
                    Engine.Frame();
                    break;
                case "type": Input.Type(rest); Engine.Frame(); break;
                case "size": Screen.SetResolution(int.Parse(args[0]), int.Parse(args[1]), false); Engine.Frame(); break;
                case "screen":
                    // Prints Texture when it is not null, otherwise Text, and runs no frame.
                    foreach (GUI.DrawnItem item in GUI.Drawn)
                        Console.WriteLine(item.Kind + " (" + item.Rect.x + ", " + item.Rect.y + ", " + item.Rect.width + ", " + item.Rect.height + ") " + (item.Texture ?? item.Text));
                    break;
                default: Console.WriteLine("? " + line); break;
            }
        }

        static KeyCode Key(string name)
        {
            // The match ignores case, so "space" works. An unknown name throws ArgumentException,
            // which Main reports.
            return (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
        }
    }
}
