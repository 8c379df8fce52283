/*
 * Shared string constants and the letter set for each language.
 */
using System.Collections.Generic;
using UnityEngine;

public static class StringResources
{
    public const string WhiteSpaceString = " ";
    public const string NumbersRegex = "[0-9]";
    public const string ArabicNumbers = "٠١٢٣٤٥٦٧٨٩";

    /// <summary>
    /// Maps a language to its letter set; the four Latin-script languages share the same 26
    /// unaccented letters, and indexing with an unlisted language throws KeyNotFoundException.
    /// </summary>
    public static Dictionary<SystemLanguage, string> Alphabet = new Dictionary<SystemLanguage, string>
    {
        { SystemLanguage.English, "abcdefghijklmnopqrstuvwxyz" },
        { SystemLanguage.French, "abcdefghijklmnopqrstuvwxyz" },
        { SystemLanguage.Portuguese, "abcdefghijklmnopqrstuvwxyz" },
        { SystemLanguage.Spanish, "abcdefghijklmnopqrstuvwxyz" },
        { SystemLanguage.Arabic, "يوهـنملكقفغعظطضصشسزرذدخحجثتبا" }
    };
}
