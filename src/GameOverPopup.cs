/*
 * End-of-level popup: SetupPopup fills either the normal panel (win or defeat text, words per
 * minute, stars, next-level button) or the time-trial panel (elapsed time), then shows it. Restart
 * and Next Level reload GameScene, first going through an interstitial ad when the device is
 * online and no-ads was not bought. The isTimeTrial flag stored by SetupPopup decides whether a
 * restart re-arms the trial level.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using GameToolkit.Localization;
using System;

public class GameOverPopup : MonoBehaviour
{
	[SerializeField] Text scoreText;
	[SerializeField] Image[] stars;
	[SerializeField] Sprite activeStar;
	[SerializeField] Button nextLevelButton;
	public Action OnNextLevelAction;

	[SerializeField] GameObject defeatText, winText;
	[SerializeField] Text levelText;
	[SerializeField] LocalizedText levelLocalizedText;
	
	[SerializeField] GameObject trophyIcon, trialTrophyIcon;
	[SerializeField] GameObject defaultLevelPanel, trialLevelPanel;
	[SerializeField] Text trialTime;

	bool isTimeTrial = false;

	public void OnRestartButton()
	{
		AudioManager.Instance.PlayRestartButtonEffect(0.5f);

		if (isTimeTrial)
		{
			ScenesController.Instance.SetTrialLevel();
		}

		// The scene load is attached both as the ShowInterstitial callback and as
		// OnAdClosedAction, and the latter clears itself after firing.
		if ((Application.internetReachability != NetworkReachability.NotReachable) && !CompleteProject.Purchaser.Instance.IsNoAdsBought())
		{
			AdmobManager.Instance.ShowInterstitial(() =>
			{
				SceneManager.LoadScene("GameScene");
			});
			AdmobManager.Instance.OnAdClosedAction = () =>
			{
				SceneManager.LoadScene("GameScene");
				AdmobManager.Instance.OnAdClosedAction = null;
			};
		}
		else
		{
			SceneManager.LoadScene("GameScene");
		}
	}

	public void OnNextLevelButton()
	{
		// OnNextLevelAction runs first, then the restart path reloads the scene; with no action
		// set the button does nothing.
		if (OnNextLevelAction != null)
		{
			OnNextLevelAction();
			OnRestartButton();
		}
	}

	public void OnStatsButton()
	{
		AudioManager.Instance.PlayRestartButtonEffect(0.5f);
		gameObject.SetActive(false);
	}

	public void SetupPopup(float wordsPerMin, int stars, bool isNextLevel, int currentLevel, float gameplayTime, bool isTimeTrial)
	{
		this.isTimeTrial = isTimeTrial;

		trialLevelPanel.SetActive(isTimeTrial);
		defaultLevelPanel.SetActive(!isTimeTrial);

		if (!isTimeTrial)
		{
			winText.SetActive(stars > 0);
			defeatText.SetActive(stars <= 0);
			levelText.text = levelLocalizedText.Value + currentLevel;

			scoreText.text = wordsPerMin.ToString("N1");
			// Stars are only switched to the active sprite, never back; for example 2 fills
			// elements 0 and 1, and a count above the array length would throw.
			for (int i = 0; i < stars; i++)
			{
				this.stars[i].sprite = activeStar;
			}

			nextLevelButton.interactable = isNextLevel;
		}
		else
		{
			trialTime.text = gameplayTime.ToString("N1");
			nextLevelButton.interactable = false;
		}

		gameObject.SetActive(true);
	}

	public void ShowTrophyIcon(bool show, bool isTimeTrial)
	{
		if (!isTimeTrial)
		{
			trophyIcon.SetActive(show);
		}
		else
		{
			trialTrophyIcon.SetActive(show);
		}
	}

	#region Sharing
	public void ShareToFacebook()
	{
		string link = "http://games.example/wordpop/get/index.php?language=" + Localization.Instance.CurrentLanguage;
		Facebook.Unity.FB.ShareLink(new Uri(link), string.Empty, string.Empty, null);
	}
	#endregion
}
