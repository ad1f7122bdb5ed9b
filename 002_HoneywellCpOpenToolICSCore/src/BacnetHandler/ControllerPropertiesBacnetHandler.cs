/*
 * Reads a controller's BACnet properties and publishes the values that come back.
 * ReadControllerPropertiesFromController builds one read request from the model's Controller- and
 * Instance-sourced entries and sends it. The request's callback records the requesting model in
 * _modelsByResponse and then queues the response. The queued action runs ProcessResponse through
 * BackgroundTaskExecutor; ProcessResponse writes values or error texts into the matching model
 * entries and raises ControllerPropertiesReceived with a copy trimmed to the returned properties.
 * _modelsByResponse is locked on both sides because the callback and ProcessResponse both use it.
 */
using System;
using Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Interfaces;
using Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Interfaces.BacnetObjects;
using Honeywell.CPOpen.Tool.ICS.Core;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Logger;
using System.Collections.Generic;
using System.Linq;

namespace Honeywell.CpOpen.Tool.ICS.Core.BacnetHandler
{
    public class ControllerPropertiesBacnetHandler : IControllerPropertiesBacnetHandler
    {
        private readonly IAsynchronousBacnetRequestSender _asynchronousBacnetRequestSender;
        private IQueuedProcessor<BacnetReadWriteRequestCallBackData> _readResponseQueueHandler;
        /// <summary>
        /// Model passed to the most recent read call. ProcessResponse uses it only when a response
        /// has no entry in _modelsByResponse.
        /// </summary>
        internal ControllerEntityModel _currentControllerEntityModel;
        /// <summary>
        /// Maps each response object to the model whose read produced it, so overlapping reads for
        /// different controllers update their own models. ProcessResponse removes each entry as it
        /// consumes it.
        /// </summary>
        private readonly Dictionary<BacnetReadWriteRequestCallBackData, ControllerEntityModel> _modelsByResponse = new Dictionary<BacnetReadWriteRequestCallBackData, ControllerEntityModel>();

        public event EventHandler<EventArgs<ControllerEntityModel>> ControllerPropertiesReceived; 

        /// <summary>
        /// Constructor
        /// </summary>
        public ControllerPropertiesBacnetHandler(IAsynchronousBacnetRequestSender asynchronousBacnetRequestSender,
            IQueuedProcessorfactory queuedProcessorfactory)
        {
            _asynchronousBacnetRequestSender = asynchronousBacnetRequestSender;
            _readResponseQueueHandler = queuedProcessorfactory.Create<BacnetReadWriteRequestCallBackData>();
            _readResponseQueueHandler.AddActionToPerform(ReadPointPropertiesAction);
        }

        /// <summary>
        /// ReadPointPropertiesAction
        /// </summary>
        /// <param name="bacnetResponseCallBackData"></param>
        private void ReadPointPropertiesAction(BacnetReadWriteRequestCallBackData bacnetResponseCallBackData)
        {
            BackgroundTaskExecutor.Execute(() => this.ProcessResponse(bacnetResponseCallBackData));
        }

        /// <summary>
        /// Method to GetList of BacnetProperties to be Read
        /// </summary>
        /// <returns></returns>
        private IEnumerable<BacnetProperty> GetListOfPropertiesToRead(ControllerEntityModel controllerEntityModel)
        {
            var listOfBacnetPropertiesToRead = new List<BacnetProperty>();
            // Only entries whose Source is Controller or Instance are requested. For example, a
            // model with entries 85 (Controller), 77 (Instance) and one entry of another source
            // yields two BacnetProperty items, both addressed to the controller's object type and
            // instance number.
            var listOfBacNetPropertyAlreadyRead = controllerEntityModel.ListOfPropertyDetailsModel.Where((x) => x.Source == Source.Controller || x.Source == Source.Instance);

            var objectType = controllerEntityModel.ControllertEntityCommonData.ObjectType;
            var controllerId = (uint)controllerEntityModel.ControllertEntityCommonData.ControllerInstanceNumber;

            foreach (var listOfInstanceAndMetaDataProperty in listOfBacNetPropertyAlreadyRead)
            {
                var bacNetProperty = new BacnetProperty()
                {
                    PropertyId = listOfInstanceAndMetaDataProperty.BacnetPropertyId.ToUInt(),
                    ParentBacnetObjectType = objectType,
                    ParentObjectInstanceId = controllerId
                };
                listOfBacnetPropertiesToRead.Add(bacNetProperty);
            }
            return listOfBacnetPropertiesToRead;
        }

        /// <summary>
        /// Method to read Controller properties
        /// </summary>
        /// <param name="controllerEntityModel"></param>
        public void ReadControllerPropertiesFromController(ControllerEntityModel controllerEntityModel)
        {
            // Stored before the device lookup; a response that was not recorded against its own
            // read updates this model.
            _currentControllerEntityModel = controllerEntityModel;

            var bacnetRequest = new BacnetReadWriteRequest()
            {
                DeviceToSendRequest = this._asynchronousBacnetRequestSender.GetDevice((uint)controllerEntityModel.ControllertEntityCommonData.ControllerInstanceNumber),
                RequestedPropertiesToRead = GetListOfPropertiesToRead(controllerEntityModel),
                GetAllPropertiesFromController = true,
                Callback = data =>
                {
                    // The closure captures this call's model, so the response is paired with the
                    // model that requested it rather than whatever _currentControllerEntityModel
                    // holds when it is processed. A null response is still queued but gets no
                    // mapping.
                    if (data != null)
                    {
                        lock (_modelsByResponse)
                        {
                            _modelsByResponse[data] = controllerEntityModel;
                        }
                    }
                    this.ReadPointCheckoutPropertiesCallback(data);
                }
            };
            // With no device for this instance number nothing is sent, but
            // _currentControllerEntityModel has already been replaced.
            if (bacnetRequest.DeviceToSendRequest == null)
            {
                return;
            }
            // Call Read Properties from BACnet with optimized call
            _asynchronousBacnetRequestSender.SendReadPropertyRequest(bacnetRequest);
        }

        /// <summary>
        /// Once the point has been checked out, read all the properties.
        /// </summary>
        private void ReadPointCheckoutPropertiesCallback(BacnetReadWriteRequestCallBackData bacnetResponseCallBackData)
        {
            _readResponseQueueHandler.AddDataItemtoQueue(bacnetResponseCallBackData);

        }

        /// <summary>
        /// Method is used to process response
        /// </summary>
        /// <param name="bacnetResponseCallBackData"></param>
        internal void ProcessResponse(BacnetReadWriteRequestCallBackData bacnetResponseCallBackData)
        {
            // Materialised once because it is walked in the update loop and again for every entry
            // while filtering the copy.
            var bacnetProperties = bacnetResponseCallBackData.BacnetProperties.ToList();
            ControllerEntityModel model;
            lock (_modelsByResponse)
            {
                // Removing the mapping after lookup stops handled responses from piling up in the
                // dictionary. Unmapped responses fall back to the latest model, and with neither
                // there is nothing to update.
                if (_modelsByResponse.TryGetValue(bacnetResponseCallBackData, out model))
                {
                    _modelsByResponse.Remove(bacnetResponseCallBackData);
                }
                else
                {
                    model = _currentControllerEntityModel;
                }
            }
            if (model == null)
            {
                return;
            }

            foreach (var bacnetProperty in bacnetProperties)
            {
                var value = string.Empty;
                var isError = false;
                // An errored property stores a text built from its error class and code instead of
                // a value, and is flagged with IsError.
                if (bacnetProperty.IsError)
                {
                    value = BacNetErrorCodes.GetErrorString((int)bacnetProperty.ErrorClass, (int)bacnetProperty.ErrorCode);
                    isError = true;
                }
                else
                {
                    value = bacnetProperty.Value;
                    isError = false;
                }

                var internalListOfPropertyDetailsModels = model.ListOfPropertyDetailsModel;
                // Matched by property id only: the first entry with that id is updated, and
                // response properties with no matching entry are ignored.
                var property = internalListOfPropertyDetailsModels.FirstOrDefault(x => x.BacnetPropertyId == (long)bacnetProperty.PropertyId);
                if (property != null)
                {
                    property.Value = value;
                    property.IsError = isError;
                }
            }

            // The event carries a copy, so the stored model keeps all its entries. The filter
            // keeps every copied entry whose id appears in the response; for example, entries 85
            // and 77 with a response holding only 85 publish just the 85 entry.
            var copy = model.Copy();
            ///
            /// Get only properties that have been read from the controller
            /// 
            var items = copy.ListOfPropertyDetailsModel.Where(x => bacnetProperties.Select(y => y.PropertyId).Contains((uint)x.BacnetPropertyId)).ToList();
            copy.ListOfPropertyDetailsModel = items;
            if (ControllerPropertiesReceived != null)
            {
                ControllerPropertiesReceived(this, new EventArgs<ControllerEntityModel>(copy));
            }
        }
    }
}
