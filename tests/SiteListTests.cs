using System.IO;
using System.Linq;
using Xunit;

namespace TelbeLia.Tests
{
    /// <summary>SettingsActivity, the site list.</summary>
    public class SiteListTests : PhoneTest
    {
        [Fact]
        public void RowsShowTheIconOrTheFirstLetterAndATapOpensTheSite()
        {
            // Crm gets a real 200x200 PNG, Erp no icon, and Page an icon file that is not an
            // image.
            var crm = Site("Crm", "http://127.0.0.1:9/Crm/");
            crm.Favico = "icon.png";
            File.Copy(Png(), Path.Combine(DataDir, "icon.png"));
            var page = Site("Page", "http://127.0.0.1:9/Page/");
            page.Favico = "page.png";
            // Not an image, so Page's row keeps an ImageView but shows no image size.
            File.WriteAllText(Path.Combine(DataDir, "page.png"), "<html>no icon here</html>");
            SaveSites(crm, Site("Erp", "http://127.0.0.1:9/Erp/", lastVisit: true), page);
            var screen = Start("SettingsActivity");
            Assert.Matches("favIco ImageView image 200x200\\s+menuText TextView \"Crm\"\\s+urlText TextView \"http://127.0.0.1:9/Crm/\"", screen);
            // Erp's Favico is empty, so its first letter is shown in a coloured box.
            Assert.Matches("noFavIco TextView \"E\" background textviewbackground\\s+menuText TextView \"Erp\"", screen);
            Assert.Matches("row 2\\s+favIco ImageView\\s+menuText TextView \"Page\"", screen);

            // A tap opens the site in MainActivity and moves the last-visit mark from Erp to Crm
            // in the saved order.
            Assert.Contains("[MainActivity] Crm", Do("item domain_list 0"));
            Assert.True(Sites[0].IsLastVisit);
            Assert.False(Sites[1].IsLastVisit);
            // Back from the main screen leaves the app instead of returning to the list.
            Assert.Contains("(home screen", Do("back"));
        }

        [Fact]
        public void AddRejectsAnEmptyOrMalformedAddressAndReportsTheTestKeyword()
        {
            // With no sites the add dialog opens by itself and asks only for an address, with no
            // name field.
            var screen = Start("SettingsActivity");
            Assert.Contains("dialog: Add a website", screen);
            Assert.DoesNotContain("edit_site_name", screen);
            Assert.Contains("toast: Please enter the address of the website", Do("ok"));
            Assert.Contains("toast: The address must start with http:// or https://", Do("tap domain_add", "type edit_site_address ftp://x", "ok"));
            Assert.Contains("toast: The address must start with http:// or https://", Do("tap domain_add", "type edit_site_address http://", "ok"));
            // This exact text makes the app report an exception to AppCenter and then validate the
            // address as usual.
            screen = Do("tap domain_add", "type edit_site_address I want exception", "ok");
            Assert.Contains("log E/AppCenter: tracked error System.Exception: I want exception", screen);
            Assert.Contains("toast: The address must start with http:// or https://", screen);
            // No rejected address writes the site file.
            Assert.False(File.Exists(Path.Combine(DataDir, "domains.xml")));
        }

        [Fact]
        public void AnUnreachableAddressIsSavedOnlyWhenConfirmed()
        {
            Start("SettingsActivity");
            // The dialog opened at start still has focus; port 9 has no listener, so the
            // reachability check fails.
            var screen = Do("type edit_site_address http://127.0.0.1:9/x", "ok");
            Assert.Contains("dialog \"Notice\": Cannot connect to http://127.0.0.1:9/x. Save it anyway?", screen);
            Do("cancel");
            Assert.False(File.Exists(Path.Combine(DataDir, "domains.xml")));

            // The second ok confirms the Notice dialog; with no page to read, the name falls back
            // to "Unknown app" and the letter U.
            screen = Do("tap domain_add", "type edit_site_address http://127.0.0.1:9/x", "ok", "ok");
            Assert.Matches("noFavIco TextView \"U\" background textviewbackground\\s+menuText TextView \"Unknown app\"", screen);
            Assert.Contains("toast: Website added", screen);
            Assert.Equal("Unknown app", Sites.Single().Name);
        }

        [Fact]
        public void FenlelinAppsAndPlainSitesAreNamedAndTheirIconsKept()
        {
            // A plain folder with a titled index page and a favicon, served by python3.
            var folder = Directory.CreateDirectory(Path.Combine(Dir, "site")).FullName;
            File.WriteAllText(Path.Combine(folder, "index.html"), "<html><head><title>Plain site</title></head><body>Hi</body></html>");
            File.Copy(Png(), Path.Combine(folder, "favicon.ico"));
            // An old Fenlelin app serves its icon under Resources/ and not GeneratedResources/, as
            // the icon URLs below show.
            string crm = Fenlelin("Crm"), old = Fenlelin("Old", old: true), plain = PlainSite(folder);

            Start("SettingsActivity");
            // The first add uses the dialog shown at start; later ones reopen it with domain_add.
            Do("type edit_site_address " + crm, "ok");
            Do("tap domain_add", "type edit_site_address " + old, "ok");
            var screen = Do("tap domain_add", "type edit_site_address " + plain, "ok");
            Assert.Contains("toast: Website added", screen);

            var sites = Sites;
            // Fenlelin sites take the app name and the plain site takes its page title.
            Assert.Equal(new[] { "Crm", "Old", "Plain site" }, sites.Select(s => s.Name));
            Assert.Equal(new[] { crm + "GeneratedResources/favicon.ico", old + "Resources/favicon.ico", plain + "/favicon.ico" }, sites.Select(s => s.FavIcoUrl));
            // Each icon was downloaded into the data folder under its Favico name.
            Assert.All(sites, s => Assert.True(File.Exists(Path.Combine(DataDir, s.Favico))));
            screen = Restart("SettingsActivity");
            // After a restart the icons come from the saved files: Crm's decodes to 1x1, the plain
            // site's PNG to 200x200.
            Assert.Matches("favIco ImageView image 1x1\\s+menuText TextView \"Crm\"", screen);
            Assert.Matches("favIco ImageView image 200x200\\s+menuText TextView \"Plain site\"", screen);
        }

        [Fact]
        public void ALongPressModifiesOrDeletesASite()
        {
            var crm = Fenlelin("Crm");
            SaveSites(Site("Crm", crm), Site("Erp", "http://127.0.0.1:9/Erp/"));
            Start("SettingsActivity");
            // A long press offers choice 0 to modify and choice 1 to delete.
            Assert.Contains("choose 0: Modify", Do("hold domain_list 0"));
            var screen = Do("choose 0");
            Assert.Contains("dialog \"Edit the website\"", screen);
            Assert.Contains("edit_site_name EditText \"Crm\"", screen);
            Assert.Contains("edit_site_address EditText \"" + crm + "\"", screen);
            // Clearing the name and confirming is refused with a toast.
            Assert.Contains("toast: Please enter the name of the website", Do("type edit_site_name", "ok"));

            screen = Do("hold domain_list 0", "choose 0", "type edit_site_name My CRM", "ok");
            Assert.Contains("toast: Website updated", screen);
            Assert.Contains("menuText TextView \"My CRM\"", screen);

            // Deleting happens without a further dialog and keeps the remaining order.
            screen = Do("hold domain_list 1", "choose 1");
            Assert.Contains("toast: Website deleted", screen);
            Assert.Equal(new[] { "My CRM" }, Sites.Select(s => s.Name));
        }

        [Fact]
        public void ManageModeSelectsAndDeletesSeveralSites()
        {
            SaveSites(Site("A", "http://127.0.0.1:9/a"), Site("B", "http://127.0.0.1:9/b"), Site("C", "http://127.0.0.1:9/c"));
            Start("SettingsActivity");
            // Manage mode relabels the button Done, shows a zero count, disables Delete, and a
            // long press opens no dialog.
            var screen = Do("tap manage");
            Assert.Contains("manage Button \"Done\"", screen);
            Assert.Contains("select_count TextView \"0\"", screen);
            Assert.Contains("domain_delete Button \"Delete\" disabled", screen);
            Assert.Contains("selectCheckBox CheckBox unchecked", screen);
            Assert.DoesNotContain("dialog", Do("hold domain_list 0"));

            // In manage mode a row tap toggles its check box instead of opening the site.
            screen = Do("item domain_list 2", "item domain_list 0");
            Assert.Contains("select_count TextView \"2\"", screen);
            // Delete becomes enabled and coloured once anything is selected.
            Assert.Contains("domain_delete Button \"Delete\" background #F1765E", screen);
            Assert.Contains("select_all CheckBox unchecked", screen);
            // Selecting the last unselected row checks select_all by itself.
            Assert.Contains("select_all CheckBox checked", Do("item domain_list 1"));
            // With all rows selected, select_all clears every row; tapped again, it selects all
            // three.
            Assert.Contains("select_count TextView \"0\"", Do("tap select_all"));
            Assert.Contains("select_count TextView \"3\"", Do("tap select_all"));

            // Unselecting B leaves A and C, so only B remains after the delete.
            screen = Do("item domain_list 1", "tap domain_delete");
            Assert.Contains("toast: Selected websites deleted", screen);
            Assert.Equal(new[] { "B" }, Sites.Select(s => s.Name));
            // Leaving manage mode removes the selection controls.
            screen = Do("tap manage");
            Assert.Contains("manage Button \"Manage\"", screen);
            Assert.DoesNotContain("select_all", screen);
            Assert.Contains("(home screen", Do("back"));
        }

        [Fact]
        public void AScannedQrCodeFillsTheAddress()
        {
            Start("SettingsActivity");
            // The scan icon asks for the camera permission first; a denial ends with a toast.
            Assert.Contains("permission prompt: android.permission.CAMERA", Do("tap ic_clear_or_scan_address"));
            Assert.Contains("toast: The camera may not be used", Do("deny"));

            // "camera" sets the frame the scanner reads; the percent-encoded space comes back
            // decoded in the field.
            Do("camera " + Png("http://example.com/a%20b"), "tap ic_clear_or_scan_address");
            var screen = Do("grant");
            Assert.Contains("edit_site_address EditText \"http://example.com/a b\"", screen);
            // Once the field holds text, the clear icon replaces the scan icon; clearing brings
            // the scan icon back.
            Assert.Contains("clear_search_key_image ImageView", screen);
            Assert.DoesNotContain("ic_clear_or_scan_address", screen);
            screen = Do("tap clear_search_key_image");
            // Carriage returns are dropped so the check holds with either line ending; an empty
            // field ends its line with no quoted text.
            Assert.Contains("edit_site_address EditText\n", screen.Replace("\r", ""));
            Assert.Contains("ic_clear_or_scan_address", screen);

            // No permission prompt this time; scanned text that is not a web address gets the same
            // refusal as typed text.
            screen = Do("camera " + Png("hello"), "tap ic_clear_or_scan_address");
            Assert.Contains("toast: The address must start with http:// or https://", screen);
            Assert.Contains("toast: No code was recognised", Do("camera " + Png(), "tap ic_clear_or_scan_address"));
        }

        [Fact]
        public void BackTwiceWithinTwoSecondsEndsTheAppWhenTheListIsEmpty()
        {
            Start("SettingsActivity");
            // Closes the add dialog, leaving an empty list on screen.
            Do("cancel");
            Assert.Contains("toast: Press Back again to exit", Do("back"));
            // After 2000 ms the next Back counts as a first press again, while one 1999 ms later
            // ends the app.
            Assert.Contains("toast: Press Back again to exit", Do("wait 2000", "back"));
            Assert.Contains("the app ended", Do("wait 1999", "back"));
            Assert.True(Phone.Closed);
        }
    }
}
