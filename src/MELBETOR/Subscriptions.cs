using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using Android.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Graphics;
using Newtonsoft.Json;

namespace MELBETOR
{
    //MELBETOR Subscriptions page
    [Activity(Theme = "@style/AppTheme.NoActionBar", ScreenOrientation = ScreenOrientation.Portrait)]
    public class Subscriptions : Activity
    {
        //widget adapter
        private SubscriptionAdapter mSubscriptionAdapter;

        //widget Listview object
        private ListView listView;

        //list of topics
        private List<News> oNews = new List<News>();

        //submit button
        private TextView tvsubmitsubscription;

        //local preferences
        AppPreferences ap = new AppPreferences(Android.App.Application.Context);

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            
            // Set our view from the "Subscriptions" layout resource
            SetContentView(Resource.Layout.Subscriptions);
            Window.SetStatusBarColor(Color.ParseColor("#192337"));

            //get topics
            GetTopics();

            tvsubmitsubscription = FindViewById<TextView>(Resource.Id.tvsubmitsubscription);
            tvsubmitsubscription.Click += Tvsubmitsubscription_Click;
        }

        private void Tvsubmitsubscription_Click(object sender, EventArgs e)
        {

            //initialise the selected topics string
            string aStr = string.Empty;

            //looping through all selected topics
            //building string array
            // The topics are read, not the rows: a list shows only the rows that fit on screen,
            // and the adapter keeps each switch's state in its topic.
            for (int i = 0; i < oNews.Count; i++)
            {
                if (oNews[i].IS_SUBSCRIBED == "Y")
                {
                    if (string.IsNullOrEmpty(aStr))
                    {
                        aStr = oNews[i].ID;
                    }
                    else
                    {
                        // Selected IDs are sent as one comma-separated string, e.g. IDs 3, 7 and 9
                        // give "3,7,9".
                        aStr += "," + oNews[i].ID;
                    }
                }
            }

            //making sure we select at least one topic
            if (!string.IsNullOrEmpty(aStr))
            {
                //getting UID
                string UIDStr = ap.getAccessKey("UID");

                // The same four keys are sent for every request, with "-1" filling the unused
                // slots; here RESULT2 carries the selected IDs.
                Dictionary<string, string> paramsList = new Dictionary<string, string>
                {
                    { "RESULT1", UIDStr },
                    { "RESULT2", aStr },
                    { "RESULT3", "-1" },
                    { "RESULT4", "-1" }
                };
                var postData = JsonConvert.SerializeObject(paramsList);

                string dbResult = string.Empty;

                try
                {
                    // A failed request leaves dbResult empty, so nothing further happens and the
                    // user gets no feedback.
                    dbResult = new Utilities().GetJsonData(postData, Constants.SUBS_UNSUBS);
                }
                catch (Exception)
                {
                }
                if (!string.IsNullOrEmpty(dbResult))
                {

                    //declare and initiate a list object.
                    List<Dual> jsonData = new List<Dual>();


                    // The response is split on the literal "},{" rather than parsed as a JSON
                    // array, so a topic value containing that sequence would split one record in
                    // two. Each piece is then rewrapped with the braces the split removed.
                    var substrs = dbResult.Split(new[] { "},{" }, StringSplitOptions.None);

                    for (int x = 0; x < substrs.Length; x++)
                    {
                        //declare and initiate an instance 
                        Dual jsonObject = new Dual();
                        //handling gettin more than one record. means its interms of a list.
                        if (substrs.Length > 1)
                        {
                            //if its the first object in the list, add a } % ,then deserialize object.
                            if (x == 0)
                            {
                                // The first piece keeps its opening brace and only lost the
                                // closing one; for "[{a},{b}]" this gives "[{a}", which still
                                // carries any leading bracket from the response.
                                substrs[x] = substrs[x] + "}";
                            }

                            //if its the last object in the list, add a {  then deserialize object.
                            else if (x == substrs.Length - 1)
                            {
                                // The last piece keeps its closing brace, and any trailing
                                // bracket, and only needs the opening one back.
                                substrs[x] = "{" + substrs[x];
                            }

                            //handle objects in the middle then deserialize object.
                            else
                            {
                                substrs[x] = "{" + substrs[x] + "}";
                            }
                            //deserialize
                            jsonObject = JsonConvert.DeserializeObject<Dual>(substrs[x]);

                            //add our record to our list object.
                            jsonData.Add(jsonObject);
                        }
                        //handling getting a single record.if only one record then just deserialize.
                        else if (substrs.Length == 1)
                        {
                            // With one piece the text is deserialized unchanged; a RESULT1 of "-1"
                            // is treated as an empty reply and is not added.
                            jsonObject = JsonConvert.DeserializeObject<Dual>(substrs[x]);
                            if (jsonObject.RESULT1 != "-1")
                            {
                                //add our record to our list object.
                                jsonData.Add(jsonObject);
                            }
                        }
                    }
                    // Success is shown only when the first record's RESULT1 is "0"; any other
                    // reply is ignored without a message.
                    if (jsonData.Count > 0 && jsonData[0].RESULT1 == "0")
                    {
                        Toast.MakeText(this, "تم تحديث الاشتراك بنجاح", ToastLength.Long).Show();
                    }

                }
            }
        }

        private void GetTopics()
        {
            //getting UID
            string UIDStr = ap.getAccessKey("UID");

            // RESULT2 is "-1" here because only the user's topic list is requested, not a change
            // to it.
            Dictionary<string, string> paramsList = new Dictionary<string, string>
                {
                    { "RESULT1", UIDStr },
                    { "RESULT2", "-1" },
                    { "RESULT3", "-1" },
                    { "RESULT4", "-1" }
                };

            var postData = JsonConvert.SerializeObject(paramsList);

            string dbResult = string.Empty;

            try
            {
                dbResult = new Utilities().GetJsonData(postData, Constants.TOPICS);
            }
            catch (Exception)
            {
            }

            if (!string.IsNullOrEmpty(dbResult))
            {
                //declare and initiate a list object.
                oNews = new List<News>();


                // Same split-and-rewrap parsing as the submit handler; see the notes there.
                var substrs = dbResult.Split(new[] { "},{" }, StringSplitOptions.None);

                for (int x = 0; x < substrs.Length; x++)
                {
                    //declare and initiate an instance 
                    News jsonObject = new News();

                    //handling gettin more than one record. means its interms of a list.
                    if (substrs.Length > 1)
                    {
                        //if its the first object in the list, add a } % ,then deserialize object.
                        if (x == 0)
                        {
                            // Only the closing brace is restored on the first piece, since it
                            // still holds its opening one.
                            substrs[x] = substrs[x] + "}";
                        }

                        //if its the last object in the list, add a {  then deserialize object.
                        else if (x == substrs.Length - 1)
                        {
                            substrs[x] = "{" + substrs[x];
                        }

                        //handle objects in the middle then deserialize object.
                        else
                        {
                            substrs[x] = "{" + substrs[x] + "}";
                        }
                        //deserialize
                        jsonObject = JsonConvert.DeserializeObject<News>(substrs[x]);

                        //add our record to our list object.
                        oNews.Add(jsonObject);
                    }
                    //handling getting a single record.if only one record then just deserialize.
                    else if (substrs.Length == 1)
                    {
                        jsonObject = JsonConvert.DeserializeObject<News>(substrs[x]);
                        // A single record whose ID is "-1" means there are no topics, so the list
                        // stays empty.
                        if (jsonObject.ID != "-1")
                        {
                            //add our record to our list object.
                            oNews.Add(jsonObject);
                        }
                    }
                }



                listView = FindViewById<ListView>(Resource.Id.listView);

                mSubscriptionAdapter = new SubscriptionAdapter(this, oNews);


                listView.Adapter = mSubscriptionAdapter;
            }
        }
    }
}
