using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays the engine's part: builds the scenes, plays frames and turns typed commands, one a line
/// on standard input, into touches and button presses. After each command 0.3 s of frames play,
/// then one status line is printed. Online, frames play in real time, also between commands.
/// </summary>
public static class Program
{
    const string Help = "commands: play, w, a, s, d, t, music, sounds, shadows, share, wait N; online also search, continue, exit, lostexit";
    static bool online;
    static readonly Stopwatch clock = Stopwatch.StartNew();
    static double nextFrame;

    public static void Main(string[] args)
    {
        Start(args.Length > 0 && args[0] == "online", args.Length > 1 ? args[1] : null);
        BlockingCollection<string> lines = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                lines.Add(line);
            }
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();
        while (!lines.IsCompleted)
        {
            if (lines.TryTake(out string line, online ? 0 : Timeout.Infinite))
            {
                Console.WriteLine(Command(line));
            }
            else if (online)
            {
                Frame();
            }
        }
    }

    /// <summary>Starts in the loading scene, which loads the game; online, the one that loads the match.</summary>
    public static void Start(bool onlineMode, string serverUrl = null)
    {
        online = onlineMode;
        Scenes.ServerUrl = serverUrl ?? Scenes.ServerUrl;
        EngineHost.BuildScene = Scenes.Build;
        EngineHost.Load(online ? "LoadingMultiplayer" : "Loading");
    }

    /// <summary>Carries out one command and returns the status line, or the help for an unknown one.</summary>
    public static string Command(string line)
    {
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        PlayerController pc = PlayerController.singleton;
        onlineManager om = pc ? pc.OM : null;
        switch (words.FirstOrDefault())
        {
            case "play" when pc:
                pc.StartPlay();
                break;
            case "w":
                Swipe(0, 100);
                break;
            case "a":
                Swipe(-100, 0);
                break;
            case "s":
                Swipe(0, -100);
                break;
            case "d":
                Swipe(100, 0);
                break;
            case "t":
                Swipe(0, 0);
                break;
            case "music":
            case "sounds":
            case "shadows":
                GameObject button = GameObject.Find(words[0] + "Button");
                if (!button)
                {
                    return Help;
                }
                button.GetComponent<OptionButon>().Change();
                break;
            case "share" when GameObject.Find("Screenshot"):
                GameObject.Find("Screenshot").GetComponent<Screenshot>().boton();
                break;
            case "wait" when words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds):
                Play(seconds);
                break;
            case "search" when om:
                om.GetRooms();
                break;
            case "continue" when om:
                om.MuertoPJ();
                break;
            case "exit" when om:
                om.OnExitButton();
                break;
            case "lostexit" when om:
                om.OnLostExitButton();
                break;
            default:
                return Help;
        }
        Play(0.3f);
        return Status();
    }

    /// <summary>A touch that begins and, a frame later, ends dx, dy pixels away.</summary>
    static void Swipe(float dx, float dy)
    {
        Input.touches = new[] { new Touch { phase = TouchPhase.Began, position = new Vector2(500, 500) } };
        Frame();
        Input.touches = new[] { new Touch { phase = TouchPhase.Ended, position = new Vector2(500 + dx, 500 + dy) } };
        Frame();
        Input.touches = new Touch[0];
    }

    static void Play(float seconds)
    {
        for (float t = 0; t < seconds - 0.001f; t += Time.deltaTime)
        {
            Frame();
        }
    }

    /// <summary>One frame; online it waits for the frame's time to come.</summary>
    static void Frame()
    {
        if (online)
        {
            nextFrame = Math.Max(nextFrame + Time.deltaTime * 1000, clock.Elapsed.TotalMilliseconds);
            double wait = nextFrame - clock.Elapsed.TotalMilliseconds;
            if (wait > 0)
            {
                Thread.Sleep(TimeSpan.FromMilliseconds(wait));
            }
        }
        EngineHost.Frame();
    }

    public static string Status()
    {
        PlayerController pc = PlayerController.singleton;
        if (!pc)
        {
            return EngineHost.sceneName;
        }
        GameObject player = pc.player ? pc.player : GameObject.FindWithTag("Player");
        string status = string.Format(CultureInfo.InvariantCulture, "{0} | score {1} | {2} | x {3:F2} z {4:F2} | {5}",
            EngineHost.sceneName, pc.ScoreRuntime.text, pc.BestScoreText.text, player.transform.position.x, player.transform.position.z, pc.muerto ? "dead" : "alive");
        if (pc.DieMenu.activeSelf)
        {
            status += " | DieMenu: " + pc.ScoreTxt.text;
        }
        onlineManager om = pc.OM;
        if (om)
        {
            status += string.Format(" | hearts {0} | wins {1} | {2} | {3} | {4} | {5}", om.corazones, om.wins, om.UsersOnlineText.text,
                om.SearchingText.text, om.StartMatchText.text, om.winText.text);
            status += (om.win.activeSelf ? " | win" : "") + (om.LostPanel.activeSelf ? " | LostPanel" : "");
        }
        return status;
    }
}
