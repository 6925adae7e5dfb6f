// Stand-in for I2 Localization: ScriptLocalization.Get, a term's translation in the current language.
namespace I2.Loc
{
    public static class ScriptLocalization
    {
        // FixForRTL would reshape right-to-left text; no right-to-left fixing is done here.
        public static string Get(string Term, bool FixForRTL = true)
        {
            return LocalizationManager.GetTermTranslation(Term);
        }
    }
}
