/*
 * Pre-level info popup that shows speed, word count and level number, and forwards Play and Stats
 * presses to caller-set actions.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class LevelInfoPopup : MonoBehaviour 
{
	[SerializeField] Text fallingSpeed;
	[SerializeField] Text wordsCount;
	[SerializeField] GameObject statsButton;
	[SerializeField] Text levelNumber;

	public Action PlayAction { get; set; }
	public Action StatsAction { get; set; }

	public void SetupPopup(float wordsInterval, float wordsCount, int levelNumber)
	{
		// Converts the interval to a per-minute rate with one decimal: an interval of 2.5 gives
		// "24.0".
		fallingSpeed.text = (60f / wordsInterval).ToString("N1");
		this.wordsCount.text = wordsCount.ToString();
		this.levelNumber.text = levelNumber.ToString();
	}

	public void Play()
	{
		if (PlayAction != null)
		{
			PlayAction();
		}
	}

	public void Close()
	{
		AudioManager.Instance.PlayEffect(SoundEffect.ButtonSound, 0.5f);
		gameObject.SetActive(false);
	}

	public void ShowStats()
	{
		if (StatsAction != null)
		{
			StatsAction();
		}
	}

	public void EnableStats(bool enable)
	{
		statsButton.SetActive(enable);
	}
}
