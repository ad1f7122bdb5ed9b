/*
 * Lists SOO records for one plant, optionally narrowed to one segment, in a vertical RecyclerView,
 * and opens SooCheckoutActivity for a tapped record. OnCreate resolves the services from the IoC
 * container. OnCreateView inflates the layout, reads the plant and segment ids from Arguments, and
 * binds an adapter before any data exists. Every OnStart fetches the list on a background thread.
 * It then switches to the UI thread to raise SooDataLoaded and hand the list to the adapter.
 */
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Android.Views;
using Honeywell.CPOpen.Interfaces.Common;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CpOpen.Tool.ICS.Android.Utility;
using Honeywell.CPOpen.Tool.ICS.Core;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.IoC;
using System;
using System.Collections.Generic;
using System.Linq;
using static Honeywell.CpOpen.Tool.ICS.Android.FunctionCheckoutDescriptionAdapter;

namespace Honeywell.CpOpen.Tool.ICS.Android
{
    public class FunctionalCheckoutFragment : Fragment
    {
        private const string CONTROLLERID = "ControllerId";
        private const string SEGMENT_ID = "segmentId";
        private const string PLANT_ID = "plantId";
        /// <summary>
        /// Sentinel meaning "no segment": LoadSooList turns it into a null SegmentId instead of
        /// filtering on -1.
        /// </summary>
        private const int SEGMENT_ID_DEFAULT = -1;

        private int _plantId;
        private int _segmentId = SEGMENT_ID_DEFAULT;
        private RecyclerView descriptionList;
        private FunctionCheckoutDescriptionAdapter descriptionAdapter;
        private ISOOService sooService;
        private IFunctionalCheckoutHistoryService checkoutHistoryService;
        /// <summary>
        /// Null until the first background load finishes, and replaced wholesale by each later
        /// load.
        /// </summary>
        private List<Honeywell.CPOpen.Tool.ICS.Core.Model.SOOCoreModel> sooList;
        private global::Android.Graphics.Typeface _typeMedium;

        public delegate void SooDataLoadedFunc();
        /// <summary>
        /// Invoked on the UI thread after every load, just before the adapter receives the new
        /// list.
        /// </summary>
        public SooDataLoadedFunc SooDataLoaded;

        public override void OnCreate(Bundle savedInstanceState)
        {
            _typeMedium = global::Android.Graphics.Typeface.CreateFromAsset(Activity.Assets, "fonts/HoneywellSans-Medium.otf");
            sooService = InversionOfControlWrapper.GetInstance().Create<ISOOService>();
            checkoutHistoryService = InversionOfControlWrapper.GetInstance().Create<IFunctionalCheckoutHistoryService>
                ();
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = InitLayout(inflater, container);
            ReadBundle();
            // Must follow InitLayout, which assigns descriptionList; the adapter is created here
            // while sooList is still null, because loading starts only in OnStart.
            SetListViewAdapter();

            return view;
        }

        public override void OnStart()
        {
            base.OnStart();
            // Because the load runs on every start, returning from SooCheckoutActivity fetches the
            // list again.
            LoadSooList();
        }

        /// <summary>
        /// A missing segment arrives as SEGMENT_ID_DEFAULT, so the list is left unfiltered by
        /// segment.
        /// </summary>
        private void ReadBundle()
        {
            // Bundle.GetInt returns 0 for a missing key, so a plant id that was not passed becomes
            // plant 0.
            _plantId = Arguments.GetInt(PLANT_ID);
            _segmentId = Arguments.GetInt(SEGMENT_ID, SEGMENT_ID_DEFAULT);
        }

        public int GetSOOCount()
        {
            // Reports 0 before the first load has assigned the list.
            if (sooList != null)
            {
                return sooList.Count;
            }
            else
            {
                return 0;
            }
        }

        private void LoadSooList()
        {
            // The service query runs off the UI thread; the adapter is only touched inside
            // UITaskExecutor, since views may be changed only on the UI thread.
            BackgroundTaskExecutor.Execute(() =>
            {
                sooList = sooService.GetFiltered(new SOOSearchParameters
                {
                    PlantId = _plantId,
                    SegmentId = _segmentId == SEGMENT_ID_DEFAULT ? null : (int?)_segmentId,
                    HasSegmentValue = true
                }).ToList();
                UITaskExecutor.Execute(() =>
                {
                    SooDataLoaded?.Invoke();
                    // Replaces the null list the adapter was built with in SetListViewAdapter.
                    descriptionAdapter.SetSooData(sooList);
                    descriptionAdapter.NotifyDataSetChanged(); 
                });
            });
        }

        private void SetListViewAdapter()
        {
            descriptionAdapter = new FunctionCheckoutDescriptionAdapter(Activity, sooList);
            descriptionAdapter.FunctionalCheckoutSooClickedEvent += DescriptionAdapter_FunctionalCheckoutHistoryEvent;
            descriptionList.SetAdapter(descriptionAdapter);
            descriptionList.SetLayoutManager(new LinearLayoutManager(Activity, LinearLayoutManager.Vertical, false));
        }

        private void ShowDialog(Honeywell.CPOpen.Tool.ICS.Core.Model.CheckoutInfo pointInformation)
        {
            AlertDialogManager alert = new AlertDialogManager(this);
            alert.ShowCustomDialog(Activity, pointInformation);
        }

        private View InitLayout(LayoutInflater inflater, ViewGroup container)
        {
            // attachToRoot is false because the fragment system attaches the returned view to
            // container itself.
            View view = inflater.Inflate(Resource.Layout.FunctionalCheckoutFragment, container, false);
            descriptionList = view.FindViewById<RecyclerView>(Resource.Id.descriptionList);
            return view;
        }

        private void DescriptionAdapter_FunctionalCheckoutHistoryEvent(object sender, EventArgs<int> args)
        {
            Intent i = new Intent(Activity, typeof(SooCheckoutActivity));
            // args.Value is the clicked record's id, passed to the new activity under the "SooId"
            // extra.
            i.PutExtra("SooId", args.Value);
            StartActivity(i);
        }
    }
}
