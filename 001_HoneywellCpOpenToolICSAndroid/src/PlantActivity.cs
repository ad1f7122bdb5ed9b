using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using Java.Lang;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Logger;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.IoC;
using Honeywell.CPOpen.Tool.ICS.Presentation.Interfaces;
using System.Linq;
using Honeywell.CpOpen.Tool.ICS.Android.Utility;
using Honeywell.CPOpen.Tool.ICS.Core;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;

namespace Honeywell.CpOpen.Tool.ICS.Android
{
    /// <summary>
    /// Landscape screen listing the plants of one controller as expandable groups with their
    /// segments and checkout percentages.
    /// </summary>
    [Activity(Label = "Plant Activity", Theme = "@style/AppThemeHome", ScreenOrientation = ScreenOrientation.Landscape)]
    public class PlantActivity : BaseActionBarActivity
    {
        /// <summary>
        /// Intent extra keys; HandlePlantClick writes them and OnActivityResult reads the plant and
        /// segment ids back from the returned data, so both ends must use the same names.
        /// </summary>
        const string CONTROLLERNAME = "ControllerName";
        const string CONTROLLERID = "ControllerId";
        const string PLANT_ID = "plantId";
        const string SEGMENT_ID = "segmentId";
        const string PLANTNAME = "plantName";
        const string SEGMENTNAME = "segmentName";
        const string ISCONTROLLERONLINE = "IsControllerOnline";
        const string PROJECTID = "ProjectId";
        /// <summary>
        /// Request code that OnActivityResult matches to refresh progress after a checkout screen
        /// closes.
        /// </summary>
        const int FCREQUESTID = 1;

        PlantAdapter _plantAdapter;
        IPointSummaryPresenter _pointSummaryPresenter;
        IDataPointService _dataPointService;
        ISegmentService _segmentService;
        IPlantService _plantService;
        private int _controllerId;
        private int _projectId;

        public ExpandableListView PlantViewExpandableListView;
        List<PlantCoreModel> _plantNamesFilterData;
        public bool IsControllerOnline { get; set; }
        /// <summary>
        /// LifeCycle method that is invoked when the activity is entered for the first time.
        /// </summary>
        /// <param name="savedInstanceState"></param>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Logger.Debug("ActivityLifeCycleMethod", () => "PlantActivity : OnCreate at " + TimeProvider.GetCurrentTime());

            HeaderText = Intent.GetStringExtra(CONTROLLERNAME);
            // A missing controller or project id falls back to 0, which is then used as the filter
            // for the plant query.
            _controllerId = Intent.GetIntExtra(CONTROLLERID, 0);
            _projectId = Intent.GetIntExtra(PROJECTID, 0);
            IsControllerOnline = Intent.GetBooleanExtra(ISCONTROLLERONLINE, false);            
            _pointSummaryPresenter = InversionOfControlWrapper.GetInstance().Create<IPointSummaryPresenter>();
            _segmentService = InversionOfControlWrapper.GetInstance().Create<ISegmentService>();
            _plantService = InversionOfControlWrapper.GetInstance().Create<IPlantService>();
            _dataPointService = InversionOfControlWrapper.GetInstance().Create<IDataPointService>();
            // The list is handed to the adapter before it is filled, so the adapter sees the
            // plants added on the background thread through the same list instance.
            _plantNamesFilterData = new List<PlantCoreModel>();
            _plantAdapter = new PlantAdapter(this, _plantNamesFilterData);

            // Plants and every segment list are loaded before the layout is set, so nothing is
            // drawn until all segment queries finish; one query runs per plant.
            BackgroundTaskExecutor.Execute(() =>
            {
                _plantNamesFilterData.AddRange(_plantService.GetFiltered(new PlantSearchParameters() { ControllerId = _controllerId }).ToList());
                foreach (var plant in _plantNamesFilterData)
                {
                    var segmentsDataList = _segmentService.GetSegmentsByPlantId(plant.Id).ToList();
                    _plantAdapter.SetSegments(plant.Id, segmentsDataList);
                }
                // View setup must run on the UI thread and relies on the runner registered in the
                // base activity; it happens only after data loading ends.
                UITaskExecutor.Execute(() =>
                {
                    if (_plantAdapter == null || IsDestroyed)
                    {
                        return;
                    }
                    InitialiseView();
                });
            });

        }
        /// <summary>
        /// Initializes the Base View and Layout
        /// </summary>
        private void InitialiseView()
        {
            // The content view is set here rather than in OnCreate, so the screen stays without
            // this layout until the background load completes.
            base.SetContentView(Resource.Layout.PlantView);
            PlantViewExpandableListView = FindViewById<ExpandableListView>(Resource.Id.plantList);
            PlantViewExpandableListView.SetAdapter(_plantAdapter);
            _plantAdapter.NotifyDataSetChanged();
            SetUpActionBar();
            SetImageStatus();
        }
        protected override void OnRestart()
        {
            base.OnRestart();
        }
        /// <summary>
        /// LifeCycle method that is invoked when the plant list view is displayed on the screen
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
        }

        /// <summary>
        /// Updates the plant and segment bars with the newly calculated FC percentage
        /// </summary>
        /// <param name="requestCode"></param>
        /// <param name="resultCode"></param>
        /// <param name="data"></param>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            // Any result carrying data triggers a refresh, whatever the result code; cancellations
            // with null data are skipped.
            base.OnActivityResult(requestCode, resultCode, data);
            if (requestCode == FCREQUESTID && data != null)
            {
                // Absent ids default to -1, and only positive ids are treated as real. A segment
                // id wins over the plant id, so when both are present only the segment bar is
                // refreshed.
                int segmentId = data.GetIntExtra(SEGMENT_ID, -1);
                int plantId = data.GetIntExtra(PLANT_ID, -1);
                if(segmentId > 0)
                {
                    var segment = _plantAdapter.GetSegmentById(segmentId);
                    if (segment != null)
                    {
                        BackgroundTaskExecutor.Execute(() =>
                        {   //Refreshes  fc percentage for segment bar on Plant screen
                            // The percentage is re-read from the service on the background thread
                            // and written into the adapter's own object, so the change appears
                            // after NotifyDataSetChanged without reloading the list.
                            segment.FunctionalCheckoutPercentage = _segmentService.GetById(segmentId).FunctionalCheckoutPercentage; UITaskExecutor.Execute(() =>
                            {  // Notifies the changed data set to adapter
                                _plantAdapter.NotifyDataSetChanged();
                            });
                        });
                    }
                }
                else if(plantId > 0)
                {
                    var plant = _plantAdapter.GetPlantById(plantId);
                    if (plant != null)
                    {
                        BackgroundTaskExecutor.Execute(() =>
                        {
                            // Refreshes fc percentage for plant bar on plant screen.
                            plant.FunctionalCheckoutPercentage = _plantService.GetById(plantId).FunctionalCheckoutPercentage;
                            UITaskExecutor.Execute(() =>
                            {
                                // Notifies the changed data set to adapter
                                _plantAdapter.NotifyDataSetChanged();
                            });
                        });
                    }
                }
                
            }

        }

        /// <summary>
        /// The Dispose method is called explicitly by user's code. When this method is invoked, 
        /// both managed and unmanaged resources can be disposed.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Fields are cleared after the base dispose; any ObjectDisposedException raised while
            // disposing the search view is logged rather than rethrown.
            base.Dispose(disposing);
            try
            {
                _supportSearchView?.Dispose();
                _supportSearchView = null;
                _plantAdapter = null;
                _pointSummaryPresenter = null;
                _plantNamesFilterData = null;
            }
            catch (System.ObjectDisposedException ex)
            {
                Logger.Fatal("Exception", () => string.Format($"Message: {ex.Message}\n Stacktrace: {ex.StackTrace} at time {TimeProvider.GetCurrentTime()}"));
            }
        }

        /// <summary>
        /// LifeCycle method that is invoked when plant list view is destroyed.
        /// Serves as garbage collector
        /// </summary>
        protected override void OnDestroy()
        {
            Logger.Debug("ActivityLifeCycleMethod", () => "ViewPointActivity : OnDestroy at " + TimeProvider.GetCurrentTime());
            base.OnDestroy();
            // Dispose is called explicitly after the base OnDestroy so the adapter, presenter and
            // list are released with the activity.
            Dispose();
        }

        /// <summary>
        /// Method that is used to clear any data from the adapter and clear the existing expandable list view.
        /// </summary>
        private void ResetPointListData()
        {
            try
            {
                // Clearing first means the list stays empty until the background reload in
                // LoadPoints refills it.
                _plantAdapter.ClearList();
                LoadPoints();
            }
            catch (System.Exception ex)
            {
                Logger.Fatal("Exception", () => string.Format($"Message: {ex.Message}\n Stacktrace: {ex.StackTrace} at time {TimeProvider.GetCurrentTime()}"));
                DisplayExceptionMessage("Operation failed.Try again later");
            }
        }

        /// <summary>
        /// Method to display the image icon based on controller status.
        /// </summary>
        private void SetImageStatus()
        {
            // The action bar custom view must already exist, so this runs after SetUpActionBar.
            // The ImageView wrapper is disposed after use, while the native view keeps the icon.
            using (ImageView imageView = SupportActionBar.CustomView.FindViewById<ImageView>(Resource.Id.customTitleImgPlus))
            {
                if (IsControllerOnline)
                {
                    imageView.SetImageResource(Resource.Mipmap.OnlineControllerIcon);
                }
                else
                {
                    imageView.SetImageResource(Resource.Mipmap.OfflineControllerIcon);
                }
            }
        }
        /// <summary>
        /// Fetches the plant list filtered by the search text. 
        /// </summary>
        public void LoadPoints()
        {
            // The query is captured on the UI thread before the background work, and a null or
            // empty query means no filtering.
            string FilterText = _supportSearchView?.Query;
            BackgroundTaskExecutor.Execute(() =>
           {
               try
               {
                   //Extracts a list of plants based on the controller id from the plant service when the user performs the search function 
                   var newPageList = _plantService.GetFiltered(new PlantSearchParameters() { ControllerId = _controllerId }).ToList();
                   //For the filter search, it will turn the list and return a set of items based from the index of the text from the data query/ filter search
                   if (!string.IsNullOrEmpty(FilterText))
                   {
                       // Case-insensitive substring match on the plant name; for example "ahu"
                       // matches "AHU-1" and "Main AHU".
                       newPageList = newPageList.Where(item => item.PlantName.IndexOf(FilterText, System.StringComparison.OrdinalIgnoreCase) != -1).ToList();
                   }
                   // Adapter changes happen on the UI thread. Only ApplicationException is caught,
                   // so other failures escape the background task.
                   UITaskExecutor.Execute(() =>
                   {
                       AnalyticsManager.TagSearch(FilterText);
                       _plantAdapter.ClearList();
                       _plantAdapter.AddPlants(newPageList);
                   });
               }
               catch (System.ApplicationException ex)
               {
                   Logger.Error("Exception", () => ex.Message);
               }
           });
        }

        /// <summary>
        /// Starts FunctionalCheckoutActivity
        /// </summary>
        /// <param name="plantName"></param>
        /// <param name="plantId"></param>
        /// <param name="segmentName"></param>
        /// <param name="segmentId"></param>
        public void HandlePlantClick(string plantName, int plantId, string segmentName, int segmentId)
        {
            // The checkout screen is started for a result so OnActivityResult can refresh the bar
            // for this plant or segment when it returns. Callers pass a segment id of 0 or less to
            // refresh the plant instead.
            using (var intent = new Intent(this, typeof(FunctionalCheckoutActivity)))
            {
                intent.PutExtra(PLANTNAME, plantName);
                intent.PutExtra(SEGMENTNAME, segmentName);
                intent.PutExtra(SEGMENT_ID, segmentId);
                intent.PutExtra(PLANT_ID, plantId);
                intent.PutExtra(CONTROLLERID, _controllerId);
                intent.PutExtra(ISCONTROLLERONLINE, IsControllerOnline);
                intent.PutExtra(PROJECTID, _projectId);
                StartActivityForResult(intent, FCREQUESTID);
            }
        }

    }
}
