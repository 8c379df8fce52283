using System;
using System.Linq;

public partial class WordsLogicController
{
    /// <summary>
    /// The rules for an ordinary key. text is the whole field, lowercased and without accents, and
    /// its last character is the key just typed.
    /// </summary>
    private void NonSpecialLetterTyped(string text)
    {
        if (gameEnded || currentWord == null || !currentWord.CanType)
        {
            return;
        }

        string letter = text.Last().ToString();
        string wordText = currentWord.Text.ToLower().RemoveDiacritics();
        int index = progressString.Length;

        if (!wordText[index].ToString().Equals(letter))
        {
            missedLettersCount++;
            wordsUiHandler.HighlightRightLetter(index, currentWord);
            return;
        }

        poppedLettersCount++;
        bool lastLetter = index == wordText.Length - 1;

        // True when a pop-all letter fired: every word is credited and the next one chosen already.
        if (wordsUiHandler.PopLetter(index, currentWord, lastLetter ? (Action<Word>)wordsUiHandler.DestroyWord : null))
        {
            return;
        }

        progressString += letter;

        if (lastLetter)
        {
            poppedWordsCount++;
            score++;
            AudioManager.Instance.PlayEffect(SoundEffect.PopWord);
            wordsUiHandler.SetStats(score, lifesCount);
            wordsUiHandler.ClearInputField();
            GetNextWord();

            // An empty screen brings the next word at once.
            if (!gameEnded && wordsUiHandler.GetWordsOnScreenCount() == 0)
            {
                AudioManager.Instance.PlayEffect(SoundEffect.AllWordsPopped);
                GenerateWordImmediately();
            }
        }
    }
}
