using System;
using System.IO;
using Nortevik.Localization;
using NowhereProphet.Menu;
using NowhereProphet.Views;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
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
            Assert.Equal("NO_SUCH_KEY", Localizer.Get("NO_SUCH_KEY"));
            Assert.Null(Localizer.Get("NO_SUCH_KEY", false));

            // a language without files reads the English ones
            Localizer.ChangeLanguage("fr");
            Assert.Equal("en", Localizer.currentIsoCode);
            Assert.Equal("Back", LocaStrings.back);
        }

        [Fact]
        public void SwitchingTheLanguageInTheOptionsUpdatesTheLocalizedComponents()
        {
            string res = Path.Combine(Path.GetTempPath(), "nwp-res-" + Guid.NewGuid().ToString("N"));
            string original = Environment.GetEnvironmentVariable("NWP_RESOURCES");
            foreach (var file in Directory.GetFiles(original, "*", SearchOption.AllDirectories))
            {
                var target = Path.Combine(res, Path.GetRelativePath(original, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            File.WriteAllText(Path.Combine(res, "Translations/de.txt"), "\"BUTTON_CLOSE\" \"Schließen\"\n\"TEXT_COST\" \"Kosten \\\"gesamt\\\"\"\n\"LANGUAGE\" \"Deutsch\"\n");
            File.WriteAllText(Path.Combine(res, "Translations/de_cards.txt"), "\"CARD_STRIKE_NAME\" \"Schlag\"\n");
            Directory.CreateDirectory(Path.Combine(res, "Flags"));
            File.WriteAllText(Path.Combine(res, "Flags/de.png"), "");
            File.WriteAllText(Path.Combine(res, "LocalizedBits.json"), @"{ ""m_Components"": [
                { ""m_Script"": ""Image"" },
                { ""m_Script"": ""LocalizedUIImage"", ""img"": { ""m_Ref"": "":Image"" }, ""sprites"": [ { ""isoCode"": ""de"", ""sprite"": ""Flags/de"" } ] } ],
              ""m_Children"": [ { ""m_Name"": ""Label"", ""m_Components"": [ { ""m_Script"": ""TextMeshProUGUI"" }, { ""m_Script"": ""LocalizedTextMeshProUGUI"", ""key"": ""BUTTON_CLOSE"" } ] } ] }");
            Environment.SetEnvironmentVariable("NWP_RESOURCES", res);
            try
            {
                Localizer.ChangeLanguage("en");
                EngineHost.RegisterScene(41, "Options", () =>
                {
                    new GameObject("TooltipManager", typeof(TooltipManager));
                    new GameObject("Options", typeof(OptionsScreen));
                    UnityEngine.Object.Instantiate(Resources.Load<GameObject>("LocalizedBits"));
                });
                SceneManager.LoadScene(41);
                EngineHost.RunFrames(1);
                var label = GameObject.Find("Label").GetComponent<TextMeshProUGUI>();
                var flag = UnityEngine.Object.FindObjectOfType<LocalizedUIImage>().GetComponent<Image>();
                Assert.Equal("Close", label.text);

                var options = UnityEngine.Object.FindObjectOfType<OptionsScreen>();
                options.Init(null);
                options.SetLanguage("de");
                Assert.Equal("Schließen", label.text);
                Assert.Equal("de", flag.overrideSprite.name);
                Assert.Equal("Kosten \"gesamt\"", LocaStrings.cost);
                Assert.Equal("Schlag", Localizer.Get("CARD_STRIKE_NAME"));
                Assert.Equal("Back", LocaStrings.back);
                Assert.Equal("de", PlayerPrefs.GetString("languageISOCode"));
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
