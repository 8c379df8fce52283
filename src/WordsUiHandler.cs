/*
 * Sets the contract between the falling-words screen and its owner. The view raises events for
 * typed letters, words leaving the play area, cleared screens, and requests for specials, the next
 * level, ad status and difficulty steps. The owner drives the view through methods that show
 * words, pop letters, update stats and show popups. Events that return values let the view ask the
 * owner for decisions instead of holding the game rules itself.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Members after PopLetter number on from 0, ending at ExtraLifeSpecial = 11, so inserting a member
/// shifts every value after it.
/// </summary>
public enum SoundEffect
{
    PopLetter = 0,
    PopWord,
    AllWordsPopped,
    GameWon,
    GameLost,
    LifeLost,
    WrongLetter,
    ButtonSound,
    PopAllSpecial,
    NumberSpecial,
    MaliciousSpecial,
    ExtraLifeSpecial
}

public delegate void AllWordsClearEvent(int count);
public delegate void LetterTypedEvent(string text);
public delegate void GenerateWordImmediatelyEvent();
public delegate float GetMaliciousDurationEvent();
public delegate Level GetNextLevelEvent();
public delegate bool IsNoAdsEvent();
/// <summary>
/// The subscriber gets the current fall speed, word interval and specials interval, and must assign
/// all three out values with the new settings before returning.
/// </summary>
public delegate void IncreaseDifficultyEvent(float currentSpeed, float currentInterval, float currentExtrasInterval, out float fallingSpeed, out float fallingInterval, out float extrasInterval);

public delegate bool GenerateMaliciousSpecialEvent();
public delegate bool GeneratePopAllSpecialEvent();
/// <summary>
/// Returns which special to drop, while the out flag says whether to drop one at all; a type comes
/// back even when the flag is false.
/// </summary>
public delegate SpecialType GenerateFallingSpecialEvent(out bool generate);
public enum SpecialType
{
    PopAll = 0,
    Number,
    Malicious,
    Life
}

public delegate void WordOutOfAreaEvent(bool alreadyPopped);

public interface IWordsUiHandler
{
    event LetterTypedEvent LetterTypedEventHandler;
    event WordOutOfAreaEvent WordOutOfAreaEventHandler;
    event AllWordsClearEvent AllwordsClearEventHandler;
    event GenerateWordImmediatelyEvent GenerateWordImmediatelyEventHandler;
    event GeneratePopAllSpecialEvent GeneratePopAllSpecialEventHandler;
    event GenerateMaliciousSpecialEvent GenerateMaliciousSpecialEventHandler;
    event GenerateFallingSpecialEvent GenerateFallingSpecialEventHandler;
    event GetMaliciousDurationEvent GetMaliciousDurationEventHandler;
    event GetNextLevelEvent GetNextLevelEventHandler;
    event IsNoAdsEvent IsNoAdsEventHandler;
    event IncreaseDifficultyEvent IncreaseDifficultyEventHandler;

    void ClearInputField();
    void DisplayWords(List<Word> words, float fallSpeed, float intervalSeconds, bool isTimeTrial);
    void StartIncreasingDifficulty(float difficultyChangeInterval);
    void HighlightRightLetter(int index, Word word);
    void SetStats(int score, int lifes);
    void HighlightCurrentWord(Word word);
    bool PopLetter(int index, Word word, Action<Word> onComplete = null, bool ignoreSpecial = false, bool ignoreSound = false);
    void DestroyWord(Word word);
    void ShowGameOverPopup(bool isNextLevel, Level currentLevel, bool isTimeTrialLevel, Level oldLevelStats = null);
    void TryGenerateWordViewImmediately(List<Word> words);
    int GetWordsOnScreenCount();
    void DisplayFallingSpecials(Dictionary<SpecialType, SpecialParameters> parameters, float interval);
    int GetNumberSpecial();
    string GetLifeSpecial();
    int PopNumberSpecial(int bubblesToPop);
    void PopLifeSpecial();
    void StartCounter(Action onComplete);
    void ShowTrophy(bool show, bool isTimeTrial);
    float GetGameplayTime();
}
