/*
 * Three portrait activities share one navigation bar and the same status-bar colour. The news
 * screen posts a fixed JSON request through Utilities.GetJsonData and cuts the reply into
 * ContentDetail records. It shows them in a list through FlashNewsAdapter. Tapping a row builds a
 * page address from that record and passes it as the "url" extra to newsdetail, which loads it in
 * a WebView. The settings screen only opens other activities, and hides its notification entry
 * when no stored UID exists.
 */
using Android.App;
using System;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Webkit;
using System.Collections.Generic;
using Android.Runtime;
using Java.Net;
using Newtonsoft.Json;
using System.Net.Http;
using Android.Graphics;
using Android.Provider;
using Android.Support.V7.App;

namespace MELBETOR
{
    [Activity(Theme = "@style/AppTheme.NoActionBar", ScreenOrientation = ScreenOrientation.Portrait)]
    public class news : Activity
    {
        private WebView webView;
        private ImageButton btnmain;
        private ImageButton btnsettings;
        private ListView listView;
        private FlashNewsAdapter mFlashNewsAdapter;
        /// <summary>
        /// Filled by GetNews and read by ListView_ItemClick. Its order is the order the adapter
        /// shows, so a row position doubles as an index here. It stays null when the request
        /// returns nothing.
        /// </summary>
        private List<ContentDetail> oContentDetails;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.news_layout);
            Window.SetStatusBarColor(Color.ParseColor("#192337"));

            // GetNews looks up the list view, so it must run after SetContentView has inflated the
            // layout.
            GetNews();

            btnmain = FindViewById<ImageButton>(Resource.Id.btnmain);
            btnmain.Click += Btnmain_Click;

            btnsettings = FindViewById<ImageButton>(Resource.Id.btnsettings);
            btnsettings.Click += Btnsettings_Click;
        }

        private void Btnsettings_Click(object sender, EventArgs e)
        {
            Intent mIntent = new Intent(this, typeof(settings));
            StartActivity(mIntent);
        }

        private void Btnmain_Click(object sender, EventArgs e)
        {
            Intent mIntent = new Intent(this, typeof(MainActivity));
            StartActivity(mIntent);
        }


        private void GetNews()
        {
            // The request body serializes to a flat JSON object such as
            // {"RESULT1":"500","RESULT2":"-1",...} and is sent as a string with the news method
            // name.
            Dictionary<string, string> oDictionary = new Dictionary<string, string> {
                { "RESULT1", "500" },
                { "RESULT2", "-1" },
                { "RESULT3", "-1" },
                { "RESULT4", "-1" },
               };

            var jsonObject = JsonConvert.SerializeObject(oDictionary);
            string oDictRtn = string.Empty;
            // Any exception from the request is swallowed and leaves oDictRtn empty. In that case
            // the list gets no adapter and no click handler, and the screen opens with an empty
            // list.
            try
            {
                oDictRtn = new Utilities().GetJsonData(jsonObject, Constants.NEWS_METHOD);
            }
            catch (Exception)
            {
            }
            if (!string.IsNullOrEmpty(oDictRtn))
            {
                oContentDetails = new List<ContentDetail>();
                // The reply is cut at every "},{" and the braces lost in the cut are put back. For
                // example, {"A":1},{"A":2},{"A":3} splits into {"A":1 and "A":2 and "A":3}. The
                // first piece gets "}" appended, the middle one is wrapped in both braces and the
                // last gets "{" prepended, so each piece becomes one JSON object.
                string[] delimiters = new[] { "},{" };
                string[] arrStringText = oDictRtn.Split(delimiters, StringSplitOptions.None);
                for (int i = 0; i < arrStringText.Length; i++)
                {
                    ContentDetail co = new ContentDetail();
                    // With two or more pieces every record is added, including any whose
                    // CONTENT_ID is "-1".
                    if (arrStringText.Length > 1)
                    {
                        if (i == 0)
                        {
                            arrStringText[i] = arrStringText[i] + "}";
                        }
                        else if (i == arrStringText.Length - 1)
                        {
                            arrStringText[i] = "{" + arrStringText[i];
                        }
                        else
                        {

                            arrStringText[i] = "{" + arrStringText[i] + "}";
                        }
                        co = JsonConvert.DeserializeObject<ContentDetail>(arrStringText[i]);
                        oContentDetails.Add(co);
                    }
                    else if (arrStringText.Length == 1)
                    {
                        // A reply with no "},{" is parsed as a single object. It is kept only when
                        // its CONTENT_ID is not "-1", so that case can leave the list empty.
                        co = JsonConvert.DeserializeObject<ContentDetail>(arrStringText[i]);
                        if (co.CONTENT_ID != "-1")
                        {
                            oContentDetails.Add(co);
                        }
                    }
                }
                // The adapter and the item handler are attached only here, after a non-empty
                // reply, so item clicks can never run against a null list.
                listView = FindViewById<ListView>(Resource.Id.magazine_articles_listview);
                mFlashNewsAdapter = new FlashNewsAdapter(this, oContentDetails);
                listView.Adapter = mFlashNewsAdapter;
                listView.ItemClick += ListView_ItemClick;
            }
        }

        private void ListView_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // e.Position is the row index in the adapter built from the same list, so it picks the
            // record that was tapped.
            ContentDetail oContentDetail = oContentDetails[e.Position];
            Intent mIntent = new Intent(this, typeof(newsdetail));
            // The category name is URL-encoded, so spaces, "&" or "#" in it stay in the title.
            string URL = "https://news-portal.example/app-content.aspx?pg=post-news&pid=" + oContentDetail.CONTENT_ID + "&title=" + System.Net.WebUtility.UrlEncode(oContentDetail.CATEGORY_NAME_ARB);
            // newsdetail reads this address back under the same "url" key.
            mIntent.PutExtra("url", URL);
            StartActivity(mIntent);
        }
    }

    [Activity(Theme = "@style/AppTheme.NoActionBar", ScreenOrientation = ScreenOrientation.Portrait)]
    public class settings : Activity
    {
        private ImageButton btnmain;
        private ImageButton btnnews;
        private TextView tvAccounts;
        private TextView tvcontactus;
        private TextView tvnotification;
        /// <summary>
        /// Created once per activity from the application context and read in OnCreate for the
        /// stored UID.
        /// </summary>
        private AppPreferences ap = new AppPreferences(Android.App.Application.Context);
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);


            SetContentView(Resource.Layout.settings_layout);
            Window.SetStatusBarColor(Color.ParseColor("#192337"));

            btnmain = FindViewById<ImageButton>(Resource.Id.btnmain);
            btnmain.Click += Btnmain_Click;

            btnnews = FindViewById<ImageButton>(Resource.Id.btnnews);
            // The news button opens the news screen; Btnmagazine_Click is never attached here.
            btnnews.Click += Btnnews_Click;

            tvAccounts = FindViewById<TextView>(Resource.Id.tvaccounts);
            tvAccounts.Click += TvAccounts_Click;

            tvcontactus = FindViewById<TextView>(Resource.Id.tvcontactus);
            tvcontactus.Click += Tvcontactus_Click;

            tvnotification = FindViewById<TextView>(Resource.Id.tvnotification);
            tvnotification.Click += Tvnotification_Click;
            // An empty or missing UID hides the notification row, so the Subscriptions screen can
            // only be reached with a stored UID.
            string UID = ap.getAccessKey("UID");
            if (string.IsNullOrEmpty(UID))
            {
                tvnotification.Visibility = ViewStates.Gone;
            }
        }

        private void Tvcontactus_Click(object sender, EventArgs e)
        {
            Intent mIntent = new Intent(this, typeof(Contactus));
            StartActivity(mIntent);
        }

        private void Tvnotification_Click(object sender, EventArgs e)
        {
            Intent mIntent = new Intent(this, typeof(Subscriptions));
            StartActivity(mIntent);
        }

        private void TvAccounts_Click(object sender, EventArgs e)
        {
            Intent mIntent = new Intent(this, typeof(accounts));
            StartActivity(mIntent);
        }

        private void Btnnews_Click(object sender, EventArgs e)
        {
            Intent mIntent = new Intent(this, typeof(news));
            StartActivity(mIntent);
        }

        private void Btnmagazine_Click(object sender, EventArgs e)
        {
            Intent mIntent = new Intent(this, typeof(magazine));
            StartActivity(mIntent);
        }

        private void Btnmain_Click(object sender, EventArgs e)
        {
            Intent mIntent = new Intent(this, typeof(MainActivity));
            StartActivity(mIntent);
        }
    }


    [Activity(Theme = "@style/AppTheme.NoActionBar", ScreenOrientation = ScreenOrientation.Portrait)]
    public class newsdetail : Activity
    {
        private WebView webView;
        protected override void OnCreate(Bundle savedInstanceState)
        {

            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.newsdetail_layout);
            Window.SetStatusBarColor(Color.ParseColor("#192337"));
            // The address comes from the "url" extra that the news screen puts on its intent.
            string Url = Convert.ToString(Intent.GetStringExtra("url"));


            LoadWebPage(Url);
        }

        private void LoadWebPage(string URL)
        {
            webView = FindViewById<WebView>(Resource.Id.webView);
            // The client is set before LoadUrl so it is already in place for the first page load.
            webView.SetWebViewClient(new MyWebViewClient());
            webView.Settings.JavaScriptEnabled = true; //Enable JavaScript
            webView.Settings.BuiltInZoomControls = true; //Enable Zoom
            webView.Settings.SetSupportZoom(true); // Enable Multitouch if supported by ROM
            webView.ScrollBarStyle = ScrollbarStyles.OutsideOverlay;
            webView.ScrollbarFadingEnabled = false;
            webView.Settings.MixedContentMode = MixedContentHandling.AlwaysAllow;
            // Each request from this view sends this fixed string in place of the default user
            // agent.
            webView.Settings.UserAgentString = "MELBETOR";
            // The view starts hidden while the page loads.
            webView.Visibility = ViewStates.Invisible;
            webView.LoadUrl(URL);
        }
    }
}
