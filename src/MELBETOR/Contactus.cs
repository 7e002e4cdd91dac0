/*
 * Contact form screen: it prefills name and email from stored preferences when a user ID is saved.
 * On submit it posts the form as JSON to the contacts service method and reports the outcome in a
 * toast.
 */
using System;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Preferences;
using Android.Support.V4.View;
using Android.Webkit;
using Android.Net;
using MELBETOR;
using Android.Support.V7.App;
using Newtonsoft.Json;
using Android.Content.PM;
using Android.Graphics;

namespace MELBETOR
{
    [Activity(Theme = "@style/AppTheme.NoActionBar", ScreenOrientation = ScreenOrientation.Portrait)]
    public class Contactus : Activity
    {
        Button btnsubmit;
        EditText etEmail, etName, etRemarks;
        AppPreferences ap = new AppPreferences(Android.App.Application.Context);

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.contactus);
            Window.SetStatusBarColor(Color.ParseColor("#192337"));
            etEmail = FindViewById<EditText>(Resource.Id.etEmail);
            etName = FindViewById<EditText>(Resource.Id.etName);
            etRemarks = FindViewById<EditText>(Resource.Id.etRemarks);

            btnsubmit = FindViewById<Button>(Resource.Id.btnsubmit);
            btnsubmit.Click += Btnsubmit_Click;



            // A non-empty UID marks a saved user, and only then are the stored email and name
            // copied into the form.
            string uid = ap.getAccessKey("UID");

            if (!string.IsNullOrEmpty(uid))
            {
                etEmail.Text = ap.getAccessKey("UEMAIL");
                etName.Text = ap.getAccessKey("UNAME");
            }

        }

        private void Btnsubmit_Click(object sender, EventArgs e)
        {

            // Remarks may be blank, but an empty name or email shows a toast and nothing is sent.
            if (string.IsNullOrEmpty(etName.Text) || string.IsNullOrEmpty(etEmail.Text))
            {
                Toast.MakeText(this, "الاسم والبريد الإلكتروني مطلوب", ToastLength.Long).Show();
                return;
            }


            Contacts contact = new Contacts();
            contact.NAME = etName.Text;
            contact.EMAIL = etEmail.Text;
            // PHONE is left null and is serialized as null.
            contact.REMARKS = etRemarks.Text;


            string szparam = Newtonsoft.Json.JsonConvert.SerializeObject(contact);
            string result = string.Empty;
            try
            {
                // GetJsonData waits synchronously, so the handler returns only after a reply or
                // the 10-second timeout. Any failure leaves result empty, and the method then ends
                // without a message.
                result = new Utilities().GetJsonData(szparam, Constants.CONTACT_US);
            }
            catch (Exception)
            {
            }

            if (!string.IsNullOrEmpty(result))
            {
                // GetJsonData strips the first and last characters of the reply, so braces are put
                // back before parsing into Dual.
                result = "{" + result + "}";
                Dual dualInstance = Newtonsoft.Json.JsonConvert.DeserializeObject<Dual>(result);

                if (!string.IsNullOrEmpty(dualInstance.RESULT1))
                {
                    // For example, RESULT1 "3" shows the first toast and clears the remarks, "-1"
                    // shows the other toast, and "0" shows nothing.
                    if (Convert.ToInt32(dualInstance.RESULT1) > 0)
                    {
                        Toast.MakeText(this, "تم الاسال الرسالة بنجاح . ستصلك رسالة عبر بريدك الالكتروني في اقرب وقت ممكن", ToastLength.Long).Show();
                        this.etRemarks.Text = string.Empty;
                    }
                    else if (dualInstance.RESULT1 == "-1")
                    {
                        Toast.MakeText(this, "لا يمكن إرسال الرسالة في الوقت ، الرجاء معاودة المحاولة في وقت لاحق", ToastLength.Long).Show();
                    }
                }

            }
        }
  





    }
}
