/*
 * Gives each test a fresh phone with its own temporary device folder and a Phone built from the
 * app assembly, then boots the app, sends it commands and returns the rendered screen as text.
 * Before any launch, helpers can seed what the app reads on start: the consent preference, the
 * saved site list, or a copied assets folder with a replaced config.json. Other helpers start
 * local Fenlelin servers or python3 web servers on free loopback ports and draw PNG camera frames.
 * Dispose kills and disposes every server started and deletes the device folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using FenlelinServer;
using PhoneStandIn;
using SkiaSharp;
using Xunit;
using ZXing;
using ZXing.Common;

// App and phone state is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TelbeLia.Tests
{
    /// <summary>A phone with its own device folder, driven by the start program's commands.</summary>
    public abstract class PhoneTest : IDisposable
    {
        /// <summary>
        /// Deleted in Dispose; Restart reuses it, so preferences and saved sites outlive a restart
        /// within one test.
        /// </summary>
        protected readonly string Dir = Directory.CreateTempSubdirectory("telbelia").FullName;
        protected Phone Phone;
        /// <summary>
        /// Servers from Fenlelin and PlainSite; processes among them are killed before being
        /// disposed.
        /// </summary>
        readonly List<IDisposable> servers = new List<IDisposable>();

        protected PhoneTest()
        {
            // A new process: no config read yet.
            typeof(ConfigHelper).GetProperty(nameof(ConfigHelper.Config)).SetValue(null, null);
            // The device state lives under Dir, so a Phone built on the same folder later sees the
            // same files.
            Phone = new Phone(typeof(Resource).Assembly, Dir);
        }

        /// <summary>
        /// domains.xml and downloaded icon files are stored here, so tests read and plant files in
        /// this folder.
        /// </summary>
        protected string DataDir => Phone.BaseContext.GetExternalFilesDir("/data").ToString();

        protected string Start(string activity = null)
        {
            // A null activity boots from the launcher, as a user would; a name starts that
            // activity directly.
            Phone.Boot(activity);
            return Phone.Screen();
        }

        /// <summary>The app started again on the same phone.</summary>
        protected string Restart(string activity = null)
        {
            // Keeps any assets folder set by Config on the new Phone, so the replaced config.json
            // is still used.
            var assets = Phone.AssetsDir;
            Phone = new Phone(typeof(Resource).Assembly, Dir) { AssetsDir = assets };
            return Start(activity);
        }

        protected string Do(params string[] commands)
        {
            // Commands run in order and only the screen after the last one is returned.
            foreach (var command in commands) Phone.Do(command);
            return Phone.Screen();
        }

        /// <summary>The consent was given earlier.</summary>
        protected void Agree() => Phone.BaseContext.GetSharedPreferences("privacyPolicy", Android.Content.FileCreationMode.Private).Edit().PutBoolean("hasRead", true).Commit();

        /// <summary>The app's assets with another config.json (null: none).</summary>
        protected void Config(string json)
        {
            // Every file of the current assets is copied into Dir/assets under the same relative
            // path.
            var assets = Path.Combine(Dir, "assets");
            foreach (var file in Directory.GetFiles(Phone.AssetsDir, "*", SearchOption.AllDirectories))
            {
                var copy = Path.Combine(assets, Path.GetRelativePath(Phone.AssetsDir, file));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            // File.Delete does nothing when the file is missing, so assets without a config.json
            // also work.
            File.Delete(Path.Combine(assets, "config.json"));
            // With null the copied assets hold no config.json at all.
            if (json != null) File.WriteAllText(Path.Combine(assets, "config.json"), json);
            Phone.AssetsDir = assets;
        }

        /// <summary>
        /// An empty Favico means no icon file, so the row shows the name's first letter.
        /// </summary>
        protected static DomainListModel Site(string name, string url, bool lastVisit = false) =>
            new DomainListModel { Name = name, Url = url, IsLastVisit = lastVisit, Favico = "" };

        /// <summary>
        /// Saves through the app's own FileHelper, so the file has the app's format; with no sites
        /// an empty list is written.
        /// </summary>
        protected void SaveSites(params DomainListModel[] sites) => new FileHelper(Phone.BaseContext, FileHelper.FILENAME).SaveDomainsXML(sites.ToList());
        /// <summary>
        /// Read again from the file on each access, so it shows what the app last saved.
        /// </summary>
        protected List<DomainListModel> Sites => new FileHelper(Phone.BaseContext, FileHelper.FILENAME).ReadDomainsXml();

        /// <summary>The consent given, these sites saved, then the app started from its launcher.</summary>
        protected string StartWith(params DomainListModel[] sites)
        {
            Agree();
            SaveSites(sites);
            return Start();
        }

        /// <summary>A Fenlelin server stand-in on a free port; gives the web app's address.</summary>
        protected string Fenlelin(string app, bool old = false, string user = null, string password = null)
        {
            var port = FreePort();
            // The page title is the app name plus " home"; user and password are passed on when
            // given.
            servers.Add(new Server(port, app, app + " home", old, user, password));
            // The address ends in "/app/", so icon paths are appended directly, e.g. crm +
            // "GeneratedResources/favicon.ico".
            return "http://127.0.0.1:" + port + "/" + app + "/";
        }

        /// <summary>python3's http.server on a folder; gives its address.</summary>
        protected string PlainSite(string folder)
        {
            var port = FreePort();
            var server = Process.Start(new ProcessStartInfo("python3", $"-m http.server {port} --bind 127.0.0.1 --directory {folder}") { RedirectStandardError = true, RedirectStandardOutput = true });
            servers.Add(server);
            // Tries a TCP connect up to 100 times, 100 ms apart (about 10 s), until the server
            // listens; the address is returned either way.
            for (var tries = 0; tries < 100; tries++)
            {
                try { new TcpClient("127.0.0.1", port).Dispose(); break; }
                catch (SocketException) { System.Threading.Thread.Sleep(100); }
            }
            // No trailing slash here, so callers append "/favicon.ico".
            return "http://127.0.0.1:" + port;
        }

        protected static int FreePort()
        {
            // Port 0 lets the OS choose an unused loopback port; the listener is stopped so a
            // server can bind it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>A PNG frame holding a QR code of the text, or nothing but white.</summary>
        protected string Png(string qrText = null)
        {
            // A Guid name keeps several frames in one test apart.
            var path = Path.Combine(Dir, Guid.NewGuid() + ".png");
            using var bitmap = new SKBitmap(200, 200);
            // With no text the frame stays all white, which holds no code to recognise.
            bitmap.Erase(SKColors.White);
            if (qrText != null)
            {
                var code = new BarcodeWriterPixelData { Format = BarcodeFormat.QR_CODE, Options = new EncodingOptions { Width = 200, Height = 200 } }.Write(qrText);
                // ZXing pixel data has 4 bytes per pixel; a zero first byte marks a dark module,
                // which is painted black.
                for (var y = 0; y < code.Height; y++)
                    for (var x = 0; x < code.Width; x++)
                        if (code.Pixels[(y * code.Width + x) * 4] == 0) bitmap.SetPixel(x, y, SKColors.Black);
            }
            File.WriteAllBytes(path, bitmap.Encode(SKEncodedImageFormat.Png, 100).ToArray());
            return path;
        }

        public void Dispose()
        {
            foreach (var server in servers)
            {
                // Disposing a Process object does not stop the process, so it is killed first.
                if (server is Process process) process.Kill();
                server.Dispose();
            }
            // Recursive, so everything the app wrote to the device folder goes too.
            Directory.Delete(Dir, true);
        }
    }
}
