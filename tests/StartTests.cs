/*
 * Tests what the app does at launch: the consent dialog and its policy links, remembering the
 * answer, config.json's language deciding whether consent is asked, and routing to the site list
 * or the main screen by the saved sites, with or without the startup screen's delay. Restart
 * launches again on the same device folder to see what a second start keeps.
 */
using Xunit;

namespace TelbeLia.Tests
{
    /// <summary>The launcher, StartupActivity, the consent dialog and the routing.</summary>
    public class StartTests : PhoneTest
    {
        [Fact]
        public void ConsentLinksOpenThePoliciesAndDisagreeingAsksAgainNextStart()
        {
            // No consent is stored yet, so the launcher shows the consent dialog after AppCenter
            // starts.
            var screen = Start();
            Assert.Contains("log I/AppCenter: started with Analytics, Crashes", screen);
            Assert.DoesNotContain("other launcher", screen);
            Assert.Contains("customDialogTitleTxtView TextView \"User agreement and privacy policy\"", screen);
            Assert.Contains("the [《User agreement》] and the [《Privacy policy》]", screen);

            // Content spans 0 and 1 open the two policy pages from the app assets; up returns to
            // the dialog.
            screen = Do("span customDialogContentTxtView 0", "wait 100");
            Assert.Contains("[PolicyWebViewActivity] User agreement", screen);
            Assert.Contains("address file:///android_asset/protocols/CN/UserAgreement.html title \"User agreement\"", screen);
            Assert.Contains("customerDialog_PositiveButton", Do("up"));
            screen = Do("span customDialogContentTxtView 1", "wait 100");
            Assert.Contains("[PolicyWebViewActivity] Privacy policy", screen);
            Assert.Contains("address file:///android_asset/protocols/CN/PrivacyPolicy.html title \"Privacy policy\"", screen);
            Do("up");

            // Disagreeing leaves to the home screen and stores nothing, so the next start asks
            // again.
            Assert.Contains("(home screen", Do("tap customerDialog_NegittiveButton"));
            Assert.Contains("customerDialog_PositiveButton Button \"Agree\"", Restart());
        }

        [Fact]
        public void AgreeingIsRememberedAndAnAppWithoutSitesOpensTheSiteList()
        {
            Start();
            // Agreeing with no saved sites goes to the site list with the add dialog open.
            var screen = Do("tap customerDialog_PositiveButton");
            Assert.Contains("[SettingsActivity]", screen);
            Assert.Contains("dialog: Add a website", screen);

            screen = Restart();
            Assert.DoesNotContain("customerDialog", screen);
            Assert.Contains("[SettingsActivity]", screen);
        }

        [Theory]
        [InlineData("{ \"language\": \"en\" }")]
        [InlineData("{ \"language\": ")]
        [InlineData("{ }")]
        [InlineData(null)]
        public void AnyConfigButCnAsksNoConsent(string config)
        {
            // Covers language en, truncated JSON, no language key and no config.json; each yields
            // Language.Other and no consent dialog.
            Config(config);
            var screen = Start();
            Assert.Equal(Language.Other, ConfigHelper.Config.Language);
            Assert.DoesNotContain("customerDialog", screen);
            Assert.Contains("[SettingsActivity]", screen);
        }

        [Fact]
        public void AnEmptySiteListOpensTheSiteListAndSitesOpenTheMainScreen()
        {
            // StartWith agrees first, so only the site list decides the route.
            Assert.Contains("[SettingsActivity]", StartWith());
            SaveSites(Site("Crm", "http://127.0.0.1:9/Crm/"));
            Assert.Contains("[MainActivity] Crm", Restart());
        }

        [Fact]
        public void StartupShowsItsLayoutForOneAndAHalfSecondsThenRoutes()
        {
            SaveSites(Site("Crm", "http://127.0.0.1:9/Crm/"));
            // Started directly at StartupActivity, which routes on its own once the delay ends.
            var screen = Start("StartupActivity");
            Assert.Contains("[StartupActivity]", screen);
            Assert.Contains("- TextView \"TelbeLia\"", screen);
            // At 1499 ms the startup screen is still shown; one more millisecond routes to the
            // main screen.
            Assert.Contains("[StartupActivity]", Do("wait 1499"));
            Assert.Contains("[MainActivity] Crm", Do("wait 1"));
            Assert.Contains("(home screen", Do("back"));

            // An empty list routes to the site list after the same delay.
            SaveSites();
            Restart("StartupActivity");
            Assert.Contains("[SettingsActivity]", Do("wait 1500"));
            // The about button lists the privacy policy first, then the user agreement.
            Assert.Matches("row 0\\s+- TextView \"Privacy policy\"\\s+row 1\\s+- TextView \"User agreement\"", Do("cancel", "tap btn_about"));
        }
    }
}
