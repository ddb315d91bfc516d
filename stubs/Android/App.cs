// Stand-in for Mono.Android's application model: Android.App, .Content, .OS, .Runtime, .Util,
// .Provider, .Net and the manifest constants. What the phone does for them is in Phone.cs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using Android.Widget;
using PhoneStandIn;

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string Camera = "android.permission.CAMERA";
            public const string CallPhone = "android.permission.CALL_PHONE";
        }
    }

    public static class Resource
    {
        public static class Id
        {
            public const int Home = 16908332;
        }
    }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1 }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public class GeneratedEnumAttribute : Attribute { }

    public static class ResourceIdManager
    {
        public static void UpdateIdValues() { }
    }

    public class RaiseThrowableEventArgs : EventArgs
    {
        public RaiseThrowableEventArgs(Exception exception) { Exception = exception; }
        public Exception Exception { get; }
        public bool Handled { get; set; }
    }

    public static class AndroidEnvironment
    {
        public static event EventHandler<RaiseThrowableEventArgs> UnhandledExceptionRaiser;

        /// <summary>As the runtime does for an exception that leaves managed code: true when handled.</summary>
        internal static bool Raise(Exception exception)
        {
            var args = new RaiseThrowableEventArgs(exception);
            UnhandledExceptionRaiser?.Invoke(null, args);
            return args.Handled;
        }

        /// <summary>A new process starts with no handlers.</summary>
        internal static void ClearHandlers() => UnhandledExceptionRaiser = null;
    }
}

namespace Android.Util
{
    public static class Log
    {
        public static int Debug(string tag, string message) => Phone.Current.Logcat("D", tag, message);
        public static int Info(string tag, string message) => Phone.Current.Logcat("I", tag, message);
        public static int Error(string tag, string message) => Phone.Current.Logcat("E", tag, message);
    }
}

namespace Android.Provider
{
    public static class MediaStore
    {
        public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";
        public const string ExtraOutput = "output";
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string uri;
        Uri(string uri) { this.uri = uri; }

        public static Uri Parse(string uriString) => new Uri(uriString);
        public static Uri FromFile(Java.IO.File file) => new Uri(new System.Uri(file.AbsolutePath).AbsoluteUri);

        public string Scheme => uri.Contains(':') ? uri.Substring(0, uri.IndexOf(':')) : null;
        public string Path => System.Uri.TryCreate(uri, UriKind.Absolute, out var u) ? System.Uri.UnescapeDataString(u.AbsolutePath) : null;
        public override string ToString() => uri;
    }
}

namespace Android.Net.Http
{
    public class SslError : Java.Lang.Object { }
}

namespace Android.OS
{
    public class Bundle : Java.Lang.Object { }

    public class Handler : Java.Lang.Object
    {
        public bool PostDelayed(Action action, long delayMillis) { Phone.Current.Post(action, delayMillis); return true; }
    }

    public static class Build
    {
        /// <summary>
        /// Model and Manufacturer are fixed strings in this stub, unlike Android, where they come
        /// from the device.
        /// </summary>
        public static string Model => "Phone stand-in";
        public static string Manufacturer => "TelbeLia developers";

        public static class VERSION
        {
            /// <summary>
            /// Release is always "9" here, whereas Android reports the device's own version.
            /// </summary>
            public static string Release => "9";
        }
    }

    public static class Environment
    {
        public const string DirectoryPictures = "Pictures";
        public static Java.IO.File DataDirectory => new Java.IO.File("/data");
        public static Java.IO.File GetExternalStoragePublicDirectory(string type) =>
            new Java.IO.File(Path.Combine(Phone.Current.Dir, "storage", type));
    }

    public static class Process
    {
        public static int MyPid() => System.Environment.ProcessId;
        /// <summary>
        /// KillProcess ignores pid and ends only this app's run, unlike Android, which kills the
        /// process with the given id.
        /// </summary>
        public static void KillProcess(int pid) => Phone.Current.Exit();
    }
}

namespace Android.Content.PM
{
    public enum Permission { Denied = -1, Granted = 0 }
    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1 }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        /// <summary>
        /// An id without a string resource throws KeyNotFoundException here, where Android throws
        /// Resources.NotFoundException.
        /// </summary>
        public string GetString(int id) => Phone.Current.GetString(id);
    }

    public class AssetManager : Java.Lang.Object
    {
        public Stream Open(string fileName) => File.OpenRead(Path.Combine(Phone.Current.AssetsDir, fileName));
    }
}

namespace Android.Content
{
    public enum FileCreationMode { Private = 0 }

    public class Context : Java.Lang.Object
    {
        public virtual AssetManager Assets { get; } = new AssetManager();
        public virtual Resources Resources { get; } = new Resources();
        public string GetString(int resId) => Resources.GetString(resId);

        public Java.IO.File GetExternalFilesDir(string type)
        {
            var dir = Path.Combine(Phone.Current.Dir, "Android", "data", Phone.Current.Package, "files", (type ?? "").TrimStart('/'));
            Directory.CreateDirectory(dir);
            return new Java.IO.File(dir);
        }

        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) =>
            new SharedPreferences(Path.Combine(Phone.Current.Dir, "shared_prefs", name + ".xml"));

        public virtual void StartActivity(Intent intent) => Phone.Current.Start(intent, null, -1);

        public Permission CheckSelfPermission(string permission) =>
            Phone.Current.Granted.Contains(permission) ? Permission.Granted : Permission.Denied;
    }

    public class ContextWrapper : Context
    {
        /// <summary>
        /// BaseContext is one context shared by the whole phone, not the context this wrapper was
        /// attached to as on Android.
        /// </summary>
        public Context BaseContext => Phone.Current.BaseContext;
    }

    public class ActivityNotFoundException : Exception
    {
        public ActivityNotFoundException(string message) : base(message) { }
    }

    public interface ISharedPreferences
    {
        bool GetBoolean(string key, bool defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        bool Commit();
    }

    /// <summary>Kept as a file under the device folder, as Android keeps shared_prefs/NAME.xml.</summary>
    class SharedPreferences : Java.Lang.Object, ISharedPreferences, ISharedPreferencesEditor
    {
        readonly string file;
        readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public SharedPreferences(string file)
        {
            this.file = file;
            if (File.Exists(file))
                foreach (var e in XDocument.Load(file).Root.Elements())
                    values[(string)e.Attribute("name")] = (string)e.Attribute("value");
        }

        public bool GetBoolean(string key, bool defValue) => values.TryGetValue(key, out var v) ? bool.Parse(v) : defValue;
        /// <summary>
        /// Edit returns the preferences themselves, so PutBoolean is visible to GetBoolean before
        /// Commit. This is unlike Android, whose editor holds changes until commit or apply.
        /// </summary>
        public ISharedPreferencesEditor Edit() => this;
        public ISharedPreferencesEditor PutBoolean(string key, bool value) { values[key] = value ? "true" : "false"; return this; }

        public bool Commit()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            new XElement("map", values.Select(v => new XElement("boolean", new XAttribute("name", v.Key), new XAttribute("value", v.Value)))).Save(file);
            return true;
        }
    }

    public interface IDialogInterface { void Dismiss(); }
    public interface IDialogInterfaceOnDismissListener { void OnDismiss(IDialogInterface dialog); }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; }
    }

    public class ClipData : Java.Lang.Object
    {
        readonly List<Item> items;
        public ClipData(IEnumerable<Android.Net.Uri> uris) { items = uris.Select(u => new Item { Uri = u }).ToList(); }
        public int ItemCount => items.Count;
        public Item GetItemAt(int index) => items[index];

        public class Item : Java.Lang.Object
        {
            public Android.Net.Uri Uri { get; internal set; }
        }
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionCall = "android.intent.action.CALL";
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string CategoryOpenable = "android.intent.category.OPENABLE";
        public const string ExtraAllowMultiple = "android.intent.extra.ALLOW_MULTIPLE";
        public const string ExtraIntent = "android.intent.extra.INTENT";

        readonly Dictionary<string, object> extras = new Dictionary<string, object>();

        public Intent() { }
        public Intent(string action) { Action = action; }
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
        public Intent(Context packageContext, Type type) { Component = type; }

        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public Type Component { get; }
        public string Type { get; private set; }
        public ClipData ClipData { get; set; }

        /// <summary>
        /// AddCategory ignores the category, where Android adds it to the intent's categories.
        /// </summary>
        public Intent AddCategory(string category) => this;
        public Intent SetType(string type) { Type = type; return this; }
        public Intent PutExtra(string name, string value) => Put(name, value);
        public Intent PutExtra(string name, int value) => Put(name, value);
        public Intent PutExtra(string name, bool value) => Put(name, value);
        public Intent PutExtra(string name, Java.Lang.Object value) => Put(name, value);
        Intent Put(string name, object value) { extras[name] = value; return this; }

        public string GetStringExtra(string name) => extras.TryGetValue(name, out var v) ? v as string : null;
        public int GetIntExtra(string name, int defaultValue) => extras.TryGetValue(name, out var v) && v is int i ? i : defaultValue;
        public bool GetBooleanExtra(string name, bool defaultValue) => extras.TryGetValue(name, out var v) && v is bool b ? b : defaultValue;
        public Java.Lang.Object GetParcelableExtra(string name) => extras.TryGetValue(name, out var v) ? v as Java.Lang.Object : null;

        /// <summary>
        /// The title is dropped here, while Android stores it in the chooser intent as EXTRA_TITLE.
        /// </summary>
        public static Intent CreateChooser(Intent target, string title) =>
            new Intent(ActionChooser).PutExtra(ExtraIntent, target);

        public override string ToString() => "Intent { act=" + Action + (Data != null ? " dat=" + Data : "") + (Type != null ? " typ=" + Type : "") + " }";
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ApplicationAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
    }

    public enum Result { Canceled = 0, FirstUser = 1, Ok = -1 }

    public class Application : ContextWrapper
    {
        public Application(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) { }
        public static Context Context => Phone.Current.Application;
        public virtual void OnCreate() { }
    }

    public class Activity : ContextWrapper
    {
        internal View Content;

        public Intent Intent { get; set; }
        public Application Application => Phone.Current.Application;
        public string Title { get; set; }
        public LayoutInflater LayoutInflater => LayoutInflater.From(this);
        public bool IsFinishing { get; internal set; }

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnResume() { }
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
        public virtual void OnBackPressed() => Finish();

        internal void Create() => OnCreate(null);
        internal void Resume() => OnResume();
        internal void ActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);

        public void SetContentView(int layoutResID) => Content = LayoutInflater.Inflate(layoutResID, null);
        public T FindViewById<T>(int id) where T : View => Content?.FindViewById<T>(id);

        public override void StartActivity(Intent intent) => Phone.Current.Start(intent, this, -1);
        public void StartActivityForResult(Intent intent, int requestCode) => Phone.Current.Start(intent, this, requestCode);
        public void Finish() => Phone.Current.Finish(this);
        public void FinishAffinity() { foreach (var a in Phone.Current.Stack.ToList()) a.Finish(); }
        public void RequestPermissions(string[] permissions, int requestCode) => Phone.Current.RequestPermissions(this, permissions, requestCode);

        // Already on the UI thread, so the action runs at once, as on Android.
        public void RunOnUiThread(Java.Lang.IRunnable action) => action.Run();
    }

    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        internal Context Owner;
        internal string TitleText, Message, PositiveText, NegativeText;
        internal View View;
        internal string[] Items;
        internal IListAdapter Adapter;
        internal EventHandler<DialogClickEventArgs> ItemHandler, Positive, Negative;
        internal IDialogInterfaceOnDismissListener DismissListener;
        internal bool Cancelable = true;

        public bool IsShowing => Phone.Current.Dialogs.Contains(this);
        public Window Window { get; } = new Window();
        public void Show() => Phone.Current.Show(this);
        public void Dismiss() => Phone.Current.Dismiss(this);
        public void SetCancelable(bool flag) => Cancelable = flag;
    }

    public class AlertDialog : Dialog
    {
        public class Builder : Java.Lang.Object
        {
            readonly AlertDialog dialog = new AlertDialog();

            public Builder(Context context) { dialog.Owner = context; }
            /// <summary>
            /// The theme is ignored in this stub, unlike Android, which styles the dialog with it.
            /// </summary>
            public Builder(Context context, int themeResId) : this(context) { }

            public Builder SetTitle(string title) { dialog.TitleText = title; return this; }
            public Builder SetMessage(string message) { dialog.Message = message; return this; }
            public Builder SetMessage(int messageId) => SetMessage(dialog.Owner.GetString(messageId));
            public Builder SetView(View view) { dialog.View = view; return this; }
            public Builder SetCancelable(bool cancelable) { dialog.Cancelable = cancelable; return this; }
            public Builder SetOnDismissListener(IDialogInterfaceOnDismissListener listener) { dialog.DismissListener = listener; return this; }
            public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler) { dialog.Items = items; dialog.ItemHandler = handler; return this; }
            public Builder SetAdapter(IListAdapter adapter, EventHandler<DialogClickEventArgs> handler) { dialog.Adapter = adapter; dialog.ItemHandler = handler; return this; }
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { dialog.PositiveText = text; dialog.Positive = handler; return this; }
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { dialog.NegativeText = text; dialog.Negative = handler; return this; }
            /// <summary>
            /// Create returns the same dialog on each call, unlike Android, which builds a new one
            /// each time.
            /// </summary>
            public AlertDialog Create() => dialog;
            public AlertDialog Show() { dialog.Show(); return dialog; }
        }
    }
}
