// A stand-in for Android (Mono.Android's Android.Webkit, Android.Net, Android.OS, Java.IO and the
// small types beside them). The web view fetches and draws nothing: it stands in for a renderer.
using System;
using Android.Content;
using Android.Graphics;
using Android.Views;

namespace Android.Webkit
{
    public enum MixedContentHandling { AlwaysAllow = 0, NeverAllow = 1, CompatibilityMode = 2 }

    public class WebSettings
    {
        public bool JavaScriptEnabled { get; set; }
        public bool BuiltInZoomControls { get; set; }
        public bool SupportZoom { get; private set; }
        public MixedContentHandling MixedContentMode { get; set; }
        public string UserAgentString { get; set; }
        public void SetSupportZoom(bool support) => SupportZoom = support;
    }

    public class WebView : View
    {
        public WebView(Context context) : base(context) { }

        public WebSettings Settings { get; } = new WebSettings();
        public WebViewClient WebViewClient { get; private set; } = new WebViewClient();
        public WebChromeClient WebChromeClient { get; private set; } = new WebChromeClient();
        public string Url { get; private set; }

        public void SetWebViewClient(WebViewClient client) => WebViewClient = client;
        public void SetWebChromeClient(WebChromeClient client) => WebChromeClient = client;

        /// <summary>Loads the URL as a page load does: the client hears it start, then finish.</summary>
        public void LoadUrl(string url)
        {
            // Both callbacks fire before this returns, with a null favicon; Android loads
            // asynchronously and reports later.
            Url = url;
            WebViewClient.OnPageStarted(this, url, null);
            WebViewClient.OnPageFinished(this, url);
        }

        /// <summary>The page follows a link: the client may take it, else the view loads it.</summary>
        public void FollowLink(string url)
        {
            if (!WebViewClient.ShouldOverrideUrlLoading(this, url)) LoadUrl(url);
        }

        /// <summary>The page's file input asks for a file; the returned input keeps the answer.</summary>
        public FileInput OpenFileInput()
        {
            var input = new FileInput();
            // Passes null for the chooser parameters, which Android always supplies.
            WebChromeClient.OnShowFileChooser(this, input, null);
            return input;
        }

        /// <summary>A page from this origin asks for the camera.</summary>
        public PermissionRequest AskPermission(string origin)
        {
            var request = new PermissionRequest(Android.Net.Uri.Parse(origin), new[] { PermissionRequest.ResourceVideoCapture });
            WebChromeClient.OnPermissionRequest(request);
            return request;
        }
    }

    public class WebViewClient
    {
        public virtual bool ShouldOverrideUrlLoading(WebView view, string url) => false;
        public virtual void OnPageStarted(WebView view, string url, Bitmap favicon) { }
        public virtual void OnPageFinished(WebView view, string url) { }
    }

    public class WebChromeClient
    {
        public virtual void OnPermissionRequest(PermissionRequest request) => request.Deny();

        public virtual bool OnShowFileChooser(WebView webView, IValueCallback filePathCallback, FileChooserParams fileChooserParams) => false;

        public abstract class FileChooserParams { }
    }

    public interface IValueCallback
    {
        void OnReceiveValue(object value);
    }

    /// <summary>The page's file input: keeps the value it receives.</summary>
    public class FileInput : IValueCallback
    {
        public bool Answered { get; private set; }
        public object Value { get; private set; }

        public void OnReceiveValue(object value)
        {
            Answered = true;
            Value = value;
        }
    }

    public class PermissionRequest
    {
        public const string ResourceVideoCapture = "android.webkit.resource.VIDEO_CAPTURE";
        readonly string[] resources;

        public PermissionRequest(Android.Net.Uri origin, string[] resources)
        {
            Origin = origin;
            this.resources = resources;
        }

        public Android.Net.Uri Origin { get; }
        public string[] Granted { get; private set; }
        public bool Denied { get; private set; }

        public string[] GetResources() => resources;
        public void Grant(string[] resources) => Granted = resources;
        public void Deny() => Denied = true;
    }
}

namespace Android.Net
{
    /// <summary>Keeps the string it is given, as Android's does, and reads its parts from it.</summary>
    public class Uri
    {
        /// <summary>
        /// Equality is by reference here, while Android's Uri compares by its string.
        /// </summary>
        readonly string text;

        Uri(string text) => this.text = text;

        public static Uri Parse(string uriString) => new Uri(uriString);
        public static Uri FromFile(Java.IO.File file) => new Uri("file://" + file.AbsolutePath);

        public string Scheme
        {
            get
            {
                int colon = text.IndexOf(':');
                return colon > 0 && text.IndexOfAny(new[] { '/', '?', '#' }, 0, colon) < 0 ? text.Substring(0, colon) : null;
            }
        }

        public string Host => Scheme != null && System.Uri.TryCreate(text, UriKind.Absolute, out var uri) && uri.Host.Length > 0 ? uri.Host : null;

        public override string ToString() => text;
    }

    public class NetworkInfo
    {
        /// <summary>
        /// Always connected, unlike Android's, which reports the real network state.
        /// </summary>
        public bool IsConnected => true;
    }

    public class ConnectivityManager
    {
        public NetworkInfo ActiveNetworkInfo { get; } = new NetworkInfo();
    }
}

namespace Android.OS
{
    public class Bundle { }

    public enum BuildVersionCodes { Lollipop = 21, O = 26, P = 28 }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// Fixed at Pie, whatever the machine.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.P;
        }
    }

    public static class Environment
    {
        public const string DirectoryPictures = "Pictures";

        /// <summary>A folder under the temp folder stands in for the phone's shared storage.</summary>
        public static Java.IO.File GetExternalStoragePublicDirectory(string type)
        {
            return new Java.IO.File(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "phone-storage", type));
        }
    }
}

namespace Java.IO
{
    public class File
    {
        readonly string path;

        public File(string pathname) => path = pathname;
        public File(File parent, string child) => path = System.IO.Path.Combine(parent.path, child);

        public string AbsolutePath => System.IO.Path.GetFullPath(path);
        public bool Exists() => System.IO.File.Exists(path) || System.IO.Directory.Exists(path);

        public bool Mkdirs()
        {
            // Returns true even when the folder already existed, where Java's mkdirs then returns
            // false.
            System.IO.Directory.CreateDirectory(path);
            return true;
        }
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        public Color(int argb) => Argb = argb;

        public int Argb { get; }

        /// <summary>#RRGGBB or #AARRGGBB.</summary>
        public static Color ParseColor(string colorString)
        {
            // Only hex forms are read; Android's ParseColor also takes color names such as red,
            // which fail here.
            var value = Convert.ToUInt32(colorString.Substring(1), 16);
            return new Color((int)(colorString.Length == 7 ? value | 0xFF000000 : value));
        }
    }

    public class Bitmap { }
}

namespace Android.Provider
{
    public static class MediaStore
    {
        public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";
        public const string ExtraOutput = "output";
    }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2 }
}

namespace Android.Annotation
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class TargetApiAttribute : Attribute
    {
        public int Value { get; set; }
    }
}

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string Camera = "android.permission.CAMERA";
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
        }
    }
}
