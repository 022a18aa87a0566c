/*
 * Checks how keys become text: LocaStrings and Localizer read the language files, fall back to the
 * English files, and as a last resort return the key itself. The second test builds its own
 * resources directory, adds small German and French translation files, and switches the language
 * through the options screen, checking that an on-screen label and the string lookups change at
 * once. Its finally block restores English, the NWP_RESOURCES variable and the disk, so later
 * tests read the shipped resources.
 */
using System;
using System.IO;
using Nortevik.Localization;
using NowhereProphet.Help;
using NowhereProphet.Menu;
using NowhereProphet.Views;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace NowhereProphet.Tests
{
    public class LocalizationTests : EngineTestBase
    {
        [Fact]
        public void LocaStringsComeFromTheLanguageFilesWithTheKeyAsLastFallback()
        {
            Localizer.ChangeLanguage("en");
            Assert.Equal("Close", LocaStrings.close);
            Assert.Equal("1 follower", LocaStrings.NumFollowers(1));
            Assert.Equal("3 followers", LocaStrings.NumFollowers(3));
            Assert.Equal("Strike", Localizer.Get("CARD_STRIKE_NAME"));
            // A missing key comes back as the key itself; passing false returns null instead.
            Assert.Equal("NO_SUCH_KEY", Localizer.Get("NO_SUCH_KEY"));
            Assert.Null(Localizer.Get("NO_SUCH_KEY", false));

            // a language without files reads the English ones
            Localizer.ChangeLanguage("fr");
            Assert.Equal("fr", Localizer.currentIsoCode);
            Assert.Equal("Back", LocaStrings.back);
        }

        [Fact]
        public void SwitchingTheLanguageInTheOptionsUpdatesTheLocalizedComponents()
        {
            // A fresh directory per run, so parallel or repeated runs never share files.
            string res = Path.Combine(Path.GetTempPath(), "nwp-res-" + Guid.NewGuid().ToString("N"));
            string original = Environment.GetEnvironmentVariable("NWP_RESOURCES");
            // Copies every shipped resource, keeping the relative paths; GetFiles throws if
            // NWP_RESOURCES is not set.
            foreach (var file in Directory.GetFiles(original, "*", SearchOption.AllDirectories))
            {
                var target = Path.Combine(res, Path.GetRelativePath(original, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            // Each line holds a quoted key and a quoted value; the TEXT_COST entry has escaped
            // quotes inside its value, and the assert below expects them read as plain quote
            // marks.
            File.WriteAllText(Path.Combine(res, "Translations/de.txt"), "\"HELPARCHIVE_BASICS_TITLE\" \"Grundlagen\"\n\"TEXT_COST\" \"Kosten \\\"gesamt\\\"\"\n\"LANGUAGE\" \"Deutsch\"\n");
            File.WriteAllText(Path.Combine(res, "Translations/de_cards.txt"), "\"CARD_STRIKE_NAME\" \"Schlag\"\n");
            // French gets only a cards file, so its other strings must come from the English
            // files.
            File.WriteAllText(Path.Combine(res, "Translations/fr_cards.txt"), "\"CARD_STRIKE_NAME\" \"Frappe\"\n");
            // Set before any scene loads, so the copied directory is the one the program reads
            // from.
            Environment.SetEnvironmentVariable("NWP_RESOURCES", res);
            try
            {
                Localizer.ChangeLanguage("en");
                Program.RegisterScenes();
                SceneManager.LoadScene(1);
                EngineHost.RunFrames(60);
                MenuController menu = UnityEngine.Object.FindObjectOfType<MenuController>();
                menu.ShowHelp();
                EngineHost.RunFrames(60);
                var label = UnityEngine.Object.FindObjectOfType<HelpArchivePageButton>().GetComponentInChildren<TextMeshProUGUI>();
                Assert.Equal("Basics", label.text);
                menu.ShowOptions();
                EngineHost.RunFrames(60);

                // No frames run after the switch; the label text must already have changed when
                // SetLanguage returns.
                menu.optionsScreen.SetLanguage("de");

                Assert.Equal("Grundlagen", label.text);
                Assert.Equal("Kosten \"gesamt\"", LocaStrings.cost);
                Assert.Equal("Schlag", Localizer.Get("CARD_STRIKE_NAME"));
                Assert.Equal("Back", LocaStrings.back);
                // The choice is kept in PlayerPrefs, under the key a later start reads.
                Assert.Equal("de", PlayerPrefs.GetString("languageISOCode"));

                // a language with only some of its files reads English where a file is missing
                menu.optionsScreen.SetLanguage("fr");
                Assert.Equal("Frappe", Localizer.Get("CARD_STRIKE_NAME"));
                Assert.Equal("Back", LocaStrings.back);
            }
            finally
            {
                Localizer.ChangeLanguage("en");
                Environment.SetEnvironmentVariable("NWP_RESOURCES", original);
                Directory.Delete(res, true);
            }
        }
    }
}
