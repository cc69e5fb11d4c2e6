// The start: one offline match against bots, built by MatchScene and run on the engine stand-in's
// frame loop until the match ends or the time limit passes. It prints what the HUD shows.
// Usage: dotnet run --project examples/Match [DeathMatch|TeamDeathMatch|CaptureFlags] [limit] [seconds]
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static int Main(string[] args)
    {
        ModeGame mode = args.Length > 0 ? Enum.Parse<ModeGame>(args[0]) : ModeGame.DeathMatch;
        int limit = args.Length > 1 ? int.Parse(args[1]) : 5;
        float seconds = args.Length > 2 ? float.Parse(args[2]) : 600f;

        Debug.unityLogger.logEnabled = false;
        UnityEngine.Random.InitState(1);
        Application.persistentDataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "match-example");
        MatchScene.Build(mode, limit);
        EngineLoop.Step();
        Console.WriteLine("Match: " + mode + ", " + MatchScene.Menu.textTypeEndGame.text);

        var shown = new HashSet<object>();
        bool over = EngineLoop.Run(seconds, () =>
        {
            foreach (TextKilledInfo line in UnityEngine.Object.FindObjectsOfType<TextKilledInfo>())
                if (shown.Add(line))
                    Console.WriteLine("[" + MatchScene.PlayMenu.textTimer.text + "] " + line.textLeft.text + "  [" + (line.imageIcon.sprite ? line.imageIcon.sprite.name : "") + "]  " + line.textRight.text);
            foreach (TextMiddleInformation info in UnityEngine.Object.FindObjectsOfType<TextMiddleInformation>())
                if (shown.Add(info))
                    Console.WriteLine("[" + MatchScene.PlayMenu.textTimer.text + "] " + info.GetComponent<Text>().text);
            return MatchScene.Manager.IsGameOver();
        });

        EngineLoop.Step();
        Console.WriteLine();
        Console.WriteLine("Match time " + MatchScene.PlayMenu.textTimer.text + (over ? ", game over: " + MatchScene.Menu.gameOverMenu.textResult.text : ", time limit reached"));
        // The board as it stands: its team blocks top first (one unnamed block in death match), each
        // with its rows in their order.
        var board = over ? MatchScene.Menu.gameOverMenu.GetComponentInChildren<SinglePlayersLeaderboardInGame>() : (SinglePlayersLeaderboardInGame)MatchScene.Menu.playersLeaderboard;
        Console.WriteLine(over ? "Final leaderboard (kills, deaths):" : "Leaderboard (kills):");
        foreach (TeamLeaderboardScore team in board.teamScores)
        {
            string indent = "  ";
            if (mode != ModeGame.DeathMatch)
            {
                Console.WriteLine(indent + team.textTeamName.text + " (kills " + (over ? team.textTeamKillsEnd.text + ", deaths " + team.textTeamDeathsEnd.text : team.textTeamKills.text) + ")");
                indent += "  ";
            }
            foreach (TextPlayerScore row in team.cells)
                Console.WriteLine(indent + row.textName.text.PadRight(10) + row.textValue.text.PadLeft(4) + (row is TextPlayerScoreEnd end ? end.textValueDeath.text.PadLeft(4) : ""));
        }
        return over ? 0 : 1;
    }
}
