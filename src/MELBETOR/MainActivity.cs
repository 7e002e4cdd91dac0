/*
 * Launcher screen that shows the main site in a WebView, with buttons that open the news, settings
 * and menu screens. OnCreate requests camera and storage permissions, creates the notification
 * channel, and loads the page hidden until MyWebViewClient reveals it when loading finishes. A
 * file input in the page goes to FileChooserWebChromeClient, which stores the page's callback and
 * a planned camera photo path on this activity and starts a chooser. OnActivityResult later passes
 * the chosen or captured URI back through that callback and clears it. Leaving by back takes two
 * presses within five seconds.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Preferences;
using Android.Webkit;
using Android;
using Android.Support.V7.App;
using System.IO;
using Android.Net;
using Android.Provider;
using Java.IO;
using Android.Graphics;
using MELBETOR;
using Android.Support.V4.App;
using Android.Content;

namespace MELBETOR
{
    /// <summary>
    /// Launcher screen. Only the news, settings and menu buttons are wired up; Btnphotoview_Click
    /// is never attached.
    /// </summary>
    [Activity(Theme = "@style/AppTheme.NoActionBar", ScreenOrientation = ScreenOrientation.Portrait, MainLauncher = true)]
    public class MainActivity : AppCompatActivity
    {
        WebView webView;
        ImageButton btnmenu, btnnews, btnsettings;
        internal static readonly string CHANNEL_ID = "MELBETOR_channel";
        internal static readonly int NOTIFICATION_ID = 100;
        AppPreferences ap = new AppPreferences(Android.App.Application.Context);
        /// <summary>
        /// Set by OnShowFileChooser, and cleared once a Canceled or Ok result for the chooser
        /// arrives.
        /// </summary>
        public IValueCallback mUploadMessage;
        /// <summary>
        /// Request code linking the chooser started in OnShowFileChooser to OnActivityResult.
        /// </summary>
        public static int FILECHOOSER_RESULTCODE = 1;
        /// <summary>
        /// file: URI of the photo a camera app was told to write, used when the result carries no
        /// intent.
        /// </summary>
        public string mCameraPhotoPath;
        public static string[] REQUIRED_PERMISSIONS = { Android.Manifest.Permission.Camera ,
                                                    Android.Manifest.Permission.ReadExternalStorage,
                                                    Android.Manifest.Permission.WriteExternalStorage
                                                };


        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_main);

            Window.SetStatusBarColor(Color.ParseColor("#192337"));
            EnablePermission();
            IsPlayServicesAvailable();
            CreateNotificationChannel();

            LoadWebPage(Constants.MainURL);


            btnnews = FindViewById<ImageButton>(Resource.Id.btnnews);
            btnnews.Click += Btnnews_Click;

            btnsettings = FindViewById<ImageButton>(Resource.Id.btnsettings);
            btnsettings.Click += Btnsettings_Click;

            btnmenu = FindViewById<ImageButton>(Resource.Id.btnmenu);
            btnmenu.Click += Btnmenu_Click;
        }

        private void Btnphotoview_Click(object sender, System.EventArgs e)
        {
            Intent intent = new Intent(this, typeof(newsdetail));
            StartActivity(intent);
        }

        private void Btnsettings_Click(object sender, System.EventArgs e)
        {
            Intent intent = new Intent(this, typeof(settings));
            StartActivity(intent);
        }

        private void Btnnews_Click(object sender, System.EventArgs e)
        {
            Intent intent = new Intent(this, typeof(news));
            StartActivity(intent);
        }

        private void Btnmenu_Click(object sender, System.EventArgs e)
        {
            Intent intent = new Intent(this, typeof(menu));
            StartActivity(intent);
        }

        /// <summary>
        /// Milliseconds at the last back press that showed the exit hint. It starts at zero, so the
        /// first press always shows the hint.
        /// </summary>
        System.Int64 lastPress;


        public override void OnBackPressed()
        {

            System.DateTime utcNow = System.DateTime.UtcNow;
            // Ticks are 100 ns, so dividing by 10,000 gives milliseconds since year 1; only the
            // difference between presses matters.
            System.Int64 millis = utcNow.Ticks / System.TimeSpan.TicksPerMillisecond;

            // For example, a first press at t shows the hint and records t. A press at t+3000
            // exits, while one at t+6000 shows the hint again and restarts the window.
            if ((millis - lastPress) > 5000)
            {
                Toast.MakeText(this, "اضغط مرة أخرى للخروج", ToastLength.Long).Show();
                lastPress = millis;
            }
            else
            {
                base.OnBackPressed();
            }
        }
        private void LoadWebPage(string URL)
        {
            webView = FindViewById<WebView>(Resource.Id.webView);

            // MyWebViewClient keeps navigation in this view, shows a loading dialog, and makes the
            // view visible when a page finishes.
            webView.SetWebViewClient(new MyWebViewClient());
            // Handles the page's file inputs and permission requests through this activity.
            webView.SetWebChromeClient(new FileChooserWebChromeClient(this));

            webView.Settings.JavaScriptEnabled = true;
            webView.Settings.BuiltInZoomControls = true;
            webView.Settings.SetSupportZoom(true);
            webView.ScrollBarStyle = ScrollbarStyles.OutsideOverlay;
            webView.ScrollbarFadingEnabled = false;
            webView.Settings.MixedContentMode = MixedContentHandling.CompatibilityMode;

            webView.Settings.UserAgentString = "MELBETOR";

            webView.Visibility = Android.Views.ViewStates.Invisible;


            webView.LoadUrl(URL);
        }

        protected override void OnActivityResult(int requestCode, Android.App.Result resultCode, Intent intent)
        {
            if (requestCode == MainActivity.FILECHOOSER_RESULTCODE)
            {
                // Returning here also skips the base call.
                if (null == mUploadMessage) return;

                if (resultCode == Result.Canceled)
                {
                    // A null value tells the WebView nothing was chosen, which ends the pending
                    // file request.
                    mUploadMessage.OnReceiveValue(null);
                    mUploadMessage = null;
                }
                else if (resultCode == Result.Ok)
                {

                    Android.Net.Uri[] result = null;

                    // With no intent, the planned camera path is assumed; otherwise the intent's
                    // DataString holds the picked item.
                    if (null == intent)
                    {
                        if (mCameraPhotoPath != null)
                        {
                            result = new Android.Net.Uri[]
                            {
                                        Android.Net.Uri.Parse(mCameraPhotoPath)
                            };
                        }
                    }
                    else
                    {
                        string dataString = intent.DataString;
                        if (dataString != null)
                        {
                            result = new Android.Net.Uri[]
                            {
                                        Android.Net.Uri.Parse(dataString)
                            };
                        }
                    }

                    // result is still null when neither source gave a URI, so the page receives no
                    // file.
                    mUploadMessage.OnReceiveValue(result);
                    mUploadMessage = null;
                }
            }
            base.OnActivityResult(requestCode, resultCode, intent);
        }

        /// <summary>
        /// Chrome client bound to one MainActivity, whose fields carry file-chooser state from
        /// OnShowFileChooser to that activity's OnActivityResult.
        /// </summary>
        private class FileChooserWebChromeClient : Android.Webkit.WebChromeClient
        {
            MainActivity WebViewActivity;

            public FileChooserWebChromeClient(MainActivity activity) : base()
            {
                WebViewActivity = activity;
            }


            [Android.Annotation.TargetApi(Value = (int)Android.OS.BuildVersionCodes.Lollipop)]
            public override void OnPermissionRequest(PermissionRequest request)
            {

                // Only origins with MainURL's scheme and host, compared case-insensitively, are
                // granted. Port and path are not compared, and a missing origin is denied.
                var siteUri = Android.Net.Uri.Parse(Constants.MainURL);
                var origin = request.Origin;
                bool fromSite = origin != null
                    && string.Equals(origin.Scheme, siteUri.Scheme, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(origin.Host, siteUri.Host, StringComparison.OrdinalIgnoreCase);

                // The request is answered on the UI thread.
                WebViewActivity.RunOnUiThread(() =>
                {
                    if (fromSite)
                    {
                        // Grants every resource the page asked for, for example both camera and
                        // microphone capture.
                        request.Grant(request.GetResources());
                    }
                    else
                    {
                        request.Deny();
                    }
                });

            }

            public override bool OnShowFileChooser(Android.Webkit.WebView webView, IValueCallback filePathCallback, WebChromeClient.FileChooserParams fileChooserParams)
            {

                // A public Pictures folder named MELBETOR is created on demand for the camera
                // photo.
                Java.IO.File folder = new Java.IO.File(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryPictures), "MELBETOR");
                if (!folder.Exists())
                {
                    folder.Mkdirs();
                }
                // Named from the current tick count, as IMG_<ticks>.jpg, so each chooser gets a
                // fresh file.
                var f = string.Format("IMG_{0}", System.DateTime.Now.Ticks.ToString()) + ".jpg";
                string picturePath = System.IO.Path.Combine(folder.AbsolutePath + "/" + f);

                Java.IO.File file = new Java.IO.File(picturePath);

                Android.Net.Uri outputFileUri = Android.Net.Uri.FromFile(file);


                var cameraIntents = new List<Intent>();
                var captureIntent = new Intent(MediaStore.ActionImageCapture);
                var packageManager = Android.App.Application.Context.PackageManager;
                // One capture intent per installed camera activity, each pinned to that app and
                // told to write to the planned file.
                var listCam = packageManager.QueryIntentActivities(captureIntent, 0);
                foreach (var res in listCam)
                {
                    var packageName = res.ActivityInfo.PackageName;
                    var intent = new Intent(captureIntent);
                    intent.SetComponent(new ComponentName(res.ActivityInfo.PackageName, res.ActivityInfo.Name));
                    intent.SetPackage(packageName);
                    intent.PutExtra(MediaStore.ExtraOutput, outputFileUri);
                    cameraIntents.Add(intent);
                }

                // Both values are stored before the chooser starts, so OnActivityResult can answer
                // the page. The photo path is set even if the user then picks from the gallery.
                WebViewActivity.mCameraPhotoPath = "file:" + file.AbsolutePath;
                WebViewActivity.mUploadMessage = filePathCallback;

                var i = new Intent(Intent.ActionGetContent);
                i.AddCategory(Intent.CategoryOpenable);
                i.SetType("image/*");
                // Lists openable image pickers, with the camera intents added as extra first
                // choices.
                var chooserIntent = Intent.CreateChooser(i, "Select Image");
                chooserIntent.PutExtra(Intent.ExtraInitialIntents, cameraIntents.ToArray());

                WebViewActivity.StartActivityForResult(chooserIntent, MainActivity.FILECHOOSER_RESULTCODE);
                // True tells the WebView that this client will answer through filePathCallback.
                return true;
            }


        }



        public bool IsPlayServicesAvailable()
        {

            return false;
        }
        private void CreateNotificationChannel()
        {
            if (Build.VERSION.SdkInt < BuildVersionCodes.O)
            {
                // Notification channels are new in API 26 (and not a part of the
                // support library). There is no need to create a notification
                // channel on older versions of Android.
                return;
            }

            // Calling this on every OnCreate does not add a second channel, since the system keeps
            // one channel per ID.
            var channel = new NotificationChannel(CHANNEL_ID,
                                                  "FCM Notifications",
                                                  NotificationImportance.Default)
            {
                Description = "Firebase Cloud Messages appear in this channel"
            };

            var notificationManager = (NotificationManager)GetSystemService(Android.Content.Context.NotificationService);
            notificationManager.CreateNotificationChannel(channel);
        }



        public void EnablePermission()
        {
            // All three permissions are asked for at once with request code 1, and the system
            // prompts only for those not yet granted.
            Android.Support.V4.App.ActivityCompat.RequestPermissions(this, REQUIRED_PERMISSIONS, 1);
        }





    }

}
