/*
 * String helpers for stripping accents and picking a random character.
 */
using System.Globalization;
using System.Text;

public static class StringExtension
{
    /// <summary>
    /// Remove string diacritics, for example-
    ///  áílská to ailska
    /// </summary>
    /// <param name="stIn"></param>
    /// <returns></returns>
    public static string RemoveDiacritics(this string stIn)
    {
        // FormD splits á into a plus a combining acute accent, a non-spacing mark the loop skips,
        // so áílská becomes ailska; FormC then recomposes what is left.
        string stFormD = stIn.Normalize(NormalizationForm.FormD);
        StringBuilder sb = new StringBuilder();

        for (int ich = 0; ich < stFormD.Length; ich++)
        {
            UnicodeCategory uc = CharUnicodeInfo.GetUnicodeCategory(stFormD[ich]);
            if (uc != UnicodeCategory.NonSpacingMark)
            {
                sb.Append(stFormD[ich]);
            }
        }
        return (sb.ToString().Normalize(NormalizationForm.FormC));
    }
    private static readonly System.Random random = new System.Random();

    public static char GetRandomCharacter(this string text)
    {
        // Next(n) yields 0 to n-1; for an empty string n is zero, Next returns 0 and the indexer
        // throws.
        var randomIndex = random.Next(text.Length);
        return text[randomIndex];
    }
}
