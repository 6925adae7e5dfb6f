// Stand-in for I2 Localization: LanguageData, one language of a LanguageSource.
namespace I2.Loc
{
    [System.Serializable]
    public class LanguageData
    {
        public string Name;
        public string Code;
    }
}
