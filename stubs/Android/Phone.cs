// The phone stand-in: what Android and the phone do for the app. It starts the application and
// its activities from their attributes, keeps the back stack, runs a main looper whose time moves
// only when told, builds views from the layout XML, and plays the phone's other apps (dialer,
// browser, camera, file picker) and its permission prompts. Do() takes the user's commands and
// Screen() draws the screen as text; the start program (stubs/Device) joins the two.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Webkit;
using Android.Widget;

namespace PhoneStandIn
{
    public class Phone
    {
        public static readonly XNamespace AndroidXml = "http://schemas.android.com/apk/res/android";

        readonly Assembly app;
        readonly Dictionary<int, string> names = new Dictionary<int, string>();
        readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        readonly Dictionary<string, string> strings = new Dictionary<string, string>();
        readonly List<(long Due, long Seq, Action Action)> tasks = new List<(long, long, Action)>();
        long seq;
        (Activity Activity, string[] Permissions, int Code)? prompt;
        (Activity Activity, int Code, bool Multiple)? picker;

        public static Phone Current { get; private set; }

        /// <summary>The phone's storage: external files, public Pictures, shared preferences.</summary>
        public string Dir { get; }
        /// <summary>Where the app's package lies: its dll, Resources, Assets, manifest and R.txt.</summary>
        public string AppDir { get; }
        public string AssetsDir { get; set; }
        public XDocument Manifest { get; }
        public string Package { get; }
        public Application Application { get; private set; }
        public Context BaseContext { get; } = new Context();
        public List<Activity> Stack { get; } = new List<Activity>();
        public List<Dialog> Dialogs { get; } = new List<Dialog>();
        public List<string> Toasts { get; } = new List<string>();
        /// <summary>What the other apps and the page were asked to do, the log, and why the app ended.</summary>
        public List<string> Events { get; } = new List<string>();
        public HashSet<string> Granted { get; }
        /// <summary>The PNG file the camera sees.</summary>
        public string CameraFrame { get; set; }
        public bool Closed { get; private set; }
        public long Now { get; private set; }
        string PermissionsFile => Path.Combine(Dir, "permissions");

        public Phone(Assembly app, string dir)
        {
            Current = this;
            this.app = app;
            Dir = dir;
            AppDir = Path.GetDirectoryName(app.Location);
            AssetsDir = Path.Combine(AppDir, "Assets");
            Directory.CreateDirectory(dir);
            foreach (var f in File.ReadLines(Path.Combine(AppDir, "R.txt")).Select(l => l.Split(' ')).Where(f => f[0] == "int"))
            {
                var value = Convert.ToInt32(f[3], 16);
                names[value] = f[2];
                ids[f[1] + "/" + f[2]] = value;
            }
            foreach (var file in Directory.GetFiles(Path.Combine(AppDir, "Resources", "values")))
                foreach (var s in XDocument.Load(file).Root.Elements("string"))
                    strings[(string)s.Attribute("name")] = Regex.Replace(s.Value, @"\\(.)", m => m.Groups[1].Value == "n" ? "\n" : m.Groups[1].Value);
            Manifest = XDocument.Load(Path.Combine(AppDir, "Properties", "AndroidManifest.xml"));
            Package = (string)Manifest.Root.Attribute("package");
            Granted = new HashSet<string>(File.Exists(PermissionsFile) ? File.ReadAllLines(PermissionsFile) : new string[0]);
            AndroidEnvironment.ClearHandlers();
        }

        /// <summary>Starts the app as the phone's launcher does: the named activity, else the first launcher by class name.</summary>
        public void Boot(string activityName = null)
        {
            var types = app.GetTypes();
            var launchers = types.Where(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true).OrderBy(t => t.Name).ToList();
            var activity = activityName == null ? launchers.First()
                : types.FirstOrDefault(t => t.Name == activityName && t.GetCustomAttribute<ActivityAttribute>() != null)
                  ?? throw new ArgumentException("no activity " + activityName + "; the app has " + string.Join(", ", types.Where(t => t.GetCustomAttribute<ActivityAttribute>() != null).Select(t => t.Name)));
            if (activityName == null && launchers.Count > 1)
                Events.Add("other launcher: " + string.Join(", ", launchers.Skip(1).Select(t => t.Name)) + " (start with its name)");
            Run(() =>
            {
                var type = types.FirstOrDefault(t => t.GetCustomAttribute<ApplicationAttribute>() != null);
                // With no class marked [Application], type is null and CreateInstance throws, so
                // the app stops. Android would run a plain Application instead.
                Application = (Application)Activator.CreateInstance(type, IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
                Application.OnCreate();
            });
            Post(() => Launch(activity, new Intent(Intent.ActionMain)));
            RunDue();
        }

        // ---- the main looper ----

        public void Post(Action action, long delayMillis = 0) => tasks.Add((Now + delayMillis, seq++, action));

        public void RunDue()
        {
            while (!Closed && tasks.Any(t => t.Due <= Now))
            {
                var task = tasks.Where(t => t.Due <= Now).OrderBy(t => t.Due).ThenBy(t => t.Seq).First();
                tasks.Remove(task);
                Run(task.Action);
            }
        }

        public void Advance(long millis)
        {
            var end = Now + millis;
            RunDue();
            while (!Closed && tasks.Any(t => t.Due <= end))
            {
                Now = tasks.Min(t => t.Due);
                RunDue();
            }
            Now = end;
        }

        /// <summary>Runs app code as the runtime does: an exception that escapes goes to
        /// AndroidEnvironment.UnhandledExceptionRaiser, and unhandled there it ends the app.</summary>
        public void Run(Action action)
        {
            if (Closed) return;
            try
            {
                action();
            }
            catch (AppExit)
            {
                Close("the app ended");
            }
            catch (Exception e)
            {
                if (!AndroidEnvironment.Raise(e))
                {
                    Console.Error.WriteLine(e);
                    Close("TelbeLia has stopped: " + e.GetType().FullName + ": " + e.Message);
                }
            }
        }

        void Close(string why)
        {
            Closed = true;
            Events.Add(why);
            Stack.Clear();
            Dialogs.Clear();
            tasks.Clear();
        }

        class AppExit : Exception { }
        internal void Exit() => throw new AppExit();

        internal int Logcat(string level, string tag, string message)
        {
            Events.Add("log " + level + "/" + tag + ": " + message);
            return 0;
        }

        // ---- resources ----

        public string Name(int id) => names.TryGetValue(id, out var name) ? name : id.ToString();
        internal string GetString(int id) => strings[names[id]];

        internal View Inflate(Context context, int layout)
        {
            // Only the plain layout folder is searched, with no configuration qualifiers such as
            // layout-land, which Android would choose among.
            var file = Directory.GetFiles(Path.Combine(AppDir, "Resources", "layout"))
                .First(f => string.Equals(Path.GetFileNameWithoutExtension(f), names[layout], StringComparison.OrdinalIgnoreCase));
            return Build(context, XDocument.Load(file).Root);
        }

        View Build(Context context, XElement e)
        {
            var name = e.Name.LocalName;
            // An element naming no known class becomes a plain ViewGroup or View, unlike Android's
            // inflater, which throws an InflateException.
            var type = (from n in name.Contains('.') ? new[] { name } : new[] { "Android.Widget." + name, "Android.Webkit." + name, "Android.Views." + name }
                        from a in AppDomain.CurrentDomain.GetAssemblies()
                        let t = a.GetType(n, false, true)
                        where t != null
                        select t).FirstOrDefault() ?? (e.HasElements ? typeof(ViewGroup) : typeof(View));
            // Only id, text, visibility and enabled are read from each element. Android's inflater
            // applies all of the view's attributes.
            var view = (View)Activator.CreateInstance(type, context);
            var id = (string)e.Attribute(AndroidXml + "id");
            if (id != null) view.Id = ids["id/" + id.Substring(id.IndexOf('/') + 1)];
            var text = (string)e.Attribute(AndroidXml + "text");
            if (text != null && view is TextView textView) textView.Text = text.StartsWith("@string/") ? strings[text.Substring(8)] : text;
            var visibility = (string)e.Attribute(AndroidXml + "visibility");
            if (visibility != null) view.Visibility = visibility == "gone" ? ViewStates.Gone : visibility == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
            view.Enabled = (string)e.Attribute(AndroidXml + "enabled") != "false";
            foreach (var child in e.Elements()) ((ViewGroup)view).AddView(Build(context, child));
            return view;
        }

        // ---- activities and the other apps ----

        internal void Start(Intent intent, Activity caller, int requestCode)
        {
            if (intent.Component != null)
            {
                Post(() => Launch(intent.Component, intent));
                return;
            }

            var scheme = intent.Data?.Scheme;
            if (intent.Action == Intent.ActionCall && scheme == "tel")
            {
                // Without the permission this throws UnauthorizedAccessException, whereas Android
                // throws a SecurityException.
                if (!Granted.Contains(Android.Manifest.Permission.CallPhone))
                    throw new UnauthorizedAccessException("Permission Denial: starting " + intent + " requires " + Android.Manifest.Permission.CallPhone);
                // The dialer and the browser only add a line to Events; no call is placed and no
                // page is opened.
                Events.Add("dialer: calling " + intent.Data);
            }
            else if (intent.Action == Intent.ActionView && (scheme == "http" || scheme == "https"))
            {
                Events.Add("browser: opening " + intent.Data);
            }
            else if (intent.Action == Android.Provider.MediaStore.ActionImageCapture)
            {
                var output = intent.GetParcelableExtra(Android.Provider.MediaStore.ExtraOutput) as Android.Net.Uri;
                Post(() =>
                {
                    var taken = CameraFrame != null && output != null;
                    if (taken)
                    {
                        File.Copy(CameraFrame, ContentFile(output), true);
                        Events.Add("camera: photo written to " + output);
                    }
                    else Events.Add("camera: no photo taken");
                    if (requestCode >= 0) caller?.ActivityResult(requestCode, taken ? Result.Ok : Result.Canceled, null);
                });
            }
            else if (intent.Action == Intent.ActionChooser && intent.GetParcelableExtra(Intent.ExtraIntent) is Intent target && target.Action == Intent.ActionGetContent)
            {
                picker = (caller, requestCode, target.GetBooleanExtra(Intent.ExtraAllowMultiple, false));
                Events.Add("picker: choose " + (picker.Value.Multiple ? "files" : "a file") + " of type " + target.Type);
            }
            else throw new ActivityNotFoundException("No Activity found to handle " + intent);
        }

        void Launch(Type type, Intent intent)
        {
            var activity = (Activity)Activator.CreateInstance(type, true);
            activity.Intent = intent;
            activity.Title = type.GetCustomAttribute<ActivityAttribute>().Label;
            Stack.Add(activity);
            activity.Create();
            if (!activity.IsFinishing) activity.Resume();
        }

        internal void Finish(Activity activity)
        {
            if (activity.IsFinishing) return;
            activity.IsFinishing = true;
            var wasTop = Stack.LastOrDefault() == activity;
            Stack.Remove(activity);
            Dialogs.RemoveAll(d => d.Owner == activity);
            if (wasTop && Stack.Count > 0)
            {
                var below = Stack.Last();
                Post(() => { if (Stack.LastOrDefault() == below) below.Resume(); });
            }
        }

        /// <summary>The file a FileProvider uri (content://AUTHORITY/root/PATH) stands for.</summary>
        public static string ContentFile(Android.Net.Uri uri) => uri.Path.Substring("/root".Length);

        internal void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            if (permissions.All(Granted.Contains))
                Post(() => activity.OnRequestPermissionsResult(requestCode, permissions, permissions.Select(p => Permission.Granted).ToArray()));
            else prompt = (activity, permissions, requestCode);
        }

        /// <summary>The dialogs of the top screen: another screen's dialogs are hidden under it.</summary>
        IEnumerable<Dialog> ShownDialogs => Dialogs.Where(d => !(d.Owner is Activity a) || a == Stack.LastOrDefault());

        internal void Show(Dialog dialog)
        {
            if (!Dialogs.Contains(dialog)) Dialogs.Add(dialog);
        }

        internal void Dismiss(Dialog dialog)
        {
            if (Dialogs.Remove(dialog)) dialog.DismissListener?.OnDismiss(dialog);
        }

        // ---- the user's commands ----

        /// <summary>Carries out one typed command (see README) and runs what became due.</summary>
        public void Do(string line)
        {
            var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return;
            var rest = line.Trim().Substring(words[0].Length).Trim();
            var dialog = ShownDialogs.LastOrDefault();
            var activity = Stack.LastOrDefault();
            switch (words[0])
            {
                case "tap":
                    var view = Find<View>(rest);
                    Run(() => view.PerformClick());
                    break;
                case "type":
                    var field = Find<TextView>(words[1]);
                    var text = rest.Substring(words[1].Length).Trim();
                    Run(() => field.Text = text);
                    break;
                case "item":
                case "hold":
                    var list = Find<AdapterView>(words[1]);
                    var position = int.Parse(words[2]);
                    if (position >= list.Adapter.Count) throw new ArgumentException("no row " + position);
                    Run(() => { if (words[0] == "item") list.PerformItemClick(position); else list.PerformItemLongClick(position); });
                    break;
                case "span":
                    var spanned = Find<TextView>(words[1]);
                    var span = (spanned.TextFormatted as SpannableString)?.Spans.Select(s => s.What).OfType<ClickableSpan>().ElementAtOrDefault(int.Parse(words[2]));
                    if (span == null || spanned.MovementMethod == null) throw new ArgumentException("no link " + words[2] + " in " + words[1]);
                    Run(() => span.OnClick(spanned));
                    break;
                case "choose":
                    var which = int.Parse(rest);
                    if (dialog?.ItemHandler == null) throw new ArgumentException("no list to choose from");
                    if (which >= (dialog.Items?.Length ?? dialog.Adapter.Count)) throw new ArgumentException("no item " + which);
                    Run(() => { dialog.ItemHandler(dialog, new DialogClickEventArgs(which)); Dismiss(dialog); });
                    break;
                case "ok":
                case "cancel":
                    var button = words[0] == "ok" ? dialog?.Positive : dialog?.Negative;
                    if (button == null) throw new ArgumentException("no " + words[0] + " button");
                    Run(() => { button(dialog, new DialogClickEventArgs(words[0] == "ok" ? -1 : -2)); Dismiss(dialog); });
                    break;
                case "back":
                    // Back in the file picker cancels it, as a result with no file does.
                    if (picker != null) goto case "result";
                    if (dialog != null) { if (dialog.Cancelable) Run(() => Dismiss(dialog)); }
                    else if (activity != null) Run(activity.OnBackPressed);
                    break;
                case "up":
                    if (activity != null) Run(() => activity.OnOptionsItemSelected(new MenuItem(Android.Resource.Id.Home)));
                    break;
                case "grant":
                case "deny":
                    var asked = prompt ?? throw new ArgumentException("no permission prompt");
                    prompt = null;
                    if (words[0] == "grant")
                    {
                        // grant gives every permission in the request at once and deny refuses
                        // them all, while on Android the user can grant some and refuse others.
                        Granted.UnionWith(asked.Permissions);
                        File.WriteAllLines(PermissionsFile, Granted);
                    }
                    Run(() => asked.Activity.OnRequestPermissionsResult(asked.Code, asked.Permissions,
                        asked.Permissions.Select(p => Granted.Contains(p) ? Permission.Granted : Permission.Denied).ToArray()));
                    break;
                case "camera":
                    CameraFrame = File.Exists(rest) ? Path.GetFullPath(rest) : throw new ArgumentException("no file " + rest);
                    break;
                case "result":
                    var open = picker ?? throw new ArgumentException("no picker is open");
                    picker = null;
                    var uris = words.Skip(1).Take(open.Multiple ? int.MaxValue : 1).Select(f => Android.Net.Uri.FromFile(new Java.IO.File(Path.GetFullPath(f)))).ToList();
                    var data = uris.Count == 0 ? null : uris.Count == 1 ? new Intent { Data = uris[0] } : new Intent { ClipData = new ClipData(uris) };
                    Run(() => open.Activity.ActivityResult(open.Code, data == null ? Result.Canceled : Result.Ok, data));
                    break;
                case "link":
                case "upload":
                case "alert":
                case "locate":
                case "download":
                    var page = FindWebView(activity?.Content) ?? throw new ArgumentException("no web page on the screen");
                    if (words[0] == "link") Run(() => page.FollowLink(rest));
                    else if (words[0] == "alert") Run(() => page.Alert(rest));
                    else if (words[0] == "locate") Run(page.Locate);
                    else if (words[0] == "download") Run(() => page.Download(rest));
                    else Run(() => page.Upload(words[1], words.Length > 2 && words[2] == "multiple"));
                    break;
                case "wait":
                    Advance(long.Parse(rest));
                    break;
                default:
                    throw new ArgumentException("unknown command " + words[0]);
            }
            RunDue();
        }

        static WebView FindWebView(View view) => view as WebView ?? (view as ViewGroup)?.Children.Select(FindWebView).FirstOrDefault(w => w != null);

        T Find<T>(string name) where T : View
        {
            if (!ids.TryGetValue("id/" + name, out var id)) throw new ArgumentException("no view " + name);
            var view = ShownDialogs.Reverse().Select(d => d.View?.FindViewById<View>(id)).FirstOrDefault(v => v != null)
                ?? Stack.LastOrDefault()?.Content?.FindViewById<View>(id);
            if (view == null || view.Visibility != ViewStates.Visible) throw new ArgumentException("no " + name + " on the screen");
            return view as T ?? throw new ArgumentException(name + " is a " + view.GetType().Name);
        }

        class MenuItem : Java.Lang.Object, IMenuItem
        {
            public MenuItem(int itemId) { ItemId = itemId; }
            public int ItemId { get; }
        }

        // ---- the screen ----

        /// <summary>The screen as text; toasts and events are shown once.</summary>
        public string Screen()
        {
            var sb = new StringBuilder();
            var top = Stack.LastOrDefault();
            if (top == null) sb.AppendLine(Closed ? "(TelbeLia is not running)" : "(home screen: no TelbeLia screen is open)");
            else
            {
                sb.AppendLine("[" + top.GetType().Name + "] " + top.Title);
                Draw(top.Content, 1, sb);
            }
            foreach (var d in ShownDialogs)
            {
                sb.AppendLine("dialog" + (d.TitleText != null ? " \"" + d.TitleText + "\"" : "") + (d.Message != null ? ": " + d.Message : ""));
                Draw(d.View, 1, sb);
                for (var i = 0; i < (d.Items?.Length ?? 0); i++) sb.AppendLine("  choose " + i + ": " + d.Items[i]);
                for (var i = 0; i < (d.Adapter?.Count ?? 0); i++)
                {
                    sb.AppendLine("  choose " + i + ":");
                    Draw(d.Adapter.GetView(i, null, null), 2, sb);
                }
                if (d.PositiveText != null) sb.AppendLine("  ok: " + d.PositiveText);
                if (d.NegativeText != null) sb.AppendLine("  cancel: " + d.NegativeText);
            }
            if (prompt != null) sb.AppendLine("permission prompt: " + string.Join(", ", prompt.Value.Permissions) + " (grant / deny)");
            if (picker != null) sb.AppendLine("picker open (result FILE...; no file or back cancels)");
            foreach (var toast in Toasts) sb.AppendLine("toast: " + toast);
            foreach (var e in Events) sb.AppendLine(e);
            Toasts.Clear();
            Events.Clear();
            return sb.ToString();
        }

        void Draw(View view, int depth, StringBuilder sb)
        {
            if (view == null || view.Visibility != ViewStates.Visible) return;
            var parts = new List<string> { view.Id != -1 ? Name(view.Id) : "-", view.GetType().Name };
            var text = view as TextView;
            if (text?.Text.Length > 0) parts.Add("\"" + Linked(text) + "\"");
            if (view is CompoundButton check) parts.Add(check.Checked ? "checked" : "unchecked");
            if (view is ImageView image && image.Bitmap != null) parts.Add("image " + image.Bitmap.Width + "x" + image.Bitmap.Height);
            if (!view.Enabled) parts.Add("disabled");
            if (view.Background != null) parts.Add("background " + view.Background);
            if (view is WebView web) parts.Add("address " + (web.Url ?? "(none)") + " title \"" + web.Title + "\"");
            var shown = view.Id != -1 || text?.Text.Length > 0;
            if (shown) sb.Append(' ', depth * 2).AppendLine(string.Join(" ", parts));
            var inner = shown ? depth + 1 : depth;
            if (view is ViewGroup group) foreach (var child in group.Children) Draw(child, inner, sb);
            if (view is AdapterView list && list.Adapter != null)
                for (var i = 0; i < list.Adapter.Count; i++)
                {
                    sb.Append(' ', inner * 2).AppendLine("row " + i);
                    Draw(list.Adapter.GetView(i, null, list), inner + 1, sb);
                }
        }

        /// <summary>The text with each link span in brackets.</summary>
        static string Linked(TextView view)
        {
            var text = view.Text;
            if (!(view.TextFormatted is SpannableString spans)) return text;
            foreach (var span in spans.Spans.Where(s => s.What is ClickableSpan).OrderByDescending(s => s.Start))
                text = text.Insert(span.End, "]").Insert(span.Start, "[");
            return text;
        }
    }
}
