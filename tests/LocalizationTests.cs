/*
 * Tests that changing the language option retranslates TMCStrings, live localized TextMesh signs
 * and screens opened afterward, and that localized lookups handle the LOCALIZE: prefix, NEWLINE
 * markers, key tags and missing terms. Terms adds words to the GlobalInfo prefab's LanguageSource,
 * and each test calls it from inside the ScreenTests.BootInWorld callback along with any signs it
 * builds. After boot, each test counts localization-changed events to check that a real language
 * change fires one event and a repeated or rejected change fires none.
 */
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Localization: the language setting switches TMCStrings and the localized texts.</summary>
public class LocalizationTests
{
    /// <summary>
    /// Scene content: gives the string table (GlobalInfo's LanguageSource asset) terms as
    /// { term, English, French } triples.
    /// </summary>
    public static void Terms(params string[] termEnglishFrench)
    {
        GlobalInfoComponent info = ((GameObject)Resources.Load("GlobalInfo")).GetComponent<GlobalInfoComponent>();
        LanguageSource source = (LanguageSource)GameScenes.GetField(info, "m_localizationPrefab");
        // The condition i + 2 < length takes only whole triples, so one or two leftover strings
        // are ignored; nine strings give i = 0, 3 and 6.
        for (int i = 0; i + 2 < termEnglishFrench.Length; i += 3)
        {
            // The two translations are stored as English then French, the order in which the tests
            // expect them back.
            source.AddTerm(termEnglishFrench[i]).Languages = new[] { termEnglishFrench[i + 1], termEnglishFrench[i + 2] };
        }
    }

    [Fact]
    public void TheLanguageSettingSwitchesStringsAndLocalizedTexts()
    {
        TextMesh sign = null;
        ScreenTests.BootInWorld(() =>
        {
            // The terms and the sign are made inside the boot callback, so they are already in the
            // booted scene when the first asserts read them.
            Terms("YES", "Yes", "Oui", "NO", "No", "Non", "SIGN_EXIT", "Exit", "Sortie");
            LocalizeTextMesh localize = new GameObject("Sign").AddComponent<LocalizeTextMesh>();
            localize.m_textMesh = sign = localize.gameObject.AddComponent<TextMesh>();
            localize.m_localiseString = "SIGN_EXIT";
        });
        int changes = 0;
        // The delegate is registered after boot, so only changes made from here on are counted.
        Game.Managers.m_eventsManager.RegisterDelegateLocalizationChanged(() => changes++);
        Assert.Equal("Yes", TMCStrings.YES);
        Assert.Equal("Exit", sign.text);

        TMCOptions options = Game.Managers.m_options;
        options.m_language = SupportedLanguage.French;
        // Setting m_language alone is not enough; RefreshLanguage applies it, and the asserts
        // below expect French current, one change event and retranslated strings and signs.
        options.RefreshLanguage(Game.Managers);

        Assert.Equal("French", LocalizationManager.CurrentLanguage);
        Assert.Equal(SupportedLanguage.French, Game.Managers.GetCurrentLanguageEnum());
        Assert.Equal(1, changes);
        Assert.Equal("Oui", TMCStrings.YES);
        Assert.Equal("Sortie", sign.text);
        // Screens opened from now on read the new strings.
        ScreenTests.Screens.ShowModalDialogue("?", TMCModalDialogueScreen.Purpose.Query);
        // One frame lets the modal dialogue build its buttons before their labels are read.
        Game.Run(1);
        Assert.Equal("Oui", ScreenTests.TextAt("ModalCanvas", "ContinueButton/Continue").text);
        Assert.Equal("Non", ScreenTests.TextAt("ModalCanvas", "CancelButton/Cancel").text);
    }

    [Fact]
    public void LookupsFallBackAndReplaceTagsAndRepeatsChangeNothing()
    {
        // OK has an empty French entry. HINT marks its line break as NEWLINE in English and as a
        // backslash-n in French, and both are expected to come back as a real newline, with [Frob]
        // replaced by [F].
        ScreenTests.BootInWorld(() => Terms("OK", "OK", "", "HINT", "Press [Frob]NEWLINEto use", "Appuyez sur [Frob]\\npour utiliser"));
        int changes = 0;
        Game.Managers.m_eventsManager.RegisterDelegateLocalizationChanged(() => changes++);

        Assert.Equal("Press [F]\nto use", UtilityMethods.GetLocalizedString("HINT"));
        Assert.Equal("Press [F]\nto use", UtilityMethods.GetOptionallyLocalizedString("LOCALIZE:HINT"));
        // Text without the prefix is shown as written, newlines converted and tags left alone.
        Assert.Equal("Use [Frob]\nnow", UtilityMethods.GetOptionallyLocalizedString("Use [Frob]NEWLINEnow"));
        // A term the table lacks comes back empty in a shipping build.
        Assert.Equal("", UtilityMethods.GetLocalizedString("NO_SUCH_TERM"));

        // Asking for the language already in use returns false and fires no change event.
        Assert.False(Game.Managers.SetLocalizedLanguage(SupportedLanguage.English));
        Assert.Equal(0, changes);
        Assert.True(Game.Managers.SetLocalizedLanguage(SupportedLanguage.French));
        Assert.Equal("Appuyez sur [F]\npour utiliser", UtilityMethods.GetLocalizedString("HINT"));
        // A term with no French translation is empty in French.
        Assert.Equal("", TMCStrings.OK);
        // An integer cast to SupportedLanguage is rejected: the call returns false, French stays
        // current and no second event fires.
        Assert.False(Game.Managers.SetLocalizedLanguage((SupportedLanguage)9));
        Assert.Equal("French", LocalizationManager.CurrentLanguage);
        Assert.Equal(1, changes);
    }

    /// <summary>A destroyed localized sign no longer follows language changes.</summary>
    [Fact]
    public void ADestroyedLocalizedSignIsNotRewrittenWhenTheLanguageChanges()
    {
        TextMesh sign = null;
        ScreenTests.BootInWorld(() =>
        {
            Terms("SIGN_EXIT", "Exit", "Sortie");
            LocalizeTextMesh localize = new GameObject("Sign").AddComponent<LocalizeTextMesh>();
            localize.m_textMesh = sign = localize.gameObject.AddComponent<TextMesh>();
            localize.m_localiseString = "SIGN_EXIT";
        });
        Assert.Equal("Exit", sign.text);
        // Unity destroys objects at the end of the frame, so the frame run next makes the sign
        // gone before the language changes.
        Object.Destroy(sign.gameObject);
        Game.Run(1);

        Assert.True(Game.Managers.SetLocalizedLanguage(SupportedLanguage.French));
        Assert.Equal("Exit", sign.text);
    }
}
