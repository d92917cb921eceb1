using UnityEngine;

public static class Statistics
{
    private static string keyWin = "wins_";
    private static string keyLoss = "loss_";
    private static string keyMoves = "moves_";
    private static string keyTime = "time_";
    private static string keyScore = "score_";
    private static string keyDealsFinished = "dealsFinished_";
    private static string keyLongestStreak = "longestStreak_";

    /// <summary>
    /// Saves a win for a specified game, difficulty and total number of moves. The number of moves would be saved only if it is the smallest recorded for a specified game and difficulty.
    /// </summary>
    public static void SaveWin(GameScript.Game game, GameScript.GameDifficulty difficulty, int moves)
    {
        PlayerPrefs.SetInt(game + keyWin + difficulty, GetWins(game, difficulty) + 1);
        int sMoves = GetMoves(game, difficulty);
        if (sMoves == 0 || moves < sMoves)
            PlayerPrefs.SetInt(game + keyMoves + difficulty, moves);
    }

    /// <summary>
    /// Saves a TriPeaks win for a specified difficulty, score, amount of deals and longest winning streak.
    /// </summary>
    public static void SaveWin(GameScript.Game game, GameScript.GameDifficulty difficulty, int score, int dealsFinished, int longestStreak)
    {
        PlayerPrefs.SetInt(game + keyWin + difficulty, GetWins(game, difficulty) + 1);
        int cScore = GetScore(game, difficulty);
        if(cScore == 0 || score > cScore)
            PlayerPrefs.SetInt(game + keyScore + difficulty, score);
        int cDeals = Statistics.GetDealsFinished(game, difficulty);
        if (cDeals == 0 || dealsFinished > cDeals)
            PlayerPrefs.SetInt(game + keyDealsFinished + difficulty, dealsFinished);
        int cStreak = Statistics.GetLongestStreak(game, difficulty);
        if (cStreak == 0 || longestStreak > cStreak)
            PlayerPrefs.SetInt(game + keyLongestStreak + difficulty, longestStreak);
    }
    /// <summary>
    /// Saves a win for a specified game, difficulty, total number of moves and time spent on the game. The number of moves and time (separately) would be saved only if it is the smallest/shortest recorded for a specified game and difficulty.
    /// </summary>
    public static void SaveWin(GameScript.Game game, GameScript.GameDifficulty difficulty, int moves, float time)
    {
        SaveWin(game, difficulty, moves);
        float sTime = GetTime(game, difficulty);
        if (sTime == 0 || time < sTime)
            PlayerPrefs.SetFloat(game + keyTime + difficulty, time);
    }

    /// <summary>
    /// Saves a loss for a specified game and difficulty.
    /// </summary>
    public static void SaveLose(GameScript.Game game, GameScript.GameDifficulty difficulty)
    {
        PlayerPrefs.SetInt(game + keyLoss + difficulty, GetLosses(game, difficulty) + 1);
    }

    /// <summary>
    /// Gets the total number of wins for a specified game and difficulty.
    /// </summary>
    public static int GetWins(GameScript.Game game, GameScript.GameDifficulty difficulty)
    {
        return PlayerPrefs.GetInt(game + keyWin + difficulty, 0);
    }

    /// <summary>
    /// Gets the smallest number of moves recorded for a specified game and difficulty.
    /// </summary>
    public static int GetMoves(GameScript.Game game, GameScript.GameDifficulty difficulty)
    {
        return PlayerPrefs.GetInt(game + keyMoves + difficulty, 0);
    }

    /// <summary>
    /// Gets the best score achieved while playing TriPeaks for a specified difficulty.
    /// </summary>
    public static int GetScore(GameScript.Game game, GameScript.GameDifficulty difficulty)
    {
        return PlayerPrefs.GetInt(game + keyScore + difficulty, 0);
    }

    /// <summary>
    /// Gets the highest amount of deals finished while playing TriPeaks with a sepcified difficulty
    /// </summary>
    public static int GetDealsFinished(GameScript.Game game, GameScript.GameDifficulty difficulty)
    {
        return PlayerPrefs.GetInt(game + keyDealsFinished + difficulty, 0);
    }

    /// <summary>
    /// Gets the longest win streak recorder while playing TriPeaks for a specified difficulty.
    /// </summary>
    public static int GetLongestStreak(GameScript.Game game, GameScript.GameDifficulty difficulty)
    {
        return PlayerPrefs.GetInt(game + keyLongestStreak + difficulty, 0);
    }

    /// <summary>
    /// Gets the total number of losses for a specified game and difficulty.
    /// </summary>
    public static int GetLosses(GameScript.Game game, GameScript.GameDifficulty difficulty)
    {
        return PlayerPrefs.GetInt(game + keyLoss + difficulty, 0);
    }
    
    /// <summary>
    /// Gets the shortest time recorded for a specified game and difficulty.
    /// </summary>
    public static float GetTime(GameScript.Game game, GameScript.GameDifficulty difficulty)
    {
        return PlayerPrefs.GetFloat(game + keyTime + difficulty, 0);
    }

    /// <summary>
    /// Resets all saved statistics.
    /// </summary>
    public static void Reset()
    {
        for (int game = (int)GameScript.Game.ClassicSolitaire; game <= (int)GameScript.Game.TriPeaks; game++)
            for (int difficulty = (int)GameScript.GameDifficulty.easy; difficulty <= (int)GameScript.GameDifficulty.hard; difficulty++)
            {
                PlayerPrefs.SetInt((GameScript.Game)game + keyWin + (GameScript.GameDifficulty)difficulty, 0);
                PlayerPrefs.SetInt((GameScript.Game)game + keyLoss + (GameScript.GameDifficulty)difficulty, 0);
                PlayerPrefs.SetInt((GameScript.Game)game + keyMoves + (GameScript.GameDifficulty)difficulty, 0);
                PlayerPrefs.SetFloat((GameScript.Game)game + keyTime + (GameScript.GameDifficulty)difficulty, 0);
                if (game == (int)GameScript.Game.TriPeaks) // reseting TriPeaks-specific variables
                {
                    PlayerPrefs.SetInt((GameScript.Game)game + keyLongestStreak + (GameScript.GameDifficulty)difficulty, 0);
                    PlayerPrefs.SetInt((GameScript.Game)game + keyDealsFinished + (GameScript.GameDifficulty)difficulty, 0);
                    PlayerPrefs.SetInt((GameScript.Game)game + keyScore + (GameScript.GameDifficulty)difficulty, 0);
                }
            }
    }
}
