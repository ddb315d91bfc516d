using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Xunit;

namespace TelbeLia.Tests
{
    /// <summary>MainActivity with the web helpers.</summary>
    public class MainTests : PhoneTest
    {
        [Fact]
        public void StartShowsTheLastVisitedSiteWithProgressWhileItLoads()
        {
            var crm = Fenlelin("Crm");
            var erp = Fenlelin("Erp");
            var screen = StartWith(Site("Crm", crm), Site("Erp", erp, lastVisit: true));
            Assert.Contains("[MainActivity] Erp", screen);
            Assert.Contains("progressbar_container RelativeLayout", screen);

            screen = Do("wait 100");
            Assert.Contains("webview WebView address " + erp + " title \"Erp home\"", screen);
            Assert.DoesNotContain("progressbar_container", screen);

            Assert.Contains("title \"Crm home\"", Do("link " + crm, "wait 100"));
            Assert.Contains("title \"Erp home\"", Do("back", "wait 100"));
            Assert.Contains("(home screen", Do("back"));
        }

        [Fact]
        public void WithoutALastVisitTheFirstSiteLoadsAndAnErrorToasts()
        {
            var screen = StartWith(Site("Down", "http://127.0.0.1:9/"), Site("Crm", Fenlelin("Crm")));
            Assert.Contains("[MainActivity] Down", screen);
            screen = Do("wait 100");
            Assert.Contains("toast: The page could not be loaded", screen);
            Assert.DoesNotContain("progressbar_container", screen);
        }

        [Fact]
        public void AnUntrustedCertificateIsCancelled()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            using var key = RSA.Create(2048);
            var request = new CertificateRequest("CN=127.0.0.1", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            using var certificate = new X509Certificate2(request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1)).Export(X509ContentType.Pfx));
            var handshakes = Task.Run(async () =>
            {
                for (var i = 0; i < 2; i++)
                {
                    using var client = await listener.AcceptTcpClientAsync();
                    using var tls = new SslStream(client.GetStream());
                    try { await tls.AuthenticateAsServerAsync(certificate); } catch (Exception) { }
                }
            });

            StartWith(Site("Self-signed", "https://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/"));
            var screen = Do("wait 200");
            Assert.Contains("webview WebView address (none)", screen);
            Assert.DoesNotContain("toast", screen);
            Assert.DoesNotContain("progressbar_container", screen);
            listener.Stop();
        }

        [Fact]
        public void TheDropdownSwitchesSiteAndTheChoiceIsRemembered()
        {
            var erp = Fenlelin("Erp");
            StartWith(Site("Crm", Fenlelin("Crm"), lastVisit: true), Site("Erp", erp));
            var screen = Do("wait 100", "tap switch_domain");
            Assert.Matches("choose 0:\\s+switchdomain_menu_background LinearLayout background #C5DEF3\\s+switchdomain_menu_txt TextView \"Crm\"", screen);
            Assert.Matches("choose 1:\\s+switchdomain_menu_background LinearLayout\\s+switchdomain_menu_txt TextView \"Erp\"", screen);

            screen = Do("choose 1", "wait 100");
            Assert.Contains("[MainActivity] Erp", screen);
            Assert.Contains("address " + erp + " title \"Erp home\"", screen);
            Assert.Contains("[MainActivity] Erp", Restart());

            Assert.Contains("[SettingsActivity]", Do("tap btn_settings"));
            Assert.Contains("(home screen", Do("back"));
        }

        [Fact]
        public void SignInIsAskedRememberedAndAskedAgainWhenTheStoredOneIsRejected()
        {
            var sec = Fenlelin("Sec", user: "bob", password: "pw");
            StartWith(Site("Sec", sec));
            Assert.Contains("dialog: This website asks you to sign in", Do("wait 100"));
            var screen = Do("type txt_username bob", "ok");
            Assert.Contains("toast: Please enter the user name and the password", screen);
            Assert.Contains("dialog: This website asks you to sign in", screen);

            Restart();
            screen = Do("wait 100", "type txt_username bob", "type txt_userpassword pw", "tap ckb_remember", "ok", "wait 100");
            Assert.Contains("title \"Sec home\"", screen);
            var stored = Path.Combine(DataDir, "windowsauth.xml");
            Assert.Contains("<PassWord>pw</PassWord>", File.ReadAllText(stored));

            Restart();
            screen = Do("wait 200");
            Assert.Contains("title \"Sec home\"", screen);
            Assert.DoesNotContain("dialog", screen);

            File.WriteAllText(stored, File.ReadAllText(stored).Replace(">pw<", ">old<"));
            Restart();
            screen = Do("wait 1000");
            Assert.Contains("dialog: This website asks you to sign in", screen);
            Assert.Contains("ckb_remember CheckBox \"Remember me\" checked", screen);
            Assert.Contains("title \"Sec home\"", Do("type txt_username bob", "type txt_userpassword pw", "ok", "wait 100"));
        }

        [Fact]
        public void LinksCallOpenOtherAppsDownloadAlertAndAskForTheLocation()
        {
            var crm = Fenlelin("Crm");
            StartWith(Site("Crm", crm));
            Do("wait 100");
            Assert.Contains("permission prompt: android.permission.CALL_PHONE", Do("link tel:123"));
            Assert.DoesNotContain("dialer", Do("deny"));
            Do("link tel:123");
            Assert.Contains("dialer: calling tel:123", Do("grant"));
            Assert.Contains("dialer: calling tel:456", Do("link tel:456"));

            Assert.Contains("toast: No app on this phone can open the link", Do("link alipays://x"));
            Assert.Contains("toast: No Activity found to handle Intent { act=android.intent.action.VIEW dat=weixin://x }", Do("link weixin://x"));
            Assert.Contains("browser: opening " + crm + "GeneratedResources/favicon.ico", Do("link " + crm + "GeneratedResources/favicon.ico", "wait 100"));
            Assert.Contains("toast: No app on this phone can open the link", Do("download blob:" + crm + "1"));

            Assert.Contains("dialog \"Message\": hi", Do("alert hi"));
            Assert.Contains("page: the alert was confirmed", Do("ok"));

            var origin = new Uri(crm).GetLeftPart(UriPartial.Authority) + "/";
            Assert.Contains("dialog \"Notice\": " + origin + " asks for the location of this phone. Allow it?", Do("locate"));
            Assert.Contains("page: location refused for " + origin, Do("cancel"));
            Assert.Contains("page: location allowed for " + origin, Do("locate", "ok"));
        }

        [Fact]
        public void FileInputsTakeAPhotoChooseAnImageOrPickFiles()
        {
            StartWith(Site("Crm", Fenlelin("Crm")));
            string a = Png(), b = Png();
            Do("wait 100", "camera " + a);
            Assert.Contains("choose 0: Take a photo", Do("upload image/*"));
            Assert.Contains("permission prompt: android.permission.CAMERA", Do("choose 0"));
            var screen = Do("grant");
            Assert.Matches("camera: photo written to content://com.fenlelin.telbelia.fileprovider/root/.*/Pictures/FenlelinCamera/Photo_", screen);
            var photo = new Uri(System.Text.RegularExpressions.Regex.Match(screen, "page received: (file://\\S+\\.jpg)$", System.Text.RegularExpressions.RegexOptions.Multiline).Groups[1].Value).LocalPath;
            Assert.Equal(File.ReadAllBytes(a), File.ReadAllBytes(photo));
            Assert.Matches("page received: file://.*Photo_.*\\.jpg", Do("upload image/*", "choose 0"));

            Assert.Contains("picker: choose a file of type image/*", Do("upload image/*", "choose 1"));
            Assert.Contains("page received: file://" + a, Do("result " + a));
            Assert.Contains("picker: choose files of type */*", Do("upload */* multiple"));
            Assert.Contains("page received: file://" + a + ", file://" + b, Do("result " + a + " " + b));
            Do("upload */*");
            Assert.Contains("page received: file://" + a + "\n", Do("result " + a + " " + b).Replace("\r", ""));
            Do("upload */*");
            screen = Do("back");
            Assert.Contains("page received: no file", screen);
            Assert.Contains("[MainActivity]", screen);
            Do("upload image/*");
            Assert.Contains("page received: no file", Do("back"));
        }

        [Fact]
        public void ADeniedCameraGivesThePageNoFile()
        {
            StartWith(Site("Crm", Fenlelin("Crm")));
            Do("wait 100", "upload image/*", "choose 0");
            var screen = Do("deny");
            Assert.Contains("toast: The camera may not be used", screen);
            Assert.Contains("page received: no file", screen);
        }
    }
}
