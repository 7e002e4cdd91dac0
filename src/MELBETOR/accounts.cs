/*
 * An account screen that registers, signs in, edits and deletes a user, and resets a forgotten
 * password by emailed code. It shows one of four LinearLayout panels at a time (register/profile,
 * login, change password, code entry) by switching their visibility. The signed-in state is kept
 * in the preference keys UID, UEMAIL, UNAME and COUNTRYID, and a pending reset is kept in
 * OTPEMAIL. Each server call builds a JSON body and passes it to Utilities.GetJsonData with an
 * endpoint constant; exceptions are swallowed, so an empty reply ends the handler without any
 * message. The reset path runs from the failed-login dialog to sendOTP_OpenOTPScreen, then
 * BtnVerifyOTP_Click, then BtnChangePasswordSubmit_Click.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V7.App;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using System.Net.Mail;
using Android.Content.PM;

namespace MELBETOR
{
    /// <summary>
    /// The screen is locked to portrait. GetJsonData returns its string before the calling handler
    /// continues, so every request here finishes inside the click or lifecycle callback that made
    /// it.
    /// </summary>
    [Activity(Theme = "@style/AppTheme.NoActionBar", ScreenOrientation = ScreenOrientation.Portrait)]
    public class accounts : Activity
    {
        /// <summary>
        /// BindSpinner fills this list, and the spinner items are built from it in the same order.
        /// That is why an index from FindIndex here can be passed straight to spinner.SetSelection.
        /// </summary>
        List<Country> oCountries = new List<Country>();
        /// <summary>
        /// This is built from the application context when the field is initialised. The account
        /// keys it reads and writes therefore outlive this activity instance.
        /// </summary>
        AppPreferences ap = new AppPreferences(Android.App.Application.Context);
        Button btnlogin, btncancel, btnRegister, btnSignin, btnchangepassword, btnChangePasswordSubmit, btnCancelChangePassword, btnVerifyOTP, btnVerifyOTPCancel;
        LinearLayout RegisterLayout, loginlayout, ChangePasswordLayout, OTPLayout;
        EditText etPassword, etConfirmMainPassword, etName, etEmail, etLoginEmail, etloginPassword, etNewPassword, etConfirmPassword, etOTP;
        Spinner spinner;
        TextView tvDeleteAccount;
        /// <summary>
        /// Btnchangepassword_Click sets this flag, and a successful login reads it and clears it. A
        /// login that follows a change-password request therefore opens the change-password panel
        /// instead of the profile.
        /// </summary>
        bool changePassword;
        /// <summary>
        /// This counts failed code checks for this activity instance only, starting at zero. On the
        /// third failure the pending email is cleared and the settings screen is opened.
        /// </summary>
        int retryOTP;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.accounts);
            Window.SetStatusBarColor(Android.Graphics.Color.ParseColor("#192337"));
            // This must run before the signed-in block below. It assigns the spinner field and
            // fills oCountries, and both are used there to preselect the stored country.
            BindSpinner();

            etPassword = FindViewById<EditText>(Resource.Id.etPassword);
            etConfirmMainPassword = FindViewById<EditText>(Resource.Id.etConfirmMainPassword);
            etName = FindViewById<EditText>(Resource.Id.etName);
            etEmail = FindViewById<EditText>(Resource.Id.etEmail);
            etLoginEmail = FindViewById<EditText>(Resource.Id.etLoginEmail);
            etloginPassword = FindViewById<EditText>(Resource.Id.etloginPassword);
            etNewPassword = FindViewById<EditText>(Resource.Id.etNewPassword);
            etConfirmPassword = FindViewById<EditText>(Resource.Id.etConfirmPassword);
            tvDeleteAccount = FindViewById<TextView>(Resource.Id.tvDeleteAccount);
            etOTP = FindViewById<EditText>(Resource.Id.etOTP);
            tvDeleteAccount.Click += TvDeleteAccount_Click;

            RegisterLayout = FindViewById<LinearLayout>(Resource.Id.RegisterLayout);
            loginlayout = FindViewById<LinearLayout>(Resource.Id.loginlayout);
            ChangePasswordLayout = FindViewById<LinearLayout>(Resource.Id.ChangePasswordLayout);
            OTPLayout = FindViewById<LinearLayout>(Resource.Id.OTPLayout);

            btnRegister = FindViewById<Button>(Resource.Id.btnRegister);
            btnRegister.Click += BtnRegister_Click;

            btnSignin = FindViewById<Button>(Resource.Id.btnSignin);
            btnSignin.Click += BtnSignin_Click;

            btnlogin = FindViewById<Button>(Resource.Id.btnlogin);
            btnlogin.Click += Btnlogin_Click;

            btncancel = FindViewById<Button>(Resource.Id.btncancel);
            btncancel.Click += Btncancel_Click;

            btnchangepassword = FindViewById<Button>(Resource.Id.btnchangepassword);
            btnchangepassword.Click += Btnchangepassword_Click;

            btnChangePasswordSubmit = FindViewById<Button>(Resource.Id.btnChangePasswordSubmit);
            btnChangePasswordSubmit.Click += BtnChangePasswordSubmit_Click;

            btnCancelChangePassword = FindViewById<Button>(Resource.Id.btnCancelChangePassword);
            btnCancelChangePassword.Click += BtnCancelChangePassword_Click;

            btnVerifyOTP = FindViewById<Button>(Resource.Id.btnVerifyOTP);
            btnVerifyOTP.Click += BtnVerifyOTP_Click;

            btnVerifyOTPCancel = FindViewById<Button>(Resource.Id.btnVerifyOTPCancel);
            btnVerifyOTPCancel.Click += BtnVerifyOTPCancel_Click;

            // The default state is the guest registration form. The login, change-password and
            // code panels are hidden, and so are the change-password button and the delete link.
            loginlayout.Visibility = ViewStates.Gone;
            RegisterLayout.Visibility = ViewStates.Visible;
            btnchangepassword.Visibility = ViewStates.Gone;
            ChangePasswordLayout.Visibility = ViewStates.Gone;
            OTPLayout.Visibility = ViewStates.Gone;
            tvDeleteAccount.Visibility = ViewStates.Gone;
            // A stored UID means a user is signed in. The form then becomes a profile editor: it
            // is prefilled from the stored keys, the password fields are hidden, the email is
            // locked, and the two main buttons are relabelled for saving changes and signing out.
            var uid = ap.getAccessKey("UID");
            if (!string.IsNullOrEmpty(uid))
            {
                etEmail.Text = ap.getAccessKey("UEMAIL");
                etName.Text = ap.getAccessKey("UNAME");
                string countryID = ap.getAccessKey("COUNTRYID");
                // The stored COUNTRYID is matched against each Country.ID. For example, if the
                // stored ID equals the ID of the third country in oCountries, position is 2 and
                // the spinner shows that entry.
                var position = oCountries.FindIndex(x => x.ID == countryID);
                spinner.SetSelection(position);
                btnchangepassword.Visibility = ViewStates.Visible;
                etPassword.Visibility = ViewStates.Gone;
                etConfirmMainPassword.Visibility = ViewStates.Gone;
                etEmail.Enabled = false;
                tvDeleteAccount.Visibility = ViewStates.Visible;
                btnRegister.Text = "حفظ التغييرات";
                btnSignin.Text = "تسجيل الخروج";
            }


            // This check runs after the signed-in block, so a pending reset overrides it. When
            // OTPEMAIL is set, only the code-entry panel is shown, and the user returns to it
            // until they verify or cancel.
            var otpEmail = ap.getAccessKey("OTPEMAIL");
            if (!string.IsNullOrEmpty(otpEmail))
            {
                loginlayout.Visibility = ViewStates.Gone;
                RegisterLayout.Visibility = ViewStates.Gone;
                btnchangepassword.Visibility = ViewStates.Gone;
                ChangePasswordLayout.Visibility = ViewStates.Gone;
                OTPLayout.Visibility = ViewStates.Visible;
                tvDeleteAccount.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Clearing OTPEMAIL stops the next OnCreate from reopening the code panel. The user is
        /// then sent to the settings activity.
        /// </summary>
        private void BtnVerifyOTPCancel_Click(object sender, EventArgs e)
        {
            ap.saveAccessKey("OTPEMAIL", "");
            var intent1 = new Intent(this, typeof(settings));
            StartActivity(intent1);
        }

        /// <summary>
        /// The typed code is checked against the email saved in OTPEMAIL by sendOTP_OpenOTPScreen.
        /// An empty field is rejected before any request is sent.
        /// </summary>
        private void BtnVerifyOTP_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(etOTP.Text))
            {
                Toast.MakeText(this, "رقم التعريف الشخصي مطلوب للتحقق منه", ToastLength.Long).Show();
                return;
            }

            var email = ap.getAccessKey("OTPEMAIL");
            // Requests here share a four-slot shape. The slots a call does not use are filled with
            // "-1"; this one sends the email and the trimmed code.
            Dictionary<string, string> pairs = new Dictionary<string, string>
            {
                { "RESULT1", email },
                { "RESULT2", etOTP.Text.Trim() },
                { "RESULT3", "-1" },
                { "RESULT4", "-1" }
            };
            string Data2 = JsonConvert.SerializeObject(pairs);
            string json = string.Empty;
            // Any exception from the request is discarded, which leaves json empty. The block
            // below is then skipped and the user sees no message.
            try
            {
                json = new Utilities().GetJsonData(Data2, Constants.VERIFY);
            }
            catch (Exception)
            {
            }
            if (!string.IsNullOrEmpty(json))
            {
                List<Dual> objResult = new List<Dual>();
                // A multi-object reply is cut on "},{" and each piece gets its braces back. For
                // example, {"RESULT1":"OK"},{"RESULT1":"x"} splits into {"RESULT1":"OK" and
                // "RESULT1":"x"}; the first gains a closing brace and the last an opening one.
                // Middle pieces gain both.
                string[] split1 = json.Split(new string[] { "},{" }, StringSplitOptions.None);
                for (int i = 0; i < split1.Length; i++)
                {
                    Dual m = new Dual();
                    if (split1.Length > 1)
                    {
                        if (i == 0)
                            split1[i] = split1[i] + '}';
                        else if (i == split1.Length - 1)
                            split1[i] = '{' + split1[i];
                        else
                            split1[i] = '{' + split1[i] + '}';
                        m = JsonConvert.DeserializeObject<Dual>(split1[i]);
                        objResult.Add(m);
                    }
                    else if (split1.Length == 1)
                    {
                        // A single piece is parsed as it stands, so the reply must already be one
                        // complete object. A RESULT1 of "-1" is treated as no result and is not
                        // added.
                        m = JsonConvert.DeserializeObject<Dual>(split1[i]);
                        if (m.RESULT1 != "-1")
                        {
                            objResult.Add(m);
                        }
                    }
                }
                // Only "OK" in the first result counts as a match. OTPEMAIL is kept on purpose:
                // the change-password submit reads it when no user is signed in.
                if (objResult.Count > 0 && objResult[0].RESULT1 == "OK")
                {
                    etOTP.Text = string.Empty;
                    ChangePasswordLayout.Visibility = ViewStates.Visible;
                    OTPLayout.Visibility = ViewStates.Gone;
                    loginlayout.Visibility = ViewStates.Gone;
                }
                else
                {
                    // Each failed check adds one. The first and second failures only show a toast,
                    // and the third clears the pending email and leaves for settings. An empty
                    // reply never reaches this count.
                    retryOTP += 1;
                    if (retryOTP == 3)
                    {
                        ap.saveAccessKey("OTPEMAIL", "");
                        Toast.MakeText(this, "يتجاوز الحد للتحقق من رقم التعريف الشخصي", ToastLength.Long).Show();
                        var intent1 = new Intent(this, typeof(settings));
                        StartActivity(intent1);
                    }
                    else
                        Toast.MakeText(this, "رقم التعريف الشخصي غير صالح", ToastLength.Long).Show();
                }
            }
        }

        /// <summary>
        /// A confirmation dialog comes first. The delete request is built and sent only inside the
        /// positive-button callback, using the stored UID.
        /// </summary>
        private void TvDeleteAccount_Click(object sender, EventArgs e)
        {
            AlertDialog.Builder d = new AlertDialog.Builder(this);
            d.SetMessage("هل انت متأكد انك تريد حذف حسابك؟");
            d.SetPositiveButton("نعم", (senderAlert, args) =>
            {
                var userid = ap.getAccessKey("UID");
                Dictionary<string, string> pairs = new Dictionary<string, string>
                {
                    { "RESULT1", userid },
                    { "RESULT2", "-1" },
                    { "RESULT3", "-1" },
                    { "RESULT4", "-1" }
                };
                string Data2 = JsonConvert.SerializeObject(pairs);
                string json = string.Empty;
                try
                {
                    json = new Utilities().GetJsonData(Data2, Constants.DELETE_ACCOUNT);
                }
                catch (Exception)
                {
                }
                if (!string.IsNullOrEmpty(json))
                {
                    // This reply arrives without outer braces, so they are added before parsing.
                    // For example, "RESULT1":"12" becomes {"RESULT1":"12"}.
                    json = '{' + json + '}';
                    Dual m = JsonConvert.DeserializeObject<Dual>(json);
                    if (!string.IsNullOrEmpty(m.RESULT1))
                    {
                        // Any positive number means the account was removed. The form goes back to
                        // the guest state, and the four account keys are overwritten with empty
                        // strings.
                        if (Convert.ToInt32(m.RESULT1) > 0)
                        {
                            tvDeleteAccount.Visibility = ViewStates.Gone;
                            btnchangepassword.Visibility = ViewStates.Gone;
                            etPassword.Visibility = ViewStates.Visible;
                            etConfirmMainPassword.Visibility = ViewStates.Visible;
                            etEmail.Text = string.Empty;
                            etName.Text = string.Empty;
                            etPassword.Text = string.Empty;
                            etConfirmMainPassword.Text = string.Empty;
                            spinner.SetSelection(0);
                            ap.saveAccessKey("UID", "");
                            ap.saveAccessKey("UEMAIL", "");
                            ap.saveAccessKey("UNAME", "");
                            ap.saveAccessKey("COUNTRYID", "");
                            Toast.MakeText(this, "تم حذف الحساب بنجاح.", ToastLength.Long).Show();
                        }
                        else if (m.RESULT1 == "0")
                        {
                            Toast.MakeText(this, "لا يمكن حذف الحساب في الوقت الحالي. الرجاء معاودة المحاولة في وقت لاحق.", ToastLength.Long).Show();
                        }
                    }
                }
            });
            // The negative button only closes the dialog, and no request is sent.
            d.SetNegativeButton("لا", (senderAlert, args) =>
            {
                return;
            });
            Dialog dialog = d.Create();
            dialog.Show();
        }

        /// <summary>
        /// Cancelling clears both new-password fields and returns to the profile form. The
        /// change-password button is shown again and the main password fields stay hidden.
        /// </summary>
        private void BtnCancelChangePassword_Click(object sender, EventArgs e)
        {
            etNewPassword.Text = string.Empty;
            etConfirmPassword.Text = string.Empty;
            btnchangepassword.Visibility = ViewStates.Visible;
            etPassword.Visibility = ViewStates.Gone;
            etConfirmMainPassword.Visibility = ViewStates.Gone;
            loginlayout.Visibility = ViewStates.Gone;
            RegisterLayout.Visibility = ViewStates.Visible;
            ChangePasswordLayout.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Checks run in this order: both fields filled, the two values equal, then a length of at
        /// least 8. For example, "abc1234" (7 characters) fails and "abc12345" (8) passes.
        /// </summary>
        private void BtnChangePasswordSubmit_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(etNewPassword.Text) || string.IsNullOrEmpty(etConfirmPassword.Text))
            {
                Toast.MakeText(this, "جميع الحقول المطلوبة", ToastLength.Long).Show();
                return;
            }
            if (!etNewPassword.Text.Equals(etConfirmPassword.Text))
            {
                Toast.MakeText(this, "كلمة المرور لا تتطابق مع تأكيد كلمة المرور", ToastLength.Long).Show();
                return;
            }
            if (etNewPassword.Text.Length < 8)
            {
                Toast.MakeText(this, "يجب أن تحتوي كلمة المرور على 8 أحرف / ارقام على الأقل", ToastLength.Long).Show();
                return;
            }

            // A signed-in user's stored email takes priority. Otherwise the pending reset email
            // from OTPEMAIL is used, which is the path after a verified code.
            string email = "";
            if (!string.IsNullOrEmpty(ap.getAccessKey("UEMAIL")))
                email = ap.getAccessKey("UEMAIL");
            else
                email = ap.getAccessKey("OTPEMAIL");

            Dictionary<string, string> pairs = new Dictionary<string, string>
            {
                { "RESULT1", email },
                { "RESULT2", etNewPassword.Text },
                { "RESULT3", "-1" },
                { "RESULT4", "-1" }
            };
            string Data2 = JsonConvert.SerializeObject(pairs);
            string json = string.Empty;
            try
            {
                json = new Utilities().GetJsonData(Data2, Constants.CHANGE_PWD);
            }
            catch (Exception)
            {
            }
            if (!string.IsNullOrEmpty(json))
            {
                List<Dual> objResult = new List<Dual>();
                // The reply is split and re-braced with the same scheme as in BtnVerifyOTP_Click.
                // A single piece is parsed whole.
                string[] split1 = json.Split(new string[] { "},{" }, StringSplitOptions.None);
                for (int i = 0; i < split1.Length; i++)
                {
                    Dual m = new Dual();
                    if (split1.Length > 1)
                    {
                        if (i == 0)
                            split1[i] = split1[i] + '}';
                        else if (i == split1.Length - 1)
                            split1[i] = '{' + split1[i];
                        else
                            split1[i] = '{' + split1[i] + '}';
                        m = JsonConvert.DeserializeObject<Dual>(split1[i]);
                        objResult.Add(m);
                    }
                    else if (split1.Length == 1)
                    {
                        m = JsonConvert.DeserializeObject<Dual>(split1[i]);
                        if (m.RESULT1 != "-1")
                        {
                            objResult.Add(m);
                        }
                    }
                    // This check sits inside the loop, so it runs once per parsed piece, and each
                    // pass reads the first result.
                    if (objResult.Count > 0)
                    {
                        // "0" is success for this endpoint. This differs from verify, which
                        // expects "OK", and from register, which expects a positive number.
                        if (objResult[0].RESULT1 == "0")
                        {
                            etNewPassword.Text = string.Empty;
                            etConfirmPassword.Text = string.Empty;
                            // A signed-in user is returned to the profile form, refilled from the
                            // stored keys. On the reset path the else branch clears OTPEMAIL and
                            // opens the login panel so the new password can be used.
                            if (!string.IsNullOrEmpty(ap.getAccessKey("UEMAIL")))
                            {
                                etEmail.Text = ap.getAccessKey("UEMAIL");
                                etName.Text = ap.getAccessKey("UNAME");
                                string countryID = ap.getAccessKey("COUNTRYID");
                                var position = oCountries.FindIndex(x => x.ID == countryID);
                                spinner.SetSelection(position);
                                btnchangepassword.Visibility = ViewStates.Visible;
                                etPassword.Visibility = ViewStates.Gone;
                                etConfirmMainPassword.Visibility = ViewStates.Gone;
                                etEmail.Enabled = false;
                                tvDeleteAccount.Visibility = ViewStates.Visible;
                                btnRegister.Text = "حفظ التغييرات";
                                btnSignin.Text = "تسجيل الخروج";
                                loginlayout.Visibility = ViewStates.Gone;
                                RegisterLayout.Visibility = ViewStates.Visible;
                                ChangePasswordLayout.Visibility = ViewStates.Gone;
                                Toast.MakeText(this, "تم تغيير كلمة المرور بنجاح", ToastLength.Long).Show();
                            }
                            else
                            {
                                ap.saveAccessKey("OTPEMAIL", "");
                                etloginPassword.Text = string.Empty;
                                loginlayout.Visibility = ViewStates.Visible;
                                RegisterLayout.Visibility = ViewStates.Gone;
                                ChangePasswordLayout.Visibility = ViewStates.Gone;
                                Toast.MakeText(this, "تم تغيير كلمة المرور بنجاح", ToastLength.Long).Show();
                            }
                        }
                    }
                    else
                    {
                        // This is reached when nothing was added to objResult, for example when a
                        // single reply piece had RESULT1 "-1".
                        Toast.MakeText(this, "لا يمكن تغيير كلمة المرور في هذا الوقت. الرجاء معاودة المحاولة في وقت لاحق", ToastLength.Long).Show();
                    }
                }
            }
        }

        /// <summary>
        /// Changing the password of a signed-in user first asks for a fresh login. The flag set
        /// here makes a successful Btnlogin_Click open the change-password panel.
        /// </summary>
        private void Btnchangepassword_Click(object sender, EventArgs e)
        {
            loginlayout.Visibility = ViewStates.Visible;
            RegisterLayout.Visibility = ViewStates.Gone;
            ChangePasswordLayout.Visibility = ViewStates.Gone;
            changePassword = true;
        }

        /// <summary>
        /// Cancelling login clears the typed credentials and returns to the register/profile panel.
        /// The delete link is shown again only if a UID is stored.
        /// </summary>
        private void Btncancel_Click(object sender, EventArgs e)
        {
            etLoginEmail.Text = string.Empty;
            etloginPassword.Text = string.Empty;
            loginlayout.Visibility = ViewStates.Gone;
            RegisterLayout.Visibility = ViewStates.Visible;
            tvDeleteAccount.Visibility = string.IsNullOrEmpty(ap.getAccessKey("UID")) ? ViewStates.Gone : ViewStates.Visible;
        }

        private void Btnlogin_Click(object sender, EventArgs e)
        {
            // These fields are looked up again here. They refer to the same view IDs that OnCreate
            // already bound.
            etLoginEmail = FindViewById<EditText>(Resource.Id.etLoginEmail);
            etloginPassword = FindViewById<EditText>(Resource.Id.etloginPassword);
            if (string.IsNullOrEmpty(etLoginEmail.Text) || string.IsNullOrEmpty(etloginPassword.Text))
            {
                Toast.MakeText(this, "جميع الحقول المطلوبة", ToastLength.Long).Show();
                return;
            }
            // The login request sends the typed email and password in the first two slots.
            Dictionary<string, string> pairs = new Dictionary<string, string>
            {
                { "RESULT1", etLoginEmail.Text },
                { "RESULT2", etloginPassword.Text },
                { "RESULT3", "-1" },
                { "RESULT4", "-1" }
            };
            string Data2 = JsonConvert.SerializeObject(pairs);
            string json = string.Empty;
            try
            {
                json = new Utilities().GetJsonData(Data2, Constants.LOGIN);
            }
            catch (Exception)
            {
            }
            if (!string.IsNullOrEmpty(json))
            {
                List<Users> objResult = new List<Users>();
                // The reply is parsed into Users objects with the same split and re-brace scheme.
                // A single piece whose ID is "-1" means no matching account.
                string[] split1 = json.Split(new string[] { "},{" }, StringSplitOptions.None);
                for (int i = 0; i < split1.Length; i++)
                {
                    Users m = new Users();
                    if (split1.Length > 1)
                    {
                        if (i == 0)
                            split1[i] = split1[i] + '}';
                        else if (i == split1.Length - 1)
                            split1[i] = '{' + split1[i];
                        else
                            split1[i] = '{' + split1[i] + '}';
                        m = JsonConvert.DeserializeObject<Users>(split1[i]);
                        objResult.Add(m);
                    }
                    else if (split1.Length == 1)
                    {
                        m = JsonConvert.DeserializeObject<Users>(split1[i]);
                        if (m.ID != "-1")
                        {
                            objResult.Add(m);
                        }
                    }
                    // The first returned user becomes the signed-in account. Its ID, email, name
                    // and country are saved, and the form switches to the profile editor.
                    if (objResult.Count > 0)
                    {
                        ap.saveAccessKey("UID", objResult[0].ID);
                        ap.saveAccessKey("UEMAIL", objResult[0].EMAIL);
                        ap.saveAccessKey("UNAME", objResult[0].NAME);
                        ap.saveAccessKey("COUNTRYID", objResult[0].COUNTRY_ID);

                        etEmail.Text = objResult[0].EMAIL;
                        etName.Text = objResult[0].NAME;
                        string countryID = objResult[0].COUNTRY_ID;
                        var position = oCountries.FindIndex(x => x.ID == countryID);
                        spinner.SetSelection(position);
                        btnchangepassword.Visibility = ViewStates.Visible;
                        etPassword.Visibility = ViewStates.Gone;
                        etConfirmMainPassword.Visibility = ViewStates.Gone;
                        etEmail.Enabled = false;
                        tvDeleteAccount.Visibility = ViewStates.Visible;
                        btnRegister.Text = "حفظ التغييرات";
                        btnSignin.Text = "  تسجيل الخروج";
                        // If the login was started from the change-password button, the flag is
                        // consumed and the change-password panel opens. Otherwise the user goes
                        // back to the profile panel.
                        if (changePassword)
                        {
                            changePassword = false;
                            etLoginEmail.Text = string.Empty;
                            etloginPassword.Text = string.Empty;
                            ChangePasswordLayout.Visibility = ViewStates.Visible;
                            loginlayout.Visibility = ViewStates.Gone;
                            RegisterLayout.Visibility = ViewStates.Gone;
                        }
                        else
                        {
                            etLoginEmail.Text = string.Empty;
                            etloginPassword.Text = string.Empty;
                            loginlayout.Visibility = ViewStates.Gone;
                            RegisterLayout.Visibility = ViewStates.Visible;
                        }
                    }
                    else
                    {
                        // No matching account shows a dialog with two choices. Retry just closes
                        // it; forgot password calls sendOTP_OpenOTPScreen with the email still
                        // typed in the login field.
                        AlertDialog.Builder d = new AlertDialog.Builder(this);
                        d.SetMessage("اسم المتسخدم / كلمة المرور غير صحيحة!");
                        d.SetPositiveButton("حاول مجددا", (senderAlert, args) =>
                        {
                            return;
                        });
                        d.SetNegativeButton("نسيت كلمة المرور", (senderAlert, args) =>
                        {
                            sendOTP_OpenOTPScreen();
                        });
                        Dialog dialog = d.Create();
                        dialog.Show();
                    }
                }
            }
        }

        /// <summary>
        /// One button serves two roles. With a stored UID it signs out by saving null to the four
        /// account keys and resetting the form to guest. Without one it opens the login panel.
        /// </summary>
        private void BtnSignin_Click(object sender, EventArgs e)
        {
            var uid = ap.getAccessKey("UID");
            if (!string.IsNullOrEmpty(uid))
            {
                ap.saveAccessKey("UID", null);
                ap.saveAccessKey("UEMAIL", null);
                ap.saveAccessKey("UNAME", null);
                ap.saveAccessKey("COUNTRYID", null);
                etEmail.Text = string.Empty;
                etName.Text = string.Empty;
                etPassword.Text = string.Empty;
                etConfirmMainPassword.Text = string.Empty;
                spinner.SetSelection(0);
                etEmail.Enabled = true;
                btnchangepassword.Visibility = ViewStates.Gone;
                etPassword.Visibility = ViewStates.Visible;
                etConfirmMainPassword.Visibility = ViewStates.Visible;
                tvDeleteAccount.Visibility = ViewStates.Gone;
                btnRegister.Text = "تسجيل حساب";
                btnSignin.Text = "الدخول";
            }
            else
            {
                loginlayout.Visibility = ViewStates.Visible;
                RegisterLayout.Visibility = ViewStates.Gone;
                tvDeleteAccount.Visibility = ViewStates.Gone;
            }
        }

        bool IsValidEmail(string email)
        {
            try
            {
                var addr = new System.Net.Mail.MailAddress(email);
                return addr.Address == email;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// This saves the form. With no UID it registers a new account, and with a stored UID it
        /// sends an update that carries that ID.
        /// </summary>
        private void BtnRegister_Click(object sender, EventArgs e)
        {
            Users objUser = new Users();
            Dual objResults;

            var uid = ap.getAccessKey("UID");
            // A guest needs an email, a password of at least 8 characters and a matching
            // confirmation; the name is not checked. A signed-in user needs a name and an email
            // instead, and objUser.ID is set from UID.
            if (string.IsNullOrEmpty(uid))
            {
                if (string.IsNullOrEmpty(etEmail.Text) || string.IsNullOrEmpty(etPassword.Text))
                {
                    Toast.MakeText(this, "جميع الحقول المطلوبة", ToastLength.Long).Show();
                    return;
                }
                if (etPassword.Text.Length < 8)
                {
                    Toast.MakeText(this, "يجب أن تحتوي كلمة المرور على 8 أحرف / ارقام على الأقل", ToastLength.Long).Show();
                    return;
                }
                if (!etPassword.Text.Equals(etConfirmMainPassword.Text))
                {
                    Toast.MakeText(this, "كلمة المرور لا تتطابق مع تأكيد كلمة المرور", ToastLength.Long).Show();
                    return;
                }
            }
            else
            {
                if (string.IsNullOrEmpty(etName.Text) || string.IsNullOrEmpty(etEmail.Text))
                {
                    Toast.MakeText(this, "جميع الحقول المطلوبة", ToastLength.Long).Show();
                    return;
                }
                objUser.ID = uid;
            }
            if (!IsValidEmail(etEmail.Text))
            {
                Toast.MakeText(this, "الرجاء قم بادخال البريد الإلكتروني الخاص بك بشكل صحيح", ToastLength.Long).Show();
                return;
            }

            // The country is found by matching the spinner's displayed text against COUNTRY_ARB.
            // No selection, or no matching name, leaves COUNTRY_ID null.
            string countryname = spinner.SelectedItem?.ToString();
            var country = oCountries.Find(x => x.COUNTRY_ARB == countryname);
            objUser.COUNTRY_ID = country?.ID;
            objUser.DEVICE_ID = ap.getAccessKey("DeviceID");
            objUser.NAME = etName.Text;
            objUser.EMAIL = etEmail.Text;
            // PASSWORD is taken from etPassword even for an update, when that field is hidden.
            objUser.PASSWORD = etPassword.Text;

            string Data1 = JsonConvert.SerializeObject(objUser);
            string json = string.Empty;
            try
            {
                // The endpoint is chosen by whether a UID is stored: REGISTER when there is none,
                // REG_UPDATE otherwise.
                var userid = ap.getAccessKey("UID");
                if (string.IsNullOrEmpty(userid))
                    json = new Utilities().GetJsonData(Data1, Constants.REGISTER);
                else
                    json = new Utilities().GetJsonData(Data1, Constants.REG_UPDATE);
            }
            catch (Exception)
            {
            }
            if (!string.IsNullOrEmpty(json))
            {
                // The reply is wrapped in braces before parsing, as in the delete handler.
                json = '{' + json + '}';
                objResults = JsonConvert.DeserializeObject<Dual>(json);
                if (!string.IsNullOrEmpty(objResults.RESULT1))
                {
                    // A positive RESULT1 is the account ID, and it is stored as UID on both
                    // register and update. The form then switches to the profile layout.
                    if (Convert.ToInt32(objResults.RESULT1) > 0)
                    {
                        btnchangepassword.Visibility = ViewStates.Visible;
                        etPassword.Visibility = ViewStates.Gone;
                        etConfirmMainPassword.Visibility = ViewStates.Gone;
                        tvDeleteAccount.Visibility = ViewStates.Visible;
                        ap.saveAccessKey("UID", objResults.RESULT1);
                        ap.saveAccessKey("UEMAIL", etEmail.Text);
                        ap.saveAccessKey("UNAME", etName.Text);
                        ap.saveAccessKey("COUNTRYID", objUser.COUNTRY_ID);
                        if (string.IsNullOrEmpty(uid))
                            Toast.MakeText(this, "تم تسجيل حسابك بنجاح", ToastLength.Long).Show();
                        else
                            Toast.MakeText(this, "تمت عملية تحديث قاعدة البيانات بنجاح", ToastLength.Long).Show();
                    }
                    else if (objResults.RESULT1 == "-1")
                    {
                        Toast.MakeText(this, "لا يمكن تسجيل الحساب في هذا الوقت. الرجاء معاودة المحاولة في وقت لاحق.", ToastLength.Long).Show();
                    }
                    else if (objResults.RESULT1 == "-2")
                    {
                        Toast.MakeText(this, "عنوان البريد الإلكتروني المكرر", ToastLength.Long).Show();
                    }
                }
            }
        }

        /// <summary>
        /// The request sends "-1" in all four slots. The spinner field is assigned even when the
        /// request fails. If the reply is empty, no adapter is set and oCountries stays the empty
        /// list from its initialiser.
        /// </summary>
        private void BindSpinner()
        {
            Dictionary<string, string> pairs = new Dictionary<string, string>
            {
                { "RESULT1", "-1" },
                { "RESULT2", "-1" },
                { "RESULT3", "-1" },
                { "RESULT4", "-1" }
            };
            string Data2 = JsonConvert.SerializeObject(pairs);
            string countryjson = string.Empty;
            try
            {
                countryjson = new Utilities().GetJsonData(Data2, Constants.COUNTRY);
            }
            catch (Exception)
            {
            }
            spinner = FindViewById<Spinner>(Resource.Id.spinner);
            if (!string.IsNullOrEmpty(countryjson))
            {
                // The field is replaced rather than appended to, so the list always reflects only
                // the latest reply.
                oCountries = new List<Country>();
                string[] split1 = countryjson.Split(new string[] { "},{" }, StringSplitOptions.None);
                for (int i = 0; i < split1.Length; i++)
                {
                    Country m = new Country();
                    if (split1.Length > 1)
                    {
                        if (i == 0)
                            split1[i] = split1[i] + '}';
                        else if (i == split1.Length - 1)
                            split1[i] = '{' + split1[i];
                        else
                            split1[i] = '{' + split1[i] + '}';
                        // Pieces are re-braced and parsed as in the other handlers. A lone Country
                        // with ID "-1" is dropped.
                        m = JsonConvert.DeserializeObject<Country>(split1[i]);
                        oCountries.Add(m);
                    }
                    else if (split1.Length == 1)
                    {
                        m = JsonConvert.DeserializeObject<Country>(split1[i]);
                        if (m.ID != "-1")
                        {
                            oCountries.Add(m);
                        }
                    }
                }

                // The names are copied in the same order as oCountries. This keeps spinner
                // positions and list indexes aligned for SetSelection and for lookups.
                List<string> countryname = new List<string>();
                foreach (var item in oCountries)
                {
                    countryname.Add(item.COUNTRY_ARB);
                }

                // The same item layout is used for both the closed spinner and its dropdown rows.
                ArrayAdapter<string> adapter = new ArrayAdapter<string>(this, Resource.Layout.spinner_item, countryname);
                adapter.SetDropDownViewResource(Resource.Layout.spinner_item);
                spinner.Adapter = adapter;
            }
        }

        /// <summary>
        /// This requests a reset code for the email typed in the login field. The request uses the
        /// same four-slot shape as the other calls.
        /// </summary>
        private void sendOTP_OpenOTPScreen()
        {
            Dictionary<string, string> pairs = new Dictionary<string, string>
            {
                { "RESULT1", etLoginEmail.Text },
                { "RESULT2", "-1" },
                { "RESULT3", "-1" },
                { "RESULT4", "-1" }
            };
            string Data2 = JsonConvert.SerializeObject(pairs);
            string json = string.Empty;
            try
            {
                json = new Utilities().GetJsonData(Data2, Constants.FORGOT_PASSWORD);
            }
            catch (Exception)
            {
            }
            if (!string.IsNullOrEmpty(json))
            {
                List<Dual> objResult = new List<Dual>();
                string[] split1 = json.Split(new string[] { "},{" }, StringSplitOptions.None);
                for (int i = 0; i < split1.Length; i++)
                {
                    Dual m = new Dual();
                    if (split1.Length > 1)
                    {
                        if (i == 0)
                            split1[i] = split1[i] + '}';
                        else if (i == split1.Length - 1)
                            split1[i] = '{' + split1[i];
                        else
                            split1[i] = '{' + split1[i] + '}';
                        m = JsonConvert.DeserializeObject<Dual>(split1[i]);
                        objResult.Add(m);
                    }
                    else if (split1.Length == 1)
                    {
                        m = JsonConvert.DeserializeObject<Dual>(split1[i]);
                        if (m.RESULT1 != "-1")
                        {
                            objResult.Add(m);
                        }
                    }
                }
                if (objResult.Count > 0)
                {
                    // "0" means the code was sent. The email is saved to OTPEMAIL, which stays
                    // stored, so reopening this activity returns to the code panel; then the code
                    // panel is shown in place of the login panel.
                    if (objResult[0].RESULT1 == "0")
                    {
                        ap.saveAccessKey("OTPEMAIL", etLoginEmail.Text);
                        Toast.MakeText(this, "يرجى الاطلاع على بريدك الإلكتروني لمعرفة رمز التحقيق", ToastLength.Long).Show();
                        OTPLayout.Visibility = ViewStates.Visible;
                        loginlayout.Visibility = ViewStates.Gone;

                    }
                    else
                        Toast.MakeText(this, "لا يمكن إرسال الرسالة في الوقت ، الرجاء معاودة المحاولة في وقت لاحق", ToastLength.Long).Show();
                }
                else
                    Toast.MakeText(this, "لا يمكن إرسال الرسالة في الوقت ، الرجاء معاودة المحاولة في وقت لاحق", ToastLength.Long).Show();
            }
        }
    }
}
