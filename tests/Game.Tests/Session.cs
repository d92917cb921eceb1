/*
 * Test helper: the app as the player starts it, with its own PlayerPrefs file, a seed and the
 * player's output kept for reading.
 */
using System;
using System.Collections.Generic;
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

    /// <summary>Rank and suit as the player prints them: "10h", "Kd".</summary>
    public static string Label(Card card)
    {
        int rank = (int)card.hasRang;
        return (rank == 1 ? "A" : rank > 10 ? "JQK"[rank - 11].ToString() : rank.ToString()) + "dhsc"[(int)card.hasSuit];
    }

    /// <summary>
    /// Sets up a table: the named cards, taken from wherever they lie, are laid on the pile bottom
    /// first, face up unless written "(Kd)"; its other cards go to the dump pile face down. Undo
    /// goes back no further than the laid table.
    /// </summary>
    public void Lay(string pileName, params string[] labels)
    {
        Pile pile = Pile(pileName), dump = Pile(Dump);
        var chosen = new List<Card>();
        foreach (string label in labels)
            chosen.Add(GameScript.instance.cardList.First(c => Label(c) == label.Trim('(', ')') && !chosen.Contains(c)));
        foreach (Card card in pile.getCardList().Except(chosen).ToList())
            Move(card, dump, false);
        for (int i = 0; i < labels.Length; i++)
            Move(chosen[i], pile, !labels[i].StartsWith("("));
        GameScript.instance.fireUpdate();
        Run("wait 0.05");
        GameScript.instance.currentGame.InitCardStates();
    }

    public string Dump { get; set; }

    static void Move(Card card, Pile pile, bool faceUp)
    {
        card.getPile().removeCard(card, false);
        pile.addCard(card);
        if (card.isVisible() != faceUp) card.flip();
        card.breaksTheChain = false;
    }
}
