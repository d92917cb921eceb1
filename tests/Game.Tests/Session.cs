/*
 * Test helper: the app as the player starts it, with its own PlayerPrefs file, a seed and the
 * player's output kept for reading.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class Session
{
    readonly StringWriter output = new StringWriter();
    readonly Player player;

    public Session(GameScript.Game app, int seed = 7, string prefs = null)
    {
        Prefs = prefs ?? Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prefs.json");
        player = new Player(app, seed, Prefs, 1080, 1920, output);
    }

    public string Prefs { get; }

    /// <summary>Runs the commands and returns what they printed.</summary>
    public string Run(params string[] commands)
    {
        output.GetStringBuilder().Clear();
        foreach (string command in commands) player.Run(command);
        return output.ToString();
    }

    /// <summary>Opens the app's game and waits for the deal.</summary>
    public Session Play(string pick = null)
    {
        Run("tap Play");
        if (pick != null) Run("tap " + pick);
        Run("wait 5");
        Assert.Equal(GameScript.GameState.playing, GameScript.gameState);
        return this;
    }

    public static Pile Pile(string name)
    {
        return Engine.LiveObjects.Select(go => go.GetComponent<PileInfoDebug>()).First(p => p != null && p.pileScript.getPileName() == name).pileScript;
    }
}
