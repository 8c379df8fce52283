/*
 * Runs one typing round. The constructor picks the words (a paragraph that fits the level, else
 * random words under the level's length limit, or in trial mode all short words), sets speed and
 * interval, subscribes to the UI's events and starts a countdown that calls StartGame. Typed
 * input, escaped words and the clear-all powerup each move currentWordIndex forward through
 * GetNextWord; the round ends when the words run out with lives left or when lives reach zero.
 * GameOver then rates the run, keeps it as the level record if it beats the stored one, and shows
 * the result popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using GameToolkit.Localization;
using Crosstales.RTVoice;

public partial class WordsLogicController
{
    /// <summary>
    /// Star count for a perfect run; GameOver awards this, one less, or one.
    /// </summary>
    private readonly int starsCount = 3;
    /// <summary>
    /// Base falling-special interval in seconds, raised by fallingExtrasIncrement per level and
    /// capped at fallingExtrasMaxInterval.
    /// </summary>
    private readonly float fallingExtrasInterval = 10.0f;
    private readonly float fallingExtrasMaxInterval = 20.0f;
    private readonly float fallingExtrasIncrement = 0.35f;
    /// <summary>
    /// Longest word, in characters, allowed into the trial word list.
    /// </summary>
    private readonly int timeTrialWordMaxLength = 8;
    /// <summary>
    /// Period handed to the UI for the trial mode's difficulty steps.
    /// </summary>
    private readonly float difficultyChangeInterval = 5.0f;

    private readonly IWordsUiHandler wordsUiHandler;
    private readonly List<Word> wordsCollection;

    private readonly DataContext dataContext;
    private readonly Preferences preferences;
    private readonly Dictionary<SpecialType, SpecialParameters> specialParameters;

    private readonly Level currentLevel;
    private readonly Paragraph paragraph;

    /// <summary>
    /// Defaults only; LoadPreferences overwrites both before the game starts.
    /// </summary>
    private float fallSpeed = 0.6f;
    private float intervalSeconds = 2.5f;
    private int maxLifesCount;
    private int lifesCount;
    /// <summary>
    /// Counts only lives lost to escaped words; life specials raise lifesCount but never lower
    /// this, so the star rating still sees every miss.
    /// </summary>
    private int lifesLost;
    private int score;
    private string progressString = string.Empty;

    private int lettersTotalCount;
    private int missedLettersCount;
    private int poppedLettersCount;
    private int missedWordsCount;
    private int poppedWordsCount;

    /// <summary>
    /// Starts at -1 so the first GetNextWord call lands on index 0.
    /// </summary>
    private int currentWordIndex = -1;
    private Word currentWord;
    /// <summary>
    /// Stays true until StartGame has set everything up.
    /// </summary>
    private bool gameEnded = true;

    private bool isTrialLevel;

    /// <summary>
    /// Level number used to look up special probabilities; it starts at the level Id and
    /// IncreaseDifficulty raises it.
    /// </summary>
    private int probabilityIndex = 1;

    public WordsLogicController(IWordsUiHandler wordsUiHandler, DataContext dataContext, Level level, Paragraph prevParagraph, bool isTrialLevel)
    {
        AudioManager.Instance.PlayGameplayBackground();

        this.dataContext = dataContext;
        this.preferences = this.dataContext.Preferences;
        this.specialParameters = dataContext.SpecialParameters;
        this.currentLevel = level;
        this.isTrialLevel = isTrialLevel;
        this.probabilityIndex = this.currentLevel.Id;

        this.wordsUiHandler = wordsUiHandler;
        this.wordsUiHandler.LetterTypedEventHandler += LetterTyped;
        this.wordsUiHandler.WordOutOfAreaEventHandler += WordOutOfArea;
        this.wordsUiHandler.AllwordsClearEventHandler += AllWordsClearPowerupInvoked;
        this.wordsUiHandler.GenerateWordImmediatelyEventHandler += GenerateWordImmediately;
        this.wordsUiHandler.GeneratePopAllSpecialEventHandler += CanGeneratePopAllSpecial;
        this.wordsUiHandler.GenerateMaliciousSpecialEventHandler += CanGenerateMaliciousSpecial;
        this.wordsUiHandler.GenerateFallingSpecialEventHandler += CanGenerateFallingSpecial;
        this.wordsUiHandler.GetMaliciousDurationEventHandler += GetMaliciousDuration;
        this.wordsUiHandler.GetNextLevelEventHandler += GetNextLevel;
        this.wordsUiHandler.IsNoAdsEventHandler += IsNoAds;
        this.wordsUiHandler.IncreaseDifficultyEventHandler += IncreaseDifficulty;

        if (!isTrialLevel)
        {
            // Candidates are paragraphs in the current language whose level range includes this
            // level.
            List<Paragraph> paragraphs = this.dataContext.Paragraphs.Where(p => p.FromLevel <= level.Id && p.ToLevel >= level.Id && p.Language == Localization.Instance.CurrentLanguage).ToList();

            // The paragraph played last time is removed so it is not picked twice in a row; if it
            // was the only candidate, the list ends up empty and the word list below is used
            // instead.
            if (prevParagraph != null && paragraphs.Any(p => p.Id == prevParagraph.Id))
            {
                paragraphs.Remove(paragraphs.First(p => p.Id == prevParagraph.Id));
            }

            if (paragraphs.Count > 0)
            {
                paragraph = paragraphs.GetRandomElements(1)[0];
                ScenesController.Instance.RememberParagraph(paragraph);
                string[] textParts = paragraph.Text.Split(' ');
                wordsCollection = new List<Word>();
                // Takes the first WordsCount space-separated tokens, capped at the paragraph
                // length: a 12-token paragraph on a 15-word level gives 12 words, each with its
                // position as Id.
                int wordsCount = level.WordsCount;

                if (wordsCount > textParts.Length)
                {
                    wordsCount = textParts.Length;
                }

                for (int i = 0; i < wordsCount; i++)
                {
                    wordsCollection.Add(new Word() { Id = i, Text = textParts[i] });
                }
            }
            else
            {
                // No paragraph fits, so random words are chosen, no longer than the MaxWordLength
                // of the first LevelsParameters row covering this level.
                LevelsParameters lp = this.dataContext.LevelsParameters.FirstOrDefault(l => l.FromLevel <= level.Id && l.ToLevel >= level.Id);

                if (lp != null)
                {
                    int maxWordLength = lp.MaxWordLength;
                    List<Word> words = this.dataContext.Words.Where(w => w.Text.Length <= maxWordLength && w.Language == Localization.Instance.CurrentLanguage).ToList();

                    // Falls back to English words under the same length limit when the current
                    // language has none.
                    if (words.Count == 0)
                    {
                        words = this.dataContext.Words.Where(w => w.Text.Length <= maxWordLength && w.Language == SystemLanguage.English).ToList();
                    }

                    wordsCollection = words.GetRandomElements(level.WordsCount);
                }
            }

            LoadPreferences(level);
            // StartGame runs only once the UI countdown calls back.
            this.wordsUiHandler.StartCounter(StartGame);
        }
        else
        {
            // The trial round draws on every word of the current language up to
            // timeTrialWordMaxLength characters and requests as many random elements as there are
            // matches.
            List<Word> words = this.dataContext.Words.Where(w => w.Language == Localization.Instance.CurrentLanguage && w.Text.Length <= timeTrialWordMaxLength).ToList();
            wordsCollection = words.GetRandomElements(words.Count);
            LoadPreferences(level);
            // Unlike a normal level, the trial round also starts raising difficulty once the
            // countdown ends.
            wordsUiHandler.StartCounter(() => 
            {
                StartGame();
                wordsUiHandler.StartIncreasingDifficulty(difficultyChangeInterval);
            });
        }
    }

    /// <summary>
    /// Called by the UI for each difficulty step: speed 1.0 with FallSpeedModifier 1.1 and interval
    /// 2.0 with IntervalModifier 1.25 return 1.1 and 1.6. If the new speed passes MaxFallSpeed or
    /// the new interval drops below MinInterval, both are set to their limits together. The extras
    /// interval grows by fallingExtrasIncrement up to fallingExtrasMaxInterval, so 19.8 becomes 20
    /// rather than 20.15.
    /// </summary>
    private void IncreaseDifficulty(float currentSpeed, float currentInterval, float currentExtrasInterval, out float fallingSpeed, out float fallingInterval, out float extrasInterval)
    {
        fallingSpeed = currentSpeed * preferences.FallSpeedModifier;
        fallingInterval = currentInterval / preferences.IntervalModifier;

        if (fallingSpeed > preferences.MaxFallSpeed || fallingInterval < preferences.MinInterval)
        {
            fallingSpeed = preferences.MaxFallSpeed;
            fallingInterval = preferences.MinInterval;
        }

        if (currentExtrasInterval + fallingExtrasIncrement > fallingExtrasMaxInterval)
        {
            extrasInterval = fallingExtrasMaxInterval;
        }
        else
        {
            extrasInterval = currentExtrasInterval + fallingExtrasIncrement;
        }

        // Moves special lookups one level ahead, so a long trial run draws on later FirstLevel to
        // LastLevel rows.
        probabilityIndex++;
    }

    private void LoadPreferences(Level level)
    {
        // Level values are used only if both are inside the limits; if either is not, both take
        // the limits, so a level whose speed equals MaxFallSpeed also gets MinInterval even when
        // its own interval was longer.
        if (level.FallSpeed < preferences.MaxFallSpeed && level.IntervalSeconds > preferences.MinInterval)
        {
            fallSpeed = level.FallSpeed;
            intervalSeconds = level.IntervalSeconds;
        }
        else
        {
            fallSpeed = preferences.MaxFallSpeed;
            intervalSeconds = preferences.MinInterval;
        }

        maxLifesCount = preferences.LifesCount;
    }

    private void StartGame()
    {
        // Counts every character of every word, punctuation included, as the base for the error
        // rate in GameOver.
        foreach (Word w in wordsCollection)
        {
            foreach (char c in w.Text)
            {
                lettersTotalCount++;
            }
        }

        lifesCount = maxLifesCount;
        wordsUiHandler.DisplayWords(wordsCollection, fallSpeed, intervalSeconds, isTrialLevel);
        // The starting extras interval grows with the level: level 5 gives 10 + 4 × 0.35 = 11.4
        // seconds, and from level 30 on (10 + 29 × 0.35 = 20.15) it is held at 20.
        float lvlIncrement = fallingExtrasInterval + (currentLevel.Id - 1) * fallingExtrasIncrement;

        if (lvlIncrement > fallingExtrasMaxInterval)
        {
            lvlIncrement = fallingExtrasMaxInterval;
        }

        wordsUiHandler.DisplayFallingSpecials(specialParameters, lvlIncrement);
        wordsUiHandler.SetStats(score, lifesCount);
        GetNextWord();
        gameEnded = false;
    }

    private void LetterTyped(string letterString)
    {
        // Input equal to StringResources.WhiteSpaceString is dropped before any checks.
        if (letterString.Equals(StringResources.WhiteSpaceString))
        {
            return;
        }

        // Only the last character is tested for specials; input that no special consumes goes to
        // NonSpecialLetterTyped as the full string.
        string letter = letterString.Last().ToString();
        bool isArabNumber = StringResources.ArabicNumbers.ToLower().Contains(letter.ToLower());

        if (Regex.IsMatch(letter, StringResources.NumbersRegex) || isArabNumber)
        {
            int number = wordsUiHandler.GetNumberSpecial();

            // A character found in StringResources.ArabicNumbers takes its position in that string
            // as its value; a regex match is parsed with int.Parse.
            int chosenNumber = isArabNumber ? StringResources.ArabicNumbers.IndexOf(letter) : int.Parse(letter);

            // The number special is popped only when the UI reports a positive number equal to the
            // typed digit; otherwise the input falls through to NonSpecialLetterTyped like any
            // other letter.
            if (number > 0 && number.Equals(chosenNumber))
            {
                int wordsPopped = wordsUiHandler.PopNumberSpecial(number);

                // When PopNumberSpecial popped fewer words than the number, the smaller count is
                // used.
                if (wordsPopped < number)
                {
                    number = wordsPopped;
                }

                // Advances by number - 1 because GetNextWord adds the last step: index 3 with
                // number 4 becomes 6, then 7, skipping four words.
                currentWordIndex += number - 1;
                // Overshooting the end takes the excess off the score: with 10 words, index 8 and
                // number 5 the index becomes 12, so score drops by 2 and then rises by 5, a net
                // gain of 3.
                if (currentWordIndex > wordsCollection.Count)
                {
                    score -= currentWordIndex - wordsCollection.Count;
                }

                score += number;
                wordsUiHandler.SetStats(score, lifesCount);
                GetNextWord();
                wordsUiHandler.ClearInputField();
                return;
            }
        }
        else if (StringResources.Alphabet[Localization.Instance.CurrentLanguage].Contains(letter))
        {
            // A letter from the current language's alphabet that matches the life special gives
            // one extra life and stops here, so the input is not passed on.
            string lifeLetter = wordsUiHandler.GetLifeSpecial();

            if (letter == lifeLetter)
            {
                lifesCount++;
                wordsUiHandler.SetStats(score, lifesCount);
                wordsUiHandler.PopLifeSpecial();
                return;
            }
        }

        NonSpecialLetterTyped(letterString);
    }

    private void GetNextWord()
    {
        progressString = string.Empty;
        currentWordIndex++;

        if (currentWordIndex < wordsCollection.Count)
        {
            currentWord = wordsCollection[currentWordIndex];
            wordsUiHandler.HighlightCurrentWord(currentWord);

            // The word is spoken only when Voice is on, a culture matches the current language and
            // the speech library has a voice for that culture's two-letter code.
            System.Globalization.CultureInfo culture = preferences.Voice ? GetCultureDefault(Localization.Instance.CurrentLanguage) : null;
            if (culture != null && Speaker.isVoiceForCultureAvailable(culture.TwoLetterISOLanguageName))
            {
                Speaker.Speak(currentWord.Text, null, Speaker.VoiceForCulture(culture.TwoLetterISOLanguageName, 0, string.Empty));
            }
        }
        else
        {
            // Out of words: the round is won only with lives left; at zero lives WordOutOfArea
            // ends the game after this call returns, so GameOver runs once.
            currentWord = null;

            if (lifesCount > 0)
            {
                AudioManager.Instance.StopBackground();
                AudioManager.Instance.PlayEffect(SoundEffect.GameWon, 0.3f);
                GameOver();
            }
        }
    }

    /// <summary>
    /// Matches the SystemLanguage enum name against each culture's EnglishName, so
    /// SystemLanguage.French finds the culture named French; a name with no matching culture yields
    /// null and no speech.
    /// </summary>
    private System.Globalization.CultureInfo GetCultureDefault(SystemLanguage language)
    {
        return System.Globalization.CultureInfo.GetCultures(System.Globalization.CultureTypes.AllCultures).FirstOrDefault(x => x.EnglishName == System.Enum.GetName(language.GetType(), language));
    }

    private void WordOutOfArea(bool alreadyPopped)
    {
        // Words already popped when they leave the area cost nothing.
        if (alreadyPopped)
        {
            return;
        }

        AudioManager.Instance.PlayEffect(SoundEffect.LifeLost, 1);
        lifesCount--;
        lifesLost++;
        missedWordsCount++;
        // The next word is taken before the zero-lives check, so a miss on the last word with
        // lives remaining ends as a win inside GetNextWord.
        GetNextWord();
        wordsUiHandler.SetStats(score, lifesCount);
        wordsUiHandler.ClearInputField();

        if (lifesCount == 0)
        {
            AudioManager.Instance.StopBackground();
            AudioManager.Instance.PlayEffect(SoundEffect.GameLost, 0.5f);
            GameOver();
        }
    }

    private void GameOver()
    {
        gameEnded = true;
        // Missed letters as a percentage of all letters in the round: 6 of 80 gives 7.5.
        float errorRate = (float)missedLettersCount / lettersTotalCount * 100;
        int stars = 0;

        // A lost round keeps 0 stars. A won round gets 3 with no lives lost and under 10% errors;
        // 2 with no lives lost at any error rate, or with one life lost and under 20%; and 1
        // otherwise. For example, no lives lost at 15% gives 2.
        if (lifesCount > 0)
        {
            if (lifesLost == 0 && errorRate < 10)
            {
                stars = starsCount;
            }
            else if ((lifesLost == 1 && errorRate < 20) || lifesLost == 0)
            {
                stars = starsCount;
                stars--;
            }
            else
            {
                stars = 1;
            }
        }

        int secondsInMinute = 60;
        float gameplayTime = wordsUiHandler.GetGameplayTime();
        // Rates treat the UI's gameplay time as seconds: 30 words in 90 seconds give 60 × 30 / 90
        // = 20 words per minute.
        float wordsPerMinute = secondsInMinute * poppedWordsCount / gameplayTime;
        float lettersPerMinute = secondsInMinute * poppedLettersCount / gameplayTime;

        // Snapshot of the stored record, taken before CheckStats can overwrite currentLevel in
        // place, so the popup can compare old and new.
        Level oldLevel = new Level()
        {
            UnlockState = currentLevel.UnlockState,
            WordsPerMin = currentLevel.WordsPerMin,
            LettersPerMin = currentLevel.LettersPerMin,
            WordsPopped = currentLevel.WordsPopped,
            WordsMissed = currentLevel.WordsMissed,
            LettersPopped = currentLevel.LettersPopped,
            LettersMissed = currentLevel.LettersMissed,
            GameplayTime = currentLevel.GameplayTime
        };

        bool statsUpdated = isTrialLevel ? CheckTimeTrialStats(stars, wordsPerMinute, lettersPerMinute, gameplayTime)
                                         : CheckStats(stars, wordsPerMinute, lettersPerMinute, gameplayTime);
        // When the record was updated, currentLevel already holds this run; otherwise newLevel is
        // built from this run and is not saved.
        Level newLevel = currentLevel;

        if (!statsUpdated)
        {
            newLevel = new Level()
            {
                Id = currentLevel.Id,
                UnlockState = stars,
                WordsPerMin = wordsPerMinute,
                LettersPerMin = lettersPerMinute,
                WordsPopped = score,
                WordsMissed = missedWordsCount,
                LettersPopped = poppedLettersCount,
                LettersMissed = missedLettersCount,
                GameplayTime = gameplayTime
            };
        }

        // Generates more levels when LevelsUtility reports they are needed, before Levels is
        // indexed by currentLevel.Id below.
        if (LevelsUtility.CheckIfNewLevelsNeeded(dataContext.Levels))
        {
            LevelsUtility.GenerateNewLevels(dataContext.Levels, dataContext);
        }

        // The next level counts as unlocked if the Levels entry at index currentLevel.Id is
        // already unlocked, if this run earned stars, or if this level's UnlockState (possibly
        // just updated) is above zero; with no next level it is always false.
        bool nextLevelUnlocked = dataContext.Levels[currentLevel.Id].UnlockState > 0 || stars > 0 || currentLevel.UnlockState > 0;

        if (GetNextLevel() == null)
        {
            nextLevelUnlocked = false;
        }

        // The old record is passed for comparison only when this run did not replace it and,
        // outside the trial, when either the old record or this run has stars.
        if (!isTrialLevel)
        {
            if (statsUpdated || (newLevel.UnlockState == 0 && oldLevel.UnlockState == 0))
            {
                wordsUiHandler.ShowGameOverPopup(nextLevelUnlocked, newLevel, isTrialLevel);
            }
            else
            {
                wordsUiHandler.ShowGameOverPopup(nextLevelUnlocked, newLevel, isTrialLevel, oldLevel);
            }
        }
        else
        {
            if (statsUpdated)
            {
                wordsUiHandler.ShowGameOverPopup(nextLevelUnlocked, newLevel, isTrialLevel);
            }
            else
            {
                wordsUiHandler.ShowGameOverPopup(nextLevelUnlocked, newLevel, isTrialLevel, oldLevel);
            }
        }
    }

    private bool CheckStats(int stars, float wordsPerMinute, float lettersPerMinute, float gameplayTime)
    {
        // Saves the run only if it earned stars, and then only if the level had none yet or the
        // run wins the first deciding test in order: more stars; same stars and higher words per
        // minute; equal words per minute within 0.001 and higher letters per minute; both rates
        // equal and higher score; all of these equal and more popped letters.
        bool statsUpdated = false;

        if (stars > 0)
        {
            if (currentLevel.UnlockState == 0)
            {
                UpdateStats(stars, wordsPerMinute, lettersPerMinute, gameplayTime);
                statsUpdated = true;
            }
            else if (stars > currentLevel.UnlockState)
            {
                UpdateStats(stars, wordsPerMinute, lettersPerMinute, gameplayTime);
                statsUpdated = true;
            }
            else if (stars == currentLevel.UnlockState && wordsPerMinute > currentLevel.WordsPerMin)
            {
                UpdateStats(stars, wordsPerMinute, lettersPerMinute, gameplayTime);
                statsUpdated = true;
            }
            else if (stars == currentLevel.UnlockState && Math.Abs(currentLevel.WordsPerMin - wordsPerMinute) < 0.001
                                                        && lettersPerMinute > currentLevel.LettersPerMin)
            {
                UpdateStats(stars, wordsPerMinute, lettersPerMinute, gameplayTime);
                statsUpdated = true;
            }
            else if (stars == currentLevel.UnlockState && Math.Abs(currentLevel.WordsPerMin - wordsPerMinute) < 0.001
                                                        && Math.Abs(currentLevel.LettersPerMin - lettersPerMinute) < 0.001
                                                        && score > currentLevel.WordsPopped)
            {
                UpdateStats(stars, wordsPerMinute, lettersPerMinute, gameplayTime);
                statsUpdated = true;
            }
            else if (stars == currentLevel.UnlockState && Math.Abs(currentLevel.WordsPerMin - wordsPerMinute) < 0.001
                                                        && Math.Abs(currentLevel.LettersPerMin - lettersPerMinute) < 0.001 
                                                        && currentLevel.WordsPopped == score
                                                        && poppedLettersCount > currentLevel.LettersPopped)
            {
                UpdateStats(stars, wordsPerMinute, lettersPerMinute, gameplayTime);
                statsUpdated = true;
            }
        }

        return statsUpdated;
    }

    private bool CheckTimeTrialStats(int stars, float wordsPerMinute, float lettersPerMinute, float gameplayTime)
    {
        bool statsUpdated = false;

        // A trial run replaces the record only by lasting longer; stars and rates do not matter.
        if (gameplayTime > currentLevel.GameplayTime)
        {
            UpdateStats(stars, wordsPerMinute, lettersPerMinute, gameplayTime);
            statsUpdated = true;
        }

        return statsUpdated;
    }

    private void UpdateStats(int stars, float wordsPerMinute, float lettersPerMinute, float gameplayTime)
    {
        // Shows the trophy, overwrites currentLevel with this run (WordsPopped gets score) and
        // saves it through the data context.
        wordsUiHandler.ShowTrophy(true, isTrialLevel);
        currentLevel.UnlockState = stars;
        currentLevel.WordsPerMin = wordsPerMinute;
        currentLevel.LettersPerMin = lettersPerMinute;
        currentLevel.WordsPopped = score;
        currentLevel.WordsMissed = missedWordsCount;
        currentLevel.LettersPopped = poppedLettersCount;
        currentLevel.LettersMissed = missedLettersCount;
        currentLevel.GameplayTime = gameplayTime;
        dataContext.Update(currentLevel);
    }

    private void AllWordsClearPowerupInvoked(int wordsCount)
    {
        // Uses the same index step as the number special: the cleared count minus one, then
        // GetNextWord adds the last step; each cleared word scores one.
        currentWordIndex += wordsCount - 1;
        score += wordsCount;
        wordsUiHandler.SetStats(score, lifesCount);
        GetNextWord();
        wordsUiHandler.ClearInputField();
    }

    private void GenerateWordImmediately()
    {
        wordsUiHandler.TryGenerateWordViewImmediately(wordsCollection);
    }

    private bool CanGeneratePopAllSpecial()
    {
        return CanGenerateSpecial(specialParameters[SpecialType.PopAll]);
    }

    private bool CanGenerateMaliciousSpecial()
    {
        // Malicious uses the negative test in CanGenerateSpecial, so it succeeds on a roll at or
        // above the level's Percent.
        return CanGenerateSpecial(specialParameters[SpecialType.Malicious], false);
    }

    /// <summary>
    /// Always sets generate to true; at full lives only number specials fall, otherwise number or
    /// life with equal chance, since Random.Range(0, 2) yields 0 or 1.
    /// </summary>
    private SpecialType CanGenerateFallingSpecial(out bool generate)
    {
        generate = true;

        if (lifesCount == maxLifesCount)
        {
            return SpecialType.Number;
        }

        int random = UnityEngine.Random.Range(0, 2);

        if (random == 0)
        {
            return SpecialType.Number;
        }

        return SpecialType.Life;
    }

    /// <summary>
    /// The first call only starts the timer and returns false; later calls return false until
    /// TimeInterval seconds have passed, then restart the timer and roll once. The roll is an
    /// integer from 1 to Threshold - 1, divided by Threshold; with Threshold 100 and Percent 0.3, a
    /// positive special succeeds on rolls 1 to 30 and a negative one on rolls 30 to 99.
    /// </summary>
    private bool CanGenerateSpecial(SpecialParameters parameters, bool positive = true)
    {
        if (parameters.LastCallTime <= 0)
        {
            parameters.LastCallTime = Time.time;
        }
        else
        {
            if (Time.time - parameters.LastCallTime >= parameters.TimeInterval)
            {
                parameters.LastCallTime = Time.time;

                int random = UnityEngine.Random.Range(1, parameters.Threshold);
                // No probability row for the current probabilityIndex means no special, even
                // though the timer was already restarted.
                SpecialProbability probability = parameters.Probabilities.FirstOrDefault(p => p.FirstLevel <= probabilityIndex && p.LastLevel >= probabilityIndex);

                if (probability == null)
                {
                    return false;
                }

                float randomPercent = (float)random / parameters.Threshold;

                if (positive)
                {
                    return randomPercent <= probability.Percent;
                }

                return randomPercent >= probability.Percent;
            }
        }

        return false;
    }

    private float GetMaliciousDuration()
    {
        return specialParameters[SpecialType.Malicious].Duration;
    }

    /// <summary>
    /// Null on the last level, which GameOver treats as no next level to unlock.
    /// </summary>
    private Level GetNextLevel()
    {
        return dataContext.Levels.FirstOrDefault(l => l.Id == currentLevel.Id + 1);
    }

    /// <summary>
    /// Reads dataContext.Preferences on each call rather than the cached preferences field.
    /// </summary>
    private bool IsNoAds()
    {
        return dataContext.Preferences.NoAds;
    }

    /// <summary>
    /// Detaches every handler subscribed in the constructor.
    /// </summary>
    ~WordsLogicController()
    {
        wordsUiHandler.LetterTypedEventHandler -= LetterTyped;
        wordsUiHandler.WordOutOfAreaEventHandler -= WordOutOfArea;
        wordsUiHandler.AllwordsClearEventHandler -= AllWordsClearPowerupInvoked;
        wordsUiHandler.GenerateWordImmediatelyEventHandler -= GenerateWordImmediately;
        wordsUiHandler.GeneratePopAllSpecialEventHandler -= CanGeneratePopAllSpecial;
        wordsUiHandler.GenerateMaliciousSpecialEventHandler -= CanGenerateMaliciousSpecial;
        wordsUiHandler.GenerateFallingSpecialEventHandler -= CanGenerateFallingSpecial;
        wordsUiHandler.GetMaliciousDurationEventHandler -= GetMaliciousDuration;
        wordsUiHandler.GetNextLevelEventHandler -= GetNextLevel;
        wordsUiHandler.IsNoAdsEventHandler -= IsNoAds;
        wordsUiHandler.IncreaseDifficultyEventHandler -= IncreaseDifficulty;
    }
}
