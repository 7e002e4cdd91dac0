// A stand-in for Android (Mono.Android's Android.Content and Android.Preferences): contexts that
// start the app's activities or hand intents to other apps, intents, and one preferences store.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content.PM;
using Android.Net;
using Uri = Android.Net.Uri;

namespace Android.Content
{
    public class Context
    {
        public const string ConnectivityService = "connectivity";
        public const string NotificationService = "notification";

        /// <summary>Intents that no activity of the app takes: handed to other apps, in order.</summary>
        public static readonly List<Intent> HandedOn = new List<Intent>();
        static readonly NotificationManager notifications = new NotificationManager();

        public PackageManager PackageManager { get; } = new PackageManager();

        public object GetSystemService(string name)
        {
            // Gives a new ConnectivityManager on each call and null for any other name, where
            // Android has many more services.
            if (name == ConnectivityService) return new ConnectivityManager();
            return name == NotificationService ? notifications : null;
        }

        public void StartActivity(Intent intent)
        {
            // Intents naming no app activity are only recorded, never resolved, so this never
            // throws ActivityNotFoundException as Android does when no app takes one.
            if (intent.ActivityType != null) Activity.Launch(intent);
            else HandedOn.Add(intent);
        }
    }

    [Flags]
    public enum ActivityFlags { NewTask = 0x10000000 }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) => Which = which;
        public int Which { get; }
    }

    public class ComponentName
    {
        public ComponentName(string pkg, string cls)
        {
            PackageName = pkg;
            ClassName = cls;
        }

        public string PackageName { get; }
        public string ClassName { get; }
    }

    public class Intent
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string CategoryOpenable = "android.intent.category.OPENABLE";
        public const string ExtraEmail = "android.intent.extra.EMAIL";
        public const string ExtraInitialIntents = "android.intent.extra.INITIAL_INTENTS";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraTitle = "android.intent.extra.TITLE";

        public Intent(Context packageContext, Type type) => ActivityType = type;
        public Intent(string action) => Action = action;
        public Intent(string action, Uri uri) : this(action) => Data = uri;

        public Intent(Intent other)
        {
            Action = other.Action;
            Data = other.Data;
            Type = other.Type;
            ActivityType = other.ActivityType;
            // Copies action, data, type, activity and extras only; Android's copy also keeps
            // flags, categories, component and package.
            Extras = new Dictionary<string, object>(other.Extras);
        }

        /// <summary>The app's activity that the intent names, if it names one.</summary>
        public Type ActivityType { get; }
        public string Action { get; }
        public Uri Data { get; private set; }
        public string DataString => Data?.ToString();
        public string Type { get; private set; }
        public ActivityFlags Flags { get; private set; }
        public List<string> Categories { get; } = new List<string>();
        public ComponentName Component { get; private set; }
        public string Package { get; private set; }
        public Dictionary<string, object> Extras { get; } = new Dictionary<string, object>();

        public static Intent CreateChooser(Intent target, string title)
        {
            return new Intent(ActionChooser).PutExtra(ExtraIntent, target).PutExtra(ExtraTitle, title);
        }

        public Intent PutExtra(string name, object value)
        {
            Extras[name] = value;
            return this;
        }

        public string GetStringExtra(string name) => Extras.TryGetValue(name, out var value) ? value as string : null;

        public Intent SetData(Uri data)
        {
            Data = data;
            return this;
        }

        public Intent SetType(string type)
        {
            Type = type;
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent AddCategory(string category)
        {
            Categories.Add(category);
            return this;
        }

        public Intent SetComponent(ComponentName component)
        {
            Component = component;
            return this;
        }

        public Intent SetPackage(string packageName)
        {
            Package = packageName;
            return this;
        }
    }

    public interface ISharedPreferences
    {
        ISharedPreferencesEditor Edit();
        string GetString(string key, string defValue);
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor Clear();
        bool Commit();
    }
}

namespace Android.Content.PM
{
    using Android.Content;

    public enum ScreenOrientation { Portrait = 1 }

    public class ActivityInfo
    {
        public string PackageName { get; set; }
        public string Name { get; set; }
    }

    public class ResolveInfo
    {
        public ActivityInfo ActivityInfo { get; set; }
    }

    public class PackageManager
    {
        /// <summary>The stand-in phone has no apps besides this one.</summary>
        public IList<ResolveInfo> QueryIntentActivities(Intent intent, int flags) => new List<ResolveInfo>();
    }
}

namespace Android.Preferences
{
    using Android.Content;

    public static class PreferenceManager
    {
        static readonly Store store = new Store();

        public static ISharedPreferences GetDefaultSharedPreferences(Context context) => store;

        /// <summary>The app's one store, in memory; the editor writes straight into it.</summary>
        class Store : ISharedPreferences, ISharedPreferencesEditor
        {
            readonly Dictionary<string, string> values = new Dictionary<string, string>();

            /// <summary>
            /// Edits write straight into the store and are seen before Commit; Android keeps an
            /// editor's changes until Commit or Apply.
            /// </summary>
            public ISharedPreferencesEditor Edit() => this;

            public string GetString(string key, string defValue) => values.TryGetValue(key, out var v) ? v : defValue;

            public ISharedPreferencesEditor PutString(string key, string value)
            {
                if (value == null) values.Remove(key);
                else values[key] = value;
                return this;
            }

            public ISharedPreferencesEditor Clear()
            {
                // Clears at once, so a PutString made before it is lost; Android applies an
                // editor's Clear first at commit, whatever the call order.
                values.Clear();
                return this;
            }

            public bool Commit() => true;
        }
    }
}
