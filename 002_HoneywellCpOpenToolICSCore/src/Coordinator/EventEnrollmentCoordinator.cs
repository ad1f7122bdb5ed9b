/*
 * Builds the property model for an event-enrollment point and, when the controller is online, asks
 * the BACnet handler to read those properties from the device. GetPointCheckoutProperties loads
 * the stored checkout record for the point and copies its controller ids into an
 * EventEnrollmentCoreModel. It takes the instance id from the supplied object id and maps the
 * result into a PointEntityModel whose property list comes from AttributeProcessor. Property data
 * raised by the handler's PointCheckoutPropertiesReceived event is passed on to this coordinator's
 * own subscribers. Because the constructor subscribes to that event, the handler keeps a reference
 * to each coordinator built on it.
 */
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces;
using Honeywell.CpOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using System;
using System.Collections.Generic;

namespace Honeywell.CPOpen.Tool.ICS.Core.Coordinator
{
    public class EventEnrollmentCoordinator<T> : IEventEnrollmentCoordinator<T> where T : PointCheckoutCoreModelBase
    {
        #region Private Properties

        private readonly IPointCheckoutService<T> _pointCheckoutDbHandler;
        private readonly IDataPointService _dataPointService;
        private readonly IControllerService _controllerService;
        private readonly IPointCheckoutBacnetHandler _pointCheckoutBacnetHandler;
        private readonly IPointCheckoutUpdateHelper<T> _pointCheckoutUpdateHelper;
        private static readonly Object _lockObject = new Object();

        #endregion Private Properties

        #region Contructor

        public EventEnrollmentCoordinator(IPointCheckoutService<T> pointCheckoutDbHandler, IDataPointService dataPointService,
                                          IControllerService controllerService, IPointCheckoutBacnetHandler pointCheckoutBacnetHandler,
                                          IPointCheckoutUpdateHelper<T> pointCheckoutUpdateHelper)
        {
            _pointCheckoutDbHandler = pointCheckoutDbHandler;
            _dataPointService = dataPointService;
            _controllerService = controllerService;
            _pointCheckoutBacnetHandler = pointCheckoutBacnetHandler;
            _pointCheckoutUpdateHelper = pointCheckoutUpdateHelper;

            // Subscribing here means every instance relays the handler's notifications from
            // construction on; nothing in this class ever unsubscribes.
            pointCheckoutBacnetHandler.PointCheckoutPropertiesReceived += OnPropertiesReceived;

        }

        #endregion Contructor

        #region Event

        /// <summary>
        /// Raised with the same event args the handler supplied, but with this coordinator as the
        /// sender.
        /// </summary>
        public event EventHandler<EventArgs<PointEntityModel>> PointCheckoutPropertiesRecieved;

        #endregion Event

        #region Public API
        public PointEntityModel GetPointCheckoutProperties(int pointId, CheckoutType checkoutType, bool isControllerOnline, UInt32 objectId)
        {
            // Only ControllerId and ControllerInstanceNumber are read from the stored record; the
            // rest of the new core model keeps its defaults.
            T PointCheckoutCoreModel = _pointCheckoutDbHandler.GetPointCheckoutProperties(pointId, checkoutType);
            EventEnrollmentCoreModel pointCheckoutCoreModel = new EventEnrollmentCoreModel();
            pointCheckoutCoreModel.ControllerId = PointCheckoutCoreModel.ControllerId;
            pointCheckoutCoreModel.ControllerInstanceNumber = PointCheckoutCoreModel.ControllerInstanceNumber;
            // The instance id comes from the caller's objectId rather than from the stored record,
            // then is cast from the helper's result to int.
            pointCheckoutCoreModel.InstanceId = (int)Common.BacnetObjectHelper.GetInstanceId(objectId);
            PointEntityModel pointCheckoutEntityModel = MapPointCheckoutCoreModelToPointCheckoutEntityModel(pointId, pointCheckoutCoreModel);
            // Offline callers still get the mapped model back, but no device read is requested.
            if (isControllerOnline)
            {
                _pointCheckoutBacnetHandler.ReadPointCheckoutPropertiesFromController(pointCheckoutEntityModel);
            }
            // Returned whether or not a read was requested.
            return pointCheckoutEntityModel;
        }

        /// <summary>
        /// The point type is always fixed to event enrollment here, whatever checkoutType was
        /// passed to the caller.
        /// </summary>
        private PointEntityModel MapPointCheckoutCoreModelToPointCheckoutEntityModel(int pointId, EventEnrollmentCoreModel pointCheckoutCoreModel)
        {
            PointEntityModel entityModel = new PointEntityModel();
            PointEntityCommon entityModelCommonData = new PointEntityCommon
            {
                ControllerInstanceNumber = pointCheckoutCoreModel.ControllerInstanceNumber,
                PointInstanceId = pointCheckoutCoreModel.InstanceId,
                PointId = pointId,
                PointType = BacnetCommunicationFramework.Interfaces.BacnetObjects.BacnetObjectType.OBJECT_EVENT_ENROLLMENT,
                ControllerId = pointCheckoutCoreModel.ControllerId
            };
            entityModel.PointEntityCommonData = entityModelCommonData;
            // The property list is derived from the core model object by AttributeProcessor, so
            // any fields left at default are part of its input.
            List<EntityPropertyModel> listOfProperties = AttributeProcessor.GetListOfEntityPropertyModel(pointCheckoutCoreModel);
            entityModel.ListOfPropertyDetailsModel = listOfProperties;
            return entityModel;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Re-raises the handler's event to this class's subscribers; the null check means the
        /// notification is dropped when nobody is subscribed.
        /// </summary>
        public void OnPropertiesReceived(object sender, EventArgs<PointEntityModel> e)
        {
            if (PointCheckoutPropertiesRecieved != null)
            {
                PointCheckoutPropertiesRecieved(this, e);
            }
        }
        #endregion Private Methods
    }
}
