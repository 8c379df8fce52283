using System.Collections.Generic;

/// <summary>
/// Extends the map ten levels at a time, continuing the curve MenuLogicController.InitLevels starts.
/// </summary>
public static class LevelsUtility
{
    private static readonly int newLevelsCount = 10;

    /// <summary>
    /// True once the last stored level can be played, that is once the one before it has stars.
    /// </summary>
    public static bool CheckIfNewLevelsNeeded(List<Level> levels)
    {
        return levels.Count > 1 && levels[levels.Count - 2].UnlockState > 0;
    }

    /// <summary>
    /// Stores ten more levels, each derived from the one before it, and returns all stored levels.
    /// </summary>
    public static List<Level> GenerateNewLevels(List<Level> levels, DataContext dataContext)
    {
        Preferences preferences = dataContext.Preferences;
        Level previous = levels[levels.Count - 1];
        var newLevels = new List<Level>();

        for (int i = 0; i < newLevelsCount; i++)
        {
            previous = new Level()
            {
                FallSpeed = previous.FallSpeed * preferences.FallSpeedModifier,
                IntervalSeconds = previous.IntervalSeconds / preferences.IntervalModifier,
                WordsCount = previous.WordsCount + preferences.WordsIncrement
            };
            newLevels.Add(previous);
        }

        dataContext.InsertAll(newLevels);
        return dataContext.Levels;
    }
}
