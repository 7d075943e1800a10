// The host's start: loads the first scene, runs frames in real time and takes commands from standard input.
using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

static class Program
{
    static int Main(string[] args)
    {
        string scene = "mainmenu";
        // The check i + 1 < args.Length ignores a trailing --scene that has no value. If the flag
        // repeats, the last value wins, so --scene lobby starts in lobby.
        for (int i = 0; i + 1 < args.Length; i++) if (args[i] == "--scene") scene = args[i + 1];

        HostConsole console = new HostConsole { RealTime = true };
        Scenes.RegisterAll();
        EngineHost.LoadScene(scene);

        BlockingCollection<string> lines = new BlockingCollection<string>();
        // Reading on a background thread keeps frames running while standard input blocks.
        // IsBackground lets the process end while the reader is still waiting.
        Thread reader = new Thread(() =>
        {
            string line;
            while ((line = Console.In.ReadLine()) != null) lines.Add(line);
            lines.CompleteAdding();
        }) { IsBackground = true };
        reader.Start();

        // Each pass runs one waiting command, or else one frame. Once input has ended and the
        // queue is drained, the loop stops.
        while (!console.Quit)
        {
            if (lines.TryTake(out string line))
            {
                string output = console.Execute(line);
                if (!string.IsNullOrEmpty(output)) Console.WriteLine(output);
            }
            else if (lines.IsCompleted) break;
            else console.Frame();
        }
        return 0;
    }
}
