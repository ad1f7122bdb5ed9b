/*
 * Chooses the core checkout model from the point's database type and creates an event enrollment
 * coordinator for it through the IoC container. The view model is filled first from the database
 * answer, then, when the controller is online, the controller is asked for live values. Those
 * values arrive through the coordinator's event. _request links each read to its handler: answers
 * are applied only when they describe the event enrollment object of the point last read.
 */
using System;
using Honeywell.CpOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Interfaces.BacnetObjects;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.IoC;
using Honeywell.CPOpen.Tool.ICS.Presentation.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels;

namespace Honeywell.CPOpen.Tool.ICS.Presentation.Presenters
{
    /// <summary>
    /// Reads an event enrollment object through the event enrollment coordinator of the owning
    /// point's type, which gives the controller to ask.
    /// </summary>
    public class EventEnrollmentPresenter<TViewModel> : IEventEnrollmentPresenter<TViewModel>
        where TViewModel : EventEnrollmentBase, new()
    {
        private readonly IDataPointService _dataPointService;
        /// <summary>
        /// The common data of the last database answer, or null before the first read. Its instance
        /// ids are the key that incoming answers must match.
        /// </summary>
        private PointEntityCommon _request;

        public EventEnrollmentPresenter(IDataPointService dataPointService)
        {
            _dataPointService = dataPointService;
            PointCheckoutViewModel = new TViewModel();
        }

        public TViewModel PointCheckoutViewModel { get; }

        public void FillPointCheckoutProperties(int pointId, CheckoutType checkoutType, bool isControllerOnline, uint objectId)
        {
            // The point record is used without a null check, and its type id is cast straight to
            // DbPointType.
            switch ((DbPointType)_dataPointService.GetById(pointId).PointTypeId)
            {
                case DbPointType.AnalogInput:
                    Read<AiPointCheckoutCoreModel>(pointId, checkoutType, isControllerOnline, objectId);
                    break;
                case DbPointType.AnalogOutput:
                    Read<AoPointCheckoutCoreModel>(pointId, checkoutType, isControllerOnline, objectId);
                    break;
                case DbPointType.AnalogValue:
                    Read<AvPointCheckoutCoreModel>(pointId, checkoutType, isControllerOnline, objectId);
                    break;
                case DbPointType.BinaryInput:
                    Read<BiPointCheckoutCoreModel>(pointId, checkoutType, isControllerOnline, objectId);
                    break;
                case DbPointType.BinaryOutput:
                    Read<BoPointCheckoutCoreModel>(pointId, checkoutType, isControllerOnline, objectId);
                    break;
                case DbPointType.BinaryValue:
                    Read<BvPointCheckoutCoreModel>(pointId, checkoutType, isControllerOnline, objectId);
                    break;
                case DbPointType.MultiStateInput:
                    Read<MiPointCheckoutCoreModel>(pointId, checkoutType, isControllerOnline, objectId);
                    break;
                case DbPointType.MultiStateOutput:
                    Read<MoPointCheckoutCoreModel>(pointId, checkoutType, isControllerOnline, objectId);
                    break;
                case DbPointType.MultiStateValue:
                    Read<MvPointCheckoutCoreModel>(pointId, checkoutType, isControllerOnline, objectId);
                    break;
                case DbPointType.Accumulator:
                    Read<AccPointCheckoutCoreModel>(pointId, checkoutType, isControllerOnline, objectId);
                    break;
                default:
                    // Any point type other than the ten listed above throws before a coordinator
                    // is created.
                    throw new NotSupportedException("Point " + pointId + " has no event enrollment");
            }
        }

        private void Read<TCore>(int pointId, CheckoutType checkoutType, bool isControllerOnline, uint objectId) where TCore : PointCheckoutCoreModelBase
        {
            // The handler is added on every Read and never removed. Answers from every coordinator
            // it was added to reach OnPropertiesReceived, which filters them by _request.
            var coordinator = InversionOfControlWrapper.GetInstance().Create<IEventEnrollmentCoordinator<TCore>>();
            coordinator.PointCheckoutPropertiesRecieved += OnPropertiesReceived;
            // With false the coordinator returns the database values directly. Those values set
            // _request before any live answer can be matched.
            PointEntityModel request = coordinator.GetPointCheckoutProperties(pointId, checkoutType, false, objectId);
            _request = request.PointEntityCommonData;
            // At first only the common data of the database answer goes into the view model.
            PointCheckoutViewModel.Update(new PointEntityModel { PointEntityCommonData = _request });
            if (isControllerOnline)
            {
                // The return value of the online call is ignored; the live values come back
                // through PointCheckoutPropertiesRecieved.
                coordinator.GetPointCheckoutProperties(pointId, checkoutType, true, objectId);
            }
        }

        private void OnPropertiesReceived(object sender, EventArgs<PointEntityModel> e)
        {
            PointEntityCommon common = e.Value.PointEntityCommonData;
            // For example, a request for instance 3 on controller 1200 accepts only
            // OBJECT_EVENT_ENROLLMENT 3 from controller 1200. Answers for other objects, or any
            // answer that arrives before the first read, are ignored.
            if (_request != null
                && common.PointType == BacnetObjectType.OBJECT_EVENT_ENROLLMENT
                && common.PointInstanceId == _request.PointInstanceId
                && common.ControllerInstanceNumber == _request.ControllerInstanceNumber)
            {
                PointCheckoutViewModel.Update(e.Value);
            }
        }
    }
}
