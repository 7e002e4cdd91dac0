/*
 * Application class that stores its own instance in a static property as soon as the runtime
 * constructs it, so code without a Context can reach the application. It also carries two static
 * flags that other code can set and read.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using System.Net.Http;
using Android.Preferences;
using Android.Net;
using Android.Webkit;
using Android.Support.V4.App;
using System.Security.Cryptography.X509Certificates;
using Android.Graphics;
using Android.Provider;
using Java.IO;
using Android.Telecom;
using Android;
using Android.Support.V7.App;
using System.Net.Http.Headers;
using Newtonsoft.Json.Linq;
using Android.Util;
using Android.Content.Res;
using Android.Graphics.Drawables;

using Android.Support.V4.Content;
using Newtonsoft.Json;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Hardware.Camera2;

namespace MELBETOR
{
    [Application]
    public class MELBETORApplication : Application
    {
        /// <summary>
        /// Assigned only in the constructor, which runs before OnCreate and before any activity.
        /// </summary>
        public static MELBETORApplication Current { get; private set; }
        public static bool IsGooglePlayServiceAvailable { get; set; }
        public static bool IsRegisterForNotificatino { get; set; }
        /// <summary>
        /// This handle-and-ownership constructor is the one Xamarin.Android uses to build the
        /// managed object for the Java-side application.
        /// </summary>
        public MELBETORApplication(IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
            : base(handle, transfer)
        {
            Current = this;

        }
        public override void OnCreate()
        {
            base.OnCreate();
        }
        bool IsOnline()
        {
            var connectivityManager = (ConnectivityManager)GetSystemService(Context.ConnectivityService);
            var activeConnection = connectivityManager.ActiveNetworkInfo;
            return (activeConnection != null) && activeConnection.IsConnected;
        }
    }
}
