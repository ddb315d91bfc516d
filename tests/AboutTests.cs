using System.IO;
using Xunit;

namespace TelbeLia.Tests
{
    /// <summary>About and the policy pages, the two plain screens, the crash log.</summary>
    public class AboutTests : PhoneTest
    {
        [Fact]
        public void AboutListsTheCnPoliciesAndOpensEachAsAPage()
        {
            StartWith();
            var screen = Do("cancel", "tap btn_about");
            Assert.Contains("[AboutActivity] About", screen);
            Assert.Matches("row 0\\s+- TextView \"Privacy policy\"\\s+row 1\\s+- TextView \"User agreement\"\\s+row 2\\s+- TextView \"Open source licence\"", screen);

            screen = Do("item menuList 0", "wait 100");
            Assert.Contains("[PolicyWebViewActivity] Privacy policy", screen);
            Assert.Contains("address file:///android_asset/protocols/CN/PrivacyPolicy.html title \"Privacy policy\"", screen);
            screen = Do("link file:///android_asset/protocols/CN/UserAgreement.html", "wait 100");
            Assert.Contains("[PolicyWebViewActivity] Privacy policy", screen);
            Assert.Contains("address file:///android_asset/protocols/CN/UserAgreement.html", screen);

            Assert.Contains("[AboutActivity]", Do("up"));
            Assert.Contains("address file:///android_asset/protocols/CN/UserAgreement.html title \"User agreement\"", Do("item menuList 1", "wait 100"));
            Do("up");
            screen = Do("item menuList 2", "wait 100");
            Assert.Contains("[PolicyWebViewActivity] Open source licence", screen);
            Assert.Contains("address file:///android_asset/OpenSourceLicenses.html title \"Open source licence\"", screen);
            Do("up");
            Assert.Contains("[SettingsActivity]", Do("up"));
        }

        [Fact]
        public void TheOtherFlavourShowsThePrivacyPolicyAsText()
        {
            Config("{ \"language\": \"en\" }");
            StartWith();
            var screen = Do("cancel", "tap btn_about");
            Assert.Matches("row 0\\s+- TextView \"Privacy policy\"\\s+row 1\\s+- TextView \"Open source licence\"", screen);
            Assert.DoesNotContain("row 2", screen);

            screen = Do("item menuList 0");
            Assert.Contains("[PolicyTextViewActivity] Privacy policy", screen);
            Assert.Contains("privacyPolicyContent TextView \"TelbeLia keeps the addresses", screen);
            Do("up");
            Assert.Contains("[PolicyWebViewActivity] Open source licence", Do("item menuList 1"));
        }

        [Fact]
        public void ThePlainScreensShowTheirLayouts()
        {
            Assert.Contains("TextView \"TelbeLia keeps the addresses", Start("PrivacyPolicyActivity"));
            Assert.Contains("ZXing.Net.Mobile (Apache 2.0)", Restart("OpenSourceLicensesActivity"));
        }

        [Fact]
        public void AnExceptionLeavingAppCodeIsLoggedInARelease()
        {
            Agree();
            File.WriteAllText(Path.Combine(DataDir, "domains.xml"), "not xml");
            var screen = Start();
#if DEBUG
            Assert.Contains("TelbeLia has stopped: System.InvalidOperationException", screen);
#else
            var log = File.ReadAllText(Path.Combine(DataDir, "error.log"));
            Assert.Contains("An DateTime Of Exception Occurs:", log);
            Assert.Contains("Phone stand-in             TelbeLia developers             9", log);
            Assert.Contains("System.InvalidOperationException", log);
            Assert.False(Phone.Closed);
            Assert.Contains("[SplashActivity]", screen);
#endif
        }
    }
}
