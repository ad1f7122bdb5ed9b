/*
 * Reads a BACnet point's properties from its controller, publishes the values, and writes single
 * property values back. ReadPointCheckoutPropertiesFromController sends one read for the model's
 * Controller- and Instance-sourced entries and records the request ids it gets back. Responses are
 * queued and passed through BackgroundTaskExecutor to ProcessResponse, which ignores unrecorded
 * ids, updates _currentPointEntityModel and raises PointCheckoutPropertiesReceived with a trimmed
 * copy. The gated refresh relies on _isPointResponding, which ProcessResponse sets, and
 * UpdatePointCheckoutProperty's outcome arrives through WritePropertyCallback as
 * OnWriteAcknowledgementReceived.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Interfaces;
using Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Interfaces.BacnetObjects;
using Honeywell.CpOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Core;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Logger;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;

namespace Honeywell.CpOpen.Tool.ICS.Core.BacnetHandler
{
    /// <summary>
    /// encapsulate point checkout.
    /// </summary>
    public class PointCheckoutBacnetHandler : IPointCheckoutBacnetHandler
    {
        private readonly IAsynchronousBacnetRequestSender _asynchronousBacnetRequestSender;

        private IQueuedProcessor<BacnetReadWriteRequestCallBackData> _readResponseQueueHandler;
        /// <summary>
        /// Holds the ids returned by every sent read; only Clear removes them. After the first read
        /// IsEmpty stays false until Clear runs, and responses whose id is not in the bag are
        /// ignored.
        /// </summary>
        internal ConcurrentBag<Int32> _requestIds = new ConcurrentBag<int>();

        /// <summary>
        /// Object for locking thread.
        /// </summary>
        private static readonly object LockObject = new object();

        /// <summary>
        /// The model that responses update. Every read or write call replaces it, so a response
        /// processed after a later call updates the newer model.
        /// </summary>
        internal PointEntityModel _currentPointEntityModel;
        /// <summary>
        /// ProcessResponse sets this to true when a response has no error with one of the codes
        /// checked in HasErrors. Each gated refresh that sends a read resets it to false.
        /// </summary>
        internal Boolean _isPointResponding;
        public event EventHandler<EventArgs<PointEntityModel>> PointCheckoutPropertiesReceived;

        public event EventHandler<EventArgs<WriteResult>> OnWriteAcknowledgementReceived;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="asynchronousBacnetRequestSender"></param>
        /// <param name="queuedProcessorfactory"></param>
        public PointCheckoutBacnetHandler(IAsynchronousBacnetRequestSender asynchronousBacnetRequestSender,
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
        private IEnumerable<BacnetProperty> GetListOfPropertiesToRead(PointEntityModel pointEntityModel)
        {
            var listOfBacnetPropertiesToRead = new List<BacnetProperty>();
            // Uses the same selection as a controller read, but each request also carries the
            // entry's ArrayIndex and is addressed to the point's object type and instance id.
            var listOfBacNetPropertyAlreadyRead = pointEntityModel.ListOfPropertyDetailsModel.Where((x) => x.Source == Source.Controller || x.Source == Source.Instance);

            var objectType = pointEntityModel.PointEntityCommonData.PointType;
            var controllerId = (uint)pointEntityModel.PointEntityCommonData.PointInstanceId;

            foreach (var listOfInstanceAndMetaDataProperty in listOfBacNetPropertyAlreadyRead)
            {
                var bacNetProperty = new BacnetProperty()
                {
                    PropertyId = listOfInstanceAndMetaDataProperty.BacnetPropertyId.ToUInt(),
                    ParentBacnetObjectType = objectType,
                    ParentObjectInstanceId = controllerId,
                    ArrayIndex = listOfInstanceAndMetaDataProperty.ArrayIndex
                };
                listOfBacnetPropertiesToRead.Add(bacNetProperty);
            }
            return listOfBacnetPropertiesToRead;
        }

        /// <summary>
        /// Refereshes the point properties from controller, targetted for refereshing opc ites.
        /// </summary>
        /// <param name="pointEntityModel"></param>
        public void RefreshPointPropertiesOnlyIfPreviousRequestIsAcknowledged(PointEntityModel pointEntityModel)
        {
            // LockObject is static, so this check is serialised across all handler instances and
            // against ProcessResponse setting the flag.
            lock (LockObject)
            {
                // A read goes out when the last processed response had none of the listed errors,
                // or when no ids are recorded. Resetting the flag makes later calls wait: after
                // one read with no clean response, further calls send nothing until a clean
                // response arrives or Clear runs.
                if (_isPointResponding || _requestIds.IsEmpty)
                {
                    _isPointResponding = false;
                    this.ReadPointCheckoutPropertiesFromController(pointEntityModel);
                }
            }
        }

        /// <summary>
        /// Method to read Point Checkout properties
        /// </summary>
        /// <param name="pointEntityModel"></param>
        public void ReadPointCheckoutPropertiesFromController(PointEntityModel pointEntityModel)
        {
            // Replaced before the device lookup, so it changes even when no request is sent.
            this._currentPointEntityModel = pointEntityModel;

            var bacnetRequest = new BacnetReadWriteRequest()
            {
                DeviceToSendRequest = _asynchronousBacnetRequestSender.GetDevice((uint)pointEntityModel.PointEntityCommonData.ControllerInstanceNumber),
                RequestedPropertiesToRead = GetListOfPropertiesToRead(pointEntityModel),
                GetAllPropertiesFromController = true,
                Callback = this.ReadPointCheckoutPropertiesCallback
            };
            if (bacnetRequest.DeviceToSendRequest == null)
            {
                return;
            }
            // Call Read Properties from BACnet with optimized call
            var requestIds = _asynchronousBacnetRequestSender.SendReadPropertyRequest(bacnetRequest);
            // Recording these ids is what lets ProcessResponse accept the responses to this read.
            foreach (var requestId in requestIds)
            {
                _requestIds.Add(requestId);
            }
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
            // Any exception during processing is logged through Logger.Fatal and not rethrown, and
            // the event is not raised for that response.
            try
            {
                if (bacnetResponseCallBackData == null)
                {
                    return;
                }
                // Responses to ids that were never recorded, or that Clear has removed, stop here.
                if (!this._requestIds.Contains(bacnetResponseCallBackData.RequestId))
                {
                    return;
                }
                if (bacnetResponseCallBackData.BacnetProperties == null)
                {
                    return;
                }
                // Null entries are dropped before the error check and the updates.
                var bacnetProperties = bacnetResponseCallBackData.BacnetProperties.Where(x => x != null).ToList();
                if (_currentPointEntityModel == null)
                {
                    return;
                }

                lock (LockObject)
                {


                    // This only ever sets the flag. A response with listed errors leaves it
                    // unchanged rather than clearing it.
                    if (!HasErrors(bacnetProperties))
                    {
                        _isPointResponding = true;
                    }
                }

                foreach (var bacnetProperty in bacnetProperties)
                {
                    var value = string.Empty;
                    var isError = false;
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
                    // When the entry list is null, updates are skipped but the event below is
                    // still raised.
                    if (_currentPointEntityModel.ListOfPropertyDetailsModel == null)
                    {
                        continue;
                    }
                    var internalListOfPropertyDetailsModels = _currentPointEntityModel.ListOfPropertyDetailsModel;
                    // Matches on both property id and array index, so each element of an array
                    // property updates its own entry.
                    var property =
                        internalListOfPropertyDetailsModels.FirstOrDefault(
                            x => x.BacnetPropertyId == (long)bacnetProperty.PropertyId && x.ArrayIndex == bacnetProperty.ArrayIndex);

                    if (property != null)
                    {
                        property.Value = value;
                        property.IsError = isError;
                    }
                }

                // The copy is filtered by property id alone, so entries for every array index of a
                // returned id are kept. For example, indexes 1 and 2 of an id both stay even if
                // only index 1 was returned.
                var copy = _currentPointEntityModel.Copy();
                if (copy.ListOfPropertyDetailsModel != null)
                {
                    ///
                    /// Get only properties that have been read from the controller
                    /// 

                    var items =
                        copy.ListOfPropertyDetailsModel.Where(
                            x => bacnetProperties.Select(y => y.PropertyId).Contains((uint)x.BacnetPropertyId)).ToList();

                    copy.ListOfPropertyDetailsModel = items;
                }
                if (PointCheckoutPropertiesReceived != null)
                {
                    PointCheckoutPropertiesReceived(this, new EventArgs<PointEntityModel>(copy));
                }
            }
            catch (Exception ex)
            {
                Logger.Fatal("PointSummary", () => string.Format("PointCheckoutBacnetHandler : ProcessResponse End - Message: {0}\n Stacktrace: {1} at time {2}", ex.Message, ex.StackTrace,
                                            TimeProvider.GetCurrentTime()));
            }
        }

        /// <summary>
        /// Has the point properties contains bacnet errors defining that point is not responding
        /// </summary>
        /// <param name="bacnetProperties"></param>
        /// <returns></returns>
        private static bool HasErrors(List<BacnetProperty> bacnetProperties)
        {
            // True when any property is in error with one of these four codes. Errors with other
            // codes do not stop _isPointResponding from being set.
            return bacnetProperties.Any(x => x.IsError && (x.ErrorCode == 2u ||
                                                           x.ErrorCode == 3u ||
                                                           x.ErrorCode == 30u ||
                                                           x.ErrorCode == 255u));
        }

        /// <summary>
        /// Method is used to update property to controller.
        /// </summary>
        /// <param name="pointEntityModel"></param>
        public void UpdatePointCheckoutProperty(PointEntityModel pointEntityModel)
        {

            // A write also replaces _currentPointEntityModel, so read responses processed
            // afterwards update this model.
            this._currentPointEntityModel = pointEntityModel;
            var device = _asynchronousBacnetRequestSender.GetDevice((uint)pointEntityModel.PointEntityCommonData.ControllerInstanceNumber);
            if (device == null)
            {
                return;
            }
            var bacnetRequest = new BacnetReadWriteRequest()
            {
                DeviceToSendRequest = device,
                RequestedPropertiesToWrite = GetBacnetPropertyToWrite(pointEntityModel),
                Callback = this.WritePropertyCallback
            };
            _asynchronousBacnetRequestSender.SendWritePropertyRequest(bacnetRequest);

        }

        /// <summary>
        /// Only the first returned property decides the outcome, and First throws on an empty list.
        /// On failure the result carries that property's id, name, value and read-only state; on
        /// success it carries only the status.
        /// </summary>
        internal void WritePropertyCallback(BacnetReadWriteRequestCallBackData bacnetReadWriteRequestCallBackData)
        {
            WriteResult writeResult = new WriteResult();

            BacnetProperty bacnetProperty = bacnetReadWriteRequestCallBackData.BacnetProperties.First();

            if (bacnetProperty.IsError)
            {
                writeResult.WriteStatusData = WriteStatus.Failure;
                writeResult.EntityPropertyModel = new EntityPropertyModel()
                {
                    BacnetPropertyId = (int)bacnetProperty.PropertyId,
                    IsEditable = bacnetProperty.IsReadOnly ? IsEditable.False : IsEditable.True,
                    IsError = bacnetProperty.IsError,
                    Name = bacnetProperty.Name,
                    Value = bacnetProperty.Value
                };
            }
            else
            {
                writeResult.WriteStatusData = WriteStatus.Success;
            }

            if (OnWriteAcknowledgementReceived != null)
            {
                OnWriteAcknowledgementReceived(this, new EventArgs<WriteResult>(writeResult));
            }
        }

        /// <summary>
        /// Get bacnet property to write for PointEntityModel
        /// </summary>
        /// <param name="pointEntityModel"></param>
        /// <returns></returns>
        private IEnumerable<BacnetProperty> GetBacnetPropertyToWrite(PointEntityModel pointEntityModel)
        {
            // Only the model's first entry is written, and First throws if the list is empty.
            // Value is sent in its string form.
            EntityPropertyModel entityPropertyModel = pointEntityModel.ListOfPropertyDetailsModel.First();
            var objectType = pointEntityModel.PointEntityCommonData.PointType;
            var controllerId = (uint)pointEntityModel.PointEntityCommonData.PointInstanceId;

            var bacnetProperty = new BacnetProperty()
                                    {
                                        PropertyId = entityPropertyModel.BacnetPropertyId.ToUInt(),
                                        ParentBacnetObjectType = objectType,
                                        ParentObjectInstanceId = controllerId,
                                        Value = entityPropertyModel.Value.ToString(),
                                        ArrayIndex = entityPropertyModel.ArrayIndex
                                    };

            List<BacnetProperty> listOfBacnetPropertyToWrite = new List<BacnetProperty>() { bacnetProperty };
            return listOfBacnetPropertyToWrite;

        }

        /// <summary>
        /// Method to clear requid ids while moving to active nav.
        /// </summary>
        public void Clear()
        {
            // Ids are taken one at a time until the bag is empty. Afterwards gated refreshes are
            // allowed again and responses to earlier reads are ignored.
            while (!_requestIds.IsEmpty)
            {
                Int32 id;
                _requestIds.TryTake(out id);
            }
        }
    }
}
