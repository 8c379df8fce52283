// Stand-in for the speech asset (a device voice): it has a voice for each language the game has an
// alphabet for, and prints what it speaks and in which culture.
using System.Linq;
using Crosstales.RTVoice.Model;
using UnityEngine;

namespace Crosstales.RTVoice
{
    public static class Speaker
    {
        static readonly string[] cultures = { "en", "fr", "pt", "es", "ar" };

        public static bool isVoiceForCultureAvailable(string culture)
        {
            return cultures.Contains(culture);
        }

        public static Voice VoiceForCulture(string culture, int index, string fallbackCulture)
        {
            return isVoiceForCultureAvailable(culture) ? new Voice { Culture = culture } : null;
        }

        public static void Speak(string text, AudioSource source, Voice voice)
        {
            Debug.Log("Speech: '" + text + "' in " + voice.Culture);
        }
    }
}

namespace Crosstales.RTVoice.Model
{
    public class Voice
    {
        public string Culture { get; set; }
    }
}
