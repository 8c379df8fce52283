/*
 * Drives the main menu. On Start it pulls saved preferences through the handler events, applies
 * the audio settings, wires the settings popup, initializes the Facebook SDK, shows the best
 * speed, and starts a coroutine that waits for the purchaser before settling the no-ads state and
 * the banner. DisplayLevels builds the level map inside a scroll container: it places each
 * LevelView on a preset or cloned slot, wires its start and stats actions to the info and
 * statistics popups, then scrolls to the first level with UnlockState 0. Update routes the Escape
 * key to the topmost open layer. The store and restore paths hide the store button and the banner
 * once the no-ads product is owned. The events must be subscribed before Start runs, since Start
 * reads preferences and best speed only once.
 */
using System.Collections;
using System.Collections.Generic;
using CompleteProject;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MenuUiController : MonoBehaviour, IMenuUiHandler
{
    /// <summary>
    /// Preset slots for the level views, indexed by level order; levels beyond its length get
    /// clones of these slots shifted up by whole container heights.
    /// </summary>
    [SerializeField] GameObject[] levelsPositions = null;
    [SerializeField] GameObject mainScreen;
    [SerializeField] GameObject levelsScreen;
    [SerializeField] LevelView levelPrefab;
    [SerializeField] Transform levelsContainer;
    [SerializeField] Transform iphoneXLevelsContainer;
    [SerializeField] StatisticsPopup statisticsPopup;
    [SerializeField] StatisticsPopup trialStatisticsPopup;
    [SerializeField] SettingsPopup settingsPopup;
    [SerializeField] LevelInfoPopup levelInfoPopup;
    [SerializeField] LevelInfoPopup trialLevelInfoPopup;
    [SerializeField] Text bestSpeedText = null;
    [SerializeField] ConfirmPopup confirmPopup;
    [SerializeField] HelpPopup helpPopup;
    [SerializeField] GameObject infoPopup = null;
    [SerializeField] GameObject storeButton = null;
    [SerializeField] LevelView trialLevelView;
    [SerializeField] RectTransform bestSpeedPanel = null;

    /// <summary>
    /// Default height, replaced in Start by the height of the levels container's parent; used as
    /// the vertical step between cloned rows of level slots.
    /// </summary>
    float containerHeight = 1280f;
    /// <summary>
    /// Extra height added to the container beyond the span between its first and last slot.
    /// </summary>
    float levelsOffset = 250f;

    public event BestWordsPerMinuteEvent BestWordsPerMinuteEventHandler;
    public event GetPreferencesEvent GetPreferencesEventHandler;
    public event SavePreferencesEvent SavePreferencesEventHandler;
    public event NoAdsActivatedEvent NoAdsActivatedEventHandler;
    
    /// <summary>
    /// View of the first level whose UnlockState is 0, picked by DisplayLevels; OnPlayButton and
    /// the initial scroll target it.
    /// </summary>
    LevelView currentLevel;
    /// <summary>
    /// Cached in DisplayLevels and read by the scroll methods, so those need DisplayLevels to have
    /// run first.
    /// </summary>
    RectTransform containerRectTransform;

    void Start()
    {
        // With no subscriber here, the audio settings and the settings popup listener are left
        // untouched.
        if (GetPreferencesEventHandler != null)
        {
            var preferences = GetPreferencesEventHandler();

            AudioManager.Instance.Sound = preferences.Sound;
            AudioManager.Instance.Music = preferences.Music;
            AudioManager.Instance.Voice = preferences.Voice;

            // Setup settings popup listeners and values
            settingsPopup.SetupValues(preferences.CurrentLanguage, preferences.Music, preferences.Sound, preferences.Voice);
            // Every settings change plays the button sound and forwards all four current values to
            // the save handler.
            settingsPopup.OnSettingsChanged += (language, music, sound, voice) =>
                                                {
                                                    AudioManager.Instance.PlayEffect(SoundEffect.ButtonSound);
                                                    if (SavePreferencesEventHandler != null)
                                                    {
                                                        SavePreferencesEventHandler(language, music, sound, voice);
                                                    }
                                                };
        }

        // check fb init
        if (!FB.IsInitialized)
        {
            FB.Init(() =>
            {
                // ActivateApp is only sent after the SDK reports initialization; if it was already
                // initialized when Start ran, nothing is sent.
                if (FB.IsInitialized)
                    FB.ActivateApp();
            });
        }

        AudioManager.Instance.PlayMenuBackground();

        containerHeight = levelsContainer.parent.GetComponent<RectTransform>().sizeDelta.y;

        // Best speed
        if (BestWordsPerMinuteEventHandler != null)
        {
            // N1 gives one decimal, for example 42.37 becomes "42.4".
            bestSpeedText.text = BestWordsPerMinuteEventHandler().ToString("N1");
        }

        StartCoroutine(AdsAndPurchasesCoroutine());       
    }

    IEnumerator AdsAndPurchasesCoroutine()
    {
        // Check SKUs    
        while (!Purchaser.Instance.IsInitialized())
        {
            // Polls once per frame until the purchaser reports initialization, so the ownership
            // checks below see the store state.
            yield return null;
        }

        // An owned no-ads product that the preferences do not yet record raises NoAdsActivated.
        if (Purchaser.Instance.IsNoAdsBought() && !GetPreferencesEventHandler().NoAds)
        {
            NoAdsActivatedEventHandler();
        }

        // Preferences are read again after that event, so a handler that records the flag also
        // suppresses the banner request.
        if (!GetPreferencesEventHandler().NoAds)
        {
            AdmobManager.Instance.RequestBanner();
        }    
    }

    void Update()
    {
        // The checks run in priority order, and each one handles a single Escape press and
        // returns, so only the topmost layer reacts: settings, help, the bare levels screen, info
        // popups, statistics, the info popup, the confirm popup, and finally the exit prompt on
        // the main screen.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if (settingsPopup.gameObject.activeInHierarchy)
            {
                settingsPopup.Close();
                return;
            }
            else if (helpPopup.gameObject.activeInHierarchy)
            {
                helpPopup.Close();
                return;
            }
            else if (levelsScreen.activeInHierarchy && !levelInfoPopup.gameObject.activeInHierarchy
                      && !trialLevelInfoPopup.gameObject.activeInHierarchy && !statisticsPopup.gameObject.activeInHierarchy
                      && !trialStatisticsPopup.gameObject.activeInHierarchy)
            {
                CloseLevels();
                return;
            }
            else if (levelInfoPopup.gameObject.activeInHierarchy)
            {
                levelInfoPopup.Close();
                return;
            }
            else if (trialLevelInfoPopup.gameObject.activeInHierarchy)
            {
                trialLevelInfoPopup.Close();
                return;
            }
            else if (!levelInfoPopup.gameObject.activeInHierarchy && statisticsPopup.gameObject.activeInHierarchy)
            {
                // Closing statistics brings back the info popup that was hidden when stats were
                // opened from it.
                statisticsPopup.Close();
                levelInfoPopup.gameObject.SetActive(true);
                return;
            }
            else if (!trialLevelInfoPopup.gameObject.activeInHierarchy && trialStatisticsPopup.gameObject.activeInHierarchy)
            {
                trialStatisticsPopup.Close();
                trialLevelInfoPopup.gameObject.SetActive(true);
                return;
            }
            else if (infoPopup.activeInHierarchy)
            {
                infoPopup.GetComponent<ConfirmPopup>().OnNoButton();
                return;
            }
            else if (confirmPopup.gameObject.activeInHierarchy)
            {
                confirmPopup.OnNoButton();
                return;
            }
            else if (mainScreen.activeInHierarchy && !settingsPopup.gameObject.activeInHierarchy)
            {
                AudioManager.Instance.PlayEffect(SoundEffect.ButtonSound);
                confirmPopup.SetupPopup(false);

                confirmPopup.gameObject.SetActive(true);
                confirmPopup.YesAction = () =>
                {
                    confirmPopup.gameObject.SetActive(false);

                    // Confirming does not quit the app: it sends the Android activity to the
                    // background through moveTaskToBack.
                    AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                    AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
                    currentActivity.Call<bool>("moveTaskToBack", true);
                };
                return;
            }
        }

        // Runs every frame regardless of Escape, and hides the store button as soon as the
        // preferences report NoAds.
        if (storeButton.activeInHierarchy && GetPreferencesEventHandler().NoAds)
        {
            storeButton.SetActive(false);
        }
    }

    public void OpenGameplayScene(Level level)
    {
        // The level is stored on the scenes controller before the async load starts, so the game
        // scene can read which level to play.
        ScenesController.Instance.SetCurrentLevel(level);
        AudioManager.Instance.PlayEffect(SoundEffect.ButtonSound);
        SceneManager.LoadSceneAsync("GameScene");
    }

    public void SettingsPressed()
    {
        AudioManager.Instance.PlayEffect(SoundEffect.ButtonSound);
        settingsPopup.gameObject.SetActive(true);
    }

    public void HelpPressed()
    {
        AudioManager.Instance.PlayEffect(SoundEffect.ButtonSound);
        helpPopup.gameObject.SetActive(true);
    }

    public void OpenStoreDialog()
    {
        AudioManager.Instance.PlayEffect(SoundEffect.ButtonSound);
        confirmPopup.SetupPopup(true);
        confirmPopup.gameObject.SetActive(true);
        // Yes starts the non-consumable purchase; its callback closes the popup and starts polling
        // for ownership.
        confirmPopup.YesAction = () => {
            Purchaser.Instance.BuyNonConsumable(() =>
            {
                confirmPopup.gameObject.SetActive(false);
                StartCoroutine(WaitForPurchaserAnswer());
            });
        };
    }

    public void RestorePurchase()
    {
        Purchaser.Instance.RestorePurchases(() =>
            {
                // Only when the restore leaves the no-ads product owned does it close the popup,
                // hide the store button, remove the banner and raise NoAdsActivated.
                if (Purchaser.Instance.IsNoAdsBought())
                {
                    confirmPopup.gameObject.SetActive(false);
                    storeButton.SetActive(false);
                    AdmobManager.Instance.DestroyBanner();
                    NoAdsActivatedEventHandler();
                }
            });
    }

    IEnumerator WaitForPurchaserAnswer()
    {
        // Checks ownership once per frame with no time limit, and finishes only once the product
        // shows as bought.
        while (!Purchaser.Instance.IsNoAdsBought())
        {
            yield return null;
        }

        Debug.Log("No ads IAP was purchased!");

        storeButton.SetActive(false);
        AdmobManager.Instance.DestroyBanner();
        NoAdsActivatedEventHandler();
    }

    public void CloseLevels()
    {
        mainScreen.SetActive(true);
        levelsScreen.SetActive(false);

        AudioManager.Instance.PlayEffect(SoundEffect.ButtonSound);
    }

    public void ShowInfo()
    {
        AudioManager.Instance.PlayEffect(SoundEffect.ButtonSound);
        infoPopup.SetActive(true);
    }

    // present levels in the scroll view
    public void DisplayLevels(List<Level> levels, int lockedLevelsCount)
    {
        // The container transform is cached for the scroll methods, and currentLevel is reset so
        // the search below starts over.
        containerRectTransform = levelsContainer.GetComponent<RectTransform>();
        currentLevel = null;

        for (int i = 0; i < levels.Count; i++)
        {
            var level = levels[i];
            Level previousLevel = null;
            if (i > 0)
            {
                previousLevel = levels[i - 1];
            }

            var levelView = Instantiate(levelPrefab);
            // Views are labelled by their 1-based position in the list, not by level Id.
            levelView.SetLevel((i + 1).ToString(), level.UnlockState);
            Transform levelsPosition = null;
            if (i < levelsPositions.Length)
            {
                levelsPosition = levelsPositions[i].transform;
            levelsPositions[i].name = "Pos_" + i;

            }
            else
            {
                // Example with lockedLevelsCount 10: index 23 clones slot 3 and moves it up 2
                // container heights. lockedLevelsCount must be above zero and no larger than the
                // preset count, or the division or the slot index fails.
                var offsetRowsCount = i / lockedLevelsCount;
                levelsPosition = Instantiate(levelsPositions[i % lockedLevelsCount].transform, levelsContainer);
                levelsPosition.name = "Pos_" + i;
                // The clone copies whatever children its template has, such as a level view
                // parented to it earlier in this loop, so they are removed before the new view is
                // added.
                for (int j = 0; j < levelsPosition.transform.childCount; j++)
                {
                    DestroyImmediate(levelsPosition.GetChild(j).gameObject);
                }
                
                var rt = levelsPosition.GetComponent<RectTransform>();
                rt.anchoredPosition += new Vector2(0, containerHeight * offsetRowsCount);
            }

            // Parenting the view and then resetting its scale and position centers it in its slot
            // at unit size.
            levelView.transform.SetParent(levelsPosition);
            levelView.transform.localScale = Vector3.one;
            levelView.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

            // A level gets its actions and is unlocked if it has been passed (UnlockState above
            // 0), is the first level, or directly follows a passed level. For example, states
            // 3,1,0,0 unlock the first three levels and leave the fourth locked.
            if (level.UnlockState > 0 || previousLevel == null || (level.UnlockState == 0 && previousLevel.UnlockState > 0))
            {
                // handle start level button action
                levelView.StartLevelAction = () =>
                {
                    AudioManager.Instance.PlayEffect(SoundEffect.ButtonSound);

                    // The popup shows the level's interval, word count and Id; its Play action
                    // loads the gameplay scene for this level.
                    levelInfoPopup.SetupPopup(level.IntervalSeconds, level.WordsCount, level.Id);

                    // handle popup play action
                    levelInfoPopup.PlayAction = () =>
                        {
                            OpenGameplayScene(level);
                        };

                    // Stats are offered only for passed levels. The popup reuses the view's
                    // StatsAction, which is read when this lambda runs, after the assignment
                    // below.
                    levelInfoPopup.EnableStats(level.UnlockState > 0);
                    levelInfoPopup.gameObject.SetActive(true);
                    levelInfoPopup.StatsAction = levelView.StatsAction;
                };

                // handle level stats action
                if (level.UnlockState > 0)
                {
                    levelView.StatsAction = () =>
                    {
                        AudioManager.Instance.PlayEffect(SoundEffect.ButtonSound);
                        // Opening stats hides the info popup; Update's Escape handling reopens it
                        // when the stats popup is closed.
                        levelInfoPopup.gameObject.SetActive(false);
                        statisticsPopup.SetupPopup(level, false);

                        // handle popup play action
                        statisticsPopup.PlayAction = () =>
                            {
                                OpenGameplayScene(level);
                            };

                        statisticsPopup.gameObject.SetActive(true);
                    };
                }

                // unlock level
                levelView.UnlockLevel();
            }

            // set current level to be unlocked first
            if (level.UnlockState == 0 && currentLevel == null)
            {
                // The first level with UnlockState 0 is the next one to play and becomes the
                // scroll target.
                currentLevel = levelView;
            }
        }

        CalculateScrollViewSizeAndPosition(currentLevel);
    }

    public void SetupTrialLevel(Level trialLevel)
    {
        // Follows the same flow as the regular levels, but both play paths mark the trial on
        // ScenesController before loading, and stats depend on a positive GameplayTime instead of
        // UnlockState.
        trialLevelView.StartLevelAction = () =>
        {
            AudioManager.Instance.PlayEffect(SoundEffect.ButtonSound);
            // handle popup play action
            trialLevelInfoPopup.PlayAction = () =>
            {
                ScenesController.Instance.SetTrialLevel();
                OpenGameplayScene(trialLevel);
            };

            trialLevelInfoPopup.EnableStats(trialLevel.GameplayTime > 0);
            trialLevelInfoPopup.gameObject.SetActive(true);
            trialLevelInfoPopup.StatsAction = trialLevelView.StatsAction;
        };

        // handle level stats action
        if (trialLevel.GameplayTime > 0)
        {
            trialLevelView.StatsAction = () =>
            {
                AudioManager.Instance.PlayEffect(SoundEffect.ButtonSound);
                trialLevelInfoPopup.gameObject.SetActive(false);
                trialStatisticsPopup.SetupPopup(trialLevel, true);

                // handle popup play action
                trialStatisticsPopup.PlayAction = () =>
                {
                    ScenesController.Instance.SetTrialLevel();
                    OpenGameplayScene(trialLevel);
                };

                trialStatisticsPopup.gameObject.SetActive(true);
            };
        }
    }

    public void OnPlayButton()
    {
        AudioManager.Instance.PlayEffect(SoundEffect.ButtonSound);

        // Scrolls only when DisplayLevels found a level with UnlockState 0.
        if (currentLevel != null)
        {
            SetScrollPosition(currentLevel);
        }
    }



    void CalculateScrollViewSizeAndPosition(LevelView level)
    {
        // The height spans the first and last children of the container: for example, y 0 and y
        // 3000 give 3250 with the 250 offset.
        var firstLevel = new Vector2(0, levelsContainer.transform.GetChild(0).GetComponent<RectTransform>().anchoredPosition.y);
        var lastLevel = new Vector2(0, levelsContainer.transform.GetChild(levelsContainer.transform.childCount - 1).GetComponent<RectTransform>().anchoredPosition.y);

        containerRectTransform.sizeDelta = new Vector2(containerRectTransform.sizeDelta.x, 
                                                       Vector2.Distance(firstLevel, lastLevel) + levelsOffset);

        SetScrollPosition(level);
    }

    void SetScrollPosition(LevelView level)
    {
        // Uses the y of the slot, which is the level view's parent, since the view itself sits at
        // zero inside it.
        float levelPositionY = level.transform.parent.GetComponent<RectTransform>().anchoredPosition.y;
        
        var halfCanvasHeight = FindObjectOfType<Canvas>().GetComponent<RectTransform>().sizeDelta.y / 2;
        // Example: slot y 1500 and canvas height 1280 give -1500+640-100 = -960, which is applied.
        // Slot y 300 gives 240, which is not applied, so the container stays where it is.
        float containerPos = -levelPositionY + halfCanvasHeight - 100;

        if (containerPos < 0)
        {
            containerRectTransform.anchoredPosition = new Vector2(0, containerPos);
        }
    }
}
