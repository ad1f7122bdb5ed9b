/*
 * Requests online controller properties and passes the replies on. ReadControllerOnlineProperties
 * maps a core model into a ControllerEntityModel, with ids in its common data and a property list
 * from AttributeProcessor, and hands it to the BACnet handler. The handler's
 * ControllerPropertiesReceived event is subscribed in the constructor and re-raised through this
 * class's own event. The subscription also keeps a reference to the coordinator inside the
 * handler.
 */
using System;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;

namespace Honeywell.CPOpen.Tool.ICS.Core.Service
{
    public class ControllerPropertiesCoordinator : IControllerPropertiesCoordinator
    {
        private readonly IControllerPropertiesBacnetHandler _controllerPropertiesBacnetHandler;

        /// <summary>
        /// Raised with the handler's event args, but with this coordinator as the sender.
        /// </summary>
        public event EventHandler<EventArgs<ControllerEntityModel>> controllerPropertiesRecieved;
 
        public ControllerPropertiesCoordinator(IControllerPropertiesBacnetHandler controllerPropertiesBacnetHandler)
        {
            this._controllerPropertiesBacnetHandler = controllerPropertiesBacnetHandler;
            // Subscribed once per instance and never removed, so each coordinator relays replies
            // for as long as the handler holds it.
            _controllerPropertiesBacnetHandler.ControllerPropertiesReceived += ControllerPropertiesReceived;
        }

        /// <summary>
        /// Relays the handler's notification; when nobody is subscribed, the null check drops it.
        /// </summary>
        private void ControllerPropertiesReceived(object sender, EventArgs<ControllerEntityModel> e)
        {
            if (controllerPropertiesRecieved != null)
            {
                controllerPropertiesRecieved(this, e);
            }
        }


        /// <summary>
        /// Sends the read request and returns at once without a result; this method hands back no
        /// property values.
        /// </summary>
        public void ReadControllerOnlineProperties(BaseControllerPropertiesCoreModel controllerPropertiesCoreModel)
        {
            var controllerPropertiesEntityModel = MapPointCheckoutCoreModelToPointCheckoutEntityModel(controllerPropertiesCoreModel);
            this._controllerPropertiesBacnetHandler.ReadControllerPropertiesFromController(controllerPropertiesEntityModel);
        }

        private ControllerEntityModel MapPointCheckoutCoreModelToPointCheckoutEntityModel(BaseControllerPropertiesCoreModel controllerPropertiesCoreModel)
        {
            ControllerEntityModel entityModel = new ControllerEntityModel();

            // The core model's InstanceId becomes the controller instance number, while
            // ControllerId is copied across as it is.
            var entityModelCommonData = new ControllerEntityCommon()
            {
                ControllerInstanceNumber = controllerPropertiesCoreModel.InstanceId,
                ControllerId = controllerPropertiesCoreModel.ControllerId
            };
            entityModel.ControllertEntityCommonData = entityModelCommonData;
            // The property list is derived from the core model object itself, so its field values
            // at call time set what is asked of the controller.
            var listOfProperties = AttributeProcessor.GetListOfEntityPropertyModel(controllerPropertiesCoreModel);
            entityModel.ListOfPropertyDetailsModel = listOfProperties;
            return entityModel;
        }
    }
}
