using System;
using System.Collections.Generic;
using Honeywell.CPOpen.Tool.ICS.Core;
using Honeywell.CPOpen.Tool.ICS.Core.Common;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CpOpen.Tool.ICS.Core.Model;

namespace Honeywell.CpOpen.Tool.ICS.Core.Coordinator
{
    /// <summary>
    /// Defines the handling of point checkout
    /// discover and get point properties of a controller.
    /// </summary>
    public class PointCheckoutCoordinator<T> : IPointCheckoutCoordinator<T> where T : PointCheckoutCoreModelBase
    {
        private static readonly object _lockObject = new object();
        /// <summary>
        /// Point checkout database handler instance.
        /// </summary>
        private readonly IPointCheckoutService<T> _pointCheckoutDbHandler;

        /// <summary>
        /// Datapoint service instance.
        /// </summary>
        private readonly IDataPointService _dataPointService;

        /// <summary>
        /// Controller service instance.
        /// </summary>
        private readonly IControllerService _controllerService;

        /// <summary>
        /// Point checkout BACnet handler instance.
        /// </summary>
        private readonly IPointCheckoutBacnetHandler _pointCheckoutBacnetHandler;

        /// <summary>
        /// Point checkout update helper instance.
        /// </summary>
        private readonly IPointCheckoutUpdateHelper<T> _pointCheckoutUpdateHelper;

        /// <summary>
        /// Event handler that deals with discovering the point checkout properties.
        /// </summary>
        public event EventHandler<EventArgs<PointEntityModel>> PointCheckoutPropertiesRecieved;

        /// <summary>
        /// Event handler that deals with point checkout properties.
        /// </summary>
        public event EventHandler<EventArgs<WriteResult>> PointPropertyUpdated;

        /// <summary>
        /// Constructor that initializes the point checkout coordinator class.
        /// </summary>
        /// <param name="pointCheckoutDbHandler">point checkout database handler instance.</param>
        /// <param name="dataPointService">datapoint service instance.</param>
        /// <param name="controllerService">controller service instance.</param>
        /// <param name="pointCheckoutBacnetHandler">point checkout bacnet handler instance.</param>
        /// <param name="pointCheckoutUpdateHelper">point checkout update helper instance.</param>
        public PointCheckoutCoordinator(
            IPointCheckoutService<T> pointCheckoutDbHandler,
            IDataPointService dataPointService,
            IControllerService controllerService,
            IPointCheckoutBacnetHandler pointCheckoutBacnetHandler,
            IPointCheckoutUpdateHelper<T> pointCheckoutUpdateHelper)
        {
            _pointCheckoutDbHandler = pointCheckoutDbHandler;
            _dataPointService = dataPointService;
            _controllerService = controllerService;
            _pointCheckoutBacnetHandler = pointCheckoutBacnetHandler;
            _pointCheckoutUpdateHelper = pointCheckoutUpdateHelper;
            // Subscribing here means every property write finished by the helper is raised again
            // from this coordinator, so callers only need to subscribe to the coordinator.
            pointCheckoutUpdateHelper.PointPropertyUpdated += OnPointPropertyUpdated;
            // Controller reads are raised asynchronously by the BACnet handler; this subscription
            // routes each reply into the database update and the public event below.
            pointCheckoutBacnetHandler.PointCheckoutPropertiesReceived += OnPointCheckoutPropertiesReceived;
        }

        /// <summary>
        /// Method setting checkout status.
        /// </summary>
        /// <param name="pointId">point Id.</param>
        /// <param name="controllerId"> controller Id.</param>
        /// <returns>status of the setting whether success or failure.</returns>
        public bool SetPointCheckoutStatus(int pointId, int controllerId, PointCheckoutStatus checkoutStatus, bool isWiring)
        {
            // The database status is written first; the controller's checkout percentage is only
            // recalculated and saved when that write reports success.
            var succeeded = _pointCheckoutDbHandler.SetCheckoutStatus(pointId, checkoutStatus, isWiring);
            if (succeeded)
            {
                // The percentage is kept on the controller record, so it is loaded, recalculated
                // for the checkout type just changed, and saved again.
                var controller = _controllerService.GetById(controllerId);

                // isWiring selects which of the two percentages is affected; a point's wiring and
                // final checkout are tracked separately.
                if (isWiring)
                {
                    _controllerService.RecalcCheckoutPercentage(controller, CheckoutType.Wiring);
                }
                else
                {
                    _controllerService.RecalcCheckoutPercentage(controller, CheckoutType.Final);
                }

                _controllerService.Save(controller);
            }
            // Returns the database result unchanged; a failed status write leaves the controller
            // record untouched.
            return succeeded;
        }

        /// <summary>
        /// Method that get point checkout properties
        /// </summary>
        /// <param name="pointId">point Id.</param>
        public PointEntityModel GetPointCheckoutProperties(int pointId, CheckoutType checkoutType, bool isControllerOnline)
        {
            // The database values are always returned; when the controller is online, live values
            // arrive later through PointCheckoutPropertiesRecieved rather than in this return
            // value.
            var pointCheckoutModel = _pointCheckoutDbHandler.GetPointCheckoutProperties(pointId, checkoutType);
            var pointEntityModel = MapPointCheckoutCoreModelToPointCheckoutEntityModel(pointCheckoutModel, pointId);

            if (isControllerOnline)
            {
                // Fills the same model with values read from the device; the result is delivered
                // through the BACnet handler's received event.
                _pointCheckoutBacnetHandler.ReadPointCheckoutPropertiesFromController(pointEntityModel);
            }
            return pointEntityModel;
        }

        /// <summary>
        /// Converts pointCheckoutCoreModel to pointEntityModel.
        /// </summary>
        /// <param name="pointCheckoutCoreModel">The input that needs to be converted</param>
        /// <returns>The converted pointEntityModel output</returns>
        private PointEntityModel MapPointCheckoutCoreModelToPointCheckoutEntityModel(T pointCheckoutCoreModel, int pointId)
        {
            var pointEntityModel = new PointEntityModel();
            // The id is copied onto the core model before the attribute scan, so the property list
            // carries the requested point id.
            pointCheckoutCoreModel.DataPointId = pointId;
            var pointEntityCommon = new PointEntityCommon
                                    {
                                        ControllerInstanceNumber = pointCheckoutCoreModel.ControllerInstanceNumber,
                                        PointInstanceId = pointCheckoutCoreModel.InstanceId,
                                        PointId = pointId,
                                        PointType = PointDataConverter.GetBacnetPointTypeBy(pointCheckoutCoreModel.PointType),
                                        ControllerId = pointCheckoutCoreModel.ControllerId
                                    };
            pointEntityModel.PointEntityCommonData = pointEntityCommon;

            // The property list is built from the attributes on the concrete T, so the properties
            // shown depend on the model type passed in.
            List<EntityPropertyModel> listofPropertyDetailsModel = AttributeProcessor.GetListOfEntityPropertyModel(pointCheckoutCoreModel);
            pointEntityModel.ListOfPropertyDetailsModel = listofPropertyDetailsModel;

            return pointEntityModel;
        }

        /// <summary>
        /// Updates checkout property
        /// </summary>
        /// <param name="pointEntityModel">Entity model having point details</param>
        public WriteResult UpdatePointCheckoutProperty(PointEntityModel pointEntityModel, bool isControllerOnline)
        {
            // Whether the value goes only to the database or also to the device is decided by the
            // helper from isControllerOnline.
            return _pointCheckoutUpdateHelper.UpdatePointCheckoutProperty(pointEntityModel, isControllerOnline);
        }

        /// <summary>
        /// Gets data of checked out devices
        /// </summary>
        public CheckoutInfo GetCheckoutInfo(int pointId, CheckoutType checkoutType)
        {
            return _pointCheckoutDbHandler.GetLatestPointCheckoutInfo(pointId, checkoutType);
        }

        /// <summary>
        /// Refreshes data of checked out devices
        /// </summary>
        public void Refresh(PointEntityModel pointCheckoutEntityModel)
        {
            // The handler skips the read while an earlier request for this point is still
            // unacknowledged, so repeated calls do not queue up reads.
            _pointCheckoutBacnetHandler.RefreshPointPropertiesOnlyIfPreviousRequestIsAcknowledged(pointCheckoutEntityModel);
        }

        /// <summary>
        /// Re-raises with this coordinator as the sender; when nobody is subscribed the result is
        /// dropped.
        /// </summary>
        private void OnPointPropertyUpdated(object sender, EventArgs<WriteResult> e)
        {
            if (PointPropertyUpdated != null)
            {
                PointPropertyUpdated(this, e);
            }
        }

        public void OnPointCheckoutPropertiesReceived(object sender, EventArgs<PointEntityModel> e)
        {
            // Device values are saved to the database on a background task, so the event below is
            // raised without waiting for, and possibly before, that save.
            BackgroundTaskExecutor.Execute(() =>
            {
                _pointCheckoutDbHandler.UpdateControllerValuesToDb(e.Value);
            });

            if (PointCheckoutPropertiesRecieved != null)
            {
                PointCheckoutPropertiesRecieved(this, e);
            }
        }

        /// <summary>
        /// Unlike GetPointCheckoutProperties, nothing is loaded from the database; when offline the
        /// call does nothing.
        /// </summary>
        public void GetSpecificPointCheckOutProperties(PointEntityModel pointEntityModel, bool isControllerOnline)
        {
            if (isControllerOnline)
            {
                _pointCheckoutBacnetHandler.ReadPointCheckoutPropertiesFromController(pointEntityModel);
            }
        }

        public void Clear()
        {
            _pointCheckoutBacnetHandler.Clear();
        }
    }
}
