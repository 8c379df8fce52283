/*
 * Declares what a menu screen offers its owner: events to ask for the best words-per-minute and
 * saved preferences, to send changed preferences and to report that ads were removed, plus calls
 * to show levels and set up a trial level.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public delegate float BestWordsPerMinuteEvent();
public delegate Preferences GetPreferencesEvent();
// language, music, sound, voice
public delegate void SavePreferencesEvent(SystemLanguage language, bool music, bool sound, bool voice);
public delegate void NoAdsActivatedEvent();
public interface IMenuUiHandler
{
    event BestWordsPerMinuteEvent BestWordsPerMinuteEventHandler;
    event GetPreferencesEvent GetPreferencesEventHandler;
    event SavePreferencesEvent SavePreferencesEventHandler;
    event NoAdsActivatedEvent NoAdsActivatedEventHandler;

    void DisplayLevels(List<Level> levels, int lockedLevelsCount);
    void SetupTrialLevel(Level trialLevel);
}
