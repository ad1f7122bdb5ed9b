using System;
using System.Collections.Generic;
using System.Timers;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Android.Content;
using Android.Views.InputMethods;
using Honeywell.CPOpen.Tool.ICS.Core;
using Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels;
using Honeywell.CPOpen.Tool.ICS.Presentation.Enums;
using Timer = System.Timers.Timer;

namespace Honeywell.CpOpen.Tool.ICS.Android
{
    public abstract class FunctionalCheckoutBasePointFragment : Fragment
    {
        #region Private Properties

        /// <summary>
        /// This variable holds the instance for refreshvals fot the respective present values
        /// </summary>
        protected Timer _refreshValsTimer;

        /// <summary>
        /// Holds the refresh info
        /// </summary>
        protected Timer _refreshUITimer;

        /// <summary>
        /// This variable adapter aggregates all the adapter classes
        /// </summary>
        protected BasePointAdapter _adapter;

        /// <summary>
        /// This variable aggregates the expandablelistview class for all the adapter classes
        /// </summary>
        protected ExpandableListView _listView;

        /// <summary>
        /// Indicates the currently select Expand/Collapse
        /// </summary>
        private FCExpandState _expandState;

        private const string INPUTPOINT =  "Input_Point";
        private const string OUTPUTPOINT = "Output_Point";
        private const string CONTROLLERID = "ControllerId";
        private const string PLANT_ID = "plantId";
        private const string ISCONTROLLERONLINE = "IsControllerOnline";

        #endregion

        #region public properties

        /// <summary>
        /// Gets and sets the output point Id
        /// </summary>
        public int OutputPointId { get; set; }

        /// <summary>
        /// Gets and sets the controller Id
        /// </summary>
        public int ControllerId { get; set; }
        
        /// <summary>
        /// Gets and sets the plant Id
        /// </summary>
        public int PlantId { get; set; }

        /// <summary>
        /// Gets and sets whether controller is online or not
        /// </summary>
        public bool IsControllerOnline { get; set; }

        /// <summary>
        /// Gets and sets whether an item is in edit state
        /// </summary>
        public bool IsEditState { get; set; }

        #endregion

        #region Constructor

        protected FunctionalCheckoutBasePointFragment()
        {
            // Runs from the base constructor before any derived constructor body, so overrides
            // must not depend on fields that a subclass sets in its own constructor.
            InitInversionObjects();
        }

        #endregion

        #region Functions

        protected abstract void RefreshBacnetValues();
        protected abstract void RefreshData();

        #endregion

        protected abstract void InitInversionObjects();

        #region Properties
        
        /// <summary>
        /// holds the currently selected expanded state
        /// </summary>
        public FCExpandState ExpandState
        {
            get { return _expandState; }
            set
            {
                // Only a real change to the expand state relays a layout update to the adapter.
                if (_expandState != value)
                {
                    _expandState = value;
                    if (_adapter != null)
                        _adapter.UpdateLayout(_expandState);
                }
            }
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// On Creation of the <see cref="FunctionalCheckoutBasePointFragment"/>
        /// </summary>
        /// <param name="savedInstanceState">Previously saved State</param>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            InitialiseRefreshTimer();
            IsEditState = false;
        }
      
      /// <summary>
      /// Read bundle data and assign to public properties
      /// </summary>
      /// <param name="fragmentName">Name of the fragment this is used to assign still properties conditionally like Output point Id</param>
      public void ReadBundleData(string fragmentName)
      {
         // Only the input-point fragment reads an output point id; every other fragment leaves
         // OutputPointId at 0.
         if (fragmentName.Equals(INPUTPOINT))
         {
            OutputPointId = ((int)Arguments.Get(OUTPUTPOINT));
         }

         // Unboxing casts throw if a key is missing or holds another type, so callers must put all
         // of these keys into Arguments.
         PlantId = ((int)Arguments.Get(PLANT_ID));
         ControllerId = ((int)Arguments.Get(CONTROLLERID));
         IsControllerOnline = ((bool)Arguments.Get(ISCONTROLLERONLINE));
      }
      

      /// <summary>
        /// When the <see cref="FunctionalCheckoutBasePointFragment"/> resumes from Pause, this acts as the constructor
        /// </summary>
        /// <see cref="M:Android.Support.V4.App.Fragment.OnResume"/>
        public override void OnResume()
        {
            base.OnResume();
         if (_refreshValsTimer != null)
         {
            // Handlers are attached here and removed in OnPause so a paused fragment receives no
            // timer callbacks and repeated resumes do not stack up handlers.
            _refreshValsTimer.Elapsed += RefreshValsTimerOnElapsed;
            _refreshValsTimer.Start();
         }
         if (_refreshUITimer != null)
         {
            _refreshUITimer.Elapsed += RefreshUITimerOnElapsed;
         }
         // Refreshes right away on resume instead of waiting for the first 3-second tick.
         RefreshValsTimerOnElapsed(null, null);
        }


        /// <summary>
        /// When the <see cref="FunctionalCheckoutBasePointFragment"/> pauses, this acts as the destructor
        /// </summary>
        /// <see cref="M:Android.Support.V4.App.Fragment.OnPause"/>
        public override void OnPause()
        {
            base.OnPause();
            if (_refreshValsTimer != null)
            {
                _refreshValsTimer.Elapsed -= RefreshValsTimerOnElapsed;
                _refreshValsTimer.Stop();
            }
            if (_refreshUITimer != null)
            {
                _refreshUITimer.Elapsed -= RefreshUITimerOnElapsed;
            } 
        }

      /// <summary>
      /// Initialises the View required by the <see cref="ExpandableListView"/>
      /// </summary>
      /// <param name="FragmentView">Resource View</param>
      protected virtual void InitView(View FragmentView)
      {
         _listView = FragmentView.FindViewById<ExpandableListView>(Resource.Id.PointsExpandableList);
      }
      
       /// <summary>
        /// Resets the Refresh Timer so as to update the Bacnet Values
        /// </summary>
        protected virtual void InitialiseRefreshTimer()
        {
            // Polls values every 3 seconds. Timers.Timer fires on a thread-pool thread, not the UI
            // thread.
            _refreshValsTimer = new Timer
            {
                AutoReset = true,
                Interval = 3000,
                Enabled = true
            };
            // One-shot timer: it is restarted after each poll so the UI is refreshed once, 1
            // second later.
            _refreshUITimer = new Timer()
            {
                AutoReset = false,
                Interval= 1000,
                Enabled = true
            };
        }

        /// <summary>
        /// When the Refreshvals timer elapses, this is called
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">ElapsedEventArgs</param>
        protected void RefreshValsTimerOnElapsed(object sender, ElapsedEventArgs e)
        {
            // Both polling and the UI update are skipped while a value is being edited, so a live
            // refresh cannot overwrite the user's input.
            if (IsEditState == false)
            {
                RefreshBacnetValues();
                _refreshUITimer.Start();
            }           
        }

        /// <summary>
        /// When the refresh UI timer elapses, this is called
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">ElapsedEventArgs</param>
        protected void RefreshUITimerOnElapsed(object sender, ElapsedEventArgs e)
        {
            if (IsEditState == false)
            {
                // Marshals the adapter update onto the UI thread, because this handler runs on a
                // timer thread.
                UITaskExecutor.Execute(_adapter.UpdateValues);
            }
        }
        /// <summary>
        /// Users visibility into list, used to dictated which points are polled
        /// </summary>
        /// <returns></returns>
        public List<FCPointSummaryViewModel>  GetCurrentlyVisibleDatapoints()
        {
            // Flat adapter position 0 is a header, so this steps back one and clamps at 0.
            var first = Math.Max(0, _listView.FirstVisiblePosition - 1); // Accts for header occupying position 0
            var last = GetLastVisiblePosition();
            var itemList = new List<FCPointSummaryViewModel>();
            if (_adapter != null)
                for (var i = first; i <= last; ++i)
                {
                    // Header positions return null and are skipped. Duplicates are filtered by
                    // DataPointId within a type (parameters are numbered apart from points), so a
                    // point that appears twice is polled only once.
                    var item = _adapter[i];
                    if (item != null && itemList.Find(p => p.DataPointId == item.DataPointId && p.DataPointType == item.DataPointType) == null)
                    {
                        itemList.Add(item);
                    }
                }

            return itemList;
        }

      /// <summary>
      /// Returns the last list position to be treated as visible
      /// </summary>
      protected virtual int GetLastVisiblePosition()
      {
         // Includes one row past the last visible one, capped at the last index of the list.
         return Math.Min((_listView.LastVisiblePosition + 1), _listView.Count - 1);
      }

      /// <summary>
      /// cancels the point edit if it is in progress
      /// </summary>
      public void CancelEditInProcess()
      {
         var view = View?.FindFocus();
         if (view == null) return;
         // Hides the soft keyboard only if it is currently serving the focused view; clearing
         // focus afterwards ends the edit.
         using (var inputMgr = (InputMethodManager)Activity.GetSystemService(Context.InputMethodService))
         {
            if (inputMgr.InvokeIsActive(view))
            {
               inputMgr.HideSoftInputFromWindow(view.WindowToken, HideSoftInputFlags.None);
            }
         }
         view.ClearFocus();
      }

        #endregion
    }
}
