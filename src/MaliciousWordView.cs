/*
 * A word view that remembers which letter index is malicious and gives that letter bubble the
 * malicious sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class MaliciousWordView : WordView 
{
	Sprite maliciousLetterSprite;

	int maliciousLetterIndex;

	public int MaliciousLetterIndex { get { return maliciousLetterIndex; } }

	public void SetMaliciousBubble(int letterIndex,  Sprite sprite)
	{
		maliciousLetterIndex = letterIndex;
		Letters[letterIndex].SetMaliciousSprite(sprite);
	}
}
