/*
 * Data types for localization: a translation request that carries the term, source text, language
 * codes and results, plus enums for spreadsheet update mode, term type and auto-translation flags.
 */
namespace I2.Loc
{
    public struct TranslationRequest
    {
        public string Term;
        public string Text;
        public string LanguageCode;
        public string[] TargetLanguagesCode;
        public string[] Results;
    }

    public enum eSpreadsheetUpdateMode
    {
        None,
        Replace,
        Merge,
        AddNewTerms
    }

    public enum eTermType
    {
        Text,
        Font,
        Texture,
        AudioClip,
        GameObject,
        Sprite,
        Material,
        Object,
    }

    public enum TranslationFlag : byte
    {
        AutoTranslated_Normal = 1,
        AutoTranslated_Touch = 2,
        /// <summary>
        /// 0xFF sets every bit, so it includes both Normal (1) and Touch (2).
        /// </summary>
        AutoTranslated_All = 0xFF
    }
}
