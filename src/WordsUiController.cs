/*
 * Drives the typing gameplay screen. It spawns falling word views and special bubbles on
 * coroutines, pops letters and words when the game logic asks, and raises events back to that
 * logic for typed text, words leaving the area, specials and difficulty. A word falling off
 * unpopped starts a life-lost pause that sets time scale to 0; LateUpdate then counts frames to
 * keep the gameplay timer moving and ends the pause after about five seconds. Shared state
 * includes the wordViews list, the static FreezeSpecials flag, gameOver (which ends the spawn
 * loops) and the stored coroutine handles. DisplayWords must run before any word lookup, because
 * it creates wordViews.
 */
using GameToolkit.Localization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class WordsUiController : MonoBehaviour, IWordsUiHandler
{
    /// <summary>
    /// Static, so it keeps its value across scene loads. Start resets it to true, and StopGameplay
    /// sets it false only during a life-lost pause.
    /// </summary>
    public static bool FreezeSpecials = true;

    #region EVENTS
    public event LetterTypedEvent LetterTypedEventHandler;
    public event WordOutOfAreaEvent WordOutOfAreaEventHandler;
    public event AllWordsClearEvent AllwordsClearEventHandler;
    public event GenerateWordImmediatelyEvent GenerateWordImmediatelyEventHandler;
    public event GeneratePopAllSpecialEvent GeneratePopAllSpecialEventHandler;
    public event GenerateFallingSpecialEvent GenerateFallingSpecialEventHandler;
    public event GenerateMaliciousSpecialEvent GenerateMaliciousSpecialEventHandler;
    public event GetMaliciousDurationEvent GetMaliciousDurationEventHandler;
    public event GetNextLevelEvent GetNextLevelEventHandler;
    public event IsNoAdsEvent IsNoAdsEventHandler;
    public event IncreaseDifficultyEvent IncreaseDifficultyEventHandler;
    #endregion

    [SerializeField] private RectTransform canvasRectTransform = default;
    [SerializeField] private WordView wordViewPrefab = default;
    [SerializeField] private LetterBubble letterBubblePrefab = default;
    [SerializeField] private NumberSpecialBubble numberSpecialPrefab = default;
    [SerializeField] private LifeSpecialBubble lifeSpecialPrefab = default;
    [SerializeField] private Transform wordsContainer = default;
    [SerializeField] private Transform numberSpecialsContainer = default;
    [SerializeField] private Transform wordsSpawnPoint = default;
    [SerializeField] private InputField inputField = default;
    [SerializeField] private StatsPanel statsPanel = default;
    [SerializeField] private GameOverPopup gameOverPopup = default;
    [SerializeField] private StatisticsPopup statisticsPopup = default;
    [SerializeField] private ConfirmPopup confirmPopup = default;
    [SerializeField] private Sprite popAllLetterSprite = default;
    [SerializeField] private Sprite maliciousLetterSprite = default;
    [SerializeField] private AnimatedCounter animatedCounter = default;
    [SerializeField] private FakeButton pauseButton = default;
    [SerializeField] private FakeButton keyboardButton = default;

    /// <summary>
    /// Every spawned word view, in spawn order. Popped words stay until DestroyWord or RemoveWord
    /// takes them out, so most lookups filter on Popped.
    /// </summary>
    private List<WordView> wordViews;
    /// <summary>
    /// Maps each whole second of the gameplay timer to the pause time already added to the timer at
    /// that second during the current life-lost pause. LateUpdate uses it to advance the timer then.
    /// </summary>
    private Dictionary<int, float> pausesDictionary = new Dictionary<int, float>();
    private List<NumberSpecialBubble> numberSpecials;
    private List<LifeSpecialBubble> lifeSpecials;

    private bool gameOver = false;
    private bool canOpenKeyboard = true;
    private TouchScreenKeyboard keyboard;

    /// <summary>
    /// Index into the word list given to the generation coroutine. It advances after each wait, or
    /// in TryGenerateWordViewImmediately.
    /// </summary>
    private int wordsGenerationIndex = 0;
    private float fallSpeed = 0;
    private float intervalSeconds = 0;
    private float extrasInterval = 0;

    /// <summary>
    /// Handle of the pending generation coroutine, kept so that an immediate spawn can stop its
    /// wait.
    /// </summary>
    private IEnumerator lastWordViewGenerationCoroutine;
    private IEnumerator keyboardCoroutine;
    private float gameOverDelay = 0.5f;
    private float lifeLostPauseDuration = 5f;
    private bool maliciousSpecialActivated;
    private bool isLifeLost;
    private WordView pausedWord;
    /// <summary>
    /// Frames counted during the current life-lost pause; averageDeltaTime turns this count into
    /// seconds.
    /// </summary>
    private float wordOutOfAreaFramesCounter;
    private float timer;
    /// <summary>
    /// Together with frames, gives a running average of scaled frame time over frames with time
    /// scale above 0. That average turns frame counts into seconds while time scale is 0.
    /// </summary>
    private float deltaTimeSum = 0.0f;
    private float averageDeltaTime = 0;
    private float frames = 0.0f;
    private bool isTimeTrial;

    private void Start()
    {
        // Reset here because the static flag can carry a value over from a previous scene.
        FreezeSpecials = true;
        inputField.ActivateInputField();
        gameOverPopup.OnNextLevelAction = () =>
        {
            Level nextLevel = GetNextLevelEventHandler();
            if (nextLevel != null)
            {
                ScenesController.Instance.SetCurrentLevel(nextLevel);
            }
        };
        // The interstitial is preloaded so it can be shown when leaving to the menu.
        if (!IsNoAdsEventHandler())
        {
            AdmobManager.Instance.RequestInterstitial();
        }
    }

    private void Update()
    {
        // During play, if the field has lost focus, one refocus is scheduled. canOpenKeyboard
        // blocks further schedules until the coroutine finishes one real second later.
        if (!inputField.isFocused && !gameOver && !confirmPopup.gameObject.activeInHierarchy)
        {
            if (!canOpenKeyboard)
            {
                return;
            }
            keyboardButton.Disable();
            canOpenKeyboard = false;
            keyboardCoroutine = ReopenKeyboardCoroutine();
            StartCoroutine(keyboardCoroutine);
        }
        // After game over, the back key closes whichever of the two popups is showing; leaving the
        // statistics popup brings back the game over popup.
        if (Input.GetKeyDown(KeyCode.Escape) && gameOver)
        {
            if (gameOverPopup.gameObject.activeInHierarchy && !statisticsPopup.gameObject.activeInHierarchy)
            {
                OnBackToMenu();
            }
            else if (statisticsPopup.gameObject.activeInHierarchy && !gameOverPopup.gameObject.activeInHierarchy)
            {
                statisticsPopup.Close();
                gameOverPopup.gameObject.SetActive(true);
            }
        }
    }

    private void LateUpdate()
    {
        // Frames at time scale 0 have zero delta, so they are excluded to keep them out of the
        // average.
        if (Time.timeScale > 0)
        {
            frames++;
            deltaTimeSum += Time.deltaTime;
            averageDeltaTime = deltaTimeSum / frames;
        }

        // The timer runs only during unpaused play, with neither the countdown nor the confirm
        // popup showing.
        if (!animatedCounter.gameObject.activeInHierarchy && !confirmPopup.gameObject.activeInHierarchy &&
            !gameOver && Time.timeScale > 0)
        {
            timer += Time.deltaTime;
            if (isTimeTrial)
            {
                statsPanel.SetTimer((int)timer);
            }
        }

        // During a life-lost pause the time scale is 0, so the timer is advanced here from counted
        // frames instead.
        if (isLifeLost && !animatedCounter.gameObject.activeInHierarchy && !confirmPopup.gameObject.activeInHierarchy)
        {
            if (pauseButton.gameObject.activeInHierarchy)
            {
                pauseButton.Hide(true);
            }

            wordOutOfAreaFramesCounter++;
            // Elapsed pause seconds equal the frame count times the average frame time; with an
            // average of 0.02 s, 50 frames give 1.0 s.
            float calculatedTime = wordOutOfAreaFramesCounter / (1 / averageDeltaTime);

            // The first frame at a new whole second only records the elapsed pause; later frames
            // add the growth since the recorded value. Example: recorded 0.20, now 0.22, so the
            // timer gains 0.02, and the entry for the timer's whole second after that gain becomes
            // 0.22.
            if (!pausesDictionary.ContainsKey((int)timer))
            {
                pausesDictionary.Add((int)timer, calculatedTime);
            }
            else
            {
                var oldPause = pausesDictionary[(int)timer];
                var pauseGap = calculatedTime - oldPause;
                timer += pauseGap;
                if (isTimeTrial)
                {
                    statsPanel.SetTimer((int)timer);
                }
                pausesDictionary[(int)timer] = calculatedTime;
            }

            // The pause ends once the frame count covers lifeLostPauseDuration seconds (5 s at 50
            // fps is 250 frames), or at once on game over. StopGameplay(false) restores time scale
            // 1.
            if (wordOutOfAreaFramesCounter >= (1 / averageDeltaTime) * lifeLostPauseDuration || gameOver)
            {
                if (pausedWord != null)
                {
                    pausedWord.ShowSizingAnimation(false);
                    pausedWord = null;
                }
                StopGameplay(false);
                pauseButton.Hide(false);
                wordOutOfAreaFramesCounter = 0;
                pausesDictionary.Clear();
            }
        }
    }

    /// <summary>
    /// Convert.ToInt32 turns the flag into a time scale of 0 while paused and 1 otherwise.
    /// </summary>
    public void StopGameplay(bool stop)
    {
        isLifeLost = stop;
        Time.timeScale = Convert.ToInt32(!isLifeLost);
        FreezeSpecials = !stop;
    }

    public void InputFieldValueChanged()
    {
        // Typing is ignored while the confirm popup or the countdown is on screen.
        if (confirmPopup.gameObject.activeInHierarchy || animatedCounter.transform.parent.gameObject.activeInHierarchy)
        {
            return;
        }

        // The text is lowercased and stripped of diacritics before the game logic matches it.
        LetterTypedEventHandler(inputField.text.ToLower().RemoveDiacritics());
    }

    public void ClearInputField()
    {
        inputField.text = StringResources.WhiteSpaceString; // needs to add a space to input field
    }

    /// <summary>
    /// Starts the chained spawn loop from wordsGenerationIndex; a new wordViews list replaces any
    /// earlier one.
    /// </summary>
    public void DisplayWords(List<Word> words, float fallSpeed, float intervalSeconds, bool isTimeTrial)
    {
        this.isTimeTrial = isTimeTrial;
        if (this.isTimeTrial)
        {
            statsPanel.SetTimeTrialLevel();
        }
        wordViews = new List<WordView>();
        this.fallSpeed = fallSpeed;
        this.intervalSeconds = intervalSeconds;

        lastWordViewGenerationCoroutine = WordViewsGenerationCoroutine(words);
        StartCoroutine(lastWordViewGenerationCoroutine);
    }

    public void StartIncreasingDifficulty(float difficultyChangeInterval)
    {
        StartCoroutine(TimeTrialDifficultyCoroutine(difficultyChangeInterval));
    }

    public void HighlightRightLetter(int index, Word word)
    {
        // Words are matched by Id. Inactive words, such as after StopWords at game over, are not
        // highlighted.
        var wordView = wordViews.FirstOrDefault(w => w.Word.Id == word.Id);
        if (wordView != null && wordView.Active)
        {
            wordView.Letters[index].HighlightRight();
        }
    }

    public void SetStats(int score, int lifes)
    {
        statsPanel.SetScore(score);
        statsPanel.SetLifes(lifes);
    }

    public void HighlightCurrentWord(Word word)
    {
        var wordView = wordViews.FirstOrDefault(w => w.Word.Id == word.Id);
        // During a life-lost pause, the newly current word also plays the sizing animation. It is
        // remembered so that the end of the pause or game over can stop that animation.
        if (wordView != null && wordView.Active && !wordView.Popped)
        {
            if (isLifeLost)
            {
                pausedWord = wordView;
                pausedWord.ShowSizingAnimation(true);
            }
            wordView.HighlightCurrent();
        }
    }

    public bool PopLetter(int index, Word word, Action<Word> onComplete = null, bool ignoreSpecial = false, bool ignoreSound = false)
    {
        // Only words not yet popped are searched, so calls made after the word has been marked
        // popped do nothing.
        var wordView = wordViews.FirstOrDefault(w => w.Word.Id == word.Id && !w.Popped);
        if (wordView != null && wordView.Active)
        {
            // Hitting the pop-all letter clears the whole screen instead of popping one letter,
            // and returns true. The count reported to the handler is taken before popping.
            if (wordView.GetComponent<PopAllWordView>() && (wordView as PopAllWordView).PopAllLetterIndex == index
                && !ignoreSpecial)
            {
                if (AllwordsClearEventHandler != null)
                {
                    AllwordsClearEventHandler(GetWordsOnScreenCount());
                }
                PopAllWordsOnScreen();
                return true;
            }
            else if (wordView.GetComponent<MaliciousWordView>() && (wordView as MaliciousWordView).MaliciousLetterIndex == index
                && !ignoreSpecial && !maliciousSpecialActivated)
            {
                // The malicious letter makes all unpopped words shake and starts a timer to end
                // it. While the special is active, further malicious letters pop like normal
                // letters.
                maliciousSpecialActivated = true;
                AudioManager.Instance.PlayEffect(SoundEffect.MaliciousSpecial, 1f);
                wordView.ActivateMaliciousSpecial(true);
                ActivateMaliciousSpecial(maliciousSpecialActivated);
                StartCoroutine(MaliciousTimerCoroutine());
            }
            // A completion callback marks the whole word popped at once, so callers pass one only
            // with the word's last letter.
            if (onComplete != null)
            {
                wordView.Popped = true;
            }
            if (!wordView.Letters[index].Popped)
            {
                wordView.Letters[index].Pop(onComplete, ignoreSound);
            }
        }
        return false;
    }

    public void ShowGameOverPopup(bool isNextLevel, Level currentLevel, bool isTimeTrialLevel, Level oldLevelStats = null)
    {
        // Setting gameOver ends the spawn, specials and difficulty loops at their next check, and
        // stops Update from refocusing input.
        gameOver = true;
        inputField.DeactivateInputField();
        // A running life-lost pause is ended here so the time scale returns to 1.
        if (pausedWord != null)
        {
            pausedWord.ShowSizingAnimation(false);
            pausedWord = null;
            StopGameplay(false);
        }
        pauseButton.Hide(false);
        statisticsPopup.SetupPopup(currentLevel, isTimeTrialLevel, oldLevelStats);
        // The popup appears after gameOverDelay real seconds, and StopWords runs at that point.
        StartCoroutine(GameOverCoroutine(currentLevel.WordsPerMin, currentLevel.UnlockState, gameOverDelay, currentLevel.GameplayTime, isNextLevel, currentLevel.Id, isTimeTrialLevel));
    }

    public void DestroyWord(Word word)
    {
        WordView wordView = wordViews.FirstOrDefault(w => w.Word.Id == word.Id);
        if (wordView != null)
        {
            wordViews.Remove(wordView);
            Destroy(wordView.gameObject);
        }
    }

    public void TryGenerateWordViewImmediately(List<Word> words)
    {
        // Runs only when no unpopped word remains: it stops the pending interval wait and spawns
        // the next word right away. The index is advanced here because the stopped coroutine would
        // only have advanced it after its wait.
        if (wordViews.Where(w => !w.Popped).ToList().Count == 0)
        {
            StopCoroutine(lastWordViewGenerationCoroutine);
            wordsGenerationIndex++;
            lastWordViewGenerationCoroutine = WordViewsGenerationCoroutine(words);
            StartCoroutine(lastWordViewGenerationCoroutine);
        }
    }

    public int GetWordsOnScreenCount()
    {
        return wordViews.Where(w => !w.Popped).ToList().Count;
    }

    public void DisplayFallingSpecials(Dictionary<SpecialType, SpecialParameters> parameters, float interval)
    {
        extrasInterval = interval;
        numberSpecials = new List<NumberSpecialBubble>();
        lifeSpecials = new List<LifeSpecialBubble>();
        StartCoroutine(SpecialsGenerationCoroutine(parameters));
    }

    public int GetNumberSpecial()
    {
        // Power of the oldest number bubble, or 0 when there is none.
        return numberSpecials.Count > 0 ? numberSpecials[0].Power : numberSpecials.Count;
    }

    public string GetLifeSpecial()
    {
        return lifeSpecials.Count > 0 ? lifeSpecials[0].Letter : string.Empty;
    }

    public int PopNumberSpecial(int bubblesToPop)
    {
        // The returned count is taken before popping, so it reports the words on screen when the
        // special was used.
        int count = GetWordsOnScreenCount();
        if (numberSpecials.Count > 0)
        {
            AudioManager.Instance.PlayEffect(SoundEffect.NumberSpecial, 0.7f);
            numberSpecials[0].Pop(null, true);
            numberSpecials.Remove(numberSpecials[0]);
            PopWords(bubblesToPop);
        }
        return count;
    }

    public void PopLifeSpecial()
    {
        if (lifeSpecials.Count > 0)
        {
            AudioManager.Instance.PlayEffect(SoundEffect.ExtraLifeSpecial, 0.7f);
            lifeSpecials[0].Pop(null, true);
            lifeSpecials.Remove(lifeSpecials[0]);
        }
    }

    public void OnBackToMenu()
    {
        AudioManager.Instance.PlayRestartButtonEffect(0.5f);
        gameOverPopup.gameObject.SetActive(false);
        canOpenKeyboard = false;
        // Stops a pending refocus so the keyboard does not reopen over the popup.
        StopCoroutine(keyboardCoroutine);

        // Confirming shows an interstitial unless ads are disabled, loads the menu and restores
        // the time scale, which may be 0 at that point.
        confirmPopup.YesAction = () => {
            if (!IsNoAdsEventHandler())
            {
                AdmobManager.Instance.ShowInterstitial(null);
            }
            SceneManager.LoadScene("MenuScene");
            Time.timeScale = 1;
        };
        // After game over, declining brings back the game over popup. Mid-game, time is paused and
        // declining runs the countdown, which resumes time only if no life-lost pause is running.
        if (gameOver)
        {
            confirmPopup.SetupPopup(false);
            confirmPopup.NoAction = () => {
                gameOverPopup.gameObject.SetActive(true);
            };
        }
        else
        {
            confirmPopup.SetupPopup(true);
            Time.timeScale = 0;
            confirmPopup.NoAction = () => {
                canOpenKeyboard = true;
                StartCounter(() => {
                    if (!isLifeLost)
                    {
                        Time.timeScale = 1f;
                    }
                });
            };
        }
        confirmPopup.gameObject.SetActive(true);

    }

    public void StartCounter(Action onComplete)
    {
        // The callback is set before the counter is shown, so it is already in place when the
        // counter finishes.
        animatedCounter.DoAfter = onComplete;
        animatedCounter.transform.parent.gameObject.SetActive(true);
    }

    private void ActivateMaliciousSpecial(bool activate)
    {
        foreach (var wordView in wordViews)
        {
            if (!wordView.Popped)
            {
                wordView.ActivateMaliciousSpecial(activate);
            }
        }
    }

    public void ShowTrophy(bool show, bool isTimeTrial)
    {
        gameOverPopup.ShowTrophyIcon(show, isTimeTrial);
    }

    public float GetGameplayTime()
    {
        // Rounded to one decimal, e.g. 12.34 becomes 12.3.
        return (float)Math.Round(timer, 1, MidpointRounding.AwayFromZero);
    }

    private void PopAllWordsOnScreen()
    {
        AudioManager.Instance.PlayEffect(SoundEffect.PopAllSpecial, 1f);
        PopWords();
    }

    private void PopWords(int count = -1)
    {
        var activeWords = wordViews.Where(w => !w.Popped).ToList();
        // A negative or too large count means all unpopped words; asking for 5 with 3 on screen
        // pops 3.
        if (count > activeWords.Count || count < 0)
        {
            count = activeWords.Count;
        }
        for (int i = 0; i < count; i++)
        {
            // Earlier letters are popped while the word is still unpopped. The last letter carries
            // DestroyWord, whose callback marks the word popped, so later lookups skip it.
            // Specials and sound are ignored, so a pop-all or malicious letter inside does not
            // trigger again.
            for (int n = 0; n < activeWords[i].Letters.Count; n++)
            {
                if (n == activeWords[i].Letters.Count - 1)
                {
                    PopLetter(n, activeWords[i].Word, DestroyWord, true, true);
                }
                else
                {
                    PopLetter(n, activeWords[i].Word, null, true, true);
                }
            }
        }
        // Asks the game logic to spawn a replacement word right away.
        if (GenerateWordImmediatelyEventHandler != null)
        {
            GenerateWordImmediatelyEventHandler();
        }
    }

    private IEnumerator SpecialsGenerationCoroutine(Dictionary<SpecialType, SpecialParameters> parameters)
    {
        while (!gameOver)
        {
            // extrasInterval is read again on every loop, so difficulty changes apply to the next
            // wait. gameOver is checked again after the wait.
            yield return new WaitForSeconds(extrasInterval);
            if (GenerateFallingSpecialEventHandler != null && !gameOver)
            {
                bool genResult = false;
                var specialType = GenerateFallingSpecialEventHandler(out genResult);
                if (genResult)
                {
                    // Special types other than Number and Life are ignored here.
                    switch (specialType)
                    {
                        case SpecialType.Number:
                            CreateNumberSpecial(parameters[specialType]);
                            break;
                        case SpecialType.Life:
                            CreateLifeSpecial(parameters[specialType]);
                            break;
                    }
                }
            }
        }
    }

    private void CreateNumberSpecial(SpecialParameters parameters)
    {
        NumberSpecialBubble numberSpecial = Instantiate(numberSpecialPrefab);
        numberSpecial.transform.SetParent(numberSpecialsContainer);
        // The number shown is the count of unpopped words when the bubble spawns.
        numberSpecial.SetLetter(GetWordsOnScreenCount(), parameters.FallSpeed);
        numberSpecial.transform.position = wordsSpawnPoint.position;
        var numberSpecialRectTransform = numberSpecial.GetComponent<RectTransform>();
        var numberSpecialWidth = numberSpecialRectTransform.sizeDelta.x;
        var maxWidth = wordsContainer.GetComponent<RectTransform>().rect.width;
        var offsetX = RandomOffset(maxWidth, numberSpecialWidth);
        numberSpecialRectTransform.anchoredPosition = new Vector2(offsetX, numberSpecialRectTransform.anchoredPosition.y);
        // When the bubble calls this, it removes itself from the list and is destroyed at once, so
        // GetNumberSpecial never sees it again.
        numberSpecial.RemoveSpecial = () => {
            numberSpecials.Remove(numberSpecial);
            DestroyImmediate(numberSpecial.gameObject);
        };
        numberSpecials.Add(numberSpecial);
    }

    private void CreateLifeSpecial(SpecialParameters parameters)
    {
        LifeSpecialBubble lifeSpecial = Instantiate(lifeSpecialPrefab);
        lifeSpecial.transform.SetParent(numberSpecialsContainer);
        // The letter is a random character from the current language's alphabet.
        lifeSpecial.SetLetter(StringResources.Alphabet[Localization.Instance.CurrentLanguage].GetRandomCharacter().ToString(), parameters.FallSpeed);
        lifeSpecial.transform.position = wordsSpawnPoint.position;
        var lifeSpecialRectTransform = lifeSpecial.GetComponent<RectTransform>();
        var lifeSpecialWidth = lifeSpecialRectTransform.sizeDelta.x;
        var maxWidth = wordsContainer.GetComponent<RectTransform>().rect.width;
        var offsetX = RandomOffset(maxWidth, lifeSpecialWidth);
        lifeSpecialRectTransform.anchoredPosition = new Vector2(offsetX, lifeSpecialRectTransform.anchoredPosition.y);
        lifeSpecial.RemoveSpecial = () => {
            lifeSpecials.Remove(lifeSpecial);
            DestroyImmediate(lifeSpecial.gameObject);
        };
        lifeSpecials.Add(lifeSpecial);
    }

    private IEnumerator WordViewsGenerationCoroutine(List<Word> words)
    {
        // Each run spawns one word, waits intervalSeconds of scaled time, then starts a new run
        // for the next index. The chain ends when the list is used up or the game is over.
        if (wordsGenerationIndex < words.Count && !gameOver)
        {
            var wordView = GenerateWordView(fallSpeed, words[wordsGenerationIndex]);
            wordViews.Add(wordView);

            // The word is highlighted as the current one when it is the only unpopped word on
            // screen.
            if (wordViews.Where(w => !w.Popped).ToList().Count == 1)
            {
                wordView.HighlightCurrent();
            }

            yield return new WaitForSeconds(intervalSeconds);

            wordsGenerationIndex++;
            lastWordViewGenerationCoroutine = WordViewsGenerationCoroutine(words);
            StartCoroutine(lastWordViewGenerationCoroutine);
        }
        yield return null;
    }

    private WordView GenerateWordView(float fallSpeed, Word word)
    {
        var wordObject = Instantiate(wordViewPrefab).gameObject;

        // Specials generation
        bool isPopAllWord = false;
        bool isMaliciousWord = false;
        // Pop-all and malicious words are exclusive, and pop-all is asked first. The base
        // component is destroyed immediately so that the added subclass is the only WordView that
        // GetComponent returns below.
        if (GeneratePopAllSpecialEventHandler != null)
        {
            isPopAllWord = GeneratePopAllSpecialEventHandler();
            if (isPopAllWord)
            {
                DestroyImmediate(wordObject.GetComponent<WordView>());
                wordObject.AddComponent<PopAllWordView>();
            }
        }
        if (!isPopAllWord && GenerateMaliciousSpecialEventHandler != null)
        {
            isMaliciousWord = GenerateMaliciousSpecialEventHandler();
            if (isMaliciousWord)
            {
                DestroyImmediate(wordObject.GetComponent<WordView>());
                wordObject.AddComponent<MaliciousWordView>();
            }
        }

        var wordView = wordObject.GetComponent<WordView>();
        wordView.transform.SetParent(wordsContainer);
        wordView.transform.localScale = Vector3.one;
        wordView.InitWordView(word, fallSpeed, letterBubblePrefab);
        if (isPopAllWord)
        {
            var popAllLetterIndex = UnityEngine.Random.Range(0, wordView.Letters.Count);
            (wordView as PopAllWordView).SetPopAllBubble(popAllLetterIndex, popAllLetterSprite);
        }
        // While the malicious special is active, a new word just shakes and gets no malicious
        // letter of its own.
        if (maliciousSpecialActivated)
        {
            wordView.ActivateMaliciousSpecial(true);
        }
        else if (isMaliciousWord)
        {
            var maliciousLetterIndex = UnityEngine.Random.Range(0, wordView.Letters.Count);
            (wordView as MaliciousWordView).SetMaliciousBubble(maliciousLetterIndex, maliciousLetterSprite);
        }
        // Fires when the word falls out. An unpopped word starts the life-lost pause before the
        // event tells the game logic whether it was popped.
        wordView.RemoveWord += () => {
            wordViews.Remove(wordView);
            Destroy(wordView.gameObject);
            if (WordOutOfAreaEventHandler != null)
            {
                if (!wordView.Popped)
                {
                    StopGameplay(true);
                }
                WordOutOfAreaEventHandler(wordView.Popped);

            }
        };
        word.CanType = true;

        float letterSize = wordView.GetLetterSize();
        var lettersHorizontalGroup = wordView.transform.GetChild(0).GetComponent<HorizontalLayoutGroup>();
        // Width is the letters plus the gaps: 5 letters of 100 with spacing 10 give 540. In a
        // 500-wide container the scale is 500 / (540 × 1.05) ≈ 0.88, applied to both spacing and
        // letter sizes.
        float wordWidth = (letterSize * wordView.Letters.Count) + (lettersHorizontalGroup.spacing * (wordView.Letters.Count - 1));
        var maxWidth = wordsContainer.GetComponent<RectTransform>().rect.width;
        if (wordWidth > maxWidth)
        {
            var resizeScale = maxWidth / (wordWidth * 1.05f);
            lettersHorizontalGroup.spacing *= resizeScale;
            wordView.ResizeLetters(resizeScale);
            wordWidth = maxWidth;
        }
        
        var offsetX = RandomOffset(maxWidth, wordWidth);

        wordView.transform.position = wordsSpawnPoint.position;
        RectTransform wordRectTransform = wordView.GetComponent<RectTransform>();
        wordRectTransform.anchoredPosition = new Vector2(offsetX, wordRectTransform.anchoredPosition.y);
        return wordView;
    }

    /// <summary>
    /// The range keeps the element's centre far enough from each edge for it to fit: width 1000 and
    /// size 200 give -400 to 400.
    /// </summary>
    private static float RandomOffset(float screenWidth, float size)
    {
        var offsetBounds = (screenWidth - size) / 2;
        return UnityEngine.Random.Range(-offsetBounds, offsetBounds);
    }

    private void StopWords()
    {
        // Ending the malicious special this way stops every coroutine on this controller,
        // including the spawn and specials loops.
        if (maliciousSpecialActivated)
        {
            StopAllCoroutines();
            maliciousSpecialActivated = false;
        }
        foreach (var wordView in wordViews)
        {
            // Inactive words stop falling and are skipped by highlighting and popping.
            wordView.Active = false;
            wordView.ActivateMaliciousSpecial(false);
        }
    }

    #region COROUTINES
    private IEnumerator ReopenKeyboardCoroutine()
    {
        // Uses a real-time wait, so it also runs out while the time scale is 0.
        yield return new WaitForSecondsRealtime(1);
        inputField.ActivateInputField();
        canOpenKeyboard = true;
        keyboardButton.Enable();
    }

    private IEnumerator GameOverCoroutine(float wordsPerMin, int stars, float seconds, float gameplayTime, bool isNextLevel, int currentLevelId, bool isTimeTrial)
    {
        yield return new WaitForSecondsRealtime(seconds);
        gameOverPopup.SetupPopup(wordsPerMin, stars, isNextLevel, currentLevelId, gameplayTime, isTimeTrial);
        StopWords();
    }

    private IEnumerator MaliciousTimerCoroutine()
    {
        // The duration comes from the game logic; when it ends, all unpopped words stop shaking.
        yield return new WaitForSeconds(GetMaliciousDurationEventHandler());
        maliciousSpecialActivated = false;
        ActivateMaliciousSpecial(maliciousSpecialActivated);
    }

    private IEnumerator TimeTrialDifficultyCoroutine(float difficultyChangeInterval)
    {
        while (!gameOver)
        {
            yield return new WaitForSeconds(difficultyChangeInterval);
            if (IncreaseDifficultyEventHandler != null)
            {
                // The handler gets the current values and returns new ones. Words already on
                // screen keep the fall speed they were created with.
                IncreaseDifficultyEventHandler(fallSpeed, intervalSeconds, extrasInterval, out fallSpeed, out intervalSeconds, out extrasInterval);
            }
        }
    }
    #endregion
}
