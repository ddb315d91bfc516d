// Stand-in for the Java bindings of Mono.Android (Java.Lang, Java.IO) and Org.Json.
using System;
using System.IO;
using System.Text.Json;

namespace Java.Lang
{
    public interface ICharSequence { }
    public interface IRunnable { void Run(); }

    public class Object : IDisposable
    {
        public Object() { }
        public Object(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) { }

        /// <summary>What a Java array passed as an object holds (the phone reads it).</summary>
        public Object[] Elements { get; private set; }

        public static implicit operator Object(Object[] value) => new Object { Elements = value };

        public void Dispose() => Dispose(true);
        protected virtual void Dispose(bool disposing) { }
    }

    public class Runnable : Object, IRunnable
    {
        readonly Action action;
        public Runnable(Action action) { this.action = action; }
        public void Run() => action();
    }

    public static class JavaSystem
    {
        /// <summary>
        /// Exit ignores status and ends only the app's run here, where Java ends the whole process.
        /// </summary>
        public static void Exit(int status) => PhoneStandIn.Phone.Current.Exit();
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        readonly string path;
        public File(string path) { this.path = path; }
        public File(string parent, string child) { path = System.IO.Path.Combine(parent, child); }
        public File(File parent, string child) : this(parent.path, child) { }

        public string AbsolutePath => System.IO.Path.GetFullPath(path);
        public bool Exists() => System.IO.File.Exists(path) || Directory.Exists(path);
        public bool Mkdirs() { if (Exists()) return false; Directory.CreateDirectory(path); return true; }
        /// <summary>
        /// Deleting a non-empty directory throws IOException here, while Java's delete returns
        /// false.
        /// </summary>
        public bool Delete()
        {
            if (System.IO.File.Exists(path)) System.IO.File.Delete(path);
            else if (Directory.Exists(path)) Directory.Delete(path);
            else return false;
            return true;
        }

        public bool CreateNewFile()
        {
            if (Exists()) return false;
            System.IO.File.Create(path).Dispose();
            return true;
        }

        public File[] ListFiles() => Directory.Exists(path)
            ? Array.ConvertAll(Directory.GetFileSystemEntries(path), p => new File(p)) : null;

        public override string ToString() => path;
    }

    public class InputStreamReader : Java.Lang.Object
    {
        internal readonly StreamReader Reader;
        public InputStreamReader(Stream stream) { Reader = new StreamReader(stream); }
    }

    public class BufferedReader : Java.Lang.Object
    {
        readonly InputStreamReader reader;
        public BufferedReader(InputStreamReader reader) { this.reader = reader; }
        public string ReadLine() => reader.Reader.ReadLine();
    }
}

namespace Org.Json
{
    public class JSONException : Exception
    {
        public JSONException(string message) : base(message) { }
    }

    public class JSONObject : Java.Lang.Object
    {
        readonly JsonElement json;

        public JSONObject(string json)
        {
            try { this.json = JsonDocument.Parse(json).RootElement; }
            catch (JsonException e) { throw new JSONException(e.Message); }
            if (this.json.ValueKind != JsonValueKind.Object) throw new JSONException("Value is not a JSONObject");
        }

        public string GetString(string name) => json.TryGetProperty(name, out var value)
            ? (value.ValueKind == JsonValueKind.String ? value.GetString() : value.GetRawText())
            : throw new JSONException("No value for " + name);
    }
}
