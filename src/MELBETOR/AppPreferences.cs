/*
 * Stores and reads string values by key in the app's default shared preferences, through one
 * editor created with the object.
 */
using Android.Content;
using Android.Preferences;

namespace MELBETOR
{
    public class AppPreferences
    {
        private ISharedPreferences mSharedPrefs;
        private ISharedPreferencesEditor mPrefsEditor;
        private Context mContext;


        public AppPreferences(Context context)
        {
            this.mContext = context;
            mSharedPrefs = PreferenceManager.GetDefaultSharedPreferences(mContext);
            mPrefsEditor = mSharedPrefs.Edit();
        }

        public void saveAccessKey(string key, string val)
        {
            mPrefsEditor.PutString(key, val);
            // Commit writes synchronously, so the value is saved before the method returns.
            mPrefsEditor.Commit();
        }
        public string getAccessKey(string key)
        {
            // A missing key returns an empty string.
            return mSharedPrefs.GetString(key, "");
        }


    }
}
