using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Android.App;
using Android.Content;
using Android.Preferences;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using MELBETOR.Service;
using Newtonsoft.Json;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MELBETOR.Tests
{
    /// <summary>
    /// One phone for all tests: the service runs in-process on a free loopback port and the app is
    /// made once; each test starts from the launcher screen with nothing kept.
    /// </summary>
    public abstract class Phone
    {
        static readonly StringWriter mail = new StringWriter();
        static readonly string prefix;
        static WebService service;

        static Phone()
        {
            var socket = new TcpListener(IPAddress.Loopback, 0);
            socket.Start();
            int port = ((IPEndPoint)socket.LocalEndpoint).Port;
            socket.Stop();
            prefix = "http://127.0.0.1:" + port + "/DB_MELBETOR_Json.svc/";
            service = new WebService(prefix, mail);
            service.Start();
            Environment.SetEnvironmentVariable("MELBETOR_SERVICE_URL", prefix);
            new MELBETORApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer).OnCreate();
        }

        protected Phone()
        {
            Activity.Stack.Clear();
            Toast.Shown.Clear();
            Context.HandedOn.Clear();
            ActivityCompat.Asked.Clear();
            Dialog.Showing?.Dismiss();
            PreferenceManager.GetDefaultSharedPreferences(Application.Context).Edit().Clear().Commit();
            Application.Context.StartActivity(new Intent(Application.Context, typeof(MainActivity)));
        }

        protected static Activity Top => Activity.Top;
        protected static T View<T>(int id) where T : View => Top.FindViewById<T>(id);
        protected static void Tap(int id) => View<View>(id).PerformClick();
        protected static void Type(int id, string text) => View<TextView>(id).Text = text;
        protected static string Pref(string key) => new AppPreferences(Application.Context).getAccessKey(key);
        protected static string LastToast => Toast.Shown[Toast.Shown.Count - 1];
        protected static string LastPin => Regex.Match(mail.ToString(), @"PIN: (\d+)", RegexOptions.RightToLeft).Groups[1].Value;
        protected static bool Shown(int id) => View<View>(id).Visibility == ViewStates.Visible;

        /// <summary>Each button opens its screen; the test then goes back to where it was.</summary>
        protected static void AssertOpens(int button, Type screen)
        {
            Tap(button);
            Assert.IsType(screen, Top);
            Top.Finish();
        }

        /// <summary>Does the steps while the service can't be reached; a new, empty one starts after.</summary>
        protected static void WithoutService(Action steps)
        {
            service.Dispose();
            try { steps(); }
            finally
            {
                service = new WebService(prefix, mail);
                service.Start();
            }
        }

        protected static void OpenAccounts()
        {
            Tap(Resource.Id.btnsettings);
            Tap(Resource.Id.tvaccounts);
        }

        /// <summary>Registers a new account from the accounts screen, with the second country.</summary>
        protected static string SignUp(string password = "secret123")
        {
            OpenAccounts();
            string email = Guid.NewGuid().ToString("N") + "@example.org";
            Type(Resource.Id.etName, "Sara");
            Type(Resource.Id.etEmail, email);
            Type(Resource.Id.etPassword, password);
            Type(Resource.Id.etConfirmMainPassword, password);
            View<Spinner>(Resource.Id.spinner).SetSelection(1);
            Tap(Resource.Id.btnRegister);
            return email;
        }

        protected static void SignIn(string email, string password)
        {
            Type(Resource.Id.etLoginEmail, email);
            Type(Resource.Id.etloginPassword, password);
            Tap(Resource.Id.btnlogin);
        }

        /// <summary>Signs up, signs out, signs in wrongly and presses "forgot password".</summary>
        protected static string ForgetPassword()
        {
            string email = SignUp();
            Tap(Resource.Id.btnSignin);
            Tap(Resource.Id.btnSignin);
            SignIn(email, "wrongpass1");
            ((AlertDialog)Dialog.Showing).Press(false);
            return email;
        }

        /// <summary>What the service answers a sign-in with, through the app's own call.</summary>
        protected static Users ServiceLogin(string email, string password)
        {
            var body = JsonConvert.SerializeObject(new { RESULT1 = email, RESULT2 = password });
            return JsonConvert.DeserializeObject<Users>(new Utilities().GetJsonData(body, Constants.LOGIN));
        }
    }
}
