/*
 * Stand-in for the Unity player program: starts the app and reads one command a line from
 * standard input until "quit", the menu's Exit or the end of input.
 *   dotnet run --project stubs/UnityPlayer -- [--game ClassicSolitaire|Spider|FreeCell|Pyramid|TriPeaks|Collection]
 *       [--seed N] [--prefs FILE] [--size WIDTHxHEIGHT]
 */
using System;
using System.Globalization;

public static class Program
{
    public static int Main(string[] args)
    {
        var game = GameScript.Game.ClassicSolitaire;
        int seed = 1, width = 1080, height = 1920;
        string prefs = "player.prefs.json";
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            switch (args[i])
            {
                case "--game": game = (GameScript.Game)Enum.Parse(typeof(GameScript.Game), args[i + 1]); break;
                case "--seed": seed = int.Parse(args[i + 1], CultureInfo.InvariantCulture); break;
                case "--prefs": prefs = args[i + 1]; break;
                case "--size":
                    string[] size = args[i + 1].Split('x');
                    width = int.Parse(size[0], CultureInfo.InvariantCulture);
                    height = int.Parse(size[1], CultureInfo.InvariantCulture);
                    break;
                default:
                    Console.Error.WriteLine("unknown option " + args[i]);
                    return 2;
            }
        }
        var player = new Player(game, seed, prefs, width, height, Console.Out);
        Console.WriteLine("menu of " + game + " is open; type show, tap NAME, drag A B, key escape, wait S, orient portrait|landscape, quit");
        string line;
        while (!player.Quit && (line = Console.ReadLine()) != null)
            player.Run(line);
        return 0;
    }
}
