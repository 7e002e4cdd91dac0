// A stand-in for Android (Mono.Android's Android.App and the support libraries' activities): one
// phone with one back stack of activities, toasts and dialogs kept for the phone (example/) to read.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Theme { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public bool MainLauncher { get; set; }
    }

    public class Application : Context
    {
        /// <summary>The application, made when the phone starts the app.</summary>
        public static Context Context { get; private set; }

        public Application(IntPtr javaReference, JniHandleOwnership transfer)
        {
            Context = this;
        }

        public virtual void OnCreate() { }
    }

    public enum Result { Canceled = 0, Ok = -1 }

    public class Activity : Context
    {
        /// <summary>The back stack; the last one is on top.</summary>
        public static readonly List<Activity> Stack = new List<Activity>();
        public static Activity Top => Stack.Count > 0 ? Stack[Stack.Count - 1] : null;

        public Intent Intent { get; set; }
        public Window Window { get; } = new Window();
        public LayoutInflater LayoutInflater => new LayoutInflater(this);
        public View ContentView { get; private set; }
        /// <summary>The last StartActivityForResult, for the phone to answer.</summary>
        public Intent ResultRequest { get; private set; }
        public int ResultRequestCode { get; private set; }

        internal static void Launch(Intent intent)
        {
            // Creates, sets up and pushes the activity before returning, unlike Android, where
            // StartActivity returns first and the activity starts later.
            var activity = (Activity)Activator.CreateInstance(intent.ActivityType);
            activity.Intent = intent;
            activity.OnCreate(null);
            Stack.Add(activity);
        }

        protected virtual void OnCreate(Bundle savedInstanceState) { }

        public void SetContentView(int layoutResID)
        {
            ContentView = LayoutInflater.Inflate(layoutResID, null);
        }

        public T FindViewById<T>(int id) where T : View => ContentView?.FindViewById<T>(id);

        public void RunOnUiThread(Action action) => action();

        public virtual void OnBackPressed() => Finish();

        /// <summary>
        /// Only removes the activity from the stack; Android's Finish also leads to further
        /// lifecycle callbacks.
        /// </summary>
        public void Finish() => Stack.Remove(this);

        public void StartActivityForResult(Intent intent, int requestCode)
        {
            // Records the request and starts nothing, even for one of the app's activities, while
            // Android launches the activity.
            ResultRequest = intent;
            ResultRequestCode = requestCode;
        }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }

        /// <summary>The other app's answer to the last StartActivityForResult.</summary>
        public void AnswerResult(Result resultCode, Intent data)
        {
            ResultRequest = null;
            OnActivityResult(ResultRequestCode, resultCode, data);
        }
    }

    public class Dialog
    {
        public static Dialog Showing { get; private set; }
        public bool IsShowing => Showing == this;
        /// <summary>
        /// One dialog shows at a time here: showing another replaces it, while Android can show
        /// several.
        /// </summary>
        public void Show() => Showing = this;
        public void Dismiss()
        {
            if (Showing == this) Showing = null;
        }
    }

    public class AlertDialog : Dialog
    {
        public string Message { get; protected set; }
        public string PositiveText { get; private set; }
        public string NegativeText { get; private set; }
        EventHandler<DialogClickEventArgs> positive, negative;

        /// <summary>Presses a button: its handler runs and the dialog is dismissed.</summary>
        public void Press(bool positiveButton)
        {
            var handler = positiveButton ? positive : negative;
            handler?.Invoke(this, new DialogClickEventArgs(positiveButton ? -1 : -2));
            Dismiss();
        }

        public class Builder
        {
            readonly AlertDialog dialog = new AlertDialog();

            public Builder(Context context) { }

            public Builder SetMessage(string message)
            {
                dialog.Message = message;
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                dialog.PositiveText = text;
                dialog.positive = handler;
                return this;
            }

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                dialog.NegativeText = text;
                dialog.negative = handler;
                return this;
            }

            public AlertDialog Create() => dialog;
        }
    }

    public enum ProgressDialogStyle { Spinner = 0, Horizontal = 1 }

    public class ProgressDialog : AlertDialog
    {
        public static ProgressDialog Show(Context context, string title, string message, bool indeterminate)
        {
            var dialog = new ProgressDialog { Message = message };
            dialog.Show();
            return dialog;
        }

        public void SetProgressStyle(ProgressDialogStyle style) { }
    }

    public enum NotificationImportance { Default = 3 }

    public class NotificationChannel
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
            Name = name;
        }

        public string Id { get; }
        public string Name { get; }
        public string Description { get; set; }
    }

    public class NotificationManager
    {
        public readonly List<NotificationChannel> Channels = new List<NotificationChannel>();

        public void CreateNotificationChannel(NotificationChannel channel)
        {
            // A channel whose id is already there is kept unchanged; Android updates its name and
            // description.
            if (!Channels.Exists(c => c.Id == channel.Id)) Channels.Add(channel);
        }
    }
}

namespace Android.Support.V7.App
{
    public class AppCompatActivity : Android.App.Activity { }
}

namespace Android.Support.V4.App
{
    public static class ActivityCompat
    {
        /// <summary>Every permission asked for, in order.</summary>
        public static readonly List<string> Asked = new List<string>();

        public static void RequestPermissions(Android.App.Activity activity, string[] permissions, int requestCode)
        {
            // Records the permissions only; no result follows, unlike Android, which answers
            // through OnRequestPermissionsResult.
            Asked.AddRange(permissions);
        }
    }
}
