// Stand-in for Mono.Android's views: Android.Views, .Widget, .Text, .Graphics. Views are built
// from the layout XML by the phone (Phone.Inflate) and drawn as text by Phone.Screen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Text.Method;
using Android.Views;
using Java.Lang;
using PhoneStandIn;
using SkiaSharp;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    [Flags]
    public enum GravityFlags { CenterHorizontal = 1, CenterVertical = 16, Center = 17 }

    public enum SoftInput { StateAlwaysVisible = 5 }

    public interface IMenuItem { int ItemId { get; } }

    public class Window : Java.Lang.Object
    {
        /// <summary>
        /// The mode is ignored in this stub, while Android applies it to how the soft keyboard
        /// behaves for the window.
        /// </summary>
        public void SetSoftInputMode(SoftInput mode) { }
    }

    public class LayoutInflater : Java.Lang.Object
    {
        readonly Context context;
        LayoutInflater(Context context) { this.context = context; }

        public static LayoutInflater From(Context context) => new LayoutInflater(context);
        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var view = Phone.Current.Inflate(context, resource);
            if (attachToRoot) root.AddView(view);
            return view;
        }
    }

    public class View : Java.Lang.Object
    {
        public View(Context context) { }

        public int Id { get; set; } = -1;
        public ViewStates Visibility { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Clickable { get; set; }
        public bool Focusable { get; set; }
        public Java.Lang.Object Tag { get; set; }
        public Drawable Background { get; set; }

        public event EventHandler Click;

        public virtual bool PerformClick()
        {
            // This stub skips the Click handlers when the view is disabled and returns true
            // whenever it is enabled, even with no handler. Android's PerformClick runs the
            // listener whatever Enabled is and returns true only when a listener is set.
            if (!Enabled) return false;
            Click?.Invoke(this, EventArgs.Empty);
            return true;
        }

        public void SetBackgroundColor(Color color) => Background = new ColorDrawable(color);
        public void SetBackgroundResource(int resid) => Background = new Drawable(Phone.Current.Name(resid));
        public T FindViewById<T>(int id) where T : View => Find(id) as T;
        internal virtual View Find(int id) => Id == id ? this : null;
    }

    public class ViewGroup : View
    {
        internal readonly List<View> Children = new List<View>();
        public ViewGroup(Context context) : base(context) { }
        /// <summary>
        /// Android throws an IllegalStateException when the child already has a parent, but this
        /// stub adds it without that check.
        /// </summary>
        public void AddView(View child) => Children.Add(child);
        internal override View Find(int id) => base.Find(id) ?? Children.Select(c => c.Find(id)).FirstOrDefault(v => v != null);
    }
}

namespace Android.Widget
{
    public enum ToastLength { Short = 0, Long = 1 }

    public class Toast : Java.Lang.Object
    {
        readonly string text;
        Toast(string text) { this.text = text; }

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);
        public static Toast MakeText(Context context, int resId, ToastLength duration) => new Toast(context.GetString(resId));
        public void Show() => Phone.Current.Toasts.Add(text);
    }

    public class LinearLayout : ViewGroup { public LinearLayout(Context context) : base(context) { } }
    public class RelativeLayout : ViewGroup { public RelativeLayout(Context context) : base(context) { } }
    public class ProgressBar : View { public ProgressBar(Context context) : base(context) { } }

    public class TextView : View
    {
        public enum BufferType { Normal, Spannable, Editable }

        string text = "";
        public TextView(Context context) : base(context) { }

        public event EventHandler<TextChangedEventArgs> TextChanged;
        public IMovementMethod MovementMethod { get; set; }
        public float TextSize { get; set; }
        public GravityFlags Gravity { get; set; }
        public ICharSequence TextFormatted { get; private set; }

        public string Text
        {
            get => text;
            set
            {
                text = value ?? "";
                // Plain text leaves TextFormatted null in this stub, whereas on Android it always
                // returns the current text.
                TextFormatted = null;
                TextChanged?.Invoke(this, new TextChangedEventArgs(text));
            }
        }

        public void SetText(string text, BufferType type) => Text = text;

        public void SetText(ICharSequence text, BufferType type)
        {
            Text = text.ToString();
            TextFormatted = text;
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
        /// <summary>
        /// This stub ignores the index. Android moves the cursor there and throws when the index
        /// lies outside the text.
        /// </summary>
        public void SetSelection(int index) { }
    }

    public class Button : TextView { public Button(Context context) : base(context) { } }

    public class CompoundButton : Button
    {
        public CompoundButton(Context context) : base(context) { }
        public bool Checked { get; set; }

        public override bool PerformClick()
        {
            // This stub toggles only when the view is enabled, while Android's CompoundButton
            // toggles on PerformClick regardless of Enabled.
            if (Enabled) Checked = !Checked;
            return base.PerformClick();
        }
    }

    public class CheckBox : CompoundButton { public CheckBox(Context context) : base(context) { } }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }
        internal Bitmap Bitmap { get; private set; }
        public void SetImageBitmap(Bitmap bm) => Bitmap = bm;
    }

    public class ImageButton : ImageView { public ImageButton(Context context) : base(context) { } }

    public interface IListAdapter
    {
        int Count { get; }
        long GetItemId(int position);
        View GetView(int position, View convertView, ViewGroup parent);
    }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter
    {
        public abstract int Count { get; }
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);

        // The phone asks the adapter for its rows each time it draws the list.
        public virtual void NotifyDataSetChanged() { }
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }
    }

    public class ArrayAdapter<T> : BaseAdapter<T>
    {
        readonly Context context;
        readonly int resource;
        readonly IList<T> objects;

        public ArrayAdapter(Context context, int resource, IList<T> objects)
        {
            this.context = context;
            this.resource = resource;
            this.objects = objects;
        }

        public override T this[int position] => objects[position];
        public override int Count => objects.Count;
        public override long GetItemId(int position) => position;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = (TextView)(convertView ?? LayoutInflater.From(context).Inflate(resource, parent, false));
            view.Text = objects[position].ToString();
            return view;
        }
    }

    public class AdapterView : ViewGroup
    {
        public AdapterView(Context context) : base(context) { }

        public IListAdapter Adapter { get; set; }
        public event EventHandler<ItemClickEventArgs> ItemClick;
        public event EventHandler<ItemLongClickEventArgs> ItemLongClick;

        internal void PerformItemClick(int position) => ItemClick?.Invoke(this, new ItemClickEventArgs(position));
        internal void PerformItemLongClick(int position) => ItemLongClick?.Invoke(this, new ItemLongClickEventArgs(position));

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(int position) { Position = position; }
            public int Position { get; }
        }

        public class ItemLongClickEventArgs : EventArgs
        {
            public ItemLongClickEventArgs(int position) { Position = position; }
            public int Position { get; }
        }
    }

    public class ListView : AdapterView { public ListView(Context context) : base(context) { } }
}

namespace Android.Text
{
    public enum SpanTypes { ExclusiveExclusive = 33 }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(string text) { Text = text; }
        public IEnumerable<char> Text { get; }
    }

    public class TextPaint : Java.Lang.Object
    {
        public Color Color { get; set; }
    }

    public class SpannableString : Java.Lang.Object, ICharSequence
    {
        readonly string text;
        internal readonly List<(Java.Lang.Object What, int Start, int End)> Spans = new List<(Java.Lang.Object, int, int)>();

        public SpannableString(string source) { text = source; }

        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags)
        {
            // For a bad range this stub throws System.IndexOutOfRangeException, while Android
            // throws Java.Lang.IndexOutOfBoundsException. It also ignores the flags argument.
            if (start < 0 || end > text.Length || start > end)
                throw new IndexOutOfRangeException($"setSpan ({start} ... {end}) ends beyond length {text.Length}");
            Spans.Add((what, start, end));
        }

        public override string ToString() => text;
    }
}

namespace Android.Text.Method
{
    public interface IMovementMethod { }

    public class LinkMovementMethod : Java.Lang.Object, IMovementMethod
    {
        public static IMovementMethod Instance { get; } = new LinkMovementMethod();
    }
}

namespace Android.Text.Style
{
    public abstract class ClickableSpan : Java.Lang.Object
    {
        public virtual void UpdateDrawState(TextPaint ds) { }
        public abstract void OnClick(View widget);
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        public Color(int r, int g, int b) { R = (byte)r; G = (byte)g; B = (byte)b; }
        public byte R { get; }
        public byte G { get; }
        public byte B { get; }
        public static Color Blue => new Color(0, 0, 255);
        public override string ToString() => $"#{R:X2}{G:X2}{B:X2}";
    }

    public class Bitmap : Java.Lang.Object
    {
        readonly SKBitmap bitmap;
        internal Bitmap(SKBitmap bitmap) { this.bitmap = bitmap; }

        public int Width => bitmap.Width;
        public int Height => bitmap.Height;

        /// <summary>ARGB colours of the given rectangle, row by row, as Android gives them.</summary>
        public void GetPixels(int[] pixels, int offset, int stride, int x, int y, int width, int height)
        {
            for (var row = 0; row < height; row++)
                for (var col = 0; col < width; col++)
                    pixels[offset + row * stride + col] = (int)(uint)bitmap.GetPixel(x + col, y + row);
        }
    }

    /// <summary>Decodes PNG, ICO, JPEG and the other formats Skia reads; null for anything else.</summary>
    public static class BitmapFactory
    {
        public static Bitmap DecodeFile(string pathName) => File.Exists(pathName) ? Decode(File.ReadAllBytes(pathName)) : null;

        public static Bitmap DecodeStream(Stream stream)
        {
            var data = new MemoryStream();
            stream.CopyTo(data);
            return Decode(data.ToArray());
        }

        static Bitmap Decode(byte[] data)
        {
            using var codec = SKCodec.Create(new SKMemoryStream(data));
            return codec == null ? null : new Bitmap(SKBitmap.Decode(codec));
        }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        readonly string name;
        internal Drawable(string name) { this.name = name; }
        public override string ToString() => name;
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color) : base(color.ToString()) { }
    }
}
