/*
 * End-to-end play tests that drive the game through text commands: each test opens a level, sends
 * "type", "tap" and "wait" commands through Run, and then checks the rendered screen text from
 * Screen and Shown, the Log, live objects from Engine, and stored rows from Data. Preferences,
 * special odds, words and levels are edited with Change or directly through a DataContext. Most
 * edits are followed by Restart before a level is opened. Time.timeScale readings show pauses: it
 * is 0 while a confirmation or countdown holds the game and 1 while words fall.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayTests : GameTest
{
    [Fact]
    public void PlayingALevelToTheWin()
    {
        // Deleting every SpecialProbability row before the level opens keeps specials out of this
        // run, so the later counts of popped words and misses come from plain words only.
        using (DataContext db = Data())
        {
            db.DeleteAll<SpecialProbability>();
        }
        OpenLevel(1);
        WordView first = CurrentWord();
        // '#' matches no letter, so the first letter of the current word plays its Size trigger.
        // This single miss is the LettersMissed of 1 checked after the win.
        Run("type #");
        Assert.Equal("Size", first.Letters[0].GetComponent<Animator>().lastTrigger);
        // Typing the whole word in capitals still pops it and scores 1, so matching ignores case.
        Run("type " + first.Word.Text.ToUpper());
        Assert.Equal("1", Shown("statsPanel/score"));
        // PlayToWin returns the words it typed, and every level 1 word has at most four letters.
        Assert.All(PlayToWin(), word => Assert.True(word.Length <= 4));
        string screen = Screen();
        Assert.Contains("winText: \"Victory\"", screen);
        Assert.Contains("levelText: \"Level 1\"", screen);
        // The screen dump has one line per star, so counting the lines marked [activeStar] gives
        // the stars earned, here three.
        Assert.Equal(3, screen.Split('\n').Count(l => l.Contains("defaultLevelPanel/star") && l.Contains("[activeStar]")));
        Assert.Contains("trophyIcon: [trophy]", screen);
        // Level 1 is the first stored row, and it must record the win: unlock state 3, the ten
        // words popped and the one miss.
        Level stored = Data().Levels[0];
        Assert.Equal(3, stored.UnlockState);
        Assert.Equal(10, stored.WordsPopped);
        Assert.Equal(1, stored.LettersMissed);
        Assert.True(stored.WordsPerMin > 0);
        // The panel shows WordsPerMin in the N1 format, so the expected string is built the same
        // way.
        Assert.Equal(stored.WordsPerMin.ToString("N1"), Shown("defaultLevelPanel/score"));

        // Accents are ignored; a language without words gets English ones.
        Change<Preferences>(p => p.CurrentLanguage = SystemLanguage.French);
        Restart();
        OpenLevel(1);
        Word french = CurrentWord().Word;
        Assert.Equal(SystemLanguage.French, french.Language);
        Run("type " + french.Text.RemoveDiacritics());
        Assert.Equal("1", Shown("statsPanel/score"));
        // The French rows are deleted in the table while the preference stays French, so the
        // English word seen after the restart comes from the fallback, not from the preference.
        using (DataContext db = Data())
        {
            db.Table<Word>().Delete(w => w.Language == SystemLanguage.French);
        }
        Restart();
        OpenLevel(1);
        Assert.Equal(SystemLanguage.English, CurrentWord().Word.Language);
    }
}

public class GameSceneTests : GameTest
{
    /// <summary>
    /// Reads the vertical anchored position through a RectTransform cast, so every component passed
    /// must sit on a UI element. A falling object shows as this value getting smaller.
    /// </summary>
    static float Y(Component component)
    {
        return ((RectTransform)component.transform).anchoredPosition.y;
    }

    /// <summary>
    /// Polls in half-second waits, at most 120 times (60 seconds of game time), until the lives
    /// counter shows the given text. On a timeout it returns without failing, so a timeout only
    /// shows in the asserts that follow.
    /// </summary>
    void WaitForLifes(string lifes)
    {
        for (int i = 0; i < 120 && Shown("statsPanel/lifes") != lifes; i++)
        {
            Run("wait 0.5");
        }
    }

    [Fact]
    public void Share()
    {
        OpenLevel(1);
        PlayToWin();
        // The share request is checked through its Log line, which carries the language of the
        // played level, English by default.
        Run("tap gameOverPopup ShareToFacebook");
        Assert.Contains("Facebook: share http://games.example/wordpop/get/index.php?language=English", Log);
    }

    [Fact]
    public void LosingLives()
    {
        OpenLevel(1);
        // Waiting for "2" means one word has fallen out and a life is gone, which pauses the game
        // with timeScale 0.
        WaitForLifes("2");
        Assert.Equal(0, Time.timeScale);
        WordView word = CurrentWord();
        // During this pause the word stays put but an active number bubble keeps falling, as the
        // two Y readings taken two seconds apart show.
        NumberSpecialBubble special = Engine.Objects.Select(g => g.GetComponent<NumberSpecialBubble>()).First(b => b != null && b.gameObject.activeInHierarchy);
        float wordY = Y(word), specialY = Y(special);
        Run("wait 2");
        Assert.Equal(wordY, Y(word));
        Assert.True(Y(special) < specialY);
        // By 5.5 seconds after the life was lost, the countdown is over, timeScale is back to 1
        // and the word is falling again.
        Run("wait 3.5");
        Assert.Equal(1, Time.timeScale);
        Assert.True(Y(word) < wordY);

        // Left alone, words keep falling out until the defeat popup appears within the limit of 60
        // passed to WaitFor. A loss lights no stars and stores unlock state 0 and no words per
        // minute.
        WaitFor("gameOverPopup", 60);
        Run("wait 1");
        string screen = Screen();
        Assert.Contains("defeatText: \"Defeat\"", screen);
        Assert.DoesNotContain("[activeStar]", screen);
        Assert.Equal("0", Shown("statsPanel/lifes"));
        Assert.Equal(0, Data().Levels[0].UnlockState);
        Assert.Equal(0, Data().Levels[0].WordsPerMin);
    }

    [Fact]
    public void GameOverActions()
    {
        OpenLevel(1);
        PlayToWin();
        // Each popup button is followed by a 3.5-second wait, the length of the countdown before
        // play resumes (see Pause).
        Run("tap gameOverPopup OnNextLevelButton", "wait 3.5");
        PlayToWin();
        Assert.Equal("Level 2", Shown("levelText"));
        Run("tap gameOverPopup OnRestartButton", "wait 3.5");
        // Restarting level 2 and winning with one '#' miss gives this run fewer stars but keeps
        // the stored three. The statistics popup below shows 2 current and 3 best stars.
        PlayToWin("#");
        Assert.Equal("Level 2", Shown("levelText"));
        Assert.Equal(3, Data().Levels[1].UnlockState);

        Run("tap gameOverPopup OnStatsButton");
        string screen = Screen();
        // The statistics popup replaces the game over popup on screen, and closing it brings that
        // popup back.
        Assert.DoesNotContain("gameOverPopup", screen);
        Assert.Equal(2, screen.Split('\n').Count(l => l.Contains("currentStatsPanel/stars/star") && l.Contains("[activeStar]")));
        Assert.Equal(3, screen.Split('\n').Count(l => l.Contains("bestStatsPanel/stars/star") && l.Contains("[activeStar]")));
        Assert.Contains("statisticsPopup/buttonsContainer", screen);
        // Each scroll button moves the popup one page, and the screen text reports the page index
        // reached.
        Run("tap statisticsPopup ScrollRight", "wait 0.5");
        Assert.Contains("scrolled to 1,", Screen());
        Run("tap statisticsPopup ScrollLeft", "wait 0.5");
        Assert.Contains("scrolled to 0,", Screen());
        Run("tap statisticsPopup Close");
        Assert.NotNull(Engine.Find("gameOverPopup"));

        Run("tap Canvas OnBackToMenu");
        // Leaving from the game over state asks a different question than leaving mid-level, which
        // warns that the run is lost (see Pause).
        Assert.Contains("confirmPopup/text: \"Back to the menu?\"", Screen());
        Run("tap confirmPopup OnYesButton", "wait 0.1");
        Assert.NotNull(Engine.Find("mainScreen"));
    }

    [Fact]
    public void Pause()
    {
        OpenLevel(1);
        // Opening the leave confirmation pauses the game: timeScale drops to 0, and the word does
        // not move during a second of waiting.
        Run("tap Canvas OnBackToMenu");
        Assert.Equal(0, Time.timeScale);
        Assert.Contains("confirmPopup/text: \"Leave the level? This run will be lost.\"", Screen());
        WordView word = CurrentWord();
        float y = Y(word);
        Run("wait 1");
        Assert.Equal(y, Y(word));
        // Declining resumes through a countdown that still reads 2 and keeps the game paused after
        // one second. Words fall again only once 3.5 seconds have passed.
        Run("tap confirmPopup OnNoButton", "wait 1");
        Assert.Contains("animatedCounter: \"2\"", Screen());
        Assert.Equal(0, Time.timeScale);
        Run("wait 2.5");
        Assert.Equal(1, Time.timeScale);
        Assert.True(Y(word) < y);

        // Confirming the leave shows an interstitial ad and sets timeScale back to 1, so the menu
        // does not stay paused.
        Run("tap Canvas OnBackToMenu", "tap confirmPopup OnYesButton", "wait 0.1");
        Assert.Contains("Ads: interstitial shown", Log);
        Assert.NotNull(Engine.Find("mainScreen"));
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void ParagraphLevels()
    {
        // Moving paragraphs from level 4 down to level 1 gives level 1 several to pick from. Each
        // winning run's words joined by spaces must form one whole paragraph, and the two runs
        // must pick different ones.
        Change<Paragraph>(p => p.FromLevel = p.FromLevel == 4 ? 1 : p.FromLevel);
        List<string> paragraphs = Data().Paragraphs.Where(p => p.FromLevel == 1).Select(p => p.Text).ToList();
        OpenLevel(1);
        string first = string.Join(" ", PlayToWin());
        Assert.Contains(first, paragraphs);
        Run("tap gameOverPopup OnRestartButton", "wait 3.5");
        string second = string.Join(" ", PlayToWin());
        Assert.Contains(second, paragraphs);
        Assert.NotEqual(first, second);
    }

    [Fact]
    public void Specials()
    {
        // Pop-all on every word after the first, no malicious (whose test is the reverse).
        Change<SpecialParameters>(p => p.TimeInterval = 0);
        Change<SpecialProbability>(p => p.Percent = p.SpecialId == 1 ? 1 : 2);
        Restart();
        OpenLevel(1);
        // Two words are popped first, then the current word is cast to its special view type. The
        // cast throws if the spawn rules produced a different kind.
        Run("type " + CurrentWord().Word.Text, "wait 2.5", "type " + CurrentWord().Word.Text);
        PopAllWordView popAll = (PopAllWordView)CurrentWord();
        // Typing up to and including the pop-all letter pops the word, and a score of 3 counts the
        // two earlier words plus this one.
        Run("type " + popAll.Word.Text.Substring(0, popAll.PopAllLetterIndex + 1));
        Assert.True(popAll.Popped);
        Assert.Equal("3", Shown("statsPanel/score"));

        // Malicious on every word after the first.
        Change<SpecialProbability>(p => p.Percent = 0);
        Restart();
        OpenLevel(1);
        Run("type " + CurrentWord().Word.Text, "wait 2.5", "type " + CurrentWord().Word.Text);
        MaliciousWordView malicious = (MaliciousWordView)CurrentWord();
        // Typing up to the malicious letter sets the Shake bool, and 5.5 seconds later the current
        // word no longer shakes.
        Run("type " + malicious.Word.Text.Substring(0, malicious.MaliciousLetterIndex + 1));
        Assert.True(malicious.GetComponent<Animator>().bools["Shake"]);
        Run("wait 5.5");
        Assert.False(CurrentWord().GetComponent<Animator>().bools["Shake"]);

        // A falling number, typed as an Arabic digit, then as a digit.
        Change<SpecialProbability>(p => p.Percent = p.SpecialId == 3 ? 2 : 0);
        Restart();
        OpenLevel(1);
        // Ten seconds leave time for a number bubble to appear. Typing the
        // StringResources.ArabicNumbers entry at its Power scores Power points, and a second
        // bubble adds its own Power when typed as plain digits.
        Run("wait 10");
        NumberSpecialBubble number = Engine.Objects.Select(g => g.GetComponent<NumberSpecialBubble>()).First(b => b != null && b.gameObject.activeInHierarchy);
        int power = number.Power;
        Run("type " + StringResources.ArabicNumbers[power]);
        Assert.Equal(power.ToString(), Shown("statsPanel/score"));
        Run("wait 10");
        number = Engine.Objects.Select(g => g.GetComponent<NumberSpecialBubble>()).Last(b => b != null && b.gameObject.activeInHierarchy);
        Run("type " + number.Power);
        Assert.Equal((power + number.Power).ToString(), Shown("statsPanel/score"));

        // A falling letter adds a life once one is lost.
        Change<Preferences>(p => p.LifesCount = 9);
        Restart();
        OpenLevel(1);
        LifeSpecialBubble life = null;
        for (int i = 0; i < 300 && life == null; i++)
        {
            Run("wait 0.5");
            life = Engine.Objects.Select(g => g.GetComponent<LifeSpecialBubble>()).FirstOrDefault(b => b != null && b.gameObject.activeInHierarchy);
        }
        int lifes = int.Parse(Shown("statsPanel/lifes"));
        Run("type " + life.Letter);
        Assert.Equal((lifes + 1).ToString(), Shown("statsPanel/lifes"));
    }

    [Fact]
    public void TimeTrial()
    {
        // Before any trial has been played, the trial info popup shows no stats button.
        Run("tap Canvas OnPlayButton", "tap trialLevelView StartLevel");
        Assert.DoesNotContain("trialLevelInfoPopup/statsButton", Screen());
        Run("tap trialLevelInfoPopup Play", "wait 3.5");
        Assert.Contains("statsPanel/timer: \"0\"", Screen());
        WordsUiController ui = Engine.Find("Canvas").GetComponent<WordsUiController>();
        // Field reads private controller fields. The trial starts at a fall speed of 0.6, and by
        // the timer's fifth second it has risen 10% to 0.66, with a 2-second interval.
        Assert.Equal(0.6, Field<float>(ui, "fallSpeed"), 3);
        Run("wait 5.1");
        Assert.Equal(0.66, Field<float>(ui, "fallSpeed"), 3);
        Assert.Equal(2.0, Field<float>(ui, "intervalSeconds"), 3);
        Assert.Equal("5", Shown("statsPanel/timer"));

        WaitFor("gameOverPopup", 120);
        Run("wait 1");
        // The trial's playing time, over 10 seconds here, is stored in TrialLevel only, and no
        // regular level gains a GameplayTime.
        float time = Data().TrialLevel.GameplayTime;
        Assert.True(time > 10);
        Assert.Equal(time.ToString("N1"), Shown("trialTime"));
        Assert.DoesNotContain(Data().Levels, l => l.GameplayTime > 0);
        Run("tap gameOverPopup OnRestartButton", "wait 3.5");
        Assert.Contains("statsPanel/timer", Screen());

        Run("tap Canvas OnBackToMenu", "tap confirmPopup OnYesButton", "wait 0.1");
        // Back at the menu, the trial statistics show the same time, and a regular level opened
        // afterwards has no timer panel.
        Run("tap Canvas OnPlayButton", "tap trialLevelView StartLevel", "tap trialLevelInfoPopup ShowStats");
        Assert.Equal(time.ToString("N1"), Shown("trialStatisticsPopup/currentStatsPanel/time/time"));
        Run("tap trialStatisticsPopup Close", "tap Pos_0/levelView StartLevel", "tap levelInfoPopup Play", "wait 3.5");
        Assert.DoesNotContain("statsPanel/timer", Screen());
    }

    [Fact]
    public void Voice()
    {
        // Each new current word is spoken in the level's language code, en for English, both for
        // the first word and for the one that follows it.
        OpenLevel(1);
        string first = CurrentWord().Word.Text;
        Assert.Contains("Speech: '" + first + "' in en", Log);
        Run("type " + first);
        Assert.Contains("Speech: '" + CurrentWord().Word.Text + "' in en", Log);
    }

    [Fact]
    public void Keyboard()
    {
        OpenLevel(1);
        // Tapping the keyboard button first shows its clicked state without focus, then hides it
        // after half a second. Another 0.6 seconds later, the button is back and input is focused.
        Run("tap keyboardButton FakeClick");
        string screen = Screen();
        Assert.Contains("keyboardButton: [keyboardButtonClicked]", screen);
        Assert.DoesNotContain("(focused)", screen);
        Run("wait 0.5");
        Assert.DoesNotContain("keyboardButton:", Screen());
        Run("wait 0.6");
        screen = Screen();
        Assert.Contains("keyboardButton: [keyboardButton]", screen);
        Assert.Contains("(focused)", screen);
    }
}
