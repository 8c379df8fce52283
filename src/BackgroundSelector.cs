/*
 * At Awake, uses the wide sprite only when the main camera aspect is within 0.001 of 0.75; any
 * other aspect gets the tall sprite.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class BackgroundSelector : MonoBehaviour
{
	float wideScreenAspect = 3.0f / 4.0f;
	float tolerance = 0.001f;

	[SerializeField] Image background;

	[SerializeField] Sprite tallBackgroundSprite, wideBackgroundSprite;

	void Awake()
	{
		background.sprite = Math.Abs(Camera.main.aspect - wideScreenAspect) < tolerance ? wideBackgroundSprite : tallBackgroundSprite;
	}
}
