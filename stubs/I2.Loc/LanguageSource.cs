// Stand-in for I2 Localization's language source (I2.Loc), the asset that holds the languages and
// their terms. Here it is the Resources asset "I2Languages" (Resources/I2Languages.json), e.g.
// { "languages": [ { "name": "English", "code": "en", "terms": { "Menu/Play": "Play" } } ] }.

using System.Collections.Generic;
using UnityEngine;

namespace I2.Loc
{
    public class LanguageSource : ScriptableObject
    {
        /// <summary>
        /// The first language is the default one.
        /// </summary>
        public List<LanguageData> languages = new List<LanguageData>();
    }

    public class LanguageData
    {
        public string name;
        public string code;
        /// <summary>
        /// Term -> its translation in this language.
        /// </summary>
        public Dictionary<string, string> terms = new Dictionary<string, string>();
    }
}
