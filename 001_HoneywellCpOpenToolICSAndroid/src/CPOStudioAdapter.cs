/*
 * Binds a list of CPOStudioModel entries to list rows that show a machine name and an IP address.
 * The constructor loads two font faces from the app's assets once, and every row reuses them.
 * GetView inflates a row only when no recycled view is offered. It keeps the row's two TextViews
 * in a holder stored in the view's Tag, so later binds skip the lookups and only set the text.
 */
using System.Collections.Generic;

using Android.App;
using Android.Graphics;
using Android.Views;
using Android.Widget;

using Honeywell.CPOpen.Tool.ICS.Presentation;

using Java.Lang;

namespace Honeywell.CpOpen.Tool.ICS.Android
{
    [Activity(Label = "CPOStudioAdapter")]
    public class CPOStudioAdapter : BaseAdapter<CPOStudioModel>
    {
        readonly Activity mContext;
        private List<CPOStudioModel> mCPOStudioList;
        Typeface typeMedium;
        Typeface typeBook;

        public CPOStudioAdapter(Activity activity, List<CPOStudioModel> cPOStudioList)
        {
            mContext = activity;
            mCPOStudioList = cPOStudioList;
            // The fonts are created here rather than per row, so binding many rows does not reload
            // the asset files.
            typeBook = Typeface.CreateFromAsset(activity.Assets, "fonts/HoneywellSans-Book.otf");
            typeMedium = Typeface.CreateFromAsset(activity.Assets, "fonts/HoneywellSans-Medium.otf");
        }

        public override long GetItemId(int position)
        {
            // The position doubles as the row id, so an item's id follows its place in the list.
            return position;
        }
        public override int Count => mCPOStudioList.Count;
        public override CPOStudioModel this[int position] => mCPOStudioList[position];
   
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView;
            // With a null or empty list, nothing is inflated or filled and convertView is returned
            // exactly as it was passed in.
            if (mCPOStudioList != null && mCPOStudioList.Count > 0)
            {
                CPOViewHolder holder;

                CPOStudioModel item = mCPOStudioList[position];
                if (view == null) // no view to re-use, create new
                {
                    holder = new CPOViewHolder();
                    view = mContext.LayoutInflater.Inflate(Resource.Layout.cpostudio_item_adapter, null);

                    holder.machineName = view.FindViewById<TextView>(Resource.Id.textMachineName);
                    holder.ipAddress = view.FindViewById<TextView>(Resource.Id.textIPAddress);

                    holder.machineName.Typeface = typeBook;
                    holder.ipAddress.Typeface = typeMedium;

                    // The holder derives from Java.Lang.Object so that it can be stored in Tag,
                    // which holds Java objects.
                    view.Tag = (Object)holder;
                }
                else
                {
                    holder = view.Tag as CPOViewHolder;
                }

                //Fill in your items
                if (null != item && null != holder)
                {
                    holder.machineName.Text = item.MachineName;
                    holder.ipAddress.Text = item.IPAddress;
                }
            }
            //Finally return the view
            return view;
        }

        private class CPOViewHolder : Java.Lang.Object
        {
            public TextView machineName { get; set; }
            public TextView ipAddress { get; set; }
        }
    }
}
