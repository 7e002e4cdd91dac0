/*
 * WebViewClient for the web-view screens. Links marked external=y open in another app, mailto
 * links open a send intent, login page URLs get the stored device ID appended, and everything else
 * loads in the same view. A spinner dialog shows while a page loads; when loading ends it is
 * dismissed and the view is made visible.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Java.IO;
using System.Linq;
using MELBETOR;

namespace MELBETOR
{
    public class MyWebViewClient : WebViewClient
    {
        ProgressDialog progressDialog;
        AppPreferences ap = new AppPreferences(Android.App.Application.Context);

        public override bool ShouldOverrideUrlLoading(WebView view, string url)
        {
            // An unsaved ID reads as an empty string, so DeviceID= is then sent empty.
            string DeviceID = ap.getAccessKey("DeviceID");

            if (url.Contains("external=y"))
            {
                // For example, page?id=5&external=y is opened as page?id=5 by whatever app handles
                // it.
                var externalurl = url.Replace("&external=y", "");
                Intent i = new Intent(Intent.ActionView, Android.Net.Uri.Parse(externalurl));
                i.AddFlags(ActivityFlags.NewTask);
                view.Context.StartActivity(i);
                return true;
            }

            // For example, .../login.aspx becomes .../login.aspx?DeviceID=<id>&PType=And before it
            // is loaded below.
            if (url.Contains("login.aspx"))
            {
                // Joins the URL's own query string with "&", or starts one with "?".
                url = url + (url.Contains("?") ? "&" : "?") + "DeviceID=" + DeviceID + "&PType=And";
            }
            else if (url.StartsWith("mailto:"))
            {
                url = url.Replace("mailto:", "");
                Intent email = new Intent(Intent.ActionSend);
                email.SetData(Android.Net.Uri.Parse("mailto:"));
                email.SetType("application/octet-stream");
                // Only the part before any '?' becomes the recipient, so mailto:name?subject=x
                // sends to name with no subject.
                email.PutExtra(Intent.ExtraEmail, new string[] { url.Split('?')[0] });

                view.Context.StartActivity(email);
                return true;

            }


            view.LoadUrl(url);
            return true;
        }
        public override void OnPageStarted(WebView view, string url, Bitmap favicon)
        {
            string message = "جاري التحميل يرجى الانتظار";

            // A new dialog opens on every page start; one still open from a load that a redirect
            // cut short is dismissed first.
            progressDialog?.Dismiss();
            progressDialog = ProgressDialog.Show(view.Context, "", message, true);

            progressDialog.SetProgressStyle(ProgressDialogStyle.Spinner);
            base.OnPageStarted(view, url, favicon);
        }

        public override void OnPageFinished(WebView view, string url)
        {
            base.OnPageFinished(view, url);

            view.Visibility = Android.Views.ViewStates.Visible;
            try
            {


                // After an earlier finish the field is null, and the resulting exception is caught
                // and ignored.
                if (progressDialog.IsShowing)
                {
                    progressDialog.Dismiss();
                    progressDialog = null;
                }
            }
            catch (Exception)
            {
            }

        }
    }
}
