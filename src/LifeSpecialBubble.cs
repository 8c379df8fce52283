/*
 * A special bubble that falls while Active and calls RemoveSpecial once it is below the parent's
 * bottom edge; the two-argument SetLetter must run first to set speed and sizes.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class LifeSpecialBubble : LetterBubble 
{
	float fallSpeed;
	RectTransform rectTransform;
	float parentHeight;

	public bool Active { get; set; }
	public Action RemoveSpecial { get; set; }

	public string Letter
	{
		get { return letterText.text; }
	}

	public void SetLetter(string symbol, float fallSpeed)
	{
		SetLetter(symbol);
		this.fallSpeed = fallSpeed;
		Active = true;
		parentHeight = transform.parent.GetComponent<RectTransform>().rect.height;

		rectTransform = GetComponent<RectTransform>();
	}

	public void Update()
	{
		if (Active)
		{
			// With FreezeSpecials set it follows scaled time, so a zero timeScale stops it;
			// otherwise it falls regardless of timeScale.
			float delta = WordsUiController.FreezeSpecials ? Time.deltaTime : Time.unscaledDeltaTime;
			transform.Translate(0, -fallSpeed * delta, 0);
		}

		if (rectTransform.anchoredPosition.y < -(parentHeight + rectTransform.rect.height) / 2)
		{
			RemoveSpecial();
		}
	}
}
