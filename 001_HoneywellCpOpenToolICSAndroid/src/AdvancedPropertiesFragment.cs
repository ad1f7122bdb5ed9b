/*
 * Shows the advanced properties of one data point as a vertical list and sends edits, relinquish
 * requests and event-enrollment navigation on to the point-checkout logic. When the view is
 * created, InitilizeData picks the view model first. For field-controller checkouts it resolves a
 * presenter typed to DataPointType from the IoC container and loads the point by FCDataPointId;
 * for other checkouts it takes the view model from the hosting PointCheckoutActivity. A factory
 * chosen by DataPointType then turns that view model into property templates, which are handed to
 * the adapter together with this fragment. The public properties must be set before OnCreateView
 * runs, because initialization reads them.
 */
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using Honeywell.CPOpen.Tool.ICS.Core;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.IoC;
using Honeywell.CPOpen.Tool.ICS.Presentation.Common;
using Honeywell.CPOpen.Tool.ICS.Presentation.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels;
using Honeywell.CpOpen.Tool.ICS.Android.Utility.AdvancedProperties;
using System;
using System.Collections.Generic;
using Intent = Android.Content.Intent;

namespace Honeywell.CpOpen.Tool.ICS.Android
{
    public class AdvancedPropertiesFragment : BaseFragment
    {
        private const string ZERO_STRING = "0";
        private const string PRESENT_VALUE_FORMAT = "{0}({1})";
        private const char SEPARATOR = ';';
        /// <summary>
        /// Written to PresentValue by RelinquishPoint to relinquish the point's commanded value.
        /// </summary>
        private const string RELINQUISH_VALUE_STRING = "Null";
        private const int BINARY_MINIMUM_RESULTS_COUNT = 2;
        private const int INDEX_REASON_INCREMENT = 1;
        private const float FONT_SIZE_COEFFITIENT = 0.3f;
        /// <summary>
        /// The hosting activity, cast in OnCreate; used to show error messages, as the intent
        /// context and to reach PointCheckoutActivity members.
        /// </summary>
        private BaseActionBarActivity _context;
        private RecyclerView _recyclerView;
        private AdvancedPropertiesAdapter _recyclerViewAdapter;
        private LinearLayoutManager _layoutManager;
        /// <summary>
        /// Built once in InitilizeData by the selected factory and shared with the adapter.
        /// </summary>
        private List<AdvancedPropertyTemplate> _propertiesList;
        /// <summary>
        /// Chosen by DataPointType in InitilizeData.
        /// </summary>
        private AdvancedPropertiesFactoryBase _propertiesFactory;

        /// <summary>
        /// Declared dynamic because the concrete presenter is a generic
        /// IPointCheckoutPresenter&lt;T&gt; whose T depends on DataPointType; member calls on it
        /// are bound at run time, so a missing member fails only when the call executes.
        /// </summary>
        public dynamic PointCheckoutPresenter { get; set; }
        /// <summary>
        /// Read only on the field-controller path and by RelinquishPoint; the non-field-controller
        /// update path uses PointCheckoutViewModel.PointId instead.
        /// </summary>
        public int FCDataPointId { get; set; }
        public CheckoutType PointCheckoutType { get; set; }
        /// <summary>
        /// Either loaded through the presenter (field controller) or taken from the hosting
        /// PointCheckoutActivity; the property factories and the adapter both read it.
        /// </summary>
        public PointCheckoutBase PointCheckoutViewModel { get; set; }
        public bool IsControllerOnline { get; set; }
        public bool IsWiringCheckout { get; set; }
        public DbPointType DataPointType { get; set; }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // A host activity that is not a BaseActionBarActivity makes this cast throw during
            // creation.
            _context = (BaseActionBarActivity)Activity;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.recyclerview_common, container, false);
            _recyclerView = view.FindViewById<RecyclerView>(Resource.Id.recyclerView);

            // Data must be initialized before the recycler view, because the adapter is
            // constructed with _propertiesList and PointCheckoutViewModel.
            InitilizeData();
            InitializeRecyclerView();

            return view;
        }

        /// <summary>
        /// Relinquishes the point by writing "Null" to PresentValue through the presenter, then
        /// reads PresentValue and PriorityArray back on a background task so the displayed values
        /// reflect the new state.
        /// </summary>
        public void RelinquishPoint(string propertyName, object propertyValue)
        {
            var writePointParams = new ParameterDataForUpdate
            {
                PointId = FCDataPointId,
                ListOfUpdatedData = new List<UpdatedData>()
                {
                    new UpdatedData{PropertyName = "PresentValue", Value=RELINQUISH_VALUE_STRING},
                }
            };
            // A failed write only shows the user message; the read-back below still runs.
            try
            {
                PointCheckoutPresenter.UpdatePointCheckoutProperties(writePointParams, IsControllerOnline);
            }
            catch (Honeywell.CPOpen.Tool.ICS.Interfaces.Common.BaseException e)
            {
                _context.DisplayExceptionMessage(e.UserMessage);
            }

            // The values are left empty because these entries only name which properties the
            // presenter should fill.
            var fcDataPropertiesParameters = new ParameterDataForUpdate
            {
                PointId = FCDataPointId,
                ListOfUpdatedData = new List<UpdatedData>()
                {
                    new UpdatedData{PropertyName = "PresentValue", Value=string.Empty},
                    new UpdatedData {PropertyName = "PriorityArray", Value = string.Empty}
                }
            };
            var parameterDataForRead = fcDataPropertiesParameters;
            // The read-back runs off the calling thread; its BaseException is shown from inside
            // the task, and other exception types are not caught here.
            BackgroundTaskExecutor.Execute(() =>
            {
                try
                {
                    PointCheckoutPresenter.FillSpecificPointCheckOutProperties(parameterDataForRead, IsControllerOnline);
                }
                catch (Honeywell.CPOpen.Tool.ICS.Interfaces.Common.BaseException e)
                {
                    _context.DisplayExceptionMessage(e.UserMessage);
                }
            });
        }

        /// <summary>
        /// Writes one property value for the current point. Field-controller checkouts go through
        /// this fragment's own presenter; all other checkout types delegate to the hosting
        /// PointCheckoutActivity, and if the host is not one, nothing is written and no error is
        /// shown.
        /// </summary>
        public void UpdatePresenterData(string propertyName, object propertyValue)
        {
            // The point id comes from the view model here, not from FCDataPointId, so the same
            // code serves both checkout paths.
            var writePointParams = new ParameterDataForUpdate
            {
                PointId = PointCheckoutViewModel.PointId,
                ListOfUpdatedData = new List<UpdatedData>()
                {
                    new UpdatedData{PropertyName = propertyName, Value=propertyValue},
                }
            };
            try
            {
                if (PointCheckoutType == CheckoutType.FieldController)
                {
                    PointCheckoutPresenter.UpdatePointCheckoutProperties(writePointParams, IsControllerOnline);
                }
                else
                {
                    if (_context is PointCheckoutActivity pointCheckoutActivity)
                    {
                        pointCheckoutActivity.UpdatePointPropertiesInPresenter(writePointParams, IsControllerOnline);
                    }
                }
            }
            catch (Honeywell.CPOpen.Tool.ICS.Interfaces.Common.BaseException e)
            {
                _context.DisplayExceptionMessage(e.UserMessage);
            }
        }

        /// <summary>
        /// Opens EventEnrollmentActivity with the online flag, the point id and, where a match is
        /// found, the enrollment object id and its EventEnrollmentType. The extras chosen depend on
        /// the runtime type of pointViewModel and, for binary points, on propertyType.
        /// </summary>
        public void NavigateToEventEnrollmentActivity(string propertyType, object pointViewModel)
        {
            // The Intent wrapper is disposed when the block ends, after StartActivity has been
            // called with it.
            using (var eventEnrollmentActivity = new Intent(_context, typeof(EventEnrollmentActivity)))
            {
                eventEnrollmentActivity.PutExtra("IsControllerOnline", IsControllerOnline);
                // pointViewModel must be a PointCheckoutBase; otherwise the as-cast yields null
                // and reading PointId throws.
                eventEnrollmentActivity.PutExtra("PointId", (pointViewModel as PointCheckoutBase).PointId);
                // Accumulator points always get the override-counter enrollment, whatever
                // propertyType is.
                if (pointViewModel is AccPointCheckoutViewModel)
                {
                    eventEnrollmentActivity.PutExtra("EventEnrollmentId",
                        ((AccPointCheckoutViewModel)pointViewModel).EventEnrollmentObjectId);
                    eventEnrollmentActivity.PutExtra("EventEnrollmentType",
                      (int)EventEnrollmentType.OverrideCounterEvents);
                }
                else
                {
                    if (pointViewModel is BvPointCheckoutViewModel)
                    {
                        // For BV, BI and BO points propertyType selects the enrollment:
                        // "ElapsedTimeEE" gives the elapsed-time id and type,
                        // "ChangeOfStateCountEE" the change-of-state-count ones; any other value
                        // adds no enrollment extras.
                        switch (propertyType)
                        {
                            case "ElapsedTimeEE":
                                eventEnrollmentActivity.PutExtra("EventEnrollmentId",
                                    ((BvPointCheckoutViewModel)pointViewModel).ElapsedTimeEEObjectId);
                                eventEnrollmentActivity.PutExtra("EventEnrollmentType",
                                (int)EventEnrollmentType.ElapseTimeEvents);
                                break;
                            case "ChangeOfStateCountEE":
                                eventEnrollmentActivity.PutExtra("EventEnrollmentId",
                                    ((BvPointCheckoutViewModel)pointViewModel).ChangeOfStateCountEEObjectId);
                                eventEnrollmentActivity.PutExtra("EventEnrollmentType",
                                (int)EventEnrollmentType.ChangeOfStateCountEvents);
                                break;
                        }
                    }
                    else
                    {
                        if (pointViewModel is BiPointCheckoutViewModel)
                        {
                            switch (propertyType)
                            {
                                case "ElapsedTimeEE":
                                    eventEnrollmentActivity.PutExtra("EventEnrollmentId",
                                        ((BiPointCheckoutViewModel)pointViewModel).ElapsedTimeEEObjectId);
                                    eventEnrollmentActivity.PutExtra("EventEnrollmentType",
                                    (int)EventEnrollmentType.ElapseTimeEvents);
                                    break;
                                case "ChangeOfStateCountEE":
                                    eventEnrollmentActivity.PutExtra("EventEnrollmentId",
                                        ((BiPointCheckoutViewModel)pointViewModel).ChangeOfStateCountEEObjectId);
                                    eventEnrollmentActivity.PutExtra("EventEnrollmentType",
                                    (int)EventEnrollmentType.ChangeOfStateCountEvents);
                                    break;
                            }
                        }
                        else
                        {
                            if (pointViewModel is BoPointCheckoutViewModel)
                            {
                                switch (propertyType)
                                {
                                    case "ElapsedTimeEE":
                                        eventEnrollmentActivity.PutExtra("EventEnrollmentId",
                                            ((BoPointCheckoutViewModel)pointViewModel).ElapsedTimeEEObjectId);
                                        eventEnrollmentActivity.PutExtra("EventEnrollmentType",
                                        (int)EventEnrollmentType.ElapseTimeEvents);
                                        break;
                                    case "ChangeOfStateCountEE":
                                        eventEnrollmentActivity.PutExtra("EventEnrollmentId",
                                            ((BoPointCheckoutViewModel)pointViewModel).ChangeOfStateCountEEObjectId);
                                        eventEnrollmentActivity.PutExtra("EventEnrollmentType",
                                        (int)EventEnrollmentType.ChangeOfStateCountEvents);
                                        break;
                                }
                            }
                        }
                    }
                }
                // Reached for every view-model type, so points of other types open the activity
                // with only the online flag and point id.
                StartActivity(eventEnrollmentActivity);
            }
        }

        private void InitializeRecyclerView()
        {
            // The adapter gets this fragment so its items can call back into the public update and
            // navigation methods.
            _recyclerViewAdapter = new AdvancedPropertiesAdapter(this, _propertiesList, PointCheckoutViewModel);
            _recyclerView.SetAdapter(_recyclerViewAdapter);

            _layoutManager = new LinearLayoutManager(_context, LinearLayoutManager.Vertical, false);
            _recyclerView.SetLayoutManager(_layoutManager);
        }

        /// <summary>
        /// Sets PointCheckoutViewModel and then generates _propertiesList; InitializeRecyclerView
        /// depends on both being ready.
        /// </summary>
        private void InitilizeData()
        {
            // The field-controller path must create the presenter before loading point data,
            // because InitializeFCPointData calls it.
            if (PointCheckoutType == CheckoutType.FieldController)
            {
                InitializePresenter();
                InitializeFCPointData();
            }
            else
            {
                // For non-field-controller checkouts the view model is shared with the hosting
                // PointCheckoutActivity instead of loaded here.
                if (_context is PointCheckoutActivity pointCheckoutActivity)
                {
                    PointCheckoutViewModel = pointCheckoutActivity.PointCheckoutViewModel;
                }
                else if (IsAdded)
                {
                    throw new Exception($"Wrong context");
                }
            }

            // Each point type gets its own factory. The as-cast yields null when the view model's
            // runtime type does not match DataPointType, so the two must agree. Unlisted types use
            // the default factory, which receives no view model.
            switch (DataPointType)
            {
                case DbPointType.AnalogInput:
                    _propertiesFactory = new AdvancedAIPropertiesFactory(PointCheckoutViewModel as AiPointCheckoutViewModel, IsControllerOnline, DataPointType);
                    break;
                case DbPointType.AnalogOutput:
                    _propertiesFactory = new AdvancedAOPropertiesFactory(PointCheckoutViewModel as AoPointCheckoutViewModel, IsControllerOnline, DataPointType);
                    break;
                case DbPointType.AnalogValue:
                    _propertiesFactory = new AdvancedAVPropertiesFactory(PointCheckoutViewModel as AvPointCheckoutViewModel, IsControllerOnline, DataPointType);
                    break;
                case DbPointType.BinaryInput:
                    _propertiesFactory = new AdvancedBIPropertiesFactory(PointCheckoutViewModel as BiPointCheckoutViewModel, IsControllerOnline, DataPointType);
                    break;
                case DbPointType.BinaryOutput:
                    _propertiesFactory = new AdvancedBOPropertiesFactory(PointCheckoutViewModel as BoPointCheckoutViewModel, IsControllerOnline, DataPointType);
                    break;
                case DbPointType.BinaryValue:
                    _propertiesFactory = new AdvancedBVPropertiesFactory(PointCheckoutViewModel as BvPointCheckoutViewModel, IsControllerOnline, DataPointType);
                    break;
                case DbPointType.MultiStateInput:
                    _propertiesFactory = new AdvancedMIPropertiesFactory(PointCheckoutViewModel as MiPointCheckoutViewModel, IsControllerOnline, DataPointType);
                    break;
                case DbPointType.MultiStateOutput:
                    _propertiesFactory = new AdvancedMOPropertiesFactory(PointCheckoutViewModel as MoPointCheckoutViewModel, IsControllerOnline, DataPointType);
                    break;
                case DbPointType.MultiStateValue:
                    _propertiesFactory = new AdvancedMVPropertiesFactory(PointCheckoutViewModel as MvPointCheckoutViewModel, IsControllerOnline, DataPointType);
                    break;
                case DbPointType.Accumulator:
                    _propertiesFactory = new AdvancedACCPropertiesFactory(PointCheckoutViewModel as AccPointCheckoutViewModel, IsControllerOnline, DataPointType);
                    break;
                default:
                    _propertiesFactory = new AdvancedDefaultPropertiesFactory( IsControllerOnline, DataPointType);
                    break;
            }
            // The checkout type is passed in before GeneratePropertiesList runs, so the list is
            // built with it in place.
            _propertiesFactory.SetCheckoutType(PointCheckoutType);
            _propertiesList = _propertiesFactory.GeneratePropertiesList();
        }

        /// <summary>
        /// Resolves from the IoC container a presenter whose view-model type matches DataPointType;
        /// ten point types are mapped, and any other type throws, which stops view creation on the
        /// field-controller path.
        /// </summary>
        private void InitializePresenter()
        {
            switch (DataPointType)
            {
                case DbPointType.AnalogInput:
                    PointCheckoutPresenter =
                        InversionOfControlWrapper.GetInstance()
                            .Create<IPointCheckoutPresenter<AiPointCheckoutViewModel>>();
                    break;
                case DbPointType.AnalogOutput:
                    PointCheckoutPresenter =
                        InversionOfControlWrapper.GetInstance()
                            .Create<IPointCheckoutPresenter<AoPointCheckoutViewModel>>();
                    break;
                case DbPointType.AnalogValue:
                    PointCheckoutPresenter =
                        InversionOfControlWrapper.GetInstance()
                            .Create<IPointCheckoutPresenter<AvPointCheckoutViewModel>>();
                    break;
                case DbPointType.BinaryInput:
                    PointCheckoutPresenter =
                        InversionOfControlWrapper.GetInstance()
                            .Create<IPointCheckoutPresenter<BiPointCheckoutViewModel>>();
                    break;
                case DbPointType.BinaryOutput:
                    PointCheckoutPresenter =
                        InversionOfControlWrapper.GetInstance()
                            .Create<IPointCheckoutPresenter<BoPointCheckoutViewModel>>();
                    break;
                case DbPointType.BinaryValue:
                    PointCheckoutPresenter =
                        InversionOfControlWrapper.GetInstance()
                            .Create<IPointCheckoutPresenter<BvPointCheckoutViewModel>>();
                    break;
                case DbPointType.MultiStateInput:
                    PointCheckoutPresenter =
                        InversionOfControlWrapper.GetInstance()
                            .Create<IPointCheckoutPresenter<MiPointCheckoutViewModel>>();
                    break;
                case DbPointType.MultiStateOutput:
                    PointCheckoutPresenter =
                        InversionOfControlWrapper.GetInstance()
                            .Create<IPointCheckoutPresenter<MoPointCheckoutViewModel>>();
                    break;
                case DbPointType.MultiStateValue:
                    PointCheckoutPresenter =
                        InversionOfControlWrapper.GetInstance()
                            .Create<IPointCheckoutPresenter<MvPointCheckoutViewModel>>();
                    break;
                case DbPointType.Accumulator:
                    PointCheckoutPresenter =
                        InversionOfControlWrapper.GetInstance()
                            .Create<IPointCheckoutPresenter<AccPointCheckoutViewModel>>();
                    break;
                default:
                    PointCheckoutPresenter = null;
                    throw new Exception("Invalide data point type");
            }
        }

        private void InitializeFCPointData()
        {
            try
            {
                // The point is loaded with CheckoutType.Data rather than PointCheckoutType, using
                // FCDataPointId as the key.
                PointCheckoutPresenter.FillPointCheckoutProperties(FCDataPointId, CheckoutType.Data, IsControllerOnline);
            }
            catch (Honeywell.CPOpen.Tool.ICS.Interfaces.Common.BaseException e)
            {
                _context.DisplayExceptionMessage(e.UserMessage);
            }
            // This runs even after a load failure, so the view model is then whatever state the
            // presenter holds, and the property list is built from it.
            PointCheckoutViewModel = PointCheckoutPresenter.PointCheckoutViewModel;
        }
    }
}
