/*
 * Binds News topics to rows with Arabic and English titles and a switch, reusing recycled rows.
 * Switch changes are written into the same list passed in, so the caller that shares that list
 * sees them.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using System.Collections.Generic;
using Android.App;
using MELBETOR;

namespace MELBETOR
{

    /// <summary>
    /// Lists topics with a switch per row; a switch change is kept in its topic's IS_SUBSCRIBED.
    /// </summary>
    public class SubscriptionAdapter : BaseAdapter<News>
    {

        List<News> items;
        private Activity context;
        public SubscriptionAdapter(Activity context, List<News> items)
        {
            this.items = items;
            this.context = context;
        }
        public override long GetItemId(int position)
        {
            return position;
        }
        public override News this[int position]
        {
            get { return items[position]; }
        }
        public override int Count
        {
            get { return items.Count; }
        }
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            News item = items[position];
            View view = convertView;

            if (view == null) // no view to re-use, create new
            {
                view = context.LayoutInflater.Inflate(Resource.Layout.ChannelItemTemplate, null);
                TextView newsId = view.FindViewById<TextView>(Resource.Id.txtChannelItemTemplateNewsId);
                // Attached once per inflated row. Reading the row's ID text at event time keeps a
                // recycled row tied to its current topic, and Find takes the first topic with that
                // ID.
                view.FindViewById<Android.Widget.Switch>(Resource.Id.switch1).CheckedChange += (sender, e) =>
                    items.Find(x => x.ID == newsId.Text).IS_SUBSCRIBED = e.IsChecked ? "Y" : "N";
            }
            view.FindViewById<TextView>(Resource.Id.txtChannelItemTemplateTitleArb).Text = item.NEWS_ARB;
            // Must be set before Checked below, since setting Checked can fire the handler, which
            // looks the topic up by this text.
            view.FindViewById<TextView>(Resource.Id.txtChannelItemTemplateNewsId).Text = item.ID;
            view.FindViewById<TextView>(Resource.Id.txtChannelItemTemplateTitleEng).Text = item.NEWS_ENG;

            Android.Widget.Switch switch1 = view.FindViewById<Android.Widget.Switch>(Resource.Id.switch1);
            // A change fired here writes back the value just read, leaving the topic unchanged.
            if (item.IS_SUBSCRIBED == "Y")
            {
                switch1.Checked = true;
            }
            else
            {
                switch1.Checked = false;
            }


            return view;
        }
    }


}
