/*
 * Plain data classes whose property names match the JSON field names of the web service. Every
 * value, including IDs, dates and flags, is held as a string.
 */
namespace MELBETOR
{
    public class ContentDetail
    {


        public string CONTENT_ID { get; set; }
        public string CATEGORY_NAME_ENG { get; set; }
        public string CATEGORY_NAME_ARB { get; set; }
        public string TITLE_ENG { get; set; }
        public string TITLE_ARB { get; set; }
        public string DATE { get; set; }

    }

    public class Country
    {
        public string ID { get; set; }
        public string COUNTRY_ARB { get; set; }
        public string COUNTRY_ENG { get; set; }
    }
    public class News
    {
        public string ID { get; set; }
        public string NEWS_ARB { get; set; }
        public string NEWS_ENG { get; set; }
        /// <summary>
        /// Read and written by SubscriptionAdapter as "Y" or "N"; any other value shows the switch
        /// off.
        /// </summary>
        public string IS_SUBSCRIBED { get; set; }
    }
    public class Users
    {
        public string ID { get; set; }
        public string NAME { get; set; }
        public string PASSWORD { get; set; }
        public string PHONE { get; set; }
        public string EMAIL { get; set; }
        public string DEVICE_ID { get; set; }
        public string DEVICE_TYPE { get; set; }
        public string RECEIVE_NOTIFICATION { get; set; }

        public string COUNTRY_ID { get; set; }

        public string COUNTRY_NAME { get; set; }


}
    /// <summary>
    /// Reply shape for service calls. Contactus reads RESULT1 as a number, where a value above zero
    /// means sent and "-1" means failure.
    /// </summary>
    public class Dual
    {
        public string RESULT1 { get; set; }       
        public string RESULT2 { get; set; }       
        public string RESULT3 { get; set; }      
        public string RESULT4 { get; set; }
    }
    /// <summary>
    /// Body of the contacts call; Contactus leaves PHONE unset.
    /// </summary>
    public class Contacts
    {
        public string NAME { get; set; }
        public string EMAIL { get; set; }
        public string PHONE { get; set; }
        public string REMARKS { get; set; }
    }
}
