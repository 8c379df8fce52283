/*
 * Connects the level menu UI to stored data. The constructor subscribes handlers to the UI's
 * events, loads preferences and levels, seeds levels when none are stored, lets LevelsUtility add
 * more, and then hands the levels and trial level to the UI. Later UI callbacks read the best
 * words per minute, read or save preferences, or turn ads off; saved settings go both to the live
 * audio and localization singletons and to the stored preferences row.
 */
using GameToolkit;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GameToolkit.Localization;
using Facebook.Unity;
public class MenuLogicController
{
    private readonly DataContext dataContext;
    private readonly IMenuUiHandler menuUiHandler;
    /// <summary>
    /// Replaced rather than only filled by InitLevels and GenerateNewLevels, so
    /// GetBestWordsPerMinute reads whichever list was assigned last.
    /// </summary>
    private List<Level> levels;
    private Preferences preferences;

    public MenuLogicController(IMenuUiHandler menuUiHandler, DataContext dataContext)
    {
        this.dataContext = dataContext;
        this.menuUiHandler = menuUiHandler;
        this.menuUiHandler.BestWordsPerMinuteEventHandler += GetBestWordsPerMinute;
        this.menuUiHandler.GetPreferencesEventHandler += GetPreferences;
        this.menuUiHandler.SavePreferencesEventHandler += SavePreferences;
        this.menuUiHandler.NoAdsActivatedEventHandler += DisableAds;

        preferences = this.dataContext.Preferences;

        levels = this.dataContext.Levels;

        if (levels.Count == 0)
        {
            InitLevels();
        }
        // Also runs right after seeding, so one constructor call can both seed levels and generate
        // more.
        if (LevelsUtility.CheckIfNewLevelsNeeded(levels))
        {
            levels = LevelsUtility.GenerateNewLevels(levels, dataContext);
        }

        DisplayLevels();
    }

    private void DisableAds()
    {
        preferences.NoAds = true;
        dataContext.Update(preferences);
    }

    private void InitLevels()
    {
        float initSpeed = preferences.InitFallSpeed;
        float initInterval = preferences.InitInterval;
        int initWordsCount = preferences.InitWordsCount;

        levels.Add(new Level()
        {
            FallSpeed = initSpeed,
            IntervalSeconds = initInterval,
            WordsCount = initWordsCount
        });

        // Each later level scales the one before it: InitFallSpeed 0.6 with FallSpeedModifier 1.1,
        // InitInterval 2.5 with IntervalModifier 1.25, and InitWordsCount 10 with WordsIncrement 2
        // give level two a speed of 0.66, an interval of 2.0 and 12 words.
        for (int i = 1; i < 10; i++)
        {
            levels.Add(new Level()
            {
                FallSpeed = levels[i - 1].FallSpeed * preferences.FallSpeedModifier,
                IntervalSeconds = levels[i - 1].IntervalSeconds / preferences.IntervalModifier,
                WordsCount = levels[i - 1].WordsCount + preferences.WordsIncrement
            });
        }

        dataContext.InsertAll(levels);
        // Swaps the local list for the one the data context returns after the insert.
        levels = dataContext.Levels;
    }

    private void DisplayLevels()
    {
        menuUiHandler.DisplayLevels(levels, 10);
        menuUiHandler.SetupTrialLevel(dataContext.TrialLevel);
    }

    private float GetBestWordsPerMinute()
    {
        // Enumerable.Max throws on an empty list.
        return levels.Max(lvl => lvl.WordsPerMin);
    }

    private Preferences GetPreferences()
    {
        // Reads from the data context, not the cached preferences field.
        return dataContext.Preferences;
    }

    private void SavePreferences(SystemLanguage language, bool music, bool sound, bool voice)
    {
        // Each audio flag is written only when it differs from AudioManager's current value.
        if (AudioManager.Instance.Sound != sound)
        {
            AudioManager.Instance.Sound = sound;
        }
        if (AudioManager.Instance.Music != music)
        {
            AudioManager.Instance.Music = music;
        }
        if (AudioManager.Instance.Voice != voice)
        {
            AudioManager.Instance.Voice = voice;
        }
        Localization.Instance.CurrentLanguage = language;

        preferences.CurrentLanguage = language;
        preferences.Music = music;
        preferences.Sound = sound;
        preferences.Voice = voice;
        dataContext.Update(preferences);
    }

    ~MenuLogicController()
    {
        // Removes the four handlers the constructor added.
        menuUiHandler.BestWordsPerMinuteEventHandler -= GetBestWordsPerMinute;
        menuUiHandler.GetPreferencesEventHandler -= GetPreferences;
        menuUiHandler.SavePreferencesEventHandler -= SavePreferences;
        menuUiHandler.NoAdsActivatedEventHandler -= DisableAds;
    }
}
