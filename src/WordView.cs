/*
 * Shows one falling word: it creates a letter bubble per character, moves itself down each frame
 * while Active, and calls RemoveWord once it has fallen past the bottom of its parent. The
 * controller toggles the animator's Shake and Size flags for the malicious special and the
 * life-lost pause. InitWordView must run before the first Update, because it caches the transforms
 * that Update reads.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WordView : MonoBehaviour
{
    protected Animator animator;

    private float fallSpeed;
    private float parentHeight;
    private RectTransform rectTransform;
    private RectTransform lettersRect;
    private LetterBubble letterBubblePrefab;

    public Word Word { get; set; }
    public List<LetterBubble> Letters { get; set; }
    public System.Action RemoveWord { get; set; }
    public bool Active { get; set; }
    public bool Popped { get; set; }

    private void Update()
    {
        if (Active)
        {
            transform.Translate(0, -this.fallSpeed * Time.deltaTime, 0);
        }
        // The removal threshold is minus half of the parent height plus the letter row height;
        // with a 1600 parent and 100-high letters, the word is removed once its anchored y drops
        // below -850. This check runs even when Active is false.
        if (rectTransform.anchoredPosition.y < -(parentHeight + lettersRect.rect.height) / 2)
        {
            RemoveWord();
        }
    }

    public void InitWordView(Word word, float fallSpeed, LetterBubble letterBubblePrefab)
    {
        this.Word = word;
        this.letterBubblePrefab = letterBubblePrefab;
        this.Letters = new List<LetterBubble>();
        this.fallSpeed = fallSpeed;
        foreach (char letter in word.Text)
        {
            var letterView = Instantiate(this.letterBubblePrefab);
            letterView.SetLetter(letter.ToString());
            letterView.transform.SetParent(transform.GetChild(0));
            // For Arabic, each new bubble becomes the first sibling, so the layout shows the
            // letters reversed. Letters still keeps text order, so Letters[i] still matches
            // word.Text[i].
            if (GameToolkit.Localization.Localization.Instance.CurrentLanguage == SystemLanguage.Arabic)
            {
                letterView.transform.SetAsFirstSibling();
            }
            letterView.transform.localScale = Vector3.one;
            this.Letters.Add(letterView);
        }
        // Update depends on these cached transforms, so it cannot work before this call has run.
        this.parentHeight = transform.parent.GetComponent<RectTransform>().rect.height;
        this.rectTransform = GetComponent<RectTransform>();
        this.lettersRect = this.rectTransform.GetChild(0).GetComponent<RectTransform>();
        this.animator = GetComponent<Animator>();
        Active = true;
    }

    public void HighlightCurrent()
    {
        foreach (var letterView in Letters)
        {
            var image = letterView.Image;
            var color = image.color;
            color.a = 255;
            image.color = color;
            letterView.SetTextColor(color);
        }
    }

    public float GetLetterSize()
    {
        // Width is read from the prefab, so it stays the unscaled size even after ResizeLetters.
        return this.letterBubblePrefab.GetComponent<RectTransform>().rect.width;
    }

    public void ResizeLetters(float sizeMultiplier)
    {
        foreach (var letter in Letters)
        {
            var rt = letter.GetComponent<RectTransform>();
            // Sizes are multiplied, so repeated calls compound.
            rt.sizeDelta *= sizeMultiplier;
            letter.SetTextSize(sizeMultiplier);
        }
    }

    public void ActivateMaliciousSpecial(bool activate)
    {
        // Shake and Size are kept exclusive: each of these two methods clears the other flag.
        animator.SetBool("Shake", activate);

        this.animator.SetBool("Size", false);
    }

    // Show / hide sizing animation for paused gameplay
    public void ShowSizingAnimation(bool show)
    {
        this.animator.SetBool("Size", show);
        animator.SetBool("Shake", false);
    }

}
