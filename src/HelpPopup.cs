/*
 * Pages a horizontal help strip 410 units at a time, moving the container's anchored x in steps of
 * 20.5 every 0.01 s of real time. The scrolling flag blocks a new move while one runs, and
 * OnEnable returns to the first page.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class HelpPopup : MonoBehaviour 
{
	bool scrolling = false;

	[SerializeField] ScrollRect scrollRect;
	[SerializeField] RectTransform container;

	float elementWidth = 410;

	void OnEnable()
	{
		container.anchoredPosition = new Vector2(container.rect.width / 2, container.anchoredPosition.y);
		// Closing mid-move stops the coroutine before it clears the flag, so it is cleared here.
		scrolling = false;
	}
	
	public void ScrollRight()
	{
		if (!scrolling)
		{
			// A move is allowed only if the target stays within plus or minus half the container
			// width; for example a width of 1230 allows x from 615 down to -615.
			float scrollEnd = (container.anchoredPosition.x - elementWidth);
			if (scrollEnd >= -container.rect.width / 2)
			{
				StartCoroutine(ScrollCoroutine(true, scrollEnd));
			}
		}
	}

	public void ScrollLeft()
	{
		if (!scrolling)
		{
			float scrollEnd = (container.anchoredPosition.x + elementWidth);
			if (scrollEnd <= container.rect.width / 2)
			{
				StartCoroutine(ScrollCoroutine(false, scrollEnd));
			}
		}
	}

	public void Close()
	{
		AudioManager.Instance.PlayEffect(SoundEffect.ButtonSound, 0.5f);
		gameObject.SetActive(false);
	}

	IEnumerator ScrollCoroutine(bool isRight, float scrollEnd)
	{
		scrolling = true;

		while (Mathf.Abs(container.anchoredPosition.x - scrollEnd) > 0.01f)
		{
			Vector2 pos = container.anchoredPosition;
			float step = elementWidth / 20;
			if (isRight)
			{
				pos.x -= step;
			}
			else
			{
				pos.x += step;
			}
			container.anchoredPosition = pos;
			yield return new WaitForSecondsRealtime(0.01f);
		}

		scrolling = false;
	}
}
