// A stand-in for Android (Mono.Android's Android.Views and Android.Widget): views inflated from the
// app's embedded layouts, found by the ids of its Resource class; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Android.Content;
using Android.Graphics;
using Android.Widget;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    public class Window
    {
        public Color StatusBarColor { get; private set; }
        public void SetStatusBarColor(Color color) => StatusBarColor = color;
    }

    public class View
    {
        public View(Context context) => Context = context;

        public Context Context { get; }
        public int Id { get; set; }
        public ViewStates Visibility { get; set; }
        public bool Enabled { get; set; } = true;
        public ScrollbarStyles ScrollBarStyle { get; set; }
        public bool ScrollbarFadingEnabled { get; set; } = true;

        public event EventHandler Click;

        public virtual bool PerformClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
            return Click != null;
        }

        public T FindViewById<T>(int id) where T : View => Find(id) as T;

        internal virtual View Find(int id) => Id == id ? this : null;
    }

    public class ViewGroup : View
    {
        public ViewGroup(Context context) : base(context) { }

        public List<View> Children { get; } = new List<View>();

        public void AddView(View child) => Children.Add(child);

        public View GetChildAt(int index) => index >= 0 && index < Children.Count ? Children[index] : null;

        internal override View Find(int id)
        {
            var found = base.Find(id);
            for (int i = 0; found == null && i < Children.Count; i++) found = Children[i].Find(id);
            return found;
        }
    }

    public class LayoutInflater
    {
        static readonly XNamespace android = "http://schemas.android.com/apk/res/android";
        readonly Context context;

        public LayoutInflater(Context context) => this.context = context;

        /// <summary>
        /// Builds the layout whose Resource.Layout constant has this value from the app's embedded
        /// layout of that name: a view of the stand-in class of each tag.
        /// </summary>
        public View Inflate(int resource, ViewGroup root)
        {
            // The root argument is ignored and the new view comes back unattached; Android adds it
            // to a non-null root and returns the root.
            var app = context.GetType().Assembly;
            Type Resources(string kind) => Array.Find(app.GetTypes(), t => t.Name == kind && t.DeclaringType?.Name == "Resource");
            var name = Array.Find(Resources("Layout").GetFields(), f => (int)f.GetRawConstantValue() == resource).Name;
            var file = Array.Find(app.GetManifestResourceNames(), n => n.EndsWith(".layout." + name + ".axml"));
            using (var stream = app.GetManifestResourceStream(file))
                return Build(XElement.Load(stream), Resources("Id"));
        }

        View Build(XElement element, Type ids)
        {
            var type = Array.Find(typeof(View).Assembly.GetTypes(), t => t.Name == element.Name.LocalName && typeof(View).IsAssignableFrom(t));
            var view = (View)Activator.CreateInstance(type, context);
            // Only android:id, text and visibility are read, and text is taken literally, where
            // Android resolves @string references and applies every attribute.
            var id = (string)element.Attribute(android + "id");
            if (id != null) view.Id = (int)ids.GetField(id.Substring(id.IndexOf('/') + 1)).GetRawConstantValue();
            var text = (string)element.Attribute(android + "text");
            if (text != null && view is Widget.TextView textView) textView.Text = text;
            var visibility = (string)element.Attribute(android + "visibility");
            if (visibility != null) view.Visibility = visibility == "gone" ? ViewStates.Gone : visibility == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
            foreach (var child in element.Elements()) ((ViewGroup)view).AddView(Build(child, ids));
            return view;
        }
    }
}

namespace Android.Widget
{
    using Android.Views;

    // Here rather than in Android.Views: menu.cs names it with Android.Widget and not Android.Views.
    public enum ScrollbarStyles { InsideOverlay = 0, OutsideOverlay = 0x02000000 }

    public class TextView : View
    {
        string text = "";

        public TextView(Context context) : base(context) { }

        public string Text
        {
            get => text;
            set => text = value ?? "";
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { }
    }

    public class ImageButton : View
    {
        public ImageButton(Context context) : base(context) { }
    }

    public class CompoundButton : Button
    {
        bool isChecked;

        public CompoundButton(Context context) : base(context) { }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public bool Checked
        {
            get => isChecked;
            set
            {
                if (isChecked == value) return;
                isChecked = value;
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
            }
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked) => IsChecked = isChecked;

            public bool IsChecked { get; }
        }
    }

    public class Switch : CompoundButton
    {
        public Switch(Context context) : base(context) { }

        public override bool PerformClick()
        {
            Checked = !Checked;
            return base.PerformClick();
        }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
    }

    public class AdapterView : ViewGroup
    {
        public AdapterView(Context context) : base(context) { }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(View view, int position, long id)
            {
                View = view;
                Position = position;
                Id = id;
            }

            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }
    }

    public class ListView : AdapterView
    {
        BaseAdapter adapter;

        public ListView(Context context) : base(context) { }

        public event EventHandler<ItemClickEventArgs> ItemClick;

        /// <summary>Setting it lays out one child a row.</summary>
        public BaseAdapter Adapter
        {
            get => adapter;
            set
            {
                adapter = value;
                Children.Clear();
                // Makes a view for every row at once, without recycling, and later data changes
                // are never picked up; Android makes views only for rows on screen.
                for (int i = 0; i < value.Count; i++) AddView(value.GetView(i, null, this));
            }
        }

        public int Count => adapter == null ? 0 : adapter.Count;

        public bool PerformItemClick(View view, int position, long id)
        {
            ItemClick?.Invoke(this, new ItemClickEventArgs(view, position, id));
            return ItemClick != null;
        }
    }

    public class Spinner : AdapterView
    {
        BaseAdapter adapter;

        public Spinner(Context context) : base(context) { }

        public BaseAdapter Adapter
        {
            get => adapter;
            set
            {
                adapter = value;
                SelectedItemPosition = value.Count > 0 ? 0 : -1;
            }
        }

        public int SelectedItemPosition { get; private set; } = -1;

        public object SelectedItem => adapter != null && SelectedItemPosition >= 0 && SelectedItemPosition < adapter.Count ? adapter.GetItem(SelectedItemPosition) : null;

        /// <summary>
        /// Stores any position with no selection event, since this stub has no ItemSelected event,
        /// unlike Android's Spinner.
        /// </summary>
        public void SetSelection(int position) => SelectedItemPosition = position;
    }

    public abstract class BaseAdapter
    {
        public abstract int Count { get; }
        public abstract object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }
        public override object GetItem(int position) => this[position];
    }

    public class ArrayAdapter<T> : BaseAdapter<T>
    {
        readonly Context context;
        readonly int resource;
        readonly IList<T> items;

        public ArrayAdapter(Context context, int textViewResourceId, IList<T> objects)
        {
            this.context = context;
            resource = textViewResourceId;
            items = objects;
        }

        /// <summary>
        /// Ignored here; Android uses this layout for a Spinner's drop-down rows.
        /// </summary>
        public void SetDropDownViewResource(int resource) { }

        public override T this[int position] => items[position];
        public override int Count => items.Count;
        public override long GetItemId(int position) => position;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = (TextView)(convertView ?? new LayoutInflater(context).Inflate(resource, null));
            view.Text = items[position].ToString();
            return view;
        }
    }

    public enum ToastLength { Short = 0, Long = 1 }

    public class Toast
    {
        /// <summary>The texts of the toasts shown, in order.</summary>
        public static readonly List<string> Shown = new List<string>();

        string text;

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast { text = text };

        /// <summary>
        /// Records the text at once; the duration is ignored and nothing times out.
        /// </summary>
        public void Show() => Shown.Add(text);
    }
}
