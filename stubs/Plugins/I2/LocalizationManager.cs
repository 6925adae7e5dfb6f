// Stand-in for I2 Localization: LocalizationManager, the current language and the term look-up over the LanguageSources present.
using System.Collections.Generic;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        public static readonly List<LanguageSource> Sources = new List<LanguageSource>();

        private static string s_currentLanguage = "English";

        public static string CurrentLanguage
        {
            get { return s_currentLanguage; }
            set { s_currentLanguage = value; }
        }

        // The first source (in registration order) that has a translation wins; string.Empty if none has.
        public static string GetTermTranslation(string Term)
        {
            string translation;
            foreach (LanguageSource source in Sources)
            {
                if (source != null && source.TryGetTermTranslation(Term, s_currentLanguage, out translation))
                {
                    return translation;
                }
            }
            return string.Empty;
        }
    }
}
