/*
 * A falling bubble that shows its power as a number, moves down each frame while Active, and calls
 * RemoveSpecial once it drops below its parent.
 */
using UnityEngine;
using UnityEngine.UI;

public class NumberSpecialBubble : LetterBubble
{
    public bool Active { get; set; }
    public int Power { get; set; }
    public System.Action RemoveSpecial { get; set; }
    
    float fallSpeed;
    RectTransform rectTransform;
    float parentHeight;

    public void SetLetter(int power, float fallSpeed)
    {
        this.SetLetter(power.ToString());
        this.fallSpeed = fallSpeed;
        Power = power;
        Active = true;
        parentHeight = transform.parent.GetComponent<RectTransform>().rect.height;
        rectTransform = GetComponent<RectTransform>();
    }

    public void Update()
    {
        if (Active)
        {
            // With FreezeSpecials set it moves in scaled time, so a time scale of zero stops it;
            // otherwise it moves in real time.
            float deltaTime = WordsUiController.FreezeSpecials ? Time.deltaTime : Time.unscaledDeltaTime;
            transform.Translate(0, -fallSpeed * deltaTime, 0);
        }

        // out of screen
        if (rectTransform.anchoredPosition.y < -(parentHeight + rectTransform.rect.height) / 2)
        {
            // Example: a parent 1280 high and a bubble 100 high give a limit of -690.
            RemoveSpecial();
        }
    }
}
