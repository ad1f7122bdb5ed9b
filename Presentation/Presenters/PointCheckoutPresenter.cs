/*
 * Drives the checkout screen of one point. FillPointCheckoutProperties must run first, because it
 * stores the point model that most other calls copy or read; until then those calls do nothing or
 * return false or null. Stored properties are shown at once, and when the controller is online it
 * is also asked for live values, which arrive through PointCheckoutPropertiesRecieved. Write
 * results come back through the coordinator's PointPropertyUpdated event. A successful result
 * updates the view model, and every result is passed on to this presenter's own subscribers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Honeywell.CpOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.ICS.Presentation.Common;
using Honeywell.CPOpen.Tool.ICS.Presentation.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels;

namespace Honeywell.CPOpen.Tool.ICS.Presentation.Presenters
{
    /// <summary>
    /// Point checkout of one point type (TViewModel shows a TCore point). The view model takes the
    /// controller's answers for this point and every written value once its write succeeded.
    /// </summary>
    public class PointCheckoutPresenter<TViewModel, TCore> : IPointCheckoutPresenter<TViewModel>
        where TViewModel : PointCheckoutBase, new()
        where TCore : PointCheckoutCoreModelBase
    {
        /// <summary>
        /// Property whose written value is a test record. A successful write of it is shown by
        /// reloading the stored history, not by showing the written value.
        /// </summary>
        private const string PointTestHistoryName = "PointTestHistory";

        private readonly IPointCheckoutCoordinator<TCore> _pointCheckoutCoordinator;
        /// <summary>
        /// The last loaded point. It is used to match incoming answers and as the template for
        /// requests, which are sent as Copy() of it.
        /// </summary>
        private PointEntityModel _pointEntityModel;

        public event EventHandler<EventArgs<WriteResult>> PointPropertyUpdated;

        public PointCheckoutPresenter(IPointCheckoutCoordinator<TCore> pointCheckoutCoordinator)
        {
            _pointCheckoutCoordinator = pointCheckoutCoordinator;
            PointCheckoutViewModel = new TViewModel();
            _pointCheckoutCoordinator.PointCheckoutPropertiesRecieved += OnPointCheckoutPropertiesReceived;
            _pointCheckoutCoordinator.PointPropertyUpdated += OnPointPropertyUpdated;
        }

        public TViewModel PointCheckoutViewModel { get; }

        public void FillPointCheckoutProperties(int pointId, CheckoutType checkoutType, bool isControllerOnline)
        {
            // This replaces the point for all later calls, so answers for the previously shown
            // point stop matching.
            _pointEntityModel = _pointCheckoutCoordinator.GetPointCheckoutProperties(pointId, checkoutType, false);
            PointCheckoutViewModel.Update(_pointEntityModel);
            if (isControllerOnline)
            {
                // Only when the controller is online is it asked for the point's values. Offline,
                // the view shows the stored values alone.
                _pointCheckoutCoordinator.GetSpecificPointCheckOutProperties(_pointEntityModel.Copy(), true);
            }
        }

        public void FillSpecificPointCheckOutProperties(ParameterDataForUpdate parameterData, bool isControllerOnline)
        {
            if (_pointEntityModel == null)
            {
                return;
            }

            List<string> names = parameterData.ListOfUpdatedData.Select(data => data.PropertyName).ToList();
            PointEntityModel request = _pointEntityModel.Copy();
            // Keeps only the properties named in parameterData. For example, updated names {A, C}
            // on a model holding A, B and C asks for A and C; a name the model lacks is dropped.
            request.ListOfPropertyDetailsModel = request.ListOfPropertyDetailsModel.Where(property => names.Contains(property.Name)).ToList();
            _pointCheckoutCoordinator.GetSpecificPointCheckOutProperties(request, isControllerOnline);
        }

        public void UpdatePointCheckoutProperties(ParameterDataForUpdate parameterData, bool isControllerOnline)
        {
            if (_pointEntityModel == null)
            {
                return;
            }

            // Only the common data comes from the stored point. The property list holds just the
            // new values, each with BacnetPropertyId -1.
            var request = new PointEntityModel
            {
                PointEntityCommonData = _pointEntityModel.PointEntityCommonData.Copy(),
                ListOfPropertyDetailsModel = parameterData.ListOfUpdatedData
                    .Select(data => new EntityPropertyModel { Name = data.PropertyName, Value = data.Value, BacnetPropertyId = -1 })
                    .ToList()
            };
            _pointCheckoutCoordinator.UpdatePointCheckoutProperty(request, isControllerOnline);
        }

        public bool SetCheckoutStatus(PointCheckoutStatus checkoutStatus, bool isWiring)
        {
            if (_pointEntityModel == null)
            {
                return false;
            }

            PointEntityCommon common = _pointEntityModel.PointEntityCommonData;
            bool saved = _pointCheckoutCoordinator.SetPointCheckoutStatus(common.PointId, common.ControllerId, checkoutStatus, isWiring);
            // The view shows the new status only after the coordinator saved it. A failed save
            // leaves the view unchanged and returns false.
            if (saved)
            {
                // The isWiring flag chooses which view model property is set.
                PointCheckoutViewModel.Update(isWiring ? nameof(PointCheckoutBase.WiringCheckoutStatus) : nameof(PointCheckoutBase.CheckoutStatus), checkoutStatus);
            }

            return saved;
        }

        public CheckoutInfo GetCheckoutInfo(CheckoutType checkoutType)
        {
            // Returns null until a point is loaded.
            return _pointEntityModel == null ? null : _pointCheckoutCoordinator.GetCheckoutInfo(_pointEntityModel.PointEntityCommonData.PointId, checkoutType);
        }

        public void Refresh()
        {
            if (_pointEntityModel != null)
            {
                _pointCheckoutCoordinator.Refresh(_pointEntityModel.Copy());
            }
        }

        public void Clear()
        {
            // Forwarded even when no point is loaded. It does not reset _pointEntityModel.
            _pointCheckoutCoordinator.Clear();
        }

        /// <summary>
        /// Answers for other points, or for this point's event enrollment objects, are left alone.
        /// </summary>
        private void OnPointCheckoutPropertiesReceived(object sender, EventArgs<PointEntityModel> e)
        {
            PointEntityCommon common = e.Value.PointEntityCommonData;
            if (_pointEntityModel != null
                && common.PointId == _pointEntityModel.PointEntityCommonData.PointId
                && common.PointType == _pointEntityModel.PointEntityCommonData.PointType)
            {
                PointCheckoutViewModel.Update(e.Value);
            }
        }

        /// <summary>
        /// A recorded test is shown by reading the point's history again.
        /// </summary>
        private void OnPointPropertyUpdated(object sender, EventArgs<WriteResult> e)
        {
            EntityPropertyModel property = e.Value?.EntityPropertyModel;
            // Failed writes, null results and writes that arrive before a point is loaded skip the
            // view update, but they are still forwarded below.
            if (e.Value?.WriteStatusData == WriteStatus.Success && property != null && _pointEntityModel != null)
            {
                if (property.Name == PointTestHistoryName)
                {
                    // A value that is not a PointTestRecord reads the history with
                    // CheckoutType.None.
                    var record = property.Value as PointTestRecord;
                    PointEntityModel stored = _pointCheckoutCoordinator.GetPointCheckoutProperties(
                        _pointEntityModel.PointEntityCommonData.PointId, record?.CheckoutType ?? CheckoutType.None, false);
                    EntityPropertyModel history = stored.ListOfPropertyDetailsModel.FirstOrDefault(p => p.Name == PointTestHistoryName);
                    // If the stored point has no history property, the view is left as it was.
                    if (history != null)
                    {
                        PointCheckoutViewModel.Update(PointTestHistoryName, history.Value);
                    }
                }
                else
                {
                    PointCheckoutViewModel.Update(property.Name, property.Value);
                }
            }

            // Raised for every write result, successful or not, after any view model update.
            PointPropertyUpdated?.Invoke(this, e);
        }
    }
}
