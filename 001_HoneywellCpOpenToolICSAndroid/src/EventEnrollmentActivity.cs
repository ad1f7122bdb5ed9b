/*
 * Shows the advanced properties of one event-enrollment object as rows in a RecyclerView. An int
 * extra selects one of three enrollment kinds, and InitializeActivity runs a fixed sequence: read
 * the extras, create the matching presenter, start a background fill, build the row templates from
 * a kind-specific factory, inflate the layout and attach the adapter. The presenter's view model
 * is one instance handed to both the factory and the adapter, so the background fill writes into
 * the object they display. When the fill returns, UpdateUI runs on the UI thread to set the header
 * and redraw the connection icon. An unrecognised kind throws from InitializePresenter before any
 * layout is set.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Widget;
using Honeywell.CpOpen.Tool.ICS.Android.Adapter.AdvancedProperties;
using Honeywell.CpOpen.Tool.ICS.Android.Utility.AdvancedProperties;
using Honeywell.CPOpen.Tool.ICS.Core;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.IoC;
using Honeywell.CPOpen.Tool.ICS.Presentation.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Presentation.Presenters;
using System;
using System.Collections.Generic;

namespace Honeywell.CpOpen.Tool.ICS.Android
{
    [Activity(Label = "Event Enrollment", Theme = "@style/AppThemeHome", ScreenOrientation = ScreenOrientation.Portrait)]
    public class EventEnrollmentActivity : BaseActionBarActivity
    {
        #region Def
        /// <summary>
        /// Intent extra keys read by ReadIntentData; a missing int extra becomes 0 and the missing
        /// online flag becomes false.
        /// </summary>
        public const string EVENTENROLLMENT_ID_KEY = "EventEnrollmentId";
        public const string IS_CONTROLLER_ONLINE_KEY = "IsControllerOnline";
        public const string EVENTENROLLMENT_TYPE_KEY = "EventEnrollmentType";
        public const string POINT_ID_KEY = "PointId";

        /// <summary>
        /// Stops FillPointCheckoutPropertiesPresenter from queueing a second fill; it is raised and
        /// lowered inside the background task itself.
        /// </summary>
        private bool _isRefreshing = false;

        public bool IsControllerOnline { get; set; }
        public int ObjectId { get; set; }
        public int EventEnrollmentType { get; set; }
        private int PointId { get; set; }

        private List<AdvancedPropertyTemplate> _propertiesList;
        private AdvancedPropertiesFactoryBase _propertiesFactory;

        /// <summary>
        /// Assigned in InitilizeData from _enrollmentCheckoutViewModel, then cast to the concrete
        /// view model type before it is given to the factory.
        /// </summary>
        private Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels.EventEnrollmentBase EvenEnrollmentBaseViewModel;

        /// <summary>
        /// Read view model which is used to update list data.
        /// </summary>
        public Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels.EventEnrollmentBase EnrollmentViewModel
        {
            get
            {
                return _enrollmentCheckoutViewModel;
            }
        }

        private RecyclerView _recyclerView;
        private EventEnrollmentPropertiesAdapter _recyclerViewAdapter;
        private BaseActionBarActivity _context;
        private LinearLayoutManager _layoutManager;

        private Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels.EventEnrollmentBase _enrollmentCheckoutViewModel;
        /// <summary>
        /// Declared dynamic because the three presenter interfaces differ only in their generic
        /// view model type; PointCheckoutViewModel and FillPointCheckoutProperties are bound at run
        /// time.
        /// </summary>
        private dynamic _eventEnrollmentPresenter;
        #endregion

        #region Enum
        /// <summary>
        /// Values match the int carried under EVENTENROLLMENT_TYPE_KEY; for example, 2 selects the
        /// change-of-state-count presenter, view model and factory.
        /// </summary>
        public enum EventEnrollmentTypes
        {
            EventErlonment = 0,
            ElapsedTime = 1,
            ChangeOfStateCount = 2
        }
        #endregion

        #region Methods

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            InitializeActivity();
        }

        public override void SetUpActionBar()
        {
            base.SetUpActionBar();
            // Icon reflects IsControllerOnline as read from the intent: green when online, red
            // otherwise.
            using (var connectionTypeImage = SupportActionBar.CustomView.FindViewById<ImageView>(Resource.Id.ImageView_ConnectionType))
            {
                if (IsControllerOnline)
                    connectionTypeImage.SetImageResource(Resource.Drawable.Lan_Green);
                else
                    connectionTypeImage.SetImageResource(Resource.Drawable.Lan_Red);
            }
        }


        /// <summary>
        /// Order matters: extras feed the presenter choice, the presenter supplies the view model
        /// that the fill and the factory use, and the view must exist before the RecyclerView is
        /// configured.
        /// </summary>
        private void InitializeActivity()
        {
            ReadIntentData();
            InitializePresenter();
            FillPointCheckoutPropertiesPresenter();
            InitilizeData();
            InitializeView();
            InitializeRecyclerView();
        }

        private void ReadIntentData()
        {
            ObjectId = Intent.GetIntExtra(EVENTENROLLMENT_ID_KEY, 0);
            IsControllerOnline = Intent.GetBooleanExtra(IS_CONTROLLER_ONLINE_KEY, false);
            EventEnrollmentType = Intent.GetIntExtra(EVENTENROLLMENT_TYPE_KEY, 0);
            PointId = Intent.GetIntExtra(POINT_ID_KEY, 0);
        }

        private void InitializePresenter()
        {
            // Each kind gets a presenter that is generic over its own view model; any other value,
            // such as 3, clears the presenter and throws.
            switch (EventEnrollmentType)
            {
                case (int)EventEnrollmentTypes.EventErlonment:
                    _eventEnrollmentPresenter = InversionOfControlWrapper.GetInstance().Create<IEventEnrollmentPresenter<Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels.EventEnrollmentViewModel>>();
                    break;
                case (int)EventEnrollmentTypes.ElapsedTime:
                    _eventEnrollmentPresenter = InversionOfControlWrapper.GetInstance().Create<IEventEnrollmentPresenter<Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels.ElapsedTimeEEViewModel>>();
                    break;
                case (int)EventEnrollmentTypes.ChangeOfStateCount:
                    _eventEnrollmentPresenter = InversionOfControlWrapper.GetInstance().Create<IEventEnrollmentPresenter<Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels.ChangeOfStateCountEEViewModel>>();
                    break;
                default:
                    _eventEnrollmentPresenter = null;
                    throw new Exception("Invalide data point type");
            }

            // Read through dynamic binding; this one instance is later shared with the factory and
            // the adapter.
            _enrollmentCheckoutViewModel = _eventEnrollmentPresenter.PointCheckoutViewModel;
        }

        public void FillPointCheckoutPropertiesPresenter()
        {
            if (!_isRefreshing)
            {

                // The presenter call runs off the UI thread; only after it returns is UpdateUI
                // posted back to the UI thread.
                BackgroundTaskExecutor.Execute(() =>
                {
                    try
                    {
                        _isRefreshing = true;
                        // The point id and the online flag come from the intent, and the object id
                        // is passed as uint.
                        _eventEnrollmentPresenter.FillPointCheckoutProperties(PointId, CheckoutType.EventEnrollment, IsControllerOnline, (uint)ObjectId);
                        _isRefreshing = false;
                        UITaskExecutor.Execute(UpdateUI);
                    }
                    catch (BaseException ex)
                    {
                        // When the fill throws BaseException, its user message is shown and
                        // UpdateUI is not posted.
                        DisplayExceptionMessage(ex.UserMessage);
                    }
                });
            }
        }

        private void UpdateUI()
        {
            HeaderText = "Event Enrollment";
            SetUpActionBar();
        }

        private void InitializeView()
        {
            SetContentView(Resource.Layout.Activity_AdvancedEventEnrollment);
            _recyclerView = FindViewById<RecyclerView>(Resource.Id.AdvancedEventEnrollmentListView);

            SupportActionBar.SetHomeButtonEnabled(true);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetDisplayShowHomeEnabled(true);

            SetActionbarTypeface();
            SetUpActionBar();

        }

        private void InitilizeData()
        {
            EvenEnrollmentBaseViewModel = _enrollmentCheckoutViewModel;
            // Switches on the same type number as InitializePresenter, so each 'as' cast matches
            // the view model type the presenter was created with.
            switch (EventEnrollmentType)
            {
                case (int)EventEnrollmentTypes.EventErlonment:
                    // EvenEnrollmentBaseViewModel holds the presenter's view model, so each factory
                    // gets the same instance that the adapter gets.
                    _propertiesFactory = new AdvancedEventEnrollmentPropertiesFactory(EvenEnrollmentBaseViewModel as Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels.EventEnrollmentViewModel, IsControllerOnline, DbPointType.BacnetEventEnrollment);
                    break;
                case (int)EventEnrollmentTypes.ElapsedTime:
                    _propertiesFactory = new AdvancedElapsedTimeEEPropertiesFactory(EvenEnrollmentBaseViewModel as Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels.ElapsedTimeEEViewModel, IsControllerOnline, DbPointType.BacnetEventEnrollment);
                    break;
                case (int)EventEnrollmentTypes.ChangeOfStateCount:
                    _propertiesFactory = new AdvancedChangeOfStateCountEEPropertiesFactory(EvenEnrollmentBaseViewModel as Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels.ChangeOfStateCountEEViewModel, IsControllerOnline, DbPointType.BacnetEventEnrollment);
                    break;
                default:
                    _propertiesFactory = new AdvancedDefaultPropertiesFactory(IsControllerOnline, DbPointType.BacnetEventEnrollment);
                    break;
            }
            _propertiesFactory.SetCheckoutType(CheckoutType.BacnetEventEnrollment);
            // The generated templates define the adapter's rows, and their values come from the
            // view model the factory was given.
            _propertiesList = _propertiesFactory.GeneratePropertiesList();
        }

        private void InitializeRecyclerView()
        {
            // The adapter receives the same view model instance the presenter fills, so refreshed
            // data shows up in these rows.
            _recyclerViewAdapter = new EventEnrollmentPropertiesAdapter(this, _propertiesList, EnrollmentViewModel);
            _recyclerView.SetAdapter(_recyclerViewAdapter);

            _layoutManager = new LinearLayoutManager(_context, LinearLayoutManager.Vertical, false);
            _recyclerView.SetLayoutManager(_layoutManager);
        }

        #endregion
    }
}
