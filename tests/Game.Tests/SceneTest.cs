// Test helpers: every test starts from an empty scene on the engine stand-in, a fresh Photon
// stand-in, a fixed random seed and its own data folder.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class SceneTest
{
    protected SceneTest()
    {
        EngineLoop.Reset();
        PhotonNetwork.Reset();
        Debug.unityLogger.logEnabled = false;
        UnityEngine.Random.InitState(7);
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
    }

    /// <summary>
    /// The example's offline match with the given bots, run past the pre-game countdown; returns the
    /// local player.
    /// </summary>
    protected static UserPlayer StartMatch(ModeGame mode = ModeGame.DeathMatch, int countBots = 0, int limit = 5)
    {
        MatchScene.Build(mode, limit, countBots);
        Seconds(3.2f);
        return UserPlayer.LocalPlayerInstance;
    }

    protected static T[] All<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectsOfType<T>();

    protected static void Frames(int count)
    {
        for (int i = 0; i < count; i++) EngineLoop.Step();
    }

    protected static void Seconds(float seconds) => EngineLoop.Run(seconds);

    protected static PointerEventData Touch(float x, float y) => new PointerEventData(EventSystem.current) { position = new Vector2(x, y) };

    /// <summary>A point of the graph with an empty link list, as a scene would hold it.</summary>
    protected static GraphPoint Point(string name, float x, float y)
    {
        var go = new GameObject(name);
        go.transform.position = new Vector3(x, y, 0);
        GraphPoint p = go.AddComponent<GraphPoint>();
        p.linkPoints = new System.Collections.Generic.List<LinkInfo>();
        return p;
    }
}
