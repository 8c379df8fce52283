/*
 * Rule tests that change stored data, restart, and play through the shared command helpers, then
 * read stars, records, timers and spawned word kinds from the screen, the stored rows and private
 * controller fields. The private helpers count lit star lines in the screen dump and active word
 * views in Engine.Objects. NoRandomSpecials restarts the game, so it is called before a level is
 * opened.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules that play rests on, related cases together.
/// </summary>
public class RuleTests : GameTest
{
    /// <summary>
    /// Counts the screen lines under the given path that carry [activeStar]. The default path is
    /// the star row of the win screen.
    /// </summary>
    int StarsShown(string path = "defaultLevelPanel/star")
    {
        return Screen().Split('\n').Count(l => l.Contains(path) && l.Contains("[activeStar]"));
    }

    /// <summary>
    /// Polls in half-second waits until the lives counter leaves "3", for at most 30 seconds of
    /// game time, so it assumes three starting lives.
    /// </summary>
    void WaitForLifeLost()
    {
        for (int i = 0; i < 60 && Shown("statsPanel/lifes") == "3"; i++)
        {
            Run("wait 0.5");
        }
    }

    /// <summary>
    /// Joins the class names of active word views in Engine.Objects order, so asserts can compare
    /// the spawn sequence as one string.
    /// </summary>
    string WordKinds()
    {
        return string.Join(",", Engine.Objects.Select(g => g.GetComponent<WordView>()).Where(w => w != null && w.gameObject.activeInHierarchy).Select(w => w.GetType().Name));
    }

    /// <summary>
    /// Counts the active word views that have not been popped yet.
    /// </summary>
    static int WordsOnScreen()
    {
        return Engine.Objects.Select(g => g.GetComponent<WordView>()).Count(w => w != null && w.gameObject.activeInHierarchy && !w.Popped);
    }

    /// <summary>
    /// Leaves only the SpecialId 3 odds nonzero, the number bubble in the Specials play test, so no
    /// special words appear, then restarts.
    /// </summary>
    void NoRandomSpecials()
    {
        Change<SpecialProbability>(p => p.Percent = p.SpecialId == 3 ? 2 : 0);
        Restart();
    }

    [Fact]
    public void StarsFollowLivesLostAndErrorRate()
    {
        // A '#' miss alone gives 2 stars, a lost life plus two misses gives 1, and a lost life
        // alone gives 2.
        NoRandomSpecials();
        OpenLevel(1);
        PlayToWin("#");
        Assert.Equal(2, StarsShown());

        Run("tap gameOverPopup OnRestartButton", "wait 3.5");
        WaitForLifeLost();
        PlayToWin("##");
        Assert.Equal(1, StarsShown());

        Run("tap gameOverPopup OnRestartButton", "wait 3.5");
        WaitForLifeLost();
        PlayToWin();
        Assert.Equal(2, StarsShown());
    }

    [Fact]
    public void TheMenuStatisticsPopupLightsOnlyItsLevelsStars()
    {
        // Level 1 stores three stars and level 2 two. Viewing level 1's stats first must not leave
        // extra stars lit when level 2's stats open.
        Change<Level>(l => l.UnlockState = l.Id == 1 ? 3 : l.Id == 2 ? 2 : 0);
        Restart();
        Run("tap Canvas OnPlayButton", "tap Pos_0/levelView StartLevel", "tap levelInfoPopup ShowStats", "tap statisticsPopup Close",
            "tap Pos_1/levelView StartLevel", "tap levelInfoPopup ShowStats");
        Assert.Equal(2, StarsShown("statisticsPopup/currentStatsPanel/stars/star"));
    }

    [Fact]
    public void RecordsCompareStarsFirstAndTrialsKeepTheLongestTime()
    {
        NoRandomSpecials();
        Change<Level>(l => l.UnlockState = l.Id == 1 ? 3 : 0);
        Restart();
        OpenLevel(1);
        // Winning with a miss earns fewer stars than the stored three, so the record keeps unlock
        // state 3 and no trophy appears.
        PlayToWin("#");
        Assert.Equal(3, Data().Levels[0].UnlockState);
        Assert.Null(Engine.Find("trophyIcon"));

        // With equal stars, a stored rate of a million words per minute beats the new run and is
        // kept.
        Change<Level>(l => l.WordsPerMin = l.Id == 1 ? 1e6f : 0);
        Restart();
        OpenLevel(1);
        PlayToWin();
        Assert.Equal(1e6f, Data().Levels[0].WordsPerMin);

        // With more stars than the stored two, the new run replaces the record despite its lower
        // words per minute, and the trophy shows.
        Change<Level>(l => l.UnlockState = l.Id == 1 ? 2 : 0);
        Restart();
        OpenLevel(1);
        PlayToWin();
        Assert.Equal(3, Data().Levels[0].UnlockState);
        Assert.True(Data().Levels[0].WordsPerMin < 1e6f);
        Assert.NotNull(Engine.Find("trophyIcon"));

        // A stored trial time of a million seconds outlasts the run and is kept with no trophy. A
        // stored 1 second is beaten, replaced, and the trophy shows.
        foreach (float stored in new[] { 1e6f, 1f })
        {
            Change<TrialLevel>(t => t.GameplayTime = stored);
            Restart();
            Run("tap Canvas OnPlayButton", "tap trialLevelView StartLevel", "tap trialLevelInfoPopup Play");
            WaitFor("gameOverPopup", 120);
            Run("wait 1");
            Assert.Equal(stored > 1, Data().TrialLevel.GameplayTime == stored);
            Assert.Equal(stored > 1, Engine.Find("trialTrophyIcon") == null);
        }
    }

    [Fact]
    public void TwoLifeLostPausesInOneSecondKeepTheTimerCountingForward()
    {
        // The second word falls out about half a second after the first pause ends.
        Change<TrialLevel>(t => t.IntervalSeconds = 0.6f);
        NoRandomSpecials();
        Run("tap Canvas OnPlayButton", "tap trialLevelView StartLevel", "tap trialLevelInfoPopup Play", "wait 3.5");
        WordsUiController ui = Engine.Find("Canvas").GetComponent<WordsUiController>();
        float last = 0;
        // Steps frame by frame, up to 3600 steps, until the game ends, checking that the private
        // timer never goes backwards across the overlapping pauses.
        for (int i = 0; i < 60 * 60 && Engine.Find("gameOverPopup") == null; i++)
        {
            Engine.Step();
            Assert.True(Field<float>(ui, "timer") >= last);
            last = Field<float>(ui, "timer");
        }
        Run("wait 1");
        Assert.True(Data().TrialLevel.GameplayTime > 21);
    }

    [Fact]
    public void SpeedAndIntervalReachTheirCapsTogether()
    {
        // Marking levels 1 to 8 with three stars unlocks level 9, which starts at the caps: a fall
        // speed of 2.4 and a 0.5-second interval.
        Change<Level>(l => l.UnlockState = l.Id < 9 ? 3 : 0);
        Restart();
        OpenLevel(9);
        WordsUiController ui = Engine.Find("Canvas").GetComponent<WordsUiController>();
        Assert.Equal(2.4, Field<float>(ui, "fallSpeed"), 3);
        Assert.Equal(0.5, Field<float>(ui, "intervalSeconds"), 3);

        // With MinInterval raised to 2.1, the trial reaches that interval at 8.6 seconds, the same
        // moment the fall speed reaches its 2.4 cap.
        Change<Preferences>(p => p.MinInterval = 2.1f);
        Restart();
        Run("tap Canvas OnPlayButton", "tap trialLevelView StartLevel", "tap trialLevelInfoPopup Play", "wait 8.6");
        ui = Engine.Find("Canvas").GetComponent<WordsUiController>();
        Assert.Equal(2.4, Field<float>(ui, "fallSpeed"), 3);
        Assert.Equal(2.1, Field<float>(ui, "intervalSeconds"), 3);
    }

    [Fact]
    public void SpecialsSpawnAfterTheFirstCallEachIntervalWithTheirOdds()
    {
        // With an interval of 0, specials spawn from the second word on, giving plain, pop-all,
        // pop-all. With a 4-second interval, only the third word is pop-all.
        Change<SpecialParameters>(p => p.TimeInterval = 0);
        Change<SpecialProbability>(p => p.Percent = p.SpecialId == 1 ? 1 : 2);
        Restart();
        OpenLevel(1);
        Run("wait 5.5");
        Assert.Equal("WordView,PopAllWordView,PopAllWordView", WordKinds());

        Change<SpecialParameters>(p => p.TimeInterval = 4);
        Restart();
        OpenLevel(1);
        Run("wait 5.5");
        Assert.Equal("WordView,WordView,PopAllWordView", WordKinds());

        // No probability for level 1 spawns nothing; a sure percent makes the malicious one never come.
        Change<SpecialParameters>(p => p.TimeInterval = 0);
        Change<SpecialProbability>(p =>
        {
            p.Percent = 1;
            p.FirstLevel = p.SpecialId == 1 ? 2 : 1;
        });
        Restart();
        OpenLevel(1);
        Run("wait 5.5");
        Assert.Equal("WordView,WordView,WordView", WordKinds());
    }

    [Fact]
    public void NewLevelsComeWhenTheLastStoredLevelBecomesPlayable()
    {
        // Marking the first eight stored levels won makes level 9 playable while ten levels are
        // stored. Winning it brings the total to 20, and the popup offers a next level.
        using (DataContext db = Data())
        {
            foreach (Level level in db.Levels.Take(8))
            {
                level.UnlockState = 3;
                db.Update(level);
            }
        }
        Restart();
        Assert.Equal(10, Data().Levels.Count);
        NoRandomSpecials();
        OpenLevel(9);
        PlayToWin();
        Assert.Equal(20, Data().Levels.Count);
        Assert.Contains("nextLevelButton: (button)", Screen());
    }

    [Fact]
    public void ANumberPopsNoMoreWordsThanAreOnScreen()
    {
        NoRandomSpecials();
        OpenLevel(1);
        Run("wait 10");
        // Words are popped until fewer than Power remain. Typing the number then pops every word
        // left, one point each, and the next typed word adds one more.
        int power = Engine.Objects.Select(g => g.GetComponent<NumberSpecialBubble>()).First(b => b != null && b.gameObject.activeInHierarchy).Power;
        int typed = 0;
        while (WordsOnScreen() >= power)
        {
            Run("type " + CurrentWord().Word.Text);
            typed++;
        }
        int left = WordsOnScreen();
        Assert.True(left > 0);
        Run("type " + power);
        Assert.Equal((typed + left).ToString(), Shown("statsPanel/score"));
        Run("type " + CurrentWord().Word.Text);
        Assert.Equal((typed + left + 1).ToString(), Shown("statsPanel/score"));
    }
}
