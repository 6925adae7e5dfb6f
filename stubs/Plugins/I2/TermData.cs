// Stand-in for I2 Localization: TermData, one term and its translation per language of its source.
namespace I2.Loc
{
    [System.Serializable]
    public class TermData
    {
        public string Term;
        public eTermType TermType = eTermType.Text;
        // Indexed like the source's mLanguages.
        public string[] Languages = new string[0];
    }
}
