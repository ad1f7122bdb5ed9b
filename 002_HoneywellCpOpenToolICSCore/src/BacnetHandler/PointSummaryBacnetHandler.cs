/*
 * Reads and writes BACnet properties of points through an asynchronous request sender and reports
 * the outcome only through events. Per-point reads are tracked by request id in two concurrent
 * dictionaries. Their replies pass through a queued processor and a background task into
 * ProcessResponse, which raises one event per point. A batched read for the points of one
 * controller splits the properties into messages of at most 16 and sends them one message at a
 * time, gathering values until every sent id has answered. A batched write tracks each property
 * until its reply arrives. Both batches share one countdown timer, whose ReachedZero handler is
 * swapped between the read and write timeouts, and their state is guarded by a single lock.
 */
using Amoenus.PclTimer;
using Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Interfaces;
using Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Interfaces.BacnetObjects;
using Honeywell.CPOpen.Tool.ICS.Core;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CpOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Logger;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;

namespace Honeywell.CpOpen.Tool.ICS.Core.BacnetHandler
{
    public class PointSummaryBacnetHandler : IPointSummaryBacnetHandler
    {
        private readonly IAsynchronousBacnetRequestSender _asynchronousBacnetRequestSender;
        /// <summary>
        /// Maps each id returned by SendReadPropertyRequest to the point whose properties that
        /// request reads. Entries are removed when a successful reply is processed, or when
        /// IsAnyExistingRequestPendingForPoint finds them older than MaxRequestTimeout.
        /// ProcessResponse uses membership here to tell per-point replies from batch replies.
        /// </summary>
        internal ConcurrentDictionary<int, PointEntityModel> _requestResponseMapper;
        /// <summary>
        /// Send time per request id, kept beside _requestResponseMapper so stale entries can be
        /// expired after MaxRequestTimeout milliseconds.
        /// </summary>
        internal ConcurrentDictionary<int, DateTime> _requestTimeSentMapper;
        /// <summary>
        /// Ids of the batch read message now in flight. Only one message is sent at a time, so this
        /// holds the ids of the current message only. A batch counts as busy while this list or the
        /// queue of unsent messages is non-empty.
        /// </summary>
        internal List<int> _sentRequestsForSingleProperty = new List<int>();
        /// <summary>
        /// Properties of the batch write still waiting for a reply, matched by object type,
        /// instance id and property id.
        /// </summary>
        internal List<BacnetProperty> _sentWriteRequests = new List<BacnetProperty>();
        /// <summary>
        /// Result of the current batch write; reset to true when a batch starts and set to false by
        /// any reply flagged as an error.
        /// </summary>
        private bool _writeStatus = true;
        /// <summary>
        /// Batch read messages not yet sent, each with at most MaxPropertiesCountPerMessage
        /// properties.
        /// </summary>
        private Queue<BacnetReadWriteRequest> _requestDataForRPM;
        /// <summary>
        /// Values gathered for the current batch read, one model per property; null until the first
        /// batch reply is handled.
        /// </summary>
        private List<PointEntityModel> _responseDataForRPM;
        /// <summary>
        /// All read replies pass through this processor before they are handled; its action is
        /// registered in the constructor.
        /// </summary>
        private IQueuedProcessor<BacnetReadWriteRequestCallBackData> _readResponseQueueHandler;
        /// <summary>
        /// Static, so the lock is shared by every handler instance and their batch work is
        /// serialized against each other.
        /// </summary>
        private static readonly object LockObject = new object();
        /// <summary>
        /// Sixty seconds, used both as the batch timer duration and as the age after which a
        /// per-point request is treated as lost.
        /// </summary>
        private const int MaxRequestTimeout = 60000;
        /// <summary>
        /// For example, 40 properties are sent as messages of 16, 16 and 8.
        /// </summary>
        private const int MaxPropertiesCountPerMessage = 16;
        /// <summary>
        /// One timer serves both kinds of batch; which timeout it reports depends on the handler
        /// attached when it was last restarted.
        /// </summary>
        internal CountDownTimer _timeoutTimer;

        public event EventHandler<EventArgs<PointEntityModel>> PointPropertiesReceieved;
        public event EventHandler<EventArgs<Dictionary<int, ErrorDetails>>> PointPropertiesReceievedError;
        public event EventHandler<EventArgs<List<PointEntityModel>>> PropertyValuesForPointsReceived;
        public event EventHandler PropertyValuesForPointsTimedOut;
        public event EventHandler<EventArgs<bool>> WritePropertyValuesCompleted;
        public event EventHandler WritePropertyValuesTimedOut;
        public event EventHandler<EventArgs<WriteResult>> WritePropertyCompleted;

        /// <summary>
        /// The queued processor is created here and given ReadPointPropertiesAction, so every read
        /// reply reaches OnResponseRecieved through it.
        /// </summary>
        public PointSummaryBacnetHandler(IAsynchronousBacnetRequestSender asynchronousBacnetRequestSender, IQueuedProcessorfactory queuedProcessorfactory)
        {
            _asynchronousBacnetRequestSender = asynchronousBacnetRequestSender;
            _requestResponseMapper = new ConcurrentDictionary<int, PointEntityModel>();
            _requestTimeSentMapper = new ConcurrentDictionary<int, DateTime>();
            _readResponseQueueHandler = queuedProcessorfactory.Create<BacnetReadWriteRequestCallBackData>();
            _readResponseQueueHandler.AddActionToPerform(ReadPointPropertiesAction);
        }

        private void ReadPointPropertiesAction(BacnetReadWriteRequestCallBackData callbackData)
        {
            OnResponseRecieved(callbackData);
        }

        /// <summary>
        /// Sends one read request per point and records the returned ids so replies can be matched
        /// back to the point. Points with a pending request or an unknown controller are skipped
        /// without notice. Any exception is rethrown as a BaseException carrying a user-facing
        /// message.
        /// </summary>
        public void ReadPointSummaryProperties(List<PointEntityModel> listOfPointSummaryEntityModel)
        {
            try
            {
                // An empty list returns before anything is logged or sent.
                if (listOfPointSummaryEntityModel.Count <= 0)
                {
                    return;
                }

                foreach (var pointEntityModel in listOfPointSummaryEntityModel)
                {
                    // A point is not read twice at once. A stale pending entry is dropped inside
                    // this check, so that point is read again.
                    if (IsAnyExistingRequestPendingForPoint(pointEntityModel))
                    {
                        continue;
                    }

                    // The device is looked up while the request is built, so the null check below
                    // works on the built request.
                    var bacnetPropertiesRequest = new BacnetReadWriteRequest
                                                  {
                                                      DeviceToSendRequest = _asynchronousBacnetRequestSender.GetDevice((uint)pointEntityModel.PointEntityCommonData.ControllerInstanceNumber),
                                                      RequestedPropertiesToRead = GetListOfPropertiesToRead(pointEntityModel),
                                                      GetAllPropertiesFromController = true,
                                                      Callback = ReadPointSummaryPropertiesCallBack
                                                  };
                    if (bacnetPropertiesRequest.DeviceToSendRequest == null)
                    {
                        continue;
                    }

                    // One request can yield several ids; each id is mapped to the same point
                    // below.
                    var requestIds = _asynchronousBacnetRequestSender.SendReadPropertyRequest(bacnetPropertiesRequest);

                    UpdateRequestResponseMapper(requestIds, pointEntityModel);
                }
                Logger.Debug("PointSummary", () => "PointSummaryBacnetHandler : ReadPointSummaryProperties: End " + TimeProvider.GetCurrentTime());
            }
            catch (Exception e)
            {
                throw new BaseException(e.Message, "Failed to load point summary.Try again later.");
            }
        }

        /// <summary>
        /// Starts a batched read of the points of one controller. It returns false when a batch is
        /// already running, the list is null, the points span more than one controller or the
        /// device is unknown. It returns true once the first message is sent, or at once when there
        /// is nothing to read.
        /// </summary>
        public bool ReadPointSummaryPropertiesForPoints(List<PointEntityModel> listOfPointSummaryEntityModel)
        {
            try
            {
                if ((_sentRequestsForSingleProperty != null && _sentRequestsForSingleProperty.Count > 0) ||
                    (_requestDataForRPM != null && _requestDataForRPM.Count > 0))
                {
                    //point data for points is getting read
                    return false;
                }
                if (listOfPointSummaryEntityModel == null)
                {
                    return false;
                }

                // Every point must share the first point's controller number; a mixed list is
                // refused below.
                var devInstanceNumber = (uint)listOfPointSummaryEntityModel[0].PointEntityCommonData.ControllerInstanceNumber;
                foreach (var pointEntityModel in listOfPointSummaryEntityModel)
                {
                    if (devInstanceNumber != pointEntityModel.PointEntityCommonData.ControllerInstanceNumber)
                    {
                        return false;
                    }
                }
                var device = _asynchronousBacnetRequestSender.GetDevice(devInstanceNumber);
                if (device == null)
                {
                    return false;
                }
                // Cleared only once the read goes ahead, so a refused call leaves the results of a
                // read still in progress.
                _responseDataForRPM = null;
                _requestDataForRPM = new Queue<BacnetReadWriteRequest>();
                var listOfPropertiesToRead = new List<BacnetProperty>();

                foreach (var pointEntityModel in listOfPointSummaryEntityModel)
                {
                    listOfPropertiesToRead.AddRange(GetListOfPropertiesToRead(pointEntityModel));
                }

                var index = 0;

                // Chunking trace with 40 properties: index 0 takes GetRange(0,16), index 1 takes
                // (16,16), index 2 takes (32, Min(8,16)=8), and at index 3 the test 40 > 48 fails.
                while (listOfPropertiesToRead.Count > index * MaxPropertiesCountPerMessage)
                {
                    var bacnetPropertiesRequest = new BacnetReadWriteRequest
                    {
                        DeviceToSendRequest = device,
                        RequestedPropertiesToRead = listOfPropertiesToRead.GetRange(index * MaxPropertiesCountPerMessage, Math.Min(listOfPropertiesToRead.Count - (index * MaxPropertiesCountPerMessage), MaxPropertiesCountPerMessage)),
                        GetAllPropertiesFromController = true,
                        Callback = ReadPointSummaryPropertiesCallBack
                    };
                    index++;
                    // The loop condition ensures each range starts inside the list, so every chunk
                    // built here has at least one property.
                    if (bacnetPropertiesRequest.RequestedPropertiesToRead.Any())
                    {
                        _requestDataForRPM.Enqueue(bacnetPropertiesRequest);    
                    }

                }

                // No point had a CP_OPEN or HPM property. The completion event is raised
                // synchronously with an empty list, and no timer is started.
                if (_requestDataForRPM.Count == 0)
                {
                    if (PropertyValuesForPointsReceived != null)
                    {
                        PropertyValuesForPointsReceived(this, new EventArgs<List<PointEntityModel>>(new List<PointEntityModel>()));
                    }
                    return true;
                }

                // Only the first message goes out here; ProcessResponse sends the next one when
                // every id of the current message has answered. The timer is started once, so the
                // 60 seconds cover the whole batch, not each message.
                SendRequestForRPM();
                RestartTimerForReadProperty(MaxRequestTimeout);
                Logger.Debug("PointSummary", () => "PointSummaryBacnetHandler : ReadPointSummaryPropertyForPoints: End " + TimeProvider.GetCurrentTime());
                return true;
            }
            catch (Exception e)
            {
                throw new BaseException(e.Message, "Failed to load point summary.Try again later.");
            }

        }

        /// <summary>
        /// Takes one message from the queue and records its ids. With the queue empty nothing is
        /// added, which lets ProcessResponse see the id list stay empty and treat the batch as
        /// finished.
        /// </summary>
        private void SendRequestForRPM()
        {
            if (_requestDataForRPM != null && _requestDataForRPM.Any())
            {
                var request = _requestDataForRPM.Dequeue();
                _sentRequestsForSingleProperty.AddRange(_asynchronousBacnetRequestSender.SendReadPropertyRequest(request));
            }
        }

        /// <summary>
        /// Reuses the shared timer by detaching the write timeout handler and attaching the read
        /// one. Removing a handler that is not attached has no effect.
        /// </summary>
        private void RestartTimerForReadProperty(uint timeout)
        {
            var time = TimeSpan.FromMilliseconds(timeout);
            if (_timeoutTimer != null)
            {
                _timeoutTimer.Stop();
                _timeoutTimer.ReachedZero -= OnWriteTimerReachedZero;
                _timeoutTimer.ReachedZero += OnReadTimerReachedZero;
                // The remaining time is reset to the full timeout before the timer starts again.
                _timeoutTimer.CurrentTime = time;
            }
            else
            {
                _timeoutTimer = new CountDownTimer(time);
                _timeoutTimer.ReachedZero += OnReadTimerReachedZero;
            }
            _timeoutTimer.Start();
        }

        /// <summary>
        /// Mirror of RestartTimerForReadProperty, swapping the read timeout handler for the write
        /// one.
        /// </summary>
        private void RestartTimerForWriteProperties(uint timeout)
        {
            var time = TimeSpan.FromMilliseconds(timeout);
            if (_timeoutTimer != null)
            {
                _timeoutTimer.Stop();
                _timeoutTimer.ReachedZero -= OnReadTimerReachedZero;
                _timeoutTimer.ReachedZero += OnWriteTimerReachedZero;
                _timeoutTimer.CurrentTime = time;
            }
            else
            {
                _timeoutTimer = new CountDownTimer(time);
                _timeoutTimer.ReachedZero += OnWriteTimerReachedZero;
            }
            _timeoutTimer.Start();
        }

        /// <summary>
        /// Detaches itself so it reports at most once per restart. It acts only if batch read ids
        /// are still outstanding. Clearing the ids and both queues means late replies no longer
        /// match the list and are dropped.
        /// </summary>
        private void OnReadTimerReachedZero(object sender, System.EventArgs e)
        {
            _timeoutTimer.ReachedZero -= OnReadTimerReachedZero;
            lock (LockObject)
            {
                if (_sentRequestsForSingleProperty != null && _sentRequestsForSingleProperty.Count > 0)
                {
                    _sentRequestsForSingleProperty.Clear();
                    _requestDataForRPM?.Clear();
                    _responseDataForRPM?.Clear();
                    if (PropertyValuesForPointsTimedOut != null)
                    {
                        PropertyValuesForPointsTimedOut(this, null);
                    }
                }
            }
        }

        /// <summary>
        /// Detaches itself, then, if batch writes are still unanswered, forgets them and raises the
        /// write timeout. When every reply already came in, nothing is raised.
        /// </summary>
        private void OnWriteTimerReachedZero(object sender, System.EventArgs e)
        {
            _timeoutTimer.ReachedZero -= OnWriteTimerReachedZero;
            lock (LockObject)
            {
                if (_sentWriteRequests != null && _sentWriteRequests.Count > 0)
                {
                    _sentWriteRequests.Clear();
                    if (WritePropertyValuesTimedOut != null)
                    {
                        WritePropertyValuesTimedOut(this, null);
                    }
                }
            }
        }

        /// <summary>
        /// Writes the CP_OPEN and HPM properties of the points of one controller, one write request
        /// per property. It returns false for an empty list, mixed controllers or an unknown
        /// device. Completion, or the timeout, is reported later through events.
        /// </summary>
        public bool WritePropertiesForPoints(List<PointEntityModel> listOfPointSummaryEntityModel)
        {
            try
            {
                if (listOfPointSummaryEntityModel.Count <= 0)
                {
                    return false;
                }
                var devInstanceNumber = (uint) listOfPointSummaryEntityModel[0].PointEntityCommonData.ControllerInstanceNumber;
                foreach (var pointEntityModel in listOfPointSummaryEntityModel)
                {
                    if (devInstanceNumber != pointEntityModel.PointEntityCommonData.ControllerInstanceNumber)
                    {
                        return false;
                    }
                }
                var device = _asynchronousBacnetRequestSender.GetDevice(devInstanceNumber);
                if (device == null)
                {
                    return false;
                }

                // Flattens all points into one list of properties, each carrying its value as
                // text.
                var listOfPropertiesToWrite = GetListOfPropertiesToWrite(listOfPointSummaryEntityModel);
                // When no point has a CP_OPEN or HPM property there is nothing to send, so the
                // completion is raised at once and no timer is started.
                if (!listOfPropertiesToWrite.Any())
                {
                    if (WritePropertyValuesCompleted != null)
                    {
                        WritePropertyValuesCompleted(this, new EventArgs<bool>(true));
                    }
                    return true;
                }
                // Replies are handled under the same lock, so none is matched before every write
                // is tracked.
                lock (LockObject)
                {
                    // Reset for each batch so that a failure in an earlier batch does not carry
                    // over.
                    _writeStatus = true;
                    foreach (var pointEntityModelProperty in listOfPropertiesToWrite)
                    {
                        var bacnetPropertiesRequest = new BacnetReadWriteRequest
                                                      {
                                                          DeviceToSendRequest = device,
                                                          RequestedPropertiesToWrite = new List<BacnetProperty> { pointEntityModelProperty },
                                                          Callback = WritePointSummaryPropertiesCallBack
                                                      };

                        // Each property is tracked before sending so the callback can remove it
                        // when its reply arrives; the timer starts once all writes are sent.
                        _sentWriteRequests.Add(pointEntityModelProperty);
                        _asynchronousBacnetRequestSender.SendWritePropertyRequest(bacnetPropertiesRequest);
                    }
                    // Restarted inside the lock after the last send, so a fast reply cannot see
                    // the timer in its old state.
                    RestartTimerForWriteProperties(MaxRequestTimeout);
                }
                Logger.Debug("PointSummary", () => "PointSummaryBacnetHandler : WritePropertiesForPoints: End " + TimeProvider.GetCurrentTime());
                return true;
            }
            catch (Exception e)
            {
                throw new BaseException(e.Message, "Failed to load point summary.Try again later.");    
            }
            
        }

        /// <summary>
        /// Writes all CP_OPEN and HPM properties of one point in a single request. It is not
        /// tracked and has no timer. An unknown controller returns without sending, and the reply
        /// goes to WritePropertyCallback.
        /// </summary>
        public void UpdatePointProperty(PointEntityModel pointModel)
        {
            var bacnetPropertiesRequest = new BacnetReadWriteRequest
                                          {
                                              DeviceToSendRequest = _asynchronousBacnetRequestSender.GetDevice((uint)pointModel.PointEntityCommonData.ControllerInstanceNumber),
                                              RequestedPropertiesToWrite = GetPropertiesToWriteForPoint(pointModel),
                                              Callback = WritePropertyCallback
                                          };

            if (bacnetPropertiesRequest.DeviceToSendRequest == null)
            {
                return;
            }
            _asynchronousBacnetRequestSender.SendWritePropertyRequest(bacnetPropertiesRequest);
        }

        /// <summary>
        /// Scans the mapper for an entry with the same point id and type and checks only the first
        /// match. Trace: sent at T and checked at T+61 s, 61000 &gt; 60000, so the entry is dropped
        /// and false is returned. An entry with no recorded time gets the current time, which gives
        /// it a fresh 60 seconds.
        /// </summary>
        private bool IsAnyExistingRequestPendingForPoint(PointEntityModel pointEntityModel)
        {
            foreach (var kvp in _requestResponseMapper)
            {
                var pointModel = kvp.Value;
                if (pointModel.PointEntityCommonData.PointId == pointEntityModel.PointEntityCommonData.PointId &&
                    pointModel.PointEntityCommonData.PointType == pointEntityModel.PointEntityCommonData.PointType)
                {
                    DateTime timeSent;
                    var exists = _requestTimeSentMapper.TryGetValue(kvp.Key, out timeSent);
                    if (exists)
                    {
                        // Uses local DateTime.Now, the same clock that UpdateRequestResponseMapper
                        // records with.
                        var timeSpleSinceRequestSent = DateTime.Now.Subtract(timeSent);
                        if (timeSpleSinceRequestSent.TotalMilliseconds > MaxRequestTimeout)
                        {
                            //Remove the item from queue since the request may be dropped
                            _requestResponseMapper.TryRemove(kvp.Key, out pointModel);
                            _requestTimeSentMapper.TryRemove(kvp.Key, out timeSent);
                            return false;
                        }
                    }
                    else
                    {
                        _requestTimeSentMapper.TryAdd(kvp.Key, DateTime.Now);
                    }
                    //there is a request already in queue for this point type and point id.
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Ids already in the mapper keep their earlier point and time; only new ids are added with
        /// the current time.
        /// </summary>
        private void UpdateRequestResponseMapper(List<int> listOfRequestIds, PointEntityModel pointEntityModel)
        {
            foreach (var listOfRequestId in listOfRequestIds)
            {
                if (!_requestResponseMapper.ContainsKey(listOfRequestId))
                {
                    _requestResponseMapper.TryAdd(listOfRequestId, pointEntityModel);
                    _requestTimeSentMapper[listOfRequestId] = DateTime.Now;
                }
            }
        }

        /// <summary>
        /// Read replies are queued, not handled on the sender's callback thread. The queued action
        /// then hands each one to a background task in OnResponseRecieved.
        /// </summary>
        private void ReadPointSummaryPropertiesCallBack(BacnetReadWriteRequestCallBackData bacnetResponseCallBackData)
        {
            _readResponseQueueHandler.AddDataItemtoQueue(bacnetResponseCallBackData);
        }

        public void OnResponseRecieved(BacnetReadWriteRequestCallBackData bacnetResponseCallBackData)
        {
            BackgroundTaskExecutor.Execute(() => ProcessResponse(bacnetResponseCallBackData));
        }

        /// <summary>
        /// Replies whose id is in the mapper take the per-point path; otherwise they are matched
        /// against the batch ids. Any exception is logged as fatal and not rethrown.
        /// </summary>
        public void ProcessResponse(BacnetReadWriteRequestCallBackData bacnetResponseCallBackData)
        {
            try
            {
                Logger.Debug("PointSummary", () => $"PointSummaryBacnetHandler : ProcessResponse for Point {bacnetResponseCallBackData.BacnetProperties.First().ParentObjectInstanceId} Start" + TimeProvider.GetCurrentTime());
                if (bacnetResponseCallBackData.BacnetProperties == null)
                {
                    return;
                }

                var requestId = bacnetResponseCallBackData.RequestId;
                // Null entries in the reply are dropped before any matching.
                var bacnetProperties = bacnetResponseCallBackData.BacnetProperties.Where(x => x != null).ToList();
                PointEntityModel pointEntityModelObject = null;
                if (_requestResponseMapper.ContainsKey(requestId) && _requestResponseMapper.TryGetValue(requestId, out pointEntityModelObject))
                {
                    if (pointEntityModelObject == null)
                    {
                        Logger.Info("Point Summary", () => "Point Summary Model is null request id " + requestId);
                        return;
                    }
                    // IsOffline is tested first because offline replies also pass HasError. In
                    // both error cases the mapper entry stays, so the point counts as pending
                    // until it is 60 seconds old.
                    if (IsOffline(bacnetProperties))
                    {
                        //Send Event
                        if (PointPropertiesReceievedError != null)
                        {
                            var errorDetails = ErrorDetailsProvider.GetErrorDetails(bacnetProperties);
                            PointPropertiesReceievedError(this, new EventArgs<Dictionary<int, ErrorDetails>>(errorDetails));
                            foreach (var error in errorDetails.Values)
                            {
                                Logger.Debug("BacNet", () => error.ErrorString);
                            }
                        }
                        return;
                    }
                    if (HasErrors(bacnetProperties))
                    {
                        foreach (var error in ErrorDetailsProvider.GetErrorDetails(bacnetProperties).Values)
                        {
                            Logger.Debug("BacNet", () => error.ErrorString);
                        }
                        return;
                    }

                    // Each returned value is copied into the property with the same id on the
                    // mapped point model.
                    foreach (var bacnetProperty in bacnetProperties)
                    {
                        pointEntityModelObject.ListOfPropertyDetailsModel.FirstOrDefault(x => x.BacnetPropertyId == bacnetProperty.PropertyId).Value = bacnetProperty.Value;
                    }

                    // The event model carries only the point id and type plus the properties that
                    // this reply answered.
                    var listOfProperties = pointEntityModelObject.ListOfPropertyDetailsModel.Where(x => bacnetProperties.Select(y => y.PropertyId).Contains((uint)x.BacnetPropertyId)).ToList();
                    var pointEntityModel = new PointEntityModel
                    {
                        PointEntityCommonData = new PointEntityCommon
                        {
                            PointId = pointEntityModelObject.PointEntityCommonData.PointId,
                            PointType = pointEntityModelObject.PointEntityCommonData.PointType,
                        },
                        ListOfPropertyDetailsModel = listOfProperties
                    };

                    // The mapping is removed only after a successful reply, which frees the point
                    // for new reads.
                    _requestResponseMapper.TryRemove(requestId, out pointEntityModelObject);
                    DateTime timeSent;
                    _requestTimeSentMapper.TryRemove(requestId, out timeSent);

                    if (PointPropertiesReceieved != null)
                    {
                        PointPropertiesReceieved(this, new EventArgs<PointEntityModel>(pointEntityModel));
                    }
                }
                else
                {
                    // Batch path. A reply whose id is in neither the mapper nor the batch list is
                    // ignored.
                    lock (LockObject)
                    {
                        if (_sentRequestsForSingleProperty.Contains(requestId))
                        {
                            if (_responseDataForRPM == null)
                            {
                                _responseDataForRPM = new List<PointEntityModel>();
                            }

                            foreach (var bacnetProperty in bacnetProperties)
                            {
                                // Properties flagged by HasError are left out. An error property
                                // with a code outside that set is still added with its value.
                                if (!HasError(bacnetProperty))
                                {
                                    // One model per property, identified by object type and
                                    // instance id rather than point id. A point with three
                                    // properties therefore yields three entries.
                                    var pointEntityModel = new PointEntityModel
                                                           {
                                                               PointEntityCommonData = new PointEntityCommon
                                                                                       {
                                                                                           PointType = bacnetProperty.ParentBacnetObjectType,
                                                                                           PointInstanceId = (int) bacnetProperty.ParentObjectInstanceId
                                                                                       },
                                                               ListOfPropertyDetailsModel = new List<EntityPropertyModel>()
                                                           };

                                    pointEntityModel.ListOfPropertyDetailsModel.Add(new EntityPropertyModel
                                                                                    {
                                                                                        BacnetPropertyId = (int)bacnetProperty.PropertyId,
                                                                                        Value = bacnetProperty.Value
                                                                                    });
                                    _responseDataForRPM.Add(pointEntityModel);
                                }
                            }

                            // When the last id of the current message answers, the next message is
                            // sent. If the queue was empty, the list stays empty and the batch
                            // completes in the block below.
                            _sentRequestsForSingleProperty.Remove(requestId);
                            if (_sentRequestsForSingleProperty.Count == 0)
                            {
                                SendRequestForRPM();
                            }
                            if (_sentRequestsForSingleProperty.Count == 0)
                            {
                                // The timer is stopped and the gathered list handed out. The field
                                // is then nulled, so the next batch starts with an empty list.
                                _timeoutTimer.Stop();
                                if (PropertyValuesForPointsReceived != null)
                                {
                                    PropertyValuesForPointsReceived(this, new EventArgs<List<PointEntityModel>>(_responseDataForRPM));
                                }
                                _responseDataForRPM = null;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Fatal("Exception", () => $"Message: {ex.Message}\n Stacktrace: {ex.StackTrace} at time {TimeProvider.GetCurrentTime()}");
            }
        }

        /// <summary>
        /// Handles one batch write reply under the lock. Each property in it clears its tracked
        /// entry, and any error marks the batch as failed. Trace: with three writes where the
        /// second fails, the third reply empties the list and the completion carries false.
        /// </summary>
        internal void WritePointSummaryPropertiesCallBack(BacnetReadWriteRequestCallBackData bacnetResponseCallBackData)
        {
            lock (LockObject)
            {
                foreach (var property in bacnetResponseCallBackData.BacnetProperties)
                {
                    if (property.IsError)
                    {
                        _writeStatus = false;
                    }
                    var request = _sentWriteRequests.Find(p => p.ParentBacnetObjectType == property.ParentBacnetObjectType && p.ParentObjectInstanceId == property.ParentObjectInstanceId && p.PropertyId == property.PropertyId);
                    if (request != null)
                    {
                        _sentWriteRequests.Remove(request);
                    }
                }
                // The status is kept across the replies of the batch, so one failed write makes
                // the completion false.
                if (_sentWriteRequests.Count == 0)
                {
                    _timeoutTimer.Stop();
                    if (WritePropertyValuesCompleted != null)
                    {
                        WritePropertyValuesCompleted(this, new EventArgs<bool>(_writeStatus));
                    }
                }
            }
        }

        /// <summary>
        /// Builds the result from the first property of the reply only, even when
        /// UpdatePointProperty sent several.
        /// </summary>
        private void WritePropertyCallback(BacnetReadWriteRequestCallBackData bacnetResponseCallBackData)
        {  
            var writeResult = new WriteResult();
            var data = bacnetResponseCallBackData.BacnetProperties.First();
            // A read-only property is reported as not editable.
            writeResult.WriteStatusData = data.IsError ? WriteStatus.Error : WriteStatus.OK;
	        writeResult.EntityPropertyModel = new EntityPropertyModel
	                                          {
                                                  BacnetPropertyId = (int) data.PropertyId,
                                                  IsEditable = data.IsReadOnly ? IsEditable.No : IsEditable.Yes,
                                                  IsError = data.IsError,
                                                  Name = data.Name,
                                                  Value = data.Value
	                                          };
            if (WritePropertyCompleted != null)
            {
                WritePropertyCompleted(this, new EventArgs<WriteResult>(writeResult));
            }
        }
        /// <summary>
        /// True when at least one property passes HasError.
        /// </summary>
        private static bool HasErrors(List<BacnetProperty> bacnetProperties)
        {
            return bacnetProperties.Any(x => HasError(x));
        }

        /// <summary>
        /// Codes 3 and 30 are also in HasError's set, so every offline reply is an error reply too.
        /// </summary>
        private static bool IsOffline(List<BacnetProperty> bacnetProperties)
        {
            return bacnetProperties.Any(x => x.IsError && ((x.ErrorCode == 3 && x.ErrorClass == 2) || x.ErrorCode == 30));
        }

        /// <summary>
        /// IsError alone is not enough; only the listed error codes count here.
        /// </summary>
        private static bool HasError(BacnetProperty p)
        {
            return p.IsError && (p.ErrorCode == 2 || p.ErrorCode == 3 || p.ErrorCode == 30 || p.ErrorCode == 255);
        }

        /// <summary>
        /// Builds read requests only for properties sourced from CP_OPEN or HPM, addressed by the
        /// point's type and instance id. No value is set, and a point with no such property gives
        /// an empty list.
        /// </summary>
        private IEnumerable<BacnetProperty> GetListOfPropertiesToRead(PointEntityModel pointEntityModel)
        {
            var listOfProperties = new List<BacnetProperty>();
            var properties = pointEntityModel.ListOfPropertyDetailsModel.Where(x => x.Source == Source.CP_OPEN || x.Source == Source.HPM);
            BacnetObjectType type = pointEntityModel.PointEntityCommonData.PointType;
            var id = (uint)pointEntityModel.PointEntityCommonData.PointInstanceId;
            foreach (var property in properties)
            {
                var bacnetProperty = new BacnetProperty
                                     {
                                         PropertyId = (uint) property.BacnetPropertyId,
                                         ParentBacnetObjectType = type,
                                         ParentObjectInstanceId = id
                                     };
                listOfProperties.Add(bacnetProperty);
            }
            return listOfProperties;
        }

        /// <summary>
        /// Keeps the order of the points and, within each point, the order of its properties.
        /// </summary>
        private IEnumerable<BacnetProperty> GetListOfPropertiesToWrite(List<PointEntityModel> listOfPointSummaryEntityModel)
        {
            var listOfProperties = new List<BacnetProperty>();
            foreach (var pointModel in listOfPointSummaryEntityModel)
            {
                listOfProperties.AddRange(GetPropertiesToWriteForPoint(pointModel));
            }
            return listOfProperties;
        }

        /// <summary>
        /// Same selection as GetListOfPropertiesToRead, but converts ids with TypeCast and carries
        /// each value as its string form for writing.
        /// </summary>
        private IEnumerable<BacnetProperty> GetPropertiesToWriteForPoint(PointEntityModel pointModel)
        {
            var listOfProperties = new List<BacnetProperty>();
            var properties = pointModel.ListOfPropertyDetailsModel.Where(x => x.Source == Source.CP_OPEN || x.Source == Source.HPM);
            foreach (var property in properties)
            {
                var bacnetProperty = new BacnetProperty
                                     {
                                         PropertyId = TypeCast.ToUInt(property.BacnetPropertyId),
                                         ParentBacnetObjectType = pointModel.PointEntityCommonData.PointType,
                                         ParentObjectInstanceId = TypeCast.ToUInt(pointModel.PointEntityCommonData.PointInstanceId),
                                         Value = property.Value.ToString()
                                     };
                listOfProperties.Add(bacnetProperty);
            }
            return listOfProperties;
        }
    }
}
