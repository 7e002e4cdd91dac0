/*
 * These tests drive the app through the Phone base's helpers, tapping and typing into views by
 * resource id. After each step they check the last toast, the showing dialog, a stored preference
 * or the activity on top. They cover registration checks, failed sign-in, the PIN attempt limit,
 * back-press timing, the web view's file chooser and permission requests, and the contact form.
 * The assertions compare exact message text, so any change to an app string must be matched here.
 */
using System.IO;
using System.Threading;
using Android.App;
using Android.Webkit;
using Android.Widget;
using Xunit;

namespace MELBETOR.Tests
{
    /// <summary>The rules, branches and error paths that the jobs rest on.</summary>
    public class RuleTests : Phone
    {
        [Fact]
        public void RegistrationRefusesBadInput()
        {
            // SignUp returns an address that is already registered, which the last registration
            // attempt reuses to reach the duplicate check.
            string used = SignUp();
            Tap(Resource.Id.btnSignin);
            // Every field is retyped on each call, so no earlier input carries into the next
            // attempt.
            void Register(string email, string password, string confirm)
            {
                Type(Resource.Id.etEmail, email);
                Type(Resource.Id.etPassword, password);
                Type(Resource.Id.etConfirmMainPassword, confirm);
                Tap(Resource.Id.btnRegister);
            }

            // Each later call satisfies the checks before it and breaks one more: empty fields,
            // then a 5-character password against the 8-character minimum, then a mismatched
            // confirmation, a malformed address and finally a duplicate.
            Register("", "", "");
            Assert.Equal("جميع الحقول المطلوبة", LastToast);
            Register("new@example.org", "short", "short");
            Assert.Equal("يجب أن تحتوي كلمة المرور على 8 أحرف / ارقام على الأقل", LastToast);
            Register("new@example.org", "secret123", "secret124");
            Assert.Equal("كلمة المرور لا تتطابق مع تأكيد كلمة المرور", LastToast);
            Register("not an email", "secret123", "secret123");
            Assert.Equal("الرجاء قم بادخال البريد الإلكتروني الخاص بك بشكل صحيح", LastToast);
            Register(used, "secret123", "secret123");
            Assert.Equal("عنوان البريد الإلكتروني المكرر", LastToast);
            // An empty UID shows that none of the five attempts signed anyone in.
            Assert.Equal("", Pref("UID"));
        }

        [Fact]
        public void WrongSignInOffersTryAgainAndForgotPassword()
        {
            OpenAccounts();
            Tap(Resource.Id.btnSignin);
            SignIn("nobody@example.org", "secret123");
            var dialog = (AlertDialog)Dialog.Showing;
            Assert.Equal("اسم المتسخدم / كلمة المرور غير صحيحة!", dialog.Message);
            Assert.Equal("حاول مجددا", dialog.PositiveText);
            Assert.Equal("نسيت كلمة المرور", dialog.NegativeText);

            // The positive button only closes the dialog and leaves the login form open for
            // another try.
            dialog.Press(true);
            Assert.Null(Dialog.Showing);
            Assert.True(Shown(Resource.Id.loginlayout));

            SignIn("nobody@example.org", "secret123");
            ((AlertDialog)Dialog.Showing).Press(false);
            Assert.Equal("لا يمكن إرسال الرسالة في الوقت ، الرجاء معاودة المحاولة في وقت لاحق", LastToast);
            Assert.False(Shown(Resource.Id.OTPLayout));
        }

        [Fact]
        public void ThirdWrongPinSendsBackToSettings()
        {
            ForgetPassword();
            // The first two wrong PINs each show a toast and keep the accounts screen on top.
            for (int i = 0; i < 2; i++)
            {
                Type(Resource.Id.etOTP, "000000");
                Tap(Resource.Id.btnVerifyOTP);
                Assert.Equal("رقم التعريف الشخصي غير صالح", LastToast);
                Assert.IsType<accounts>(Top);
            }
            // The field still holds the wrong PIN, so this third try hits the limit, returns to
            // settings and clears OTPEMAIL.
            Tap(Resource.Id.btnVerifyOTP);
            Assert.Equal("يتجاوز الحد للتحقق من رقم التعريف الشخصي", LastToast);
            Assert.IsType<settings>(Top);
            Assert.Equal("", Pref("OTPEMAIL"));
        }

        [Fact]
        public void NotificationsHiddenWhenSignedOut()
        {
            Tap(Resource.Id.btnsettings);
            Assert.False(Shown(Resource.Id.tvnotification));
        }

        [Fact]
        public void BackAfterFiveSecondsAsksAgain()
        {
            Top.OnBackPressed();
            // The 5.1-second wait outlasts the back-press window, so the second press warns again
            // instead of leaving, giving two toasts.
            Thread.Sleep(5100);
            Top.OnBackPressed();
            Assert.IsType<MainActivity>(Top);
            Assert.Equal(2, Toast.Shown.Count);
        }

        [Fact]
        public void CameraPhotoOrCancelReachesThePage()
        {
            var webView = View<WebView>(Resource.Id.webView);
            var camera = webView.OpenFileInput();
            // With OK and no data, the answer is the photo file that was prepared before the
            // camera opened.
            Top.AnswerResult(Result.Ok, null);
            var photo = Assert.Single((Android.Net.Uri[])camera.Value).ToString();
            Assert.Matches(@"^file:/.*/Pictures/MELBETOR/IMG_\d+\.jpg$", photo);
            // Substring(5) removes the "file:" scheme, leaving a file-system path whose folder
            // must exist.
            Assert.True(Directory.Exists(Path.GetDirectoryName(photo.Substring(5))));

            var cancelled = webView.OpenFileInput();
            // A cancel must still answer the callback, with null.
            Top.AnswerResult(Result.Canceled, null);
            Assert.True(cancelled.Answered);
            Assert.Null(cancelled.Value);
        }

        [Fact]
        public void OtherOriginsMayNotUseTheCamera()
        {
            // A request from another origin is denied, and nothing is granted.
            var request = View<WebView>(Resource.Id.webView).AskPermission("https://other.example");
            Assert.True(request.Denied);
            Assert.Null(request.Granted);
        }

        [Fact]
        public void ContactUsNeedsAName()
        {
            Tap(Resource.Id.btnsettings);
            Tap(Resource.Id.tvcontactus);
            // The name is left empty, and the remarks must survive the refusal.
            Type(Resource.Id.etEmail, "sara@example.org");
            Type(Resource.Id.etRemarks, "Hello");
            Tap(Resource.Id.btnsubmit);
            Assert.Equal("الاسم والبريد الإلكتروني مطلوب", LastToast);
            Assert.Equal("Hello", View<EditText>(Resource.Id.etRemarks).Text);
        }
    }
}
