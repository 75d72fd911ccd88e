// The start: the host's part of Unity's boot scene. It points the engine stand-in at a data folder,
// turns the service stand-ins on, builds the boot scene's object with StartSceneManager and runs
// frames until the game's own boot has loaded the velcro scene, printing the game's log.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    const string VELCRO_SCENE = "Scenes/velcroScene";
    const int MAX_FRAMES = 3600;

    public static int Main()
    {
        EngineHost.Echo = true;
        EngineHost.Reset("Scenes/Start");
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "coffee-example");

        // The device is online; the game server, the geo lookup and the endpoint file answer in process.
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        GameServerStandIn.Start(ServerManager.SERVER);
        GeoLookupStandIn.Start("CA");
        EndpointStandIn.Start(ServerManager.SERVER);

        EngineHost.Build<StartSceneManager>("StartSceneManager");

        bool booted = EngineHost.RunUntil(() => SceneManager.GetActiveScene().path == VELCRO_SCENE, MAX_FRAMES);
        Console.WriteLine(booted ? "Boot complete: " + VELCRO_SCENE + " loaded after " + Time.frameCount + " frames" : "Boot did not reach " + VELCRO_SCENE + " within " + MAX_FRAMES + " frames");
        return booted ? 0 : 1;
    }
}
