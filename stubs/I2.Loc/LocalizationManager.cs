// Stand-in for I2 Localization's LocalizationManager (I2.Loc): the current language, the list of
// languages and the translation of a term, all read from the language source that the game data
// gives (LanguageSource, loaded once from Resources "I2Languages").

using System.Collections.Generic;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        private const string SourceResource = "I2Languages";

        private static LanguageSource source;
        private static string currentLanguage;

        /// <summary>
        /// Starts as the source's first language; null when the source holds none.
        /// </summary>
        public static string CurrentLanguage
        {
            get
            {
                LoadSource();
                return currentLanguage;
            }
            set
            {
                LoadSource();
                currentLanguage = value;
            }
        }

        public static List<string> GetAllLanguages()
        {
            LoadSource();
            var names = new List<string>();
            foreach (LanguageData language in source.languages)
            {
                names.Add(language.name);
            }
            return names;
        }

        /// <summary>
        /// Empty for a language the source doesn't hold.
        /// </summary>
        public static string GetLanguageCode(string language)
        {
            LanguageData data = FindLanguage(language);
            return data == null ? string.Empty : data.code;
        }

        public static bool HasLanguage(string language)
        {
            return FindLanguage(language) != null;
        }

        /// <summary>
        /// The term's text in the current language, or null when that language has no such term.
        /// The text is returned as stored: no right-to-left fixing is done.
        /// </summary>
        public static string GetTermTranslation(string Term, bool FixForRTL, int maxLineLengthForRTL)
        {
            LanguageData data = FindLanguage(CurrentLanguage);
            string translation;
            if (data == null || Term == null || !data.terms.TryGetValue(Term, out translation))
            {
                return null;
            }
            return translation;
        }

        private static LanguageData FindLanguage(string language)
        {
            LoadSource();
            foreach (LanguageData data in source.languages)
            {
                if (data.name == language)
                {
                    return data;
                }
            }
            return null;
        }

        private static void LoadSource()
        {
            if (source != null)
            {
                return;
            }
            source = Resources.Load<LanguageSource>(SourceResource);
            if (source == null)
            {
                Debug.LogWarning("I2 Localization: no language source in Resources \"" + SourceResource + "\".");
                source = ScriptableObject.CreateInstance<LanguageSource>();
            }
            if (source.languages.Count > 0)
            {
                currentLanguage = source.languages[0].name;
            }
        }
    }
}
