/*
 * Menu screen: shows the menu page in a WebView driven by MyWebViewClient, with buttons to the
 * main, news, magazine and photo/video screens. The photo/video button opens newsdetail and passes
 * the page address in its "url" extra.
 */
using Android.App;
using Android.OS;
using Android.Support.V7.App;
using Android.Util;
using Android.Webkit;
using Android.Widget;
using MELBETOR;
using Android.Graphics;
using Android.Content.PM;
using System;
using Android.Content;

namespace MELBETOR
{
    [Activity(Theme = "@style/AppTheme.NoActionBar", ScreenOrientation = ScreenOrientation.Portrait)]
    public class menu : Activity
    {

        WebView webView;
        ImageButton btnmain, btnnews, btnmagazine, btnphotoview;
        protected override void OnCreate(Bundle savedInstanceState)
        {

            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.menu);
            Window.SetStatusBarColor(Color.ParseColor("#192337"));

            // The page starts loading before the buttons are found; both depend only on the layout
            // set above.
            LoadWebPage(Constants.MenuURL);

            btnmain = FindViewById<ImageButton>(Resource.Id.btnmain);
            btnmain.Click += Btnmain_Click;

            btnnews = FindViewById<ImageButton>(Resource.Id.btnnews);
            btnnews.Click += Btnnews_Click;

            btnmagazine = FindViewById<ImageButton>(Resource.Id.btnmagazine);
            btnmagazine.Click += Btnmagazine_Click;

            btnphotoview = FindViewById<ImageButton>(Resource.Id.btnphotoview);
            btnphotoview.Click += Btnphotoview_Click;

        }

        private void Btnphotoview_Click(object sender, System.EventArgs e)
        {
            Intent intent = new Intent(this, typeof(newsdetail));
            intent.PutExtra("url", Constants.PhotoVideosURL);
            StartActivity(intent);
        }

        private void Btnmagazine_Click(object sender, System.EventArgs e)
        {
            // Menu and magazine each start the other without flags, so going back and forth stacks
            // new instances.
            Intent intent = new Intent(this, typeof(magazine));
            StartActivity(intent);
        }

        private void Btnnews_Click(object sender, System.EventArgs e)
        {
            Intent intent = new Intent(this, typeof(news));
            StartActivity(intent);
        }

        private void Btnmain_Click(object sender, System.EventArgs e)
        {
            // Starts another main screen above this one, which stays in the back stack.
            Intent intent = new Intent(this, typeof(MainActivity));
            StartActivity(intent);
        }

        private void LoadWebPage(string URL)
        {
            webView = FindViewById<WebView>(Resource.Id.webView);

            // Link handling, the loading dialog and revealing the view all come from
            // MyWebViewClient; no chrome client is set.
            webView.SetWebViewClient(new MyWebViewClient());


            webView.Settings.JavaScriptEnabled = true;
            webView.Settings.BuiltInZoomControls = true;
            webView.Settings.SetSupportZoom(true);
            webView.ScrollBarStyle = ScrollbarStyles.OutsideOverlay;
            webView.ScrollbarFadingEnabled = false;
            // Compatibility mode allows some HTTP content inside HTTPS pages.
            webView.Settings.MixedContentMode = MixedContentHandling.CompatibilityMode;

            // The same agent string the other screens send.
            webView.Settings.UserAgentString = "MELBETOR";

            // Stays hidden until a page finishes loading.
            webView.Visibility = Android.Views.ViewStates.Invisible;

            webView.LoadUrl(URL);
        }



    }
}
