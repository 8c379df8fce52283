/*
 * StatisticsPanel writes one set of level results into stars and text fields, and rearranges its
 * layout for time trials. StatisticsPopup fills a current panel and an optional best panel, and
 * shows the navigation buttons only when both are available. It slides between the two panels with
 * a realtime coroutine, and its Play button forwards to PlayAction.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class StatisticsPanel : MonoBehaviour
{
    [SerializeField] Image[] stars = null;
    [SerializeField] Sprite activeStar = null;
    [SerializeField] Text wordsPerMin = null;
    [SerializeField] Text timeElapsed = null;
    [SerializeField] Text wordsPopped = null;
    [SerializeField] Text wordsMissed = null;
    [SerializeField] Text lettersPopped = null;
    [SerializeField] Text lettersMissed = null;
    [SerializeField] RectTransform timeContainer = null;
    [SerializeField] RectTransform starsContainer = null;
    [SerializeField] RectTransform otherStatsContainer = null;

    /// <summary>
    /// Zero means not yet captured; the first SetupPopup records the original layout positions
    /// here.
    /// </summary>
    Vector2 timeStartPos = Vector2.zero;
    Vector2 otherStatsStartPos = Vector2.zero;

    /// <summary>
    /// stars must not exceed the stars array length.
    /// </summary>
    public void SetupPopup(int stars, float wordsPerMin, float gameplayTime, int wordsPopped, int wordsMissed, 
                           int lettersPopped, int lettersMissed, bool isTimeTrial)
    {
        // Captured only on the first call, so time-trial offsets are computed from the original
        // layout rather than from an already moved one.
        if (timeStartPos == Vector2.zero && otherStatsStartPos == Vector2.zero)
        {
            timeStartPos = timeContainer.anchoredPosition;
            otherStatsStartPos = otherStatsContainer.anchoredPosition;
        }

        for (int i = 0; i < this.stars.Length; i++)
        {
            // The first stars images show activeStar and the rest fall back to their base sprite;
            // for example, 2 with three images lights the first two.
            this.stars[i].overrideSprite = i < stars ? activeStar : null;
        }
        this.wordsPerMin.text = wordsPerMin.ToString("N1");
        this.timeElapsed.text = gameplayTime.ToString("N1");
        this.wordsPopped.text = wordsPopped.ToString();
        this.wordsMissed.text = wordsMissed.ToString();
        this.lettersPopped.text = lettersPopped.ToString();
        this.lettersMissed.text = lettersMissed.ToString();

        if (isTimeTrial)
        {
            // In a time trial the time row moves to the stars row's y, the stars are hidden, and
            // the other stats sit 60 units above their start.
            Vector2 statsPos = timeStartPos;
            statsPos.y = starsContainer.anchoredPosition.y;
            timeContainer.anchoredPosition = statsPos; 

            starsContainer.gameObject.SetActive(false);
            otherStatsContainer.anchoredPosition = new Vector2(otherStatsStartPos.x, otherStatsStartPos.y + 60);
        }
    }
    
}

public class StatisticsPopup : MonoBehaviour
{
    public System.Action PlayAction { get; set; }

    [SerializeField] StatisticsPanel currentStatsPanel = null;
    [SerializeField] StatisticsPanel bestStatsPanel = null;
    [SerializeField] GameObject buttonsContainer = null;
    [SerializeField] Button leftButton = null;
    [SerializeField] Button rightButton = null;
    [SerializeField] ScrollRect scrollRect = null;

    bool scrolling = false;

    public void SetupPopup(Level currentLevelStats, bool isTimeTrial, Level bestLevelStats = null)
    {
        // UnlockState doubles as the star count for the panel.
        currentStatsPanel.SetupPopup(currentLevelStats.UnlockState, currentLevelStats.WordsPerMin, currentLevelStats.GameplayTime, currentLevelStats.WordsPopped, 
                                     currentLevelStats.WordsMissed, currentLevelStats.LettersPopped, currentLevelStats.LettersMissed, isTimeTrial);

        // if one of the stats panel is null, it means that we disable the scrolling
        if (bestStatsPanel != null && bestLevelStats != null)
        {
            bestStatsPanel.SetupPopup(bestLevelStats.UnlockState, bestLevelStats.WordsPerMin, bestLevelStats.GameplayTime, bestLevelStats.WordsPopped,
                                         bestLevelStats.WordsMissed, bestLevelStats.LettersPopped, bestLevelStats.LettersMissed, isTimeTrial);
        }

        if (buttonsContainer != null)
        {
            // The buttons appear only when both a best panel and best stats exist.
            buttonsContainer.SetActive(bestStatsPanel != null && bestLevelStats != null);
        }

        if (bestLevelStats == null && scrollRect != null)
        {
            // Without best stats, horizontal dragging is turned off; nothing here turns it back
            // on.
            scrollRect.horizontal = false;
        }
    }

    public void Close()
    {
        AudioManager.Instance.PlayEffect(SoundEffect.ButtonSound);
        gameObject.SetActive(false);
    }

    public void Play()
    {
        if (PlayAction != null)
        {
            PlayAction();
        }
    }

    public void ScrollRight()
    {
        // The scrolling flag makes presses do nothing while a slide is running.
        if (!scrolling)
        {
            StartCoroutine(ScrollCoroutine(1.0f));
        }
    }

    public void ScrollLeft()
    {
        if (!scrolling)
        {
            StartCoroutine(ScrollCoroutine(0));
        }
    }

    IEnumerator ScrollCoroutine(float position)
    {
        scrolling = true;
        // Moves 0.05 per step with a 0.01 s realtime wait, so going from 0 to 1 takes 20 steps and
        // is unaffected by Time.timeScale.
        while (System.Math.Abs(scrollRect.horizontalNormalizedPosition - position) > 0.001f)
        {
            if (position > 0)
            {
                scrollRect.horizontalNormalizedPosition += 0.05f;
            }
            else
            {
                scrollRect.horizontalNormalizedPosition -= 0.05f;
            }
            yield return new WaitForSecondsRealtime(0.01f);
        }
        scrolling = false;
    }
}
