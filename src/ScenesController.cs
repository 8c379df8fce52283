using GameToolkit.Localization;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Kept across scene loads. Opens the one DataContext and, when a scene has loaded and before its
/// scripts' Start, creates the logic of that scene.
/// </summary>
public class ScenesController : MonoBehaviour
{
    public static ScenesController Instance { get; private set; }

    private DataContext dataContext;
    private Level currentLevel;
    private Paragraph previousParagraph;
    private bool isTrialLevel;

    private void Awake()
    {
        // A scene loaded again brings its own copy, which gives way to the one kept.
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);
        dataContext = new DataContext();
        Localization.Instance.CurrentLanguage = dataContext.Preferences.CurrentLanguage;
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (scene.name == "MenuScene")
        {
            new MenuLogicController(FindObjectOfType<MenuUiController>(), dataContext);
        }
        else if (scene.name == "GameScene")
        {
            new WordsLogicController(FindObjectOfType<WordsUiController>(), dataContext, currentLevel, previousParagraph, isTrialLevel);
            // The trial flag holds for one game scene only.
            isTrialLevel = false;
        }
    }

    public void SetCurrentLevel(Level level)
    {
        currentLevel = level;
    }

    public void SetTrialLevel()
    {
        isTrialLevel = true;
    }

    public void RememberParagraph(Paragraph paragraph)
    {
        previousParagraph = paragraph;
    }
}
