/*
 * Settings popup that fills a language dropdown with native language names, sets the toggles from
 * the values it is given, and reports every change through OnSettingsChanged with all four current
 * values. Native names are mapped back to English enum names through a dictionary that is built as
 * a side effect of name lookups. SetupValues must therefore run before any change handler.
 */
using System.Collections.Generic;
using System.Linq;
using GameToolkit.Localization;
using UnityEngine;
using UnityEngine.UI;

public class SettingsPopup : MonoBehaviour
{
    [SerializeField] LocalizationSettings localizationSettings;
    [SerializeField] LocalizedText nativeLanguageNames = null;
    [SerializeField] Toggle musicToggle = null;
    [SerializeField] Toggle soundsToggle = null;
    [SerializeField] Toggle voiceToggle = null;
    [SerializeField] Dropdown languagesDropdown = null;

    // maps each native language name to its internal english name <NativeLanguageName, LanguageEnumName>
    Dictionary<string, string> nativeToEnglishLangNames;
    public System.Action<SystemLanguage, bool, bool, bool> OnSettingsChanged;
    /// <summary>
    /// Last chosen language; it is passed along with toggle changes so each callback reports the
    /// full set of values.
    /// </summary>
    SystemLanguage language;

    public void SetupValues(SystemLanguage language, bool music, bool sound, bool voice)
    {
        nativeToEnglishLangNames = new Dictionary<string, string>();

        // Each available language is turned into its native name, and the lookup also records the
        // reverse mapping that OnLanguageChanged uses.
        var options = localizationSettings.AvailableLanguages.Select(l => GetNativeLanguageName(l.ToString())).ToList();
        languagesDropdown.AddOptions(options);


        // set current values
        musicToggle.isOn = music;
        soundsToggle.isOn = sound;
        voiceToggle.isOn = voice;

        this.language = language;
        // Selects the option whose text matches the native name of the given language.
        languagesDropdown.value = languagesDropdown.options.IndexOf(languagesDropdown.options.FirstOrDefault(o => o.text.Equals(GetNativeLanguageName(language.ToString()))));
    }

    public void OnLanguageChanged()
    {
        // Turns the displayed native name back into the English enum name, then parses that into
        // SystemLanguage.
        language = (SystemLanguage) System.Enum.Parse(typeof(SystemLanguage), nativeToEnglishLangNames[languagesDropdown.options[languagesDropdown.value].text]);
        if (OnSettingsChanged != null)
        {
            OnSettingsChanged(language, musicToggle.isOn, soundsToggle.isOn, voiceToggle.isOn);
        }
    }

    public void OnMusicChanged()
    {
        if (OnSettingsChanged != null)
        {
            OnSettingsChanged(language, musicToggle.isOn, soundsToggle.isOn, voiceToggle.isOn);
        }
    }

    public void OnSoundChanged()
    {
        if (OnSettingsChanged != null)
        {
            OnSettingsChanged(language, musicToggle.isOn, soundsToggle.isOn, voiceToggle.isOn);
        }
    }

    public void OnVoiceChanged()
    {
        if (OnSettingsChanged != null)
        {
            OnSettingsChanged(language, musicToggle.isOn, soundsToggle.isOn, voiceToggle.isOn);
        }
    }

    public void Close()
    {
        AudioManager.Instance.PlayEffect(SoundEffect.ButtonSound);
        gameObject.SetActive(false);
    }

    string GetNativeLanguageName(string engLanguageName)
    {
        var result = nativeLanguageNames.GetLocaleValue((SystemLanguage)System.Enum.Parse(typeof(SystemLanguage), engLanguageName));
        // When two languages share a native name, the first one added keeps the mapping.
        if (!nativeToEnglishLangNames.ContainsKey(result))
        {
            nativeToEnglishLangNames.Add(result, engLanguageName);
        }
        return result;
    }
}
