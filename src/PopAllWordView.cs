/*
 * A word view that records which letter carries the pop-all bubble and gives that letter the
 * pop-all sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopAllWordView : WordView
{
    public int PopAllLetterIndex
    {
        get { return popAllLetterIndex; }
    }

    Sprite popAllLetterSprite;
    int popAllLetterIndex;

    public void SetPopAllBubble(int letterIndex, Sprite sprite) {        
        popAllLetterIndex = letterIndex;
        Letters[letterIndex].SetPopAllSprite(sprite);
    }
}
