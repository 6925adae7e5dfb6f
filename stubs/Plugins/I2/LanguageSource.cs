// Stand-in for I2 Localization: LanguageSource, a component holding terms and their translations; registered with LocalizationManager while it exists.
using System.Collections.Generic;
using UnityEngine;

namespace I2.Loc
{
    public class LanguageSource : MonoBehaviour
    {
        public List<LanguageData> mLanguages = new List<LanguageData>();
        public List<TermData> mTerms = new List<TermData>();

        void Awake()
        {
            if (!LocalizationManager.Sources.Contains(this))
            {
                LocalizationManager.Sources.Add(this);
            }
        }

        void OnDestroy()
        {
            LocalizationManager.Sources.Remove(this);
        }

        // Adds the term (with an empty translation per language), or returns it if already there.
        public TermData AddTerm(string NewTerm, eTermType termType = eTermType.Text)
        {
            TermData data = GetTermData(NewTerm);
            if (data == null)
            {
                data = new TermData { Term = NewTerm, TermType = termType, Languages = new string[mLanguages.Count] };
                mTerms.Add(data);
            }
            return data;
        }

        public TermData GetTermData(string term)
        {
            return mTerms.Find(t => t.Term == term);
        }

        public int GetLanguageIndex(string language)
        {
            return mLanguages.FindIndex(l => l.Name == language);
        }

        // False if the term or the language is missing here, or its translation is empty.
        internal bool TryGetTermTranslation(string term, string language, out string translation)
        {
            TermData data = GetTermData(term);
            int index = GetLanguageIndex(language);
            translation = data != null && index >= 0 && index < data.Languages.Length ? data.Languages[index] : null;
            return !string.IsNullOrEmpty(translation);
        }
    }
}
