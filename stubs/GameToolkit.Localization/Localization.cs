// Stand-in for the engine's localization asset: the current language, text assets holding a string
// per language, and a behaviour that shows an asset's text. The strings come from the scenes.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GameToolkit.Localization
{
    public class Localization
    {
        public static Localization Instance { get; } = new Localization();

        public SystemLanguage CurrentLanguage { get; set; } = SystemLanguage.English;
    }

    public class LocalizationSettings : ScriptableObject
    {
        public List<SystemLanguage> AvailableLanguages { get; set; } = new List<SystemLanguage>();
    }

    public class LocalizedText : ScriptableObject
    {
        readonly Dictionary<SystemLanguage, string> values;

        public LocalizedText(Dictionary<SystemLanguage, string> values)
        {
            this.values = values;
        }

        /// <summary>
        /// The string for the current language, the English one where it has none.
        /// </summary>
        public string Value
        {
            get { return GetLocaleValue(Localization.Instance.CurrentLanguage); }
        }

        public string GetLocaleValue(SystemLanguage language)
        {
            return values.ContainsKey(language) ? values[language] : values[SystemLanguage.English];
        }
    }

    /// <summary>
    /// Shows its asset's Value in the Text beside it, in the current language.
    /// </summary>
    public class LocalizedTextBehaviour : MonoBehaviour
    {
        LocalizedText asset;

        public LocalizedText LocalizedAsset
        {
            get { return asset; }
            set
            {
                asset = value;
                Update();
            }
        }

        void Update()
        {
            if (asset != null)
            {
                GetComponent<Text>().text = asset.Value;
            }
        }
    }
}
