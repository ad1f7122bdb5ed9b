/*
 * Displays a list of SOO entries in a RecyclerView, each row showing the entry's text and an icon
 * for its functional checkout status. Row views are inflated once per holder and rebound as the
 * list scrolls. Each bind attaches a fresh click listener that carries the bound entry's Id. A
 * click raises FunctionalCheckoutSooClickedEvent on the adapter with that Id, so subscribers
 * identify the SOO by Id rather than by row position. The entry list can be swapped through
 * SetSooData.
 */
using System;
using System.Runtime.CompilerServices;
using Android.Content;
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
using Java.Lang;
using System.Collections.Generic;
using Honeywell.CPOpen.Interfaces.Common;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CpOpen.Tool.ICS.Android.Utility;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.IoC;

namespace Honeywell.CpOpen.Tool.ICS.Android
{
    public class FunctionCheckoutDescriptionAdapter : RecyclerView.Adapter
    {
        List<SOOCoreModel> _listDescription;
		global::Android.App.Activity _context;

        public List<FunctionalCheckoutHistoryCoreModel> _history;

        public event FunctionalCheckoutSooClickedEventHandler FunctionalCheckoutSooClickedEvent;
        /// <summary>
        /// Handlers receive the clicked row view as sender, and the SOO entry's Id, not its
        /// position, in the args.
        /// </summary>
        public delegate void FunctionalCheckoutSooClickedEventHandler(object sender, EventArgs<int> args);

        public FunctionCheckoutDescriptionAdapter(global::Android.App.Activity context, List<SOOCoreModel> descriptionList)
        {
            _context = context;
            _listDescription = descriptionList;
            _history = new List<FunctionalCheckoutHistoryCoreModel>();
        }

        /// <summary>
        /// A null list is reported as zero rows, so the adapter can be created before any data
        /// arrives.
        /// </summary>
        public override int ItemCount
        {
            get
            {
                if (_listDescription != null)
                {
                    return _listDescription.Count;
                }

                return 0;
            }
        }

        /// <summary>
        /// Only the reference is replaced and no change notification is raised here, so the
        /// RecyclerView shows the new entries only after the caller notifies it.
        /// </summary>
        public void SetSooData(List<SOOCoreModel> sooData)
        {
            _listDescription = sooData;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // Inflating with a null root drops the layout's root layout parameters, which is why
            // full-width, wrap-height parameters are set by hand on the next step.
            var view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.soo_description_item, null);

            view.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);

            return new SooViewHolder(view);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var view = _listDescription[position];

            var sooHolder = holder as SooViewHolder;
            if (sooHolder != null)
            {
                sooHolder.DescriptionTextView.SetText(view.Text, TextView.BufferType.Normal);
                SetImage(sooHolder.StatusImageView, view.CheckoutStatus);
                // The listener is replaced on every bind, so a recycled row always reports the Id
                // of the entry it currently shows.
                sooHolder.ItemView.SetOnClickListener(new SooClickListener(this, view.Id));
            }
        }

        public override void OnViewRecycled(Java.Lang.Object holder)
        {
            base.OnViewRecycled(holder);

            var sooHolder = holder as SooViewHolder;
            if (sooHolder != null)
            {
                sooHolder.ItemView.SetOnKeyListener(null);
            }
        }

        private void SetImage(ImageView imageview, int status)
        {
            // The int is cast to the enum. Test again (4) and any value not listed clear the image.
            var statusModel = (FunctionalCheckoutStatus)status;

            switch (statusModel)
            {
                case FunctionalCheckoutStatus.Accept:
                    imageview.SetImageResource(Resource.Drawable.sign_accept);
                    break;
                case FunctionalCheckoutStatus.Waived:
                    imageview.SetImageResource(Resource.Drawable.sign_done);
                    break;
                case FunctionalCheckoutStatus.NotComplete:
                    imageview.SetImageResource(Resource.Drawable.sign_reject);
                    break;
                case FunctionalCheckoutStatus.Blank:
                default:
                    // Passing resource id 0 removes any icon that a recycled view may still show
                    // from an earlier entry.
                    imageview.SetImageResource(0);
                    break;
                case FunctionalCheckoutStatus.Accessed:
                    imageview.SetImageResource(Resource.Drawable.sign_workinprogress);
                    break;
            }
        }

        class SooViewHolder : RecyclerView.ViewHolder
        {
            public TextView DescriptionTextView { get; set; }

            public ImageView StatusImageView { get; set; }

            public SooViewHolder(View itemView) : base(itemView)
            {
                DescriptionTextView = itemView.FindViewById<TextView>(Resource.Id.soo_description_textview);
                // The typeface provider is resolved through the IoC container for each new holder,
                // and its medium face is applied once here rather than on every bind.
                TypefaceProvider typefaceProvider = InversionOfControlWrapper.GetInstance().Create<TypefaceProvider>();

                DescriptionTextView.Typeface = typefaceProvider.GetMediumFontPath();
                StatusImageView = itemView.FindViewById<ImageView>(Resource.Id.soo_status_imageview);
            }

        }

        class SooClickListener : Java.Lang.Object, View.IOnClickListener
        {
            private readonly FunctionCheckoutDescriptionAdapter _context;
            private readonly int _itemId;

            public SooClickListener(FunctionCheckoutDescriptionAdapter context, int itemId)
            {
                _context = context;
                _itemId = itemId;
            }

            public void OnClick(View v)
            {
                // The event is read at click time, so handlers added after binding still fire, and
                // with no subscribers the click does nothing.
                _context.FunctionalCheckoutSooClickedEvent?.Invoke(v, new EventArgs<int>(_itemId));
            }
        }
    }
}
