/*
 * Output-point counterpart of the input fragment, with the same inflate, read bundle (key
 * Output_Point) and RefreshData sequence. The adapter gets this fragment twice: once as its owner
 * and once as its IFCOutputPointCallback, through which it can call RedrawListView. Writes and
 * refreshes identify points only by DataPointId. GetLastVisiblePosition reaches one group past the
 * visible range.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Views;
using Honeywell.CPOpen.Tool.ICS.Core;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.IoC;
using Honeywell.CPOpen.Tool.ICS.Presentation.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Honeywell.CpOpen.Tool.ICS.Android
{
    public class FunctionalCheckoutOutputFragment : FunctionalCheckoutBasePointFragment, OutputPointsAdapter.IFCOutputPointCallback
    {
        public IFCOutputPointSummaryPresenter PointsPresenter;
        private const string OUTPUTPOINT = "Output_Point";

        protected override void InitInversionObjects()
        {
            PointsPresenter = InversionOfControlWrapper.GetInstance().Create<IFCOutputPointSummaryPresenter>();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.FunctionalCheckoutOutputFragment, container, false);
            ReadBundleData(OUTPUTPOINT);
            InitView(view);
            RefreshData();

            return view;
        }

        protected override void RefreshData()
        {
            _adapter = new OutputPointsAdapter(Activity, this, PointsPresenter.PointViewModels, this);
            _adapter.PinStatusChanged += StatusChanged;
            ((OutputPointsAdapter)_adapter).IsControllerOnline = IsControllerOnline;
            _listView.SetAdapter(_adapter);
             _listView.SetGroupIndicator(null);
            // Unlike the input presenter, the load takes no output point id.
            PointsPresenter.LoadData(ControllerId, PlantId, () =>
            {
                _adapter.NotifyDataSetChanged();
                _listView.Post(() =>
                {
                    _adapter.OnValueChangedHandler = (FCPointSummaryViewModel viewModel, BasePointAdapter.PointValueType newValueType, object newValue) =>
                    {
                        // Only the data point id and the text of the new value reach the
                        // presenter.
                        PointsPresenter.UpdatePresentValue(viewModel.DataPointId, newValue.ToString(), IsControllerOnline);
                    };
                });
            });
            RefreshBacnetValues();
        }

        private void StatusChanged(FCPointSummaryViewModel model)
        {
            // Same optimistic toggle as the input fragment: flipped now, flipped back if the
            // update fails, and redrawn either way.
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

        protected override void RefreshBacnetValues()
        {
            if (_adapter.GroupCount > 0)
            {
                BackgroundTaskExecutor.Execute(() =>
                {
                    List<int> datapointIds = GetCurrentlyVisibleDatapoints().Select(p => p.DataPointId).ToList();
                    if (datapointIds.Count > 0)
                    {
                        // The refresh is always requested with true, whatever IsControllerOnline
                        // holds.
                        PointsPresenter.RefreshValues(datapointIds, true);
                    }
                });
            }
        }

        protected override int GetLastVisiblePosition()
        {
            // Extends the range by one but caps it at the last group: LastVisiblePosition 5 with
            // 10 groups gives 6, and 9 with 10 groups gives 9.
            return System.Math.Min(_listView.LastVisiblePosition + 1, _listView.ExpandableListAdapter.GroupCount - 1);
        }

        public void RedrawListView()
        {
            // Redraws the rows on screen without notifying the adapter of a data change.
            _listView.InvalidateViews();
        }
    }
}
