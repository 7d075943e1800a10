// Starts the engine stand-in fresh for a test, with the host's scenes and prefabs, in simulated time.
using System;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class TestHost
{
    [ModuleInitializer]
    internal static void Init()
    {
        string dir = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);
        Directory.CreateDirectory(dir);
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", Path.Combine(dir, "prefs.json"));
        Environment.SetEnvironmentVariable("PLAYERIO_DATA", Path.Combine(dir, "playerio.json"));
        Environment.SetEnvironmentVariable("PHOTON_PORT", "5399");
    }

    public static HostConsole Start(string scene)
    {
        EngineHost.Reset();
        PhotonNetwork.Disconnect();
        Scenes.RegisterAll();
        if (scene != null) EngineHost.LoadScene(scene);
        return new HostConsole();
    }
}
