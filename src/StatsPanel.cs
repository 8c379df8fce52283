using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game scene's score bar; the timer shows only in time trials.
/// </summary>
public class StatsPanel : MonoBehaviour
{
    [SerializeField] Text scoreText = null;
    [SerializeField] Text lifesText = null;
    [SerializeField] Text timerText = null;

    public void SetScore(int score)
    {
        scoreText.text = score.ToString();
    }

    public void SetLifes(int lifes)
    {
        lifesText.text = lifes.ToString();
    }

    public void SetTimer(int seconds)
    {
        timerText.text = seconds.ToString();
    }

    public void SetTimeTrialLevel()
    {
        timerText.gameObject.SetActive(true);
    }
}
