/*
 * Mimics a button press by swapping the Image's override sprite to the clicked look and back after
 * 0.1 s of unscaled time; Disable also deactivates the object after that delay, and Hide toggles
 * this object together with hiddenButton.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class FakeButton : MonoBehaviour 
{
	[SerializeField] GameObject hiddenButton;
	[SerializeField] Sprite normal, clicked;
	[SerializeField] Image fakeImage;

	public void FakeClick()
	{
		fakeImage.overrideSprite = clicked;
		// A coroutine can't start on an inactive object, so in that case the sprite stays clicked
		// until Enable resets it.
		if (gameObject.activeInHierarchy)
		{
			StartCoroutine(Unclick());
		}
	}

	public void Hide(bool hide)
	{
		hiddenButton.SetActive(!hide);
		gameObject.SetActive(!hide);
	}

	public void Disable()
	{
		fakeImage.overrideSprite = clicked;
		if (gameObject.activeInHierarchy)
		{
			StartCoroutine(DisableAfterSec());
		}
	}

	public void Enable()
	{
		fakeImage.overrideSprite = normal;
		gameObject.SetActive(true);
	}

	IEnumerator Unclick()
	{
		yield return new WaitForSecondsRealtime(0.1f);
		fakeImage.overrideSprite = normal;
	}

	IEnumerator DisableAfterSec()
	{
		yield return new WaitForSecondsRealtime(0.1f);
		gameObject.SetActive(false);
		fakeImage.overrideSprite = normal;
	}
}
