/*
 * Shows a controller's input points in an expandable list, using the list, adapter and ids kept by
 * FunctionalCheckoutBasePointFragment. OnCreateView reads the bundle under the Input_Point key and
 * builds the views. RefreshData then binds an InputPointsAdapter to the presenter's view-model
 * collections and starts the load. Once loading completes, value edits are routed to the
 * presenter. Values of the visible points are re-read in the background. Pin toggles are applied
 * at once and undone if the presenter reports failure. Write results reach the fragment only while
 * it is resumed.
 */
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;
using Honeywell.CPOpen.Tool.ICS.Core;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.IoC;
using Honeywell.CPOpen.Tool.ICS.Presentation.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels;
using System;
using System.Collections.Generic;

namespace Honeywell.CpOpen.Tool.ICS.Android
{
    public class FunctionalCheckoutInputFragment : FunctionalCheckoutBasePointFragment
    {
        public IFCInputPointSummaryPresenter PointsPresenter;
        private const string INPUTPOINT = "Input_Point";

        public ExpandableListView ExpandableListView { get { return _listView; } }

        protected override void InitInversionObjects()
        {
            // RefreshData reads PointsPresenter's collections, so the presenter must be created
            // before OnCreateView runs.
            PointsPresenter = InversionOfControlWrapper.GetInstance().Create<IFCInputPointSummaryPresenter>();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.FunctionalCheckoutInputFragment, container, false);
            ReadBundleData(INPUTPOINT);
            InitView(view);
            RefreshData();

            return view;
        }

        public override void OnResume()
        {
            base.OnResume();

            // Subscribing in OnResume and removing the handler in OnPause keeps the subscription
            // single and stops write results from reaching a paused fragment.
            PointsPresenter.UpdatePresentValueCompleted += PointPresentValueUpdated;
        }

        public override void OnPause()
        {
            base.OnPause();
            PointsPresenter.UpdatePresentValueCompleted -= PointPresentValueUpdated;
        }

        protected override void RefreshData()
        {
            // The adapter gets the presenter's collections themselves, so items LoadData adds
            // become visible after NotifyDataSetChanged.
            _adapter = new InputPointsAdapter(Activity, this, PointsPresenter.PointViewModels, PointsPresenter.ParameterViewModels);
            _adapter.PinStatusChanged += StatusChanged;
            _listView.Clickable = false;
            _listView.SetAdapter(_adapter);
             _listView.SetGroupIndicator(null);
            ((InputPointsAdapter)_adapter).IsControllerOnline = IsControllerOnline;

            PointsPresenter.LoadData(ControllerId, PlantId, OutputPointId, () =>
            {
                _adapter.NotifyDataSetChanged();

                // The handler is set only after loading and after the list's queued work has run,
                // so this fragment starts forwarding writes only once the loaded rows exist.
                _listView.Post(() =>
                {
                    _adapter.OnValueChangedHandler = (FCPointSummaryViewModel viewModel, BasePointAdapter.PointValueType newValueType, object newValue) =>
                    {
                        // The new value is always sent as its ToString() text, whatever its
                        // PointValueType.
                        PointsPresenter.UpdatePresentValue(viewModel, newValue.ToString(), IsControllerOnline);
                    };
                });
            });
            // Runs right after the load is started, not in its callback; while the adapter has no
            // groups, it does nothing.
            RefreshBacnetValues();
        }

        protected override void RefreshBacnetValues()
        {
            if (_adapter.GroupCount > 0)
            {
                BackgroundTaskExecutor.Execute(() =>
                {
                    // Only points currently on screen are refreshed; if none are visible, the
                    // presenter is not called.
                    List<FCPointSummaryViewModel> datapointIds = GetCurrentlyVisibleDatapoints();
                    if (datapointIds.Count > 0)
                    {
                        PointsPresenter.RefreshValues(datapointIds, IsControllerOnline);
                    }
                });
            }
        }

        private void StatusChanged(FCPointSummaryViewModel model)
        {
            // The pin state is flipped before the presenter call and flipped back when it reports
            // failure; the list is redrawn in both cases.
            model.IsPinned = !model.IsPinned;
            PointsPresenter.UpdatePinStatus(((FunctionalCheckoutActivity)Activity).ProjectId, model, (bool updated) =>
            {
                if (!updated)
                {
                    model.IsPinned = !model.IsPinned;

                }
                _adapter.NotifyDataSetChanged();
            });
        }

        private void PointPresentValueUpdated(object s, Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.EventArgs<Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Model.WriteResult> e)
        {
            // On success, the visible values are re-read so the written value shows up. On
            // failure, a long toast is built from the two resource strings and the point's name,
            // then shown through UITaskExecutor.
            if (e.Value.WriteStatusData == Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums.WriteStatus.Success)
            {
                RefreshBacnetValues();
            }
            else
            {
                var toastText = GetString(Resource.String.value_set_failed) + e.Value.EntityPropertyModel.Name + " - " + GetString(Resource.String.point_read_failed);
                UITaskExecutor.Execute(() =>
                {
                    Toast toast = Toast.MakeText(Application.Context, toastText, ToastLength.Long);
                    toast.Show();
                });
            }
        }
    }
}
