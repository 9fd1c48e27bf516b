// The start: hosts the scripts as the Android app and Unity would. Arguments: the servers' address
// (host:port), the folder for Application.persistentDataPath, and --editor for the editor panel.
// Standard input, a line at a time: "msg_xxx ARG" is sent to the RCVU3D object as the app sends it
// (after the work of the previous one has ended); tap, drag, skip, left and right act on the interface;
// with --editor any other line clicks the OnGUI control of that label ("生成 URL" types URL first).
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        if (args.Length < 2)
        {
            Console.Error.WriteLine("usage: Example HOST:PORT DATA_FOLDER [--editor]");
            return 2;
        }
        // The data host must be set before RCVU3D creates its data context.
        PelneRoDataContext.HOST = args[0];
        RCVU3D.SERVE = "http://" + args[0];
        Application.persistentDataPath = args[1];
        Directory.CreateDirectory(args[1]);
        Application.isEditor = Array.IndexOf(args, "--editor") >= 0;
        Application.platform = Application.isEditor ? RuntimePlatform.WindowsEditor : RuntimePlatform.Android;

        FigureScene scene = FigureScene.Build();
        // Nothing in the scripts listens to the touch events: the host prints them.
        UISystem.UISystemEvent = e => Console.WriteLine("[touch] " + e);

        BlockingCollection<string> input = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) input.Add(line);
            input.CompleteAdding();
        }) { IsBackground = true }.Start();

        Stopwatch clock = Stopwatch.StartNew();
        long frame = 0;
        string pending = null;
        while (true)
        {
            if (pending == null) input.TryTake(out pending);
            if (pending != null && (!Waits(pending) || Idle(scene)))
            {
                Act(scene, pending.Trim());
                pending = null;
            }
            else if (pending == null && input.IsCompleted && Idle(scene))
            {
                break;
            }
            Engine.Step();
            frame++;
            long wait = (long)(frame * Time.deltaTime * 1000) - clock.ElapsedMilliseconds;
            if (wait > 0) Thread.Sleep((int)wait);
        }
        return 0;
    }

    /// <summary>Messages and editor clicks wait until started work has ended; the interface words don't.</summary>
    private static bool Waits(string line)
    {
        string word = line.Trim().Split(' ')[0];
        return word != "tap" && word != "drag" && word != "skip" && word != "left" && word != "right";
    }

    private static bool Idle(FigureScene scene)
    {
        return Engine.Running == 0 && !scene.App.isLoading && !scene.App.isCreating && !scene.App.isSaving;
    }

    private static void Act(FigureScene scene, string line)
    {
        if (line.Length == 0) return;
        int space = line.IndexOf(' ');
        string word = space < 0 ? line : line.Substring(0, space);
        string rest = space < 0 ? string.Empty : line.Substring(space + 1);
        if (word.StartsWith("msg_"))
        {
            scene.App.gameObject.SendMessage(word, rest);
        }
        else if (word == "tap")
        {
            scene.Background.SendMessage("OnClick");
        }
        else if (word == "drag")
        {
            scene.Background.SendMessage("OnDrag", new Vector2(10, 0));
        }
        else if (word == "skip" || word == "left" || word == "right")
        {
            GameObject button = word == "skip" ? scene.SkipButton : (word == "left" ? scene.LeftButton.gameObject : scene.RightButton.gameObject);
            if (button.activeInHierarchy) button.SendMessage("OnClick");
        }
        else if (Application.isEditor)
        {
            if (rest.Length > 0) GUILayout.Type(rest);
            GUILayout.Click(word);
        }
        else
        {
            Console.WriteLine("unknown input: " + line);
        }
    }
}
