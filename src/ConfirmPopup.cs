/*
 * A yes/no popup whose message is chosen by SetupPopup, and whose buttons play a click sound and
 * invoke caller-supplied callbacks.
 */
using System;
using UnityEngine;
using GameToolkit.Localization;

public class ConfirmPopup : MonoBehaviour
{
	[SerializeField] LocalizedText exitGameText;
	[SerializeField] LocalizedText iapText;
	[SerializeField] LocalizedTextBehaviour localizedText;
	[SerializeField] GameObject restorePurchase;

	public System.Action YesAction { get; set; }
	public System.Action NoAction { get; set; }

	public void SetupPopup(bool iap)
	{
		localizedText.LocalizedAsset = iap ? iapText : exitGameText;
	}

	public void OnYesButton()
	{
		AudioManager.Instance.PlayEffect(SoundEffect.ButtonSound, 0.5f);
		if (YesAction != null)
		{
			YesAction();
		}
	}

	public void OnNoButton()
	{
		AudioManager.Instance.PlayEffect(SoundEffect.ButtonSound, 0.5f);
		// The No button hides the popup before calling NoAction; the Yes button does not hide it
		// and leaves that to YesAction.
		gameObject.SetActive(false);
		if (NoAction != null)
		{
			NoAction();
		}
	}
}
