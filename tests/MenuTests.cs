/*
 * Tests the menu side of the game through the GameTest harness. Each test sends tap, set, key and
 * wait commands, naming objects by path and methods by name. It then checks the printed screen,
 * the captured log, live objects found with Engine.Find, or rows read back from the database.
 * CompleteLevels writes won-level records straight into the database and restarts, so the game
 * reads them as it would on a later launch. Store and Backgrounds change static state that
 * outlives a test, so they restore it in a finally block; later tests run in the same process.
 */
using System.Collections.Generic;
using System.Linq;
using CompleteProject;
using GameToolkit.Localization;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest
{
    /// <summary>
    /// Stores a record for each of the first levels, as if they had been won.
    /// </summary>
    void CompleteLevels(int count, int stars = 3)
    {
        // The rows are changed through a separate database connection, so nothing on screen
        // changes until the restart at the end.
        using (DataContext db = Data())
        {
            foreach (Level level in db.Levels.Take(count))
            {
                // UnlockState holds the star count; LevelStatistics stores 2 here and then counts
                // exactly two active stars.
                level.UnlockState = stars;
                level.WordsPerMin = 31.5f;
                level.GameplayTime = 20;
                level.WordsPopped = 10;
                level.WordsMissed = 1;
                level.LettersPopped = 35;
                level.LettersMissed = 4;
                db.Update(level);
            }
        }
        // Without the restart, the running menu would keep the level data it read at start and
        // show none of these records.
        Restart();
    }

    [Fact]
    public void FirstStartAndLevelMap()
    {
        List<Level> levels = Data().Levels;
        // A first start stores ten levels, and level 2 starts with these fixed values.
        Assert.Equal(10, levels.Count);
        Assert.Equal(0.66, levels[1].FallSpeed, 3);
        Assert.Equal(2.0, levels[1].IntervalSeconds, 3);
        Assert.Equal(12, levels[1].WordsCount);
        string screen = Screen();
        Assert.Contains("bestSpeedText: \"0.0\"", screen);
        Assert.Contains("music playing: menuMusic", screen);
        Assert.Contains("Ads: banner requested", Log);

        // Pos_1 is level 2, which is still locked, so tapping it opens no info popup.
        Run("tap Canvas OnPlayButton", "tap Pos_1/levelView StartLevel");
        screen = Screen();
        // The trailing newline shows that level 1 is not marked dim, unlike level 10.
        Assert.Contains("Pos_0/levelView/number: \"1\"\n", screen);
        Assert.Contains("Pos_9/levelView/number: \"10\" (dim)", screen);
        Assert.DoesNotContain("levelInfoPopup", screen);
    }

    [Fact]
    public void LevelInfoAndPlay()
    {
        CompleteLevels(1);
        Run("tap Canvas OnPlayButton", "tap Pos_0/levelView StartLevel");
        // A level that has been won offers a stats button; level 2, which is not won yet, does
        // not.
        Assert.Contains("levelInfoPopup/statsButton", Screen());
        Run("tap levelInfoPopup Close", "tap Pos_1/levelView StartLevel");
        string screen = Screen();
        Assert.Contains("levelInfoPopup/wordsPerMinute: \"30.0\"", screen);
        Assert.Contains("levelInfoPopup/wordsCount: \"12\"", screen);
        Assert.Contains("levelInfoPopup/levelNumber: \"2\"", screen);
        Assert.DoesNotContain("statsButton", screen);

        // The 3.5-second wait lets the level start before PlayToWin begins looking for words.
        Run("tap levelInfoPopup Play", "wait 3.5");
        PlayToWin();
        Assert.Contains("levelText: \"Level 2\"", Screen());
    }

    [Fact]
    public void LevelStatistics()
    {
        CompleteLevels(1, 2);
        Run("tap Canvas OnPlayButton", "tap Pos_0/levelView StartLevel", "tap levelInfoPopup ShowStats");
        string screen = Screen();
        Assert.DoesNotContain("levelInfoPopup", screen);
        // Two stored stars become exactly two star lines marked active.
        Assert.Equal(2, screen.Split('\n').Count(l => l.Contains("statisticsPopup/currentStatsPanel/stars/star") && l.Contains("[activeStar]")));
        // Each value is the one CompleteLevels stored, with floats shown to one decimal place, for
        // example 20 as "20.0".
        foreach (string shown in new[] { "wordsPerMinute: \"31.5\"", "time: \"20.0\"", "wordsPopped: \"10\"", "wordsMissed: \"1\"", "lettersPopped: \"35\"", "lettersMissed: \"4\"" })
        {
            Assert.Contains("statisticsPopup/currentStatsPanel/", screen);
            Assert.Contains(shown, screen);
        }

        Run("tap statisticsPopup Play", "wait 3.5");
        // Play from the statistics popup must start a level, and the screen then shows it as
        // current.
        Assert.Contains("(current)", Screen());
    }

    [Fact]
    public void LevelPages()
    {
        CompleteLevels(10);
        List<Level> levels = Data().Levels;
        // Winning all ten levels adds ten more. Level 11 falls 1.1 times as fast as level 10 and
        // has two more words, so 18 words would become 20.
        Assert.Equal(20, levels.Count);
        Assert.Equal(levels[9].FallSpeed * 1.1, levels[10].FallSpeed, 3);
        Assert.Equal(levels[9].WordsCount + 2, levels[10].WordsCount);

        Run("tap Canvas OnPlayButton");
        Assert.Contains("Pos_10/levelView/number: \"11\"\n", Screen());
        var slot = (RectTransform)Engine.Find("Pos_10").transform;
        // Pos_10 sits 1280 units above -540, that is at 740.
        Assert.Equal(-540 + 1280, slot.anchoredPosition.y);
        // The slot holds exactly one child, its single level view.
        Assert.Single(Enumerable.Range(0, slot.childCount).Select(slot.GetChild));
        var container = (RectTransform)Engine.Find("levelsContainer").transform;
        Assert.Equal(-200, container.anchoredPosition.y);
        // The container is moved by hand, and opening the level screen again must put it back at
        // -200.
        container.anchoredPosition = Vector2.zero;
        Run("tap Canvas OnPlayButton");
        Assert.Equal(-200, container.anchoredPosition.y);
    }

    [Fact]
    public void Settings()
    {
        Run("tap Canvas SettingsPressed");
        Dropdown dropdown = Engine.Find("languagesDropdown").GetComponent<Dropdown>();
        // The options list the languages in this order, each under its own name.
        Assert.Equal(new[] { "English", "Français", "Español", "Português", "العربية" }, dropdown.options.Select(o => o.text));
        Assert.Contains("languagesDropdown: <English>", Screen());

        Run("set languagesDropdown Français", "set musicToggle off", "set soundsToggle off", "set voiceToggle off");
        Assert.Equal(SystemLanguage.French, Localization.Instance.CurrentLanguage);
        Assert.DoesNotContain("music playing", Screen());
        AudioSource effects = Engine.Find("AudioManager/effects").GetComponent<AudioSource>();
        // The one-shot count is taken just before closing, so with sounds off, closing the popup
        // must play nothing.
        int played = effects.oneShots;
        Run("tap settingsPopup Close");
        Assert.Equal(played, effects.oneShots);
        Preferences preferences = Data().Preferences;
        Assert.Equal(SystemLanguage.French, preferences.CurrentLanguage);
        Assert.False(preferences.Music || preferences.Sound || preferences.Voice);

        // English is set in memory only, so the French seen after the restart must come from the
        // stored preferences.
        Localization.Instance.CurrentLanguage = SystemLanguage.English;
        Restart();
        Run("tap Canvas SettingsPressed");
        string screen = Screen();
        Assert.Equal(SystemLanguage.French, Localization.Instance.CurrentLanguage);
        Assert.Contains("languagesDropdown: <Français>", screen);
        Assert.Contains("musicToggle: off", screen);
        Assert.Contains("voiceToggle: off", screen);
        Assert.DoesNotContain("music playing", screen);
        Run("set musicToggle on");
        Assert.Contains("music playing: menuMusic", Screen());

        Run("tap settingsPopup Close", "key Escape");
        // The exit prompt follows the stored language.
        Assert.Contains("confirmPopup/text: \"Voulez-vous quitter le jeu ?\"", Screen());
        Run("tap confirmPopup OnNoButton");
        OpenLevel(1);
        List<string> french = Data().Words.Where(w => w.Language == SystemLanguage.French).Select(w => w.Text).ToList();
        // Every word typed in level 1 must come from the French word list.
        Assert.All(PlayToWin(), word => Assert.Contains(word, french));
        // Level 1 was played from the start, so its record shows ten words popped.
        Assert.Equal(10, Data().Levels[0].WordsPopped);
    }

    [Fact]
    public void Help()
    {
        Run("tap Canvas HelpPressed");
        var pages = (RectTransform)Engine.Find("helpPopup/scroll/pages").transform;
        // The pages start at 410, and ScrollLeft on the first page leaves them there.
        Assert.Equal(410, pages.anchoredPosition.x);
        Run("tap helpPopup ScrollLeft", "wait 0.5");
        Assert.Equal(410, pages.anchoredPosition.x);
        // Each ScrollRight moves the pages 410 units left, from 410 to 0 to -410, and a third
        // press stays at -410.
        foreach (float x in new[] { 0f, -410f, -410f })
        {
            Run("tap helpPopup ScrollRight", "wait 0.5");
            Assert.Equal(x, pages.anchoredPosition.x, 2);
        }
        Run("tap helpPopup ScrollLeft", "wait 0.5");
        Assert.Equal(0, pages.anchoredPosition.x, 2);
        Run("tap helpPopup Close");
        Assert.Null(Engine.Find("helpPopup"));

        // Closed in the middle of a move, it still pages when opened again.
        Run("tap Canvas HelpPressed", "tap helpPopup ScrollRight", "tap helpPopup Close",
            "tap Canvas HelpPressed", "tap helpPopup ScrollRight", "wait 0.5");
        Assert.Equal(0, pages.anchoredPosition.x, 2);
    }

    [Fact]
    public void InfoPopup()
    {
        Run("tap Canvas ShowInfo");
        Assert.Contains("infoPopup/about", Screen());
        // Escape closes only the info popup and must not also open the exit prompt.
        Run("key Escape");
        Assert.DoesNotContain("infoPopup", Screen());
        Assert.Null(Engine.Find("confirmPopup"));
    }

    [Fact]
    public void Store()
    {
        Run("tap Canvas OpenStoreDialog");
        Assert.Contains("confirmPopup/text: \"Remove the ads?\"", Screen());
        Run("tap confirmPopup OnYesButton", "tap Canvas RestorePurchase", "wait 0.5");
        Assert.Contains("Billing: no-ads purchase asked, not paid", Log);
        Assert.Contains("Billing: restore asked, nothing to restore", Log);
        Assert.Contains("storeButton", Screen());
        Assert.False(Data().Preferences.NoAds);

        try
        {
            // The flag makes the purchaser report the no-ads item as owned. After one short wait
            // the store button and the banner are gone and NoAds is stored.
            Purchaser.Instance.noAdsOwnedForTest = true;
            Run("wait 0.1");
            Assert.DoesNotContain("storeButton", Screen());
            Assert.Contains("Ads: banner destroyed", Log);
            Assert.True(Data().Preferences.NoAds);
            OpenLevel(1);
            PlayToWin();
            Run("tap gameOverPopup OnRestartButton", "wait 1");
            // With no ads owned, restarting after a win must request no interstitial ad.
            Assert.DoesNotContain("interstitial", Log);
        }
        finally
        {
            // The purchaser's instance outlives the test, so the flag is cleared even when an
            // assertion fails.
            Purchaser.Instance.noAdsOwnedForTest = false;
        }
    }

    [Fact]
    public void BackKeyInTheMenu()
    {
        CompleteLevels(1);
        // Settings opened after help sits on top, so one Escape closes settings and leaves help
        // open.
        Run("tap Canvas HelpPressed", "tap Canvas SettingsPressed", "key Escape");
        Assert.NotNull(Engine.Find("helpPopup"));
        Assert.Null(Engine.Find("settingsPopup"));
        Run("key Escape");
        Assert.Null(Engine.Find("helpPopup"));

        // Escape goes back one step at a time: statistics, then level info, then the level screen,
        // then the exit prompt.
        Run("tap Canvas OnPlayButton", "tap Pos_0/levelView StartLevel", "tap levelInfoPopup ShowStats", "key Escape");
        Assert.NotNull(Engine.Find("levelInfoPopup"));
        Assert.Null(Engine.Find("statisticsPopup"));
        Run("key Escape");
        Assert.Null(Engine.Find("levelInfoPopup"));
        Assert.NotNull(Engine.Find("levelsScreen"));
        Run("key Escape");
        Assert.Null(Engine.Find("levelsScreen"));
        Assert.NotNull(Engine.Find("mainScreen"));

        Run("key Escape");
        Assert.Contains("confirmPopup/text: \"Do you want to exit the game?\"", Screen());
        Run("tap confirmPopup OnYesButton");
        Assert.Contains("currentActivity.moveTaskToBack(True)", Log);
        Assert.Null(Engine.Find("confirmPopup"));
    }

    [Fact]
    public void Backgrounds()
    {
        Assert.Contains("background: [tallBackground]", Screen());
        // An aspect of 0.75 is wider than the default 720/1280 (0.5625), so a restart must pick
        // the wide background.
        Scenes.Aspect = 0.75f;
        try
        {
            Restart();
            Assert.Contains("background: [wideBackground]", Screen());
        }
        finally
        {
            // The default aspect is restored before any assertion can fail, so later tests start
            // at 0.5625.
            Scenes.Aspect = 720f / 1280f;
        }
        // Tapping SetIphoneX on the best-speed panel swaps its standard background for the iPhone
        // X one.
        Run("tap bestSpeedPanel SetIphoneX");
        string screen = Screen();
        Assert.Contains("iphoneXBG: [bestSpeedIphoneXBackground]", screen);
        Assert.DoesNotContain("standardBG", screen);
    }
}
