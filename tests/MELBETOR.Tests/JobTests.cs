/*
 * Drives the app through its user-facing jobs, one test each, on the simulated phone that Phone
 * sets up. Every test starts on the main screen with preferences, toasts, handed-on intents and
 * the activity stack emptied, while the in-process service keeps its users from test to test.
 * Screens are moved through by tapping view ids. Results are read back from the top activity, the
 * recorded toasts, the saved preferences and, through ServiceLogin, from the service itself.
 * SignUp makes a random e-mail each time, so the shared service never sees a duplicate.
 * WithoutService stops the service for a few steps and restarts it empty, so tests call it last.
 */
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Support.V4.App;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Xunit;

namespace MELBETOR.Tests
{
    /// <summary>One test for each job of JOBS.md, numbered as there.</summary>
    public class JobTests : Phone
    {
        [Fact]
        public void Job01_StartShowsTheSiteAndItsButtons()
        {
            Assert.NotNull(MELBETORApplication.Current);
            Assert.IsType<MainActivity>(Top);
            Assert.Equal(Color.ParseColor("#192337").Argb, Top.Window.StatusBarColor.Argb);
            // Asked records the permissions the activity requested; the collection comparison
            // expects exactly REQUIRED_PERMISSIONS, in the same order, right at start.
            Assert.Equal(MainActivity.REQUIRED_PERMISSIONS, ActivityCompat.Asked);
            var notifications = (NotificationManager)Top.GetSystemService(Context.NotificationService);
            Assert.Contains(notifications.Channels, c => c.Id == "MELBETOR_channel");
            var webView = View<WebView>(Resource.Id.webView);
            Assert.Equal(Constants.MainURL, webView.Url);
            Assert.Equal(ViewStates.Visible, webView.Visibility);
            // No dialog may be open on a clean start.
            Assert.Null(Dialog.Showing);
            // Each AssertOpens taps, checks the screen type and finishes that screen, so the next
            // button is tapped from the main screen again.
            AssertOpens(Resource.Id.btnnews, typeof(news));
            AssertOpens(Resource.Id.btnsettings, typeof(settings));
            AssertOpens(Resource.Id.btnmenu, typeof(menu));
        }

        [Fact]
        public void Job02_LinksLeaveOrStayAsFlagged()
        {
            var webView = View<WebView>(Resource.Id.webView);
            // The device id is saved before any link is followed because the sign-in links further
            // down are expected to carry it as a query value.
            new AppPreferences(Application.Context).saveAccessKey("DeviceID", "device-7");

            // A link flagged external=y should go to an outside browser with that flag stripped
            // from its query, and be recorded in HandedOn rather than loaded in the page.
            webView.FollowLink("https://sample-org.example/doc.aspx?id=3&external=y");
            var browser = Context.HandedOn.Last();
            Assert.Equal(Intent.ActionView, browser.Action);
            Assert.Equal("https://sample-org.example/doc.aspx?id=3", browser.DataString);

            // A mailto link should become a send intent with the address in the e-mail extra,
            // while the web view stays on the main page.
            webView.FollowLink("mailto:info@sample-org.example?subject=Hello");
            var email = Context.HandedOn.Last();
            Assert.Equal(Intent.ActionSend, email.Action);
            Assert.Equal(new[] { "info@sample-org.example" }, email.Extras[Intent.ExtraEmail]);
            Assert.Equal(Constants.MainURL, webView.Url);

            // Sign-in pages stay in the web view with DeviceID and PType appended: after a
            // question mark when the link has no query, after an ampersand when it already has
            // one.
            webView.FollowLink("https://sample-org.example/login.aspx");
            Assert.Equal("https://sample-org.example/login.aspx?DeviceID=device-7&PType=And", webView.Url);
            webView.FollowLink("https://sample-org.example/login.aspx?lang=ar");
            Assert.Equal("https://sample-org.example/login.aspx?lang=ar&DeviceID=device-7&PType=And", webView.Url);

            // Any other link loads unchanged; the count of 2 shows that only the browser and mail
            // links were handed on.
            webView.FollowLink("https://sample-org.example/about.aspx");
            Assert.Equal("https://sample-org.example/about.aspx", webView.Url);
            Assert.Equal(2, Context.HandedOn.Count);
        }

        [Fact]
        public void Job03_PickedPictureReachesThePage()
        {
            // OpenFileInput stands for the page asking for a file; the holder it returns receives
            // the chosen files once the result comes back.
            var input = View<WebView>(Resource.Id.webView).OpenFileInput();

            // The chooser must wrap an image-only intent with no extra initial intents, and be
            // started with FILECHOOSER_RESULTCODE so that its answer can be matched.
            var chooser = Top.ResultRequest;
            Assert.Equal(Intent.ActionChooser, chooser.Action);
            Assert.Equal("image/*", ((Intent)chooser.Extras[Intent.ExtraIntent]).Type);
            Assert.Empty((Intent[])chooser.Extras[Intent.ExtraInitialIntents]);
            Assert.Equal(MainActivity.FILECHOOSER_RESULTCODE, Top.ResultRequestCode);

            // Answering OK with a content URI as the data should hand the page exactly that one
            // URI.
            Top.AnswerResult(Result.Ok, new Intent(Intent.ActionView, Android.Net.Uri.Parse("content://media/images/5")));
            Assert.Equal("content://media/images/5", Assert.Single((Android.Net.Uri[])input.Value).ToString());
        }

        [Fact]
        public void Job04_SiteMayUseTheCamera()
        {
            // The origin is upper-case and carries a port; the test still expects video capture to
            // be granted and nothing denied.
            var request = View<WebView>(Resource.Id.webView).AskPermission("https://SAMPLE-ORG.example:8443");
            Assert.Equal(new[] { PermissionRequest.ResourceVideoCapture }, request.Granted);
            Assert.False(request.Denied);
        }

        [Fact]
        public void Job05_SecondBackLeaves()
        {
            // The first back press only warns with a toast and stays; the second finishes the main
            // screen, leaving no activity on top.
            Top.OnBackPressed();
            Assert.Equal("اضغط مرة أخرى للخروج", LastToast);
            Assert.IsType<MainActivity>(Top);
            Top.OnBackPressed();
            Assert.Null(Top);
        }

        [Fact]
        public void Job06_FlashNewsListsTheItemsAndOpensOne()
        {
            // The service returns flash news newest first by ordinal comparison of DATE, which for
            // year-month-day strings matches time order, so the rows are expected in that order.
            Tap(Resource.Id.btnnews);
            var list = View<ListView>(Resource.Id.magazine_articles_listview);
            var rows = Enumerable.Range(0, list.Count).Select(i => (ViewGroup)list.GetChildAt(i)).ToList();
            Assert.Equal(new[] { "صدور عدد الشتاء", "الترحيب بالأعضاء الجدد", "انعقاد الاجتماع السنوي" },
                rows.Select(r => r.FindViewById<TextView>(Resource.Id.txtNewsItemTemplateTilte).Text));
            Assert.Equal(new[] { "2026-12-09", "2026-12-02", "2026-11-20" },
                rows.Select(r => r.FindViewById<TextView>(Resource.Id.txtNewsItemTemplatePostedDate).Text));

            // Clicking the second row should open the detail screen with a url extra built from
            // that item; the expected text is compared exactly, percent-encoding included.
            list.PerformItemClick(rows[1], 1, 1);
            Assert.IsType<newsdetail>(Top);
            Assert.Equal("https://news-portal.example/app-content.aspx?pg=post-news&pid=12&title=%D8%A3%D8%AE%D8%A8%D8%A7%D8%B1", Top.Intent.GetStringExtra("url"));
            // Finishing the detail returns to the news list, whose bottom buttons are then
            // checked.
            Top.Finish();
            AssertOpens(Resource.Id.btnmain, typeof(MainActivity));
            AssertOpens(Resource.Id.btnsettings, typeof(settings));
        }

        [Fact]
        public void Job07_NewsDetailLoadsTheHandedUrl()
        {
            Tap(Resource.Id.btnnews);
            var list = View<ListView>(Resource.Id.magazine_articles_listview);
            // The detail screen's web view must load exactly the url it was handed and be visible.
            list.PerformItemClick(list.GetChildAt(0), 0, 0);
            var webView = View<WebView>(Resource.Id.webView);
            Assert.Equal(Top.Intent.GetStringExtra("url"), webView.Url);
            Assert.Equal(ViewStates.Visible, webView.Visibility);
        }

        [Fact]
        public void Job08_SettingsOpensItsScreens()
        {
            // SignUp goes main, settings, accounts, so two Finish calls come back to the main
            // screen before settings is opened from there.
            SignUp();
            Top.Finish();
            Top.Finish();
            Tap(Resource.Id.btnsettings);
            AssertOpens(Resource.Id.tvaccounts, typeof(accounts));
            AssertOpens(Resource.Id.tvcontactus, typeof(Contactus));
            AssertOpens(Resource.Id.tvnotification, typeof(Subscriptions));
            AssertOpens(Resource.Id.btnmain, typeof(MainActivity));
            AssertOpens(Resource.Id.btnnews, typeof(news));
        }

        [Fact]
        public void Job09_RegisterKeepsTheNewAccount()
        {
            OpenAccounts();
            // The spinner should list the countries in the order the service keeps them; only the
            // first three items are read.
            Assert.Equal(new object[] { "الإمارات", "مصر", "الأردن" }, Enumerable.Range(0, 3).Select(View<Spinner>(Resource.Id.spinner).Adapter.GetItem));
            Top.Finish();
            Top.Finish();

            // SignUp picks spinner index 1, so the saved country id is expected to be 2; the saved
            // user id must equal what the service returns for a login with the same e-mail.
            string email = SignUp();
            Assert.Equal("تم تسجيل حسابك بنجاح", LastToast);
            Assert.Equal(ServiceLogin(email, "secret123").ID, Pref("UID"));
            Assert.Equal(email, Pref("UEMAIL"));
            Assert.Equal("Sara", Pref("UNAME"));
            Assert.Equal("2", Pref("COUNTRYID"));
        }

        [Fact]
        public void Job10_SignInFillsTheForm()
        {
            string email = SignUp();
            // The first tap on a signed-in account signs out, as Job12 checks; the second opens
            // the login layout.
            Tap(Resource.Id.btnSignin);
            Tap(Resource.Id.btnSignin);
            Assert.True(Shown(Resource.Id.loginlayout));

            // Signing in should refill the profile form from the service's answer, with the
            // country picked by name, and switch back to the register layout.
            SignIn(email, "secret123");
            Assert.Equal(email, View<EditText>(Resource.Id.etEmail).Text);
            Assert.Equal("Sara", View<EditText>(Resource.Id.etName).Text);
            Assert.Equal("مصر", View<Spinner>(Resource.Id.spinner).SelectedItem);
            Assert.True(Shown(Resource.Id.RegisterLayout));
            Assert.False(Shown(Resource.Id.loginlayout));
            Assert.Equal(email, Pref("UEMAIL"));
        }

        [Fact]
        public void Job11_SaveChangesUpdatesTheProfile()
        {
            string email = SignUp();
            Type(Resource.Id.etName, "Sara Ali");
            // Spinner index 2 is expected to save country id 3, both in the service and in the
            // preferences.
            View<Spinner>(Resource.Id.spinner).SetSelection(2);
            Tap(Resource.Id.btnRegister);

            Assert.Equal("تمت عملية تحديث قاعدة البيانات بنجاح", LastToast);
            var stored = ServiceLogin(email, "secret123");
            Assert.Equal("Sara Ali", stored.NAME);
            Assert.Equal("3", stored.COUNTRY_ID);
            Assert.Equal("3", Pref("COUNTRYID"));

            // With no countries to be had, the profile still opens, and saving it shows nothing.
            Top.Finish();
            // With the service closed, the name must come from saved preferences. The two toasts
            // already counted are the sign-up and update ones, so the save press must add none.
            WithoutService(() =>
            {
                Tap(Resource.Id.tvaccounts);
                Assert.Equal("Sara Ali", View<EditText>(Resource.Id.etName).Text);
                Tap(Resource.Id.btnRegister);
                Assert.Equal(2, Toast.Shown.Count);
            });
        }

        [Fact]
        public void Job12_SignOutClearsTheUser()
        {
            // One tap on the sign-in button of a signed-in account signs out. The saved id and
            // e-mail become empty, the form is reset for a new login, and deleting is hidden.
            SignUp();
            Tap(Resource.Id.btnSignin);

            Assert.Equal("", Pref("UID"));
            Assert.Equal("", Pref("UEMAIL"));
            Assert.Equal("", View<EditText>(Resource.Id.etEmail).Text);
            Assert.True(View<EditText>(Resource.Id.etEmail).Enabled);
            Assert.True(Shown(Resource.Id.etPassword));
            Assert.False(Shown(Resource.Id.tvDeleteAccount));
            Assert.Equal("الدخول", View<Button>(Resource.Id.btnSignin).Text);
        }

        [Fact]
        public void Job13_ChangePasswordAfterSigningInAgain()
        {
            string email = SignUp();
            // Changing the password first needs a fresh sign-in; only after it does the change
            // layout appear.
            Tap(Resource.Id.btnchangepassword);
            Assert.True(Shown(Resource.Id.loginlayout));
            SignIn(email, "secret123");
            Assert.True(Shown(Resource.Id.ChangePasswordLayout));

            // The checks are expected in this order: empty fields, then a mismatch, then a length
            // under 8, so five letters fail and ten pass.
            Tap(Resource.Id.btnChangePasswordSubmit);
            Assert.Equal("جميع الحقول المطلوبة", LastToast);
            Type(Resource.Id.etNewPassword, "newsecret1");
            Type(Resource.Id.etConfirmPassword, "newsecret2");
            Tap(Resource.Id.btnChangePasswordSubmit);
            Assert.Equal("كلمة المرور لا تتطابق مع تأكيد كلمة المرور", LastToast);
            Type(Resource.Id.etNewPassword, "short");
            Type(Resource.Id.etConfirmPassword, "short");
            Tap(Resource.Id.btnChangePasswordSubmit);
            Assert.Equal("يجب أن تحتوي كلمة المرور على 8 أحرف / ارقام على الأقل", LastToast);

            Type(Resource.Id.etNewPassword, "newsecret1");
            Type(Resource.Id.etConfirmPassword, "newsecret1");
            Tap(Resource.Id.btnChangePasswordSubmit);
            Assert.Equal("تم تغيير كلمة المرور بنجاح", LastToast);
            Assert.True(Shown(Resource.Id.RegisterLayout));
            // The service must now accept the new password for the same user id.
            Assert.Equal(Pref("UID"), ServiceLogin(email, "newsecret1").ID);
        }

        [Fact]
        public void Job14_ForgottenPasswordByMailedPin()
        {
            // ForgetPassword ends by pressing the dialog's negative button after a wrong sign-in,
            // which should have the service mail a six-digit PIN.
            string email = ForgetPassword();
            Assert.Equal("يرجى الاطلاع على بريدك الإلكتروني لمعرفة رمز التحقيق", LastToast);
            Assert.True(Shown(Resource.Id.OTPLayout));

            // Leaving and reopening accounts must keep the PIN step shown rather than the profile.
            Top.Finish();
            Tap(Resource.Id.tvaccounts);
            Assert.True(Shown(Resource.Id.OTPLayout));
            Assert.False(Shown(Resource.Id.RegisterLayout));

            // The mail writer is shared by all tests, so LastPin takes the last PIN in it. Since
            // tests run one at a time, that PIN belongs to this test.
            Type(Resource.Id.etOTP, LastPin);
            Tap(Resource.Id.btnVerifyOTP);
            Assert.True(Shown(Resource.Id.ChangePasswordLayout));
            Type(Resource.Id.etNewPassword, "newsecret1");
            Type(Resource.Id.etConfirmPassword, "newsecret1");
            Tap(Resource.Id.btnChangePasswordSubmit);
            // A PIN reset does not sign the user in, so the login layout follows and the new
            // password is used to sign in.
            Assert.True(Shown(Resource.Id.loginlayout));

            SignIn(email, "newsecret1");
            Assert.Equal(email, Pref("UEMAIL"));

            // Once signed in, reopening accounts should show the profile with the sign-out label
            // and no PIN step.
            Top.Finish();
            Tap(Resource.Id.tvaccounts);
            Assert.True(Shown(Resource.Id.RegisterLayout));
            Assert.Equal("تسجيل الخروج", View<Button>(Resource.Id.btnSignin).Text);
            Assert.False(Shown(Resource.Id.OTPLayout));
        }

        [Fact]
        public void Job15_DeleteAccountAfterYes()
        {
            string email = SignUp();
            // Deleting asks first. The positive button should remove the account in the service,
            // so a later login for it gives id -1, and it should clear the saved id.
            Tap(Resource.Id.tvDeleteAccount);
            var dialog = (AlertDialog)Dialog.Showing;
            Assert.Equal("هل انت متأكد انك تريد حذف حسابك؟", dialog.Message);

            dialog.Press(true);
            Assert.Equal("تم حذف الحساب بنجاح.", LastToast);
            Assert.Equal("", Pref("UID"));
            Assert.Equal("-1", ServiceLogin(email, "secret123").ID);
        }

        [Fact]
        public void Job16_ContactUsSendsTheMessage()
        {
            string email = SignUp();
            // One Finish returns from accounts to settings, where contact-us is opened; its name
            // and e-mail are prefilled from the signed-up user.
            Top.Finish();
            Tap(Resource.Id.tvcontactus);
            Assert.Equal("Sara", View<EditText>(Resource.Id.etName).Text);
            Assert.Equal(email, View<EditText>(Resource.Id.etEmail).Text);

            Type(Resource.Id.etRemarks, "When is the next meeting?");
            // A sent message should clear only the remarks field.
            Tap(Resource.Id.btnsubmit);
            Assert.Equal("تم الاسال الرسالة بنجاح . ستصلك رسالة عبر بريدك الالكتروني في اقرب وقت ممكن", LastToast);
            Assert.Equal("", View<EditText>(Resource.Id.etRemarks).Text);
        }

        [Fact]
        public void Job17_SwitchedTopicsAreSaved()
        {
            SignUp();
            Top.Finish();
            Top.Finish();
            Tap(Resource.Id.btnsettings);
            Tap(Resource.Id.tvnotification);
            // Row looks the list up again on each call, since reopening the screen builds a new
            // activity with new rows.
            Switch Row(int i) => ((ViewGroup)View<ListView>(Resource.Id.listView).GetChildAt(i)).FindViewById<Switch>(Resource.Id.switch1);
            // The three topics come from the service data; a new user has no saved subscriptions,
            // so every switch starts off.
            Assert.Equal(3, View<ListView>(Resource.Id.listView).Count);
            Assert.False(Row(0).Checked || Row(1).Checked || Row(2).Checked);

            // Switching rows 0 and 2 and saving should send those two topic ids. The service keeps
            // them as this user's set and reports them switched on when the screen is reopened.
            Row(0).PerformClick();
            Row(2).PerformClick();
            Tap(Resource.Id.tvsubmitsubscription);
            Assert.Equal("تم تحديث الاشتراك بنجاح", LastToast);

            Top.Finish();
            Tap(Resource.Id.tvnotification);
            Assert.Equal(new[] { true, false, true }, new[] { Row(0).Checked, Row(1).Checked, Row(2).Checked });

            // With no topics to be had, saving sends nothing.
            Top.Finish();
            // With the service stopped, saving must add no toast beyond the two from sign-up and
            // the subscription update.
            WithoutService(() =>
            {
                Tap(Resource.Id.tvnotification);
                Tap(Resource.Id.tvsubmitsubscription);
                Assert.Equal(2, Toast.Shown.Count);
            });
        }

        [Fact]
        public void Job18_MagazineLoadsAndLinksOn()
        {
            // The magazine is reached through the menu screen; then its bottom buttons are
            // checked, and the photo button opens the detail screen on the photos-and-videos url.
            Tap(Resource.Id.btnmenu);
            Tap(Resource.Id.btnmagazine);
            Assert.Equal(Constants.MagazineURL, View<WebView>(Resource.Id.webView).Url);
            AssertOpens(Resource.Id.btnmain, typeof(MainActivity));
            AssertOpens(Resource.Id.btnnews, typeof(news));
            AssertOpens(Resource.Id.btnmenu, typeof(menu));
            Tap(Resource.Id.btnphotoview);
            Assert.IsType<newsdetail>(Top);
            Assert.Equal(Constants.PhotoVideosURL, View<WebView>(Resource.Id.webView).Url);
        }

        [Fact]
        public void Job19_MenuLoadsAndLinksOn()
        {
            // The menu screen loads its own url, and its buttons lead to the other screens in the
            // same way as the magazine's.
            Tap(Resource.Id.btnmenu);
            Assert.Equal(Constants.MenuURL, View<WebView>(Resource.Id.webView).Url);
            AssertOpens(Resource.Id.btnmain, typeof(MainActivity));
            AssertOpens(Resource.Id.btnnews, typeof(news));
            AssertOpens(Resource.Id.btnmagazine, typeof(magazine));
            Tap(Resource.Id.btnphotoview);
            Assert.IsType<newsdetail>(Top);
            Assert.Equal(Constants.PhotoVideosURL, View<WebView>(Resource.Id.webView).Url);
        }
    }
}
