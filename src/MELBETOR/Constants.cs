/*
 * Holds the web-service base address, the method paths appended to it, and the addresses of pages
 * the web-view screens load.
 */
namespace MELBETOR
{
    public class Constants
    {

        /// <summary>
        /// Read once, when the class is first used, and the environment variable overrides the
        /// default. It must end with a slash, because Utilities appends method paths such as
        /// "reg/login" directly.
        /// </summary>
        public static readonly string ServiceURL = System.Environment.GetEnvironmentVariable("MELBETOR_SERVICE_URL") ?? "https://app.sample-org.example/DB_MELBETOR_Json.svc/";
        /// <summary>
        /// Its scheme and host also decide which pages MainActivity grants device permissions to.
        /// </summary>
        public const string MainURL = "https://sample-org.example/app.aspx";
        public const string NewsDetail = "https://sample-org.example/app-content.aspx";
        public const string NewsURL = "https://sample-org.example/app-content.aspx?pg=menu&type=news";
        public const string PhotoVideosURL = "https://sample-org.example/app-content.aspx?pg=menu&type=photovideo";
        public const string MagazineURL = "https://sample-org.example/app-content.aspx?pg=menu&type=magazine";
        public const string MenuURL = "https://sample-org.example/app-content.aspx?pg=menu&type=menu";
        public const string NEWS_METHOD = "news/getflashnews";

        public const string COUNTRY = "country";
        public const string REGISTER = "reg/add";
        public const string REG_UPDATE = "reg/upd";
        public const string LOGIN = "reg/login";
        public const string CHANGE_PWD = "reg/chngpwd";
        public const string DELETE_ACCOUNT = "reg/del";
        public const string CONTACT_US = "contacts";
        public const string TOPICS = "news";
        public const string SUBS_UNSUBS = "news/subs_unsubs";
        public const string FORGOT_PASSWORD= "reg/fgtpwd";
        public const string VERIFY = "reg/verify";
    }
}
