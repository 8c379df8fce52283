/*
 * One level tile in a list: shows its label, turns on a single star object when unlockState is
 * above 0, and fires StartLevelAction when pressed.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class LevelView : MonoBehaviour 
{
	public Action StartLevelAction;
	public Action StatsAction;

	[SerializeField] Text text;
	[SerializeField] Image image;

	[SerializeField] GameObject[] stars;

	public void SetLevel(string text, int unlockState)
	{
		this.text.text = text;
		
		if (unlockState > 0)
		{
			foreach (GameObject star in stars)
			{
				star.SetActive(false);
			}
			// unlockState 1 shows stars[0]; a value above stars.Length would throw.
			stars[unlockState-1].SetActive(true);
		}
	}

	public void StartLevel()
	{
		if (StartLevelAction != null)
		{
			StartLevelAction();
		}
	}

	public void UnlockLevel()
	{		
		var color = image.color;
		color.a = 255;
		image.color = color;

		var textColor = text.color;
		textColor.a = 255;
		text.color = textColor;
	}
}
