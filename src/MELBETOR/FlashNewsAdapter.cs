/*
 * Adapts a list of ContentDetail items to list rows that show each item's Arabic title and date,
 * reusing recycled row views when the list supplies them.
 */
using MELBETOR;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using System.Collections.Generic;

namespace MELBETOR
{
    public class FlashNewsAdapter : BaseAdapter<ContentDetail>
    {
        List<ContentDetail> items;
        private Activity context;
        public FlashNewsAdapter(Activity context, List<ContentDetail> items)
        {
            this.items = items;
            this.context = context;
        }
        public override long GetItemId(int position)
        {
            // Row IDs are positions, so they follow the list order rather than the content.
            return position;
        }
        public override ContentDetail this[int position]
        {
            get { return items[position]; }
        }
        public override int Count
        {
            get { return items.Count; }
        }
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            ContentDetail item = items[position];
            View view = convertView;
            if (view == null) // no view to re-use, create new
                view = context.LayoutInflater.Inflate(Resource.Layout.NewsItemTemplate, null);
            // Both texts are set on every call, so a recycled row never keeps another item's
            // values.
            view.FindViewById<TextView>(Resource.Id.txtNewsItemTemplateTilte).Text = item.TITLE_ARB;
            view.FindViewById<TextView>(Resource.Id.txtNewsItemTemplatePostedDate).Text = item.DATE;

            return view;
        }
    }
}
