using System.Text;
using I2.Loc;

namespace landetor.Game
{
    /// <summary>
    /// Looks up the content's text keys in the localization (I2). A key without a translation in
    /// the current language is shown as written, so content may also hold plain text.
    /// </summary>
    public static class LocalizationUtil
    {
        /// <summary>
        /// Parameters are written {[NAME]} in the text and replaced by the value the parameters
        /// give for NAME; a parameter without a value is left as written.
        /// </summary>
        public static string GetString(string key, ILocalizationParams parameters = null)
        {
            if (string.IsNullOrEmpty(key))
            {
                return key;
            }

            string text = ScriptLocalization.Get(key);
            if (string.IsNullOrEmpty(text))
            {
                text = key;
            }

            return parameters == null ? text : ApplyParameters(text, parameters);
        }

        private static string ApplyParameters(string text, ILocalizationParams parameters)
        {
            var result = new StringBuilder();
            int index = 0;
            while (index < text.Length)
            {
                int start = text.IndexOf("{[", index, System.StringComparison.Ordinal);
                int end = start < 0 ? -1 : text.IndexOf("]}", start + 2, System.StringComparison.Ordinal);
                if (end < 0)
                {
                    result.Append(text, index, text.Length - index);
                    break;
                }

                result.Append(text, index, start - index);
                string value = parameters.GetParameterValue(text.Substring(start + 2, end - start - 2));
                result.Append(value ?? text.Substring(start, end + 2 - start));
                index = end + 2;
            }

            return result.ToString();
        }
    }
}
