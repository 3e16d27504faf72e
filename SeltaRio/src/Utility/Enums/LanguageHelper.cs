/*
 * Holds the interface language chosen for the session and passes it to TargetManager. A
 * command-line override, when present, goes through the same SetLanguage path as any other choice.
 * The helper also reports the operating system's UI language and lists the offered languages with
 * localized display names.
 */
using DotNetPLog;
using System.Collections.Generic;
using System.Linq;
using SeltaRio.Helper;

namespace SeltaRio.Utility.Enums
{
    public sealed class LanguageHelper : HelperBase
    {
        /// <summary>
        /// Selected language
        /// </summary>
        public static string SelectedLanguage { get; set; }

        private LanguageHelper()
        {

        }

        /// <summary>
        /// Set the language override
        /// </summary>
        public static void SetOverrideLanguage()
        {
            string languageOverride = CommandLineArgsHelper.LanguageOverride;
            // A null, empty or whitespace override leaves the current language untouched.
            if (!string.IsNullOrWhiteSpace(languageOverride))
            {
                SetLanguage(languageOverride);
            }
        }

        /// <summary>
        /// Set the language
        /// </summary>
        public static void SetLanguage(string languageCode)
        {
            // TargetManager is updated first, so if that call throws, SelectedLanguage keeps its
            // previous value.
            TargetManager.SetLanguageCode(languageCode);
            SelectedLanguage = languageCode;
        }

        /// <summary>
        /// Gets the System Culture language
        /// </summary>
        public static string GetCultureString()
        {
            System.Globalization.CultureInfo ci = System.Globalization.CultureInfo.CurrentUICulture;
            // Keeps only the low byte of the LCID and casts it to Languages, for example 0x1234
            // becomes 0x34, which is 52. A byte with no named Languages member comes back as its
            // decimal digits.
            return ((Languages)(ci.LCID & 0xffff & 0xff)).ToString();
        }

        public static Dictionary<string, string> GetLanguages()
        {
            // Keys are the Languages member names and values are display names fetched through
            // Strings; a new dictionary is built on every call.
            var languages = new Dictionary<string, string>
            {
                {Languages.en.ToString(), Strings.GetString(Strings.StringIndex.Language_en)},
                {Languages.jp.ToString(), Strings.GetString(Strings.StringIndex.Language_jp)},
                {Languages.br.ToString(), Strings.GetString(Strings.StringIndex.Language_br) },
                {Languages.de.ToString(), Strings.GetString(Strings.StringIndex.Language_de) },
                {Languages.es.ToString(), Strings.GetString(Strings.StringIndex.Language_es) },
                {Languages.fr.ToString(), Strings.GetString(Strings.StringIndex.Language_fr) },
                {Languages.it.ToString(), Strings.GetString(Strings.StringIndex.Language_it) },
                {Languages.zh.ToString(), Strings.GetString(Strings.StringIndex.Language_zh) },
                {Languages.ko.ToString(), Strings.GetString(Strings.StringIndex.Language_ko) },
            };

            languages = languages.OrderBy(o => o.Value).ToDictionary(o => o.Key, o => o.Value);

            return languages;
        }
    }
}
