using DotNetPLog;
using SeltaRio.Helper;
using System.Collections.Generic;

namespace SeltaRio.Utility.Enums
{
    using Strings = DotNetPLog.Strings;
    public sealed class LanguageHelper : HelperBase
    {
        private LanguageHelper() { }

        public static string SelectedLanguage { get; set; }

        /// <summary>
        /// The method will set the override language from the
        /// switchr if applicable.
        /// </summary>
        public static void SetOverrideLanguage()
        {
            // The language comes from a command-line switch. A null, empty or whitespace code
            // leaves the current language untouched.
            var code = CommandLineArgsHelper.LanguageOverride;
            if (!string.IsNullOrWhiteSpace(code))
                SetLanguage(code);
        }

        /// <summary>
        /// This method will set the system to use the specified
        /// language with the specified language code.
        /// </summary>
        /// <param name="languageCode">the code of the language we wish to manually use.</param>
        public static void SetLanguage(string languageCode)
        {
            // The target manager is updated before SelectedLanguage is recorded.
            TargetManager.SetLanguageCode(languageCode);
            SelectedLanguage = languageCode;
        }

        /// <summary>
        /// This method will return the current culture identifier for the current UI culture.
        /// </summary>
        /// <returns>
        /// The Culture Identifier value that is defined within the Languages Enum
        /// </returns>
        public static string GetCultureString()
        {
            // Masking the LCID with 0xFF keeps only its low byte, the primary language part, which
            // is then looked up in Languages. A value with no member comes out as its number.
            return ((Languages)System.Globalization.CultureInfo.CurrentUICulture.LCID & (Languages)0xFF).ToString();
        }

        public static Dictionary<string, string> GetLanguages()
        {
            var languages = new Dictionary<string, string>
        {
            { Languages.en.ToString(), Strings.GetString(Strings.StringIndex.Language_en) },
            { Languages.jp.ToString(), Strings.GetString(Strings.StringIndex.Language_jp) },
            { Languages.br.ToString(), Strings.GetString(Strings.StringIndex.Language_br) },
            { Languages.de.ToString(), Strings.GetString(Strings.StringIndex.Language_de) },
            { Languages.es.ToString(), Strings.GetString(Strings.StringIndex.Language_es) },
            { Languages.fr.ToString(), Strings.GetString(Strings.StringIndex.Language_fr) },
            { Languages.it.ToString(), Strings.GetString(Strings.StringIndex.Language_it) },
            { Languages.zh.ToString(), Strings.GetString(Strings.StringIndex.Language_zh) },
            { Languages.ko.ToString(), Strings.GetString(Strings.StringIndex.Language_ko) }
        };

            // The entries are sorted by display name in the current UI language, so the order
            // changes with the language.
            languages = System.Linq.Enumerable.ToDictionary(System.Linq.Enumerable.OrderBy(languages, o => o.Value), k => k.Key, v => v.Value);

            return languages;
        }
    }
}
