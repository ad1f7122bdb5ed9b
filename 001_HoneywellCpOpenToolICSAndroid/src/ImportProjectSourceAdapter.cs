/*
 * Feeds a ListView of import sources, one text row per string, with a cloud icon on the first row
 * and a Honeywell icon on every other row. Rows follow the view-holder pattern: the inflated view
 * stores its holder in Tag, so a recycled view skips the FindViewById lookups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CpOpen.Tool.ICS.Android;

namespace Honeywell.CpOpen.Tool.ICS.Android
{
    [Activity(Label = "ImportProjectAdapter")]
    public class ImportProjectSourceAdapter : BaseAdapter<String>
    {
        private readonly Activity _context;
        //Let's say we have an header item at Position 0 and this is the default position
        private const int _CloudGroupPosition = 0;
        private List<string> _sourceList;

        Typeface typeMedium;
        Typeface typeBook;
        public ImportProjectSourceAdapter(Activity activity, List<string> sourceList)
        {
            _context = activity;
            _sourceList = sourceList;
            typeBook = Typeface.CreateFromAsset(activity.Assets, "fonts/HoneywellSans-Book.otf");

            typeMedium = Typeface.CreateFromAsset(activity.Assets, "fonts/HoneywellSans-Medium.otf");
        }

        /// <summary>
        /// Ids are just positions, so they change whenever the order of the source list changes.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }
        //Populate the Listview with values from array
        public override int Count { get { return _sourceList.Count; } }
        public override String this[int position] { get { return _sourceList[position]; } }
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView;
            SourceHolder holder;

            if (view == null)
            {
                holder = new SourceHolder();

                // Inflated without a parent, so the root layout parameters in the item XML are not
                // applied.
                view = _context.LayoutInflater.Inflate(Resource.Layout.ImportProjectSourceItem, null);

                holder.SourceImage = view.FindViewById<ImageView>(Resource.Id.SourceImageView);
                holder.SourceName = view.FindViewById<TextView>(Resource.Id.SourceNameTextView);
                view.Tag = holder;
            }
            else
            {
                // A recycled view always came from the branch above, so its Tag holds a
                // SourceHolder.
                holder = view.Tag as SourceHolder;
            }

            // With an empty list the name is null, which blanks the text of a reused row.
            var sourceName = _sourceList.Count > 0 && _sourceList.Count >= position ? _sourceList[position] : null; ;

            // Icons are set on every call, not only on inflate, because a recycled view may
            // previously have shown the other icon.
            if (position == _CloudGroupPosition)
            {
                holder.SourceImage.SetImageResource(Resource.Drawable.cloud);
            }
            else
            {
                holder.SourceImage.SetImageResource(Resource.Drawable.honeywell);
            }

            holder.SourceName.Text = sourceName;
            return view;
        }

        private class SourceHolder : Java.Lang.Object
        {
            public ImageView SourceImage { get; set; }
            public TextView SourceName { get; set; }
        }
    }
}
