/*
 * Shows a countdown in a Text: Reset sets it to 3, each ChangeNumber lowers it by one, and End
 * runs DoAfter then hides the parent object.
 */
using UnityEngine.UI;
using System;
using UnityEngine;

public class AnimatedCounter : MonoBehaviour 
{
	int value;
	readonly int endNumber = 3;

	[SerializeField] Text text;

	public System.Action DoAfter { get; set; }

	public void ChangeNumber()
	{
		value--;
		text.text = value.ToString();
	}

	public void Reset()
	{
		value = endNumber;
		text.text = value.ToString();
	}

	public void End()
	{
		if (DoAfter != null)
		{
			DoAfter();
		}
		gameObject.transform.parent.gameObject.SetActive(false);
	}
}
