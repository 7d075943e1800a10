// Starts the engine stand-in fresh for a test, with the host's scenes and prefabs, in simulated time.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class TestHost
{
    /// <summary>
    /// Runs once when the module loads, so prefs and PlayerIO data go to files in a temp folder for
    /// this process.
    /// </summary>
    [ModuleInitializer]
    internal static void Init()
    {
        string dir = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);
        Directory.CreateDirectory(dir);
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", Path.Combine(dir, "prefs.json"));
        Environment.SetEnvironmentVariable("PLAYERIO_DATA", Path.Combine(dir, "playerio.json"));
        // The default port, which NetworkTests.Dispose sets back after each test.
        Environment.SetEnvironmentVariable("PHOTON_PORT", "5399");
    }

    public static HostConsole Start(string scene)
    {
        // Resets the engine and disconnects before registering scenes; a null scene loads nothing,
        // as Connect uses.
        EngineHost.Reset();
        PhotonNetwork.Disconnect();
        Scenes.RegisterAll();
        if (scene != null) EngineHost.LoadScene(scene);
        return new HostConsole();
    }

    // Starts afresh with these saved prefs and connects to the test server as Ann.
    public static HostConsole Connect(PhotonServer.Server server, string prefs)
    {
        File.WriteAllText(Environment.GetEnvironmentVariable("PLAYERPREFS_FILE"), prefs);
        HostConsole host = Start(null);
        PhotonNetwork.playerName = "Ann";
        string port = Environment.GetEnvironmentVariable("PHOTON_PORT");
        // PHOTON_PORT points at the given server only for the connect call, then gets its old
        // value back.
        Environment.SetEnvironmentVariable("PHOTON_PORT", server.Port.ToString());
        PhotonNetwork.ConnectUsingSettings("1.0");
        Environment.SetEnvironmentVariable("PHOTON_PORT", port);
        Until(host, () => PhotonNetwork.connected);
        return host;
    }

    // Frames until done (the network runs in real time), failing after that many real seconds.
    public static void Until(HostConsole host, Func<bool> done, string what = "a condition", double seconds = 15)
    {
        // The deadline is real time because the server and peers run on their own clocks; each
        // pass runs one frame and sleeps 5 ms so they can progress.
        Stopwatch clock = Stopwatch.StartNew();
        while (!done())
        {
            Assert.True(clock.Elapsed.TotalSeconds < seconds, "timed out waiting for " + what);
            host.Frame();
            Thread.Sleep(5);
        }
    }

    // A copy of my player that this client takes for the player of actor ACTOR (one the server never saw).
    public static T Remote<T>(HostConsole host, int actor, string name, Vector3? at = null) where T : Component
    {
        // The private players map gets a player for the actor that the server never announced.
        IDictionary players = (IDictionary)typeof(PhotonNetwork).GetField("players", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        players[actor] = new PhotonPlayer(actor, name, false);
        PhotonView mine = GameFacade.localPlayer.photonView;
        int id = mine.viewID;
        // The local view briefly takes the ID actor times 1000 plus 1, so the copy is created with
        // it; actor 3 gives 3001. The ID is restored afterwards.
        mine.viewID = actor * 1000 + 1;
        GameObject copy = (GameObject)UnityEngine.Object.Instantiate(mine.gameObject, at ?? mine.transform.position, Quaternion.identity);
        mine.viewID = id;
        host.Wait(0.05f);
        return copy.GetComponent<T>();
    }

    // What the program prints while act runs.
    public static string Log(Action act)
    {
        StringWriter log = new StringWriter();
        TextWriter old = Console.Out;
        Console.SetOut(log);
        // finally puts the old writer back even when act throws.
        try { act(); } finally { Console.SetOut(old); }
        return log.ToString();
    }
}

// The host program as a second client: Ask sends a command and returns what it printed.
sealed class Peer : IDisposable
{
    readonly Process proc;
    /// <summary>
    /// A fresh temp folder per peer, so its prefs and PlayerIO data stay apart from the tests'
    /// files.
    /// </summary>
    readonly string dir = Directory.CreateTempSubdirectory("game-peer").FullName;
    readonly BlockingCollection<string> lines = new BlockingCollection<string>();

    public Peer(int port, string scene, string prefs = "{}")
    {
        File.WriteAllText(Path.Combine(dir, "prefs.json"), prefs);
        ProcessStartInfo psi = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
        { RedirectStandardInput = true, RedirectStandardOutput = true };
        foreach (string a in new[] { Path.Combine(AppContext.BaseDirectory, "Host.dll"), "--scene", scene }) psi.ArgumentList.Add(a);
        psi.Environment["PHOTON_PORT"] = port.ToString();
        psi.Environment["PLAYERPREFS_FILE"] = Path.Combine(dir, "prefs.json");
        psi.Environment["PLAYERIO_DATA"] = Path.Combine(dir, "playerio.json");
        proc = Process.Start(psi);
        // Output arrives on another thread; a null line marks the end of the stream and is
        // skipped.
        proc.OutputDataReceived += (s, e) => { if (e.Data != null) lines.Add(e.Data); };
        proc.BeginOutputReadLine();
    }

    public string Ask(string cmd)
    {
        // After the command, "show -" prints "no active object -", which marks the end of this
        // reply; reading also stops after 10 seconds without a line.
        proc.StandardInput.WriteLine(cmd + "\nshow -");
        StringBuilder sb = new StringBuilder();
        string line;
        while (lines.TryTake(out line, 10000) && line != "no active object -") sb.AppendLine(line);
        return sb.ToString();
    }

    public void Dispose()
    {
        // An IOException means the process has already closed its input; it gets 5 seconds to quit
        // before being killed.
        try { proc.StandardInput.WriteLine("quit"); }
        catch (IOException) { }
        if (!proc.WaitForExit(5000)) proc.Kill();
        if (Directory.Exists(dir)) Directory.Delete(dir, true);
    }
}
