using System.Linq;
using UnityEngine;
using Xunit;

public class PlayTests : GameTest
{
    [Fact]
    public void J12_PlayingALevelToTheWin()
    {
        using (DataContext db = Data())
        {
            db.DeleteAll<SpecialProbability>();
        }
        OpenLevel(1);
        Assert.Contains("word \"", Screen());
        PlayToWin();
        Run("wait 1");

        string screen = Screen();
        Assert.Contains("winText: \"Victory\"", screen);
        Assert.Contains("levelText: \"Level 1\"", screen);
        Assert.Equal(3, screen.Split('\n').Count(l => l.Contains("defaultLevelPanel/star") && l.Contains("[activeStar]")));
        Assert.Contains("trophyIcon: [trophy]", screen);
        Level stored = Data().Levels[0];
        Assert.Equal(3, stored.UnlockState);
        Assert.Equal(10, stored.WordsPopped);
        Assert.True(stored.WordsPerMin > 0);
        Assert.Contains("scoreText: \"" + stored.WordsPerMin.ToString("N1"), screen.Replace("defaultLevelPanel/score", "scoreText"));
    }
}
