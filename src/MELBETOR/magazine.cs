/*
 * Magazine screen: loads the magazine page into a WebView driven by MyWebViewClient and offers
 * buttons to the main, news, menu and photo/video screens. The photo/video button opens newsdetail
 * with the page address in its "url" extra.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V7.App;
using Android.Util;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using MELBETOR;
using Java.Lang;
using Android.Graphics;
using Android.Content.PM;
using System.Net.Http;
using Java.Nio;
using Java.Net;
using System;

namespace MELBETOR
{
    [Activity(Theme = "@style/AppTheme.NoActionBar", ScreenOrientation = ScreenOrientation.Portrait)]
    public class magazine : Activity
    {
        WebView webView;
        ImageButton btnmain, btnnews, btnmenu, btnphotoview;

        protected override void OnCreate(Bundle savedInstanceState)
        {

            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.magazine);
            Window.SetStatusBarColor(Color.ParseColor("#192337"));

            // The page starts loading before the buttons are wired; both need only the layout set
            // above.
            LoadWebPage(Constants.MagazineURL);
            btnmain = FindViewById<ImageButton>(Resource.Id.btnmain);
            btnmain.Click += Btnmain_Click;

            btnnews = FindViewById<ImageButton>(Resource.Id.btnnews);
            btnnews.Click += Btnnews_Click;

            btnmenu = FindViewById<ImageButton>(Resource.Id.btnmenu);
            btnmenu.Click += Btnmenu_Click;

            btnphotoview = FindViewById<ImageButton>(Resource.Id.btnphotoview);
            btnphotoview.Click += Btnphotoview_Click;

     


        }


        private void Btnphotoview_Click(object sender, System.EventArgs e)
        {
            Intent intent = new Intent(this, typeof(newsdetail));
            intent.PutExtra("url", Constants.PhotoVideosURL);
            StartActivity(intent);
        }



        private void Btnmenu_Click(object sender, System.EventArgs e)
        {
            Intent intent = new Intent(this, typeof(menu));
            StartActivity(intent);
        }

        private void Btnnews_Click(object sender, System.EventArgs e)
        {
            Intent intent = new Intent(this, typeof(news));
            StartActivity(intent);
        }

        private void Btnmain_Click(object sender, System.EventArgs e)
        {
            // No flags are set, so this starts a new main screen on top and leaves this one in the
            // back stack.
            Intent intent = new Intent(this, typeof(MainActivity));
            StartActivity(intent);
        }

        private void LoadWebPage(string URL)
        {
            webView = FindViewById<WebView>(Resource.Id.webView);

            // Unlike MainActivity, no WebChromeClient is set here, so file inputs and permission
            // requests get the WebView's defaults.
            webView.SetWebViewClient(new MyWebViewClient());


            webView.Settings.JavaScriptEnabled = true;
            webView.Settings.BuiltInZoomControls = true;
            webView.Settings.SetSupportZoom(true);
            webView.ScrollBarStyle = ScrollbarStyles.OutsideOverlay;
            webView.ScrollbarFadingEnabled = false;
            // Lets an HTTPS page load some HTTP content, such as images, that the WebView judges
            // low risk.
            webView.Settings.MixedContentMode = MixedContentHandling.CompatibilityMode;

            webView.Settings.UserAgentString = "MELBETOR";

            // Hidden until MyWebViewClient's OnPageFinished shows it.
            webView.Visibility = Android.Views.ViewStates.Invisible;

            // MyWebViewClient's spinner dialog appears as this load starts.
            webView.LoadUrl(URL);
        }



    }


}
