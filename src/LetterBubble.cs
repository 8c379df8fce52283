/*
 * A single letter bubble in a word: SetLetter fills the text and caches the Animator, so it must
 * run before HighlightRight or Pop. Pop removes the image, plays the pop animation and stores the
 * callback; PopEnd then hides the text and hands the parent WordView's Word to that callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using GameToolkit.Localization;

public class LetterBubble : MonoBehaviour
{
	[SerializeField] protected Text letterText;
	[SerializeField] Image image;

	Animator animator;

	Action<Word> onComplete;

	public bool Popped { get; private set; }
	public Image Image { get { return image; } set { image = value; } }

	public void SetLetter(string letter)
	{
		// Arabic text gets best-fit sizing, except on objects whose exact type is
		// NumberSpecialBubble.
		if (Localization.Instance.CurrentLanguage == SystemLanguage.Arabic && typeof(NumberSpecialBubble) != GetType())
		{
			letterText.resizeTextForBestFit = true;
		}

		this.animator = GetComponent<Animator>();
		letterText.text = letter;
	}

	public void HighlightRight()
	{
		AudioManager.Instance.PlayEffect(SoundEffect.WrongLetter, 0.2f);
		animator.SetTrigger("Size");
	}

	public void SetTextColor(Color color)
	{
		letterText.color = color;
	}

	public void Pop(Action<Word> onComplete, bool ignoreSound = false)
	{
		DestroyImmediate(image);
		if (!ignoreSound)
		{
			AudioManager.Instance.PlayEffect(SoundEffect.PopLetter, 0.65f);
		}
		this.onComplete = onComplete;
		animator.SetTrigger("Pop");
		Popped = true;
	}

	public void PopEnd()
	{
		letterText.enabled = false;
		if (onComplete != null)
		{
			onComplete(transform.GetComponentInParent<WordView>().Word);
		}
	}

	public void SetTextSize(float sizeMultiplier)
	{
		float textSize = letterText.fontSize;
		// The cast truncates toward zero: font size 25 with multiplier 1.5 becomes 37.
		letterText.fontSize = (int)(textSize * sizeMultiplier);
	}

	public void SetPopAllSprite(Sprite sprite)
	{
		image.overrideSprite = sprite;
	}

	public void SetMaliciousSprite(Sprite sprite)
	{
		image.overrideSprite = sprite;
	}
}
