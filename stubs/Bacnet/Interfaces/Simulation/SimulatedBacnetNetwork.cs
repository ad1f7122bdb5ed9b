// Stands in for the BACnet communication framework's BACnet/IP link and the controllers on it: the
// controllers are read from a devices file, and every answer comes back on the network's own thread.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Interfaces;
using Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Interfaces.BacnetObjects;
using Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Interfaces.SynchronousApis;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Simulation
{
    /// <summary>
    /// The link to the simulated controllers. A controller answers while communication is open, it
    /// is powered and it listens on the port communication was opened with; otherwise a request to
    /// it ends in a time-out error. Devices found by discovery, or bound on first use, are kept in
    /// the devices cache. Without the read-property-multiple flag for a device, a read is split into
    /// one request per property.
    /// </summary>
    public class SimulatedBacnetNetwork : IAsynchronousBacnetRequestSender, IBacnetCommunicationInitializer, ISynchronousBasicDeviceDetailsRetriever
    {
        /// <summary>
        /// Environment variable that names the devices file.
        /// </summary>
        public const string DevicesFileVariable = "BACNET_DEVICES_FILE";

        /// <summary>
        /// Time between a request and its answer.
        /// </summary>
        private static readonly TimeSpan ReplyDelay = TimeSpan.FromMilliseconds(50);

        private static int _lastRequestId;

        private readonly object _lock = new object();

        private readonly BlockingCollection<Reply> _replies = new BlockingCollection<Reply>();

        private readonly HashSet<uint> _knownDevices = new HashSet<uint>();

        private readonly HashSet<uint> _rpmDevices = new HashSet<uint>();

        private Dictionary<uint, SimulatedDevice> _devices;

        private string _devicesFilePath;

        private bool _isOpen;

        private ushort _port;

        /// <summary>
        /// Raised by close and reset; answers queued under an earlier value are dropped.
        /// </summary>
        private int _generation;

        public SimulatedBacnetNetwork()
        {
            this._devicesFilePath = Environment.GetEnvironmentVariable(DevicesFileVariable)
                                    ?? Path.Combine(AppContext.BaseDirectory, "devices.json");
            new Thread(this.DeliverReplies) { IsBackground = true, Name = "BACnet replies" }.Start();
        }

        /// <summary>
        /// The devices file read when communication is next opened; setting it closes communication
        /// and drops the devices read so far.
        /// </summary>
        public string DevicesFilePath
        {
            get { return this._devicesFilePath; }
            set
            {
                lock (this._lock)
                {
                    this._devicesFilePath = value;
                    this._devices = null;
                    this._isOpen = false;
                    this._generation++;
                }
            }
        }

        /// <summary>
        /// Opens the link; the controllers are read from the devices file the first time. Fails
        /// when there is no address (no network).
        /// </summary>
        public bool InitializeCommunication(uint ipAddress, uint subnetMask, ushort bacnetPort)
        {
            if (ipAddress == 0)
            {
                return false;
            }

            lock (this._lock)
            {
                if (this._devices == null)
                {
                    this._devices = Load(this._devicesFilePath);
                }

                this._port = bacnetPort;
                this._isOpen = true;
                return true;
            }
        }

        public void CloseCommunication()
        {
            lock (this._lock)
            {
                this._isOpen = false;
                this._generation++;
            }
        }

        public void ClearDevicesCache()
        {
            lock (this._lock)
            {
                this._knownDevices.Clear();
                this._rpmDevices.Clear();
            }
        }

        public void ResetCommunication()
        {
            lock (this._lock)
            {
                this._knownDevices.Clear();
                this._rpmDevices.Clear();
                this._generation++;
            }
        }

        /// <summary>
        /// Every answering controller in the range (or all of them) sends one I-Am, and is added to
        /// the devices cache when it arrives.
        /// </summary>
        public void DiscoverDevicesAsync(DiscoveryRequest discoveryRequest, Action<DeviceDiscoveryResponse> onDeviceDiscovered)
        {
            lock (this._lock)
            {
                if (!this._isOpen)
                {
                    return;
                }

                var instances = this._devices.Keys.Where(x => discoveryRequest.DiscoverAllDevices
                                                              || (x >= discoveryRequest.FromInstance && x <= discoveryRequest.ToInstance));
                foreach (var instance in instances.Where(x => this.GetReachableDevice(x) != null).ToList())
                {
                    this.Enqueue(() =>
                    {
                        lock (this._lock)
                        {
                            this._knownDevices.Add(instance);
                        }

                        onDeviceDiscovered(new DeviceDiscoveryResponse { InstanceId = instance });
                    });
                }
            }
        }

        /// <summary>
        /// A device of the cache, or one bound now because it answers; null otherwise.
        /// </summary>
        public BacnetDevice GetDevice(uint deviceInstance)
        {
            lock (this._lock)
            {
                if (!this._isOpen || (!this._knownDevices.Contains(deviceInstance) && this.GetReachableDevice(deviceInstance) == null))
                {
                    return null;
                }

                this._knownDevices.Add(deviceInstance);
                return new BacnetDevice { InstanceId = deviceInstance };
            }
        }

        public List<int> SendReadPropertyRequest(BacnetReadWriteRequest request)
        {
            var properties = (request.RequestedPropertiesToRead ?? Enumerable.Empty<BacnetProperty>()).ToList();
            bool readMultiple;
            lock (this._lock)
            {
                readMultiple = this._rpmDevices.Contains(request.DeviceToSendRequest.InstanceId);
            }

            var batches = readMultiple ? new[] { properties } : properties.Select(x => new List<BacnetProperty> { x }).ToArray();
            return batches.Where(x => x.Count > 0).Select(x => this.Send(request, x, false)).ToList();
        }

        /// <summary>
        /// All properties of the request are written by one request.
        /// </summary>
        public List<int> SendWritePropertyRequest(BacnetReadWriteRequest request)
        {
            var properties = (request.RequestedPropertiesToWrite ?? Enumerable.Empty<BacnetProperty>()).ToList();
            return properties.Count == 0 ? new List<int>() : new List<int> { this.Send(request, properties, true) };
        }

        public void SetRpmFlagToTrueForKnownController(uint deviceInstance)
        {
            lock (this._lock)
            {
                this._rpmDevices.Add(deviceInstance);
            }
        }

        /// <summary>
        /// Every simulated controller supports read-property-multiple, so the flag is set for a
        /// controller that answers.
        /// </summary>
        public void SetRpmFlagByReadingFromController(uint deviceInstance)
        {
            lock (this._lock)
            {
                if (this.GetReachableDevice(deviceInstance) != null)
                {
                    this._rpmDevices.Add(deviceInstance);
                }
            }
        }

        /// <summary>
        /// Reads the system status at once; a controller that does not answer gives a time-out error.
        /// </summary>
        public BacnetProperty GetDeviceStatus(uint deviceInstance)
        {
            var status = NewAnswer(new BacnetProperty
            {
                PropertyId = (uint)BacnetPropertyType.SystemStatus,
                ParentBacnetObjectType = BacnetObjectType.Device,
                ParentObjectInstanceId = deviceInstance
            });
            this.TryUseDevice(deviceInstance, x => x.Read(status), status);
            return status;
        }

        /// <summary>
        /// Runs an action on an answering controller under the network's lock; when the controller
        /// does not answer, sets the time-out error on the given property (if any) and returns false.
        /// </summary>
        internal bool TryUseDevice(uint deviceInstance, Action<SimulatedDevice> action, BacnetProperty errorProperty)
        {
            lock (this._lock)
            {
                var device = this.GetReachableDevice(deviceInstance);
                if (device == null)
                {
                    if (errorProperty != null)
                    {
                        BacnetErrors.Set(errorProperty, BacnetErrors.ClassProperty, BacnetErrors.DeviceBusy);
                    }

                    return false;
                }

                action(device);
                return true;
            }
        }

        private static BacnetProperty NewAnswer(BacnetProperty requested)
        {
            var propertyType = (BacnetPropertyType)requested.PropertyId;
            return new BacnetProperty
            {
                PropertyId = requested.PropertyId,
                ParentBacnetObjectType = requested.ParentBacnetObjectType,
                ParentObjectInstanceId = requested.ParentObjectInstanceId,
                ArrayIndex = requested.ArrayIndex,
                Name = Enum.IsDefined(typeof(BacnetPropertyType), propertyType) ? propertyType.ToString() : requested.PropertyId.ToString()
            };
        }

        /// <summary>
        /// Queues one request; when its time comes the controller answers every property, in the
        /// order asked, and the request's callback gets the answers with the request id.
        /// </summary>
        private int Send(BacnetReadWriteRequest request, List<BacnetProperty> properties, bool isWrite)
        {
            var requestId = Interlocked.Increment(ref _lastRequestId);
            lock (this._lock)
            {
                this.Enqueue(() =>
                {
                    var answers = properties.Select(NewAnswer).ToList();
                    var deviceInstance = request.DeviceToSendRequest.InstanceId;
                    for (var i = 0; i < answers.Count; i++)
                    {
                        var answer = answers[i];
                        var value = properties[i].Value;
                        this.TryUseDevice(deviceInstance, x =>
                        {
                            if (isWrite)
                            {
                                x.Write(answer, value);
                            }
                            else
                            {
                                x.Read(answer);
                            }
                        }, answer);
                    }

                    request.Callback?.Invoke(new BacnetReadWriteRequestCallBackData
                    {
                        RequestId = requestId,
                        BacnetDevice = request.DeviceToSendRequest,
                        BacnetProperties = answers
                    });
                });
            }

            return requestId;
        }

        private SimulatedDevice GetReachableDevice(uint deviceInstance)
        {
            SimulatedDevice device;
            if (!this._isOpen || !this._devices.TryGetValue(deviceInstance, out device) || !device.Online || device.Port != this._port)
            {
                return null;
            }

            return device;
        }

        /// <summary>
        /// Called under the lock, so the answer is tied to the current generation.
        /// </summary>
        private void Enqueue(Action deliver)
        {
            this._replies.Add(new Reply { Due = DateTime.UtcNow + ReplyDelay, Generation = this._generation, Deliver = deliver });
        }

        /// <summary>
        /// Delivers the answers one at a time, in order, each when its time comes; an exception
        /// from a callback does not stop the delivery of the others.
        /// </summary>
        private void DeliverReplies()
        {
            foreach (var reply in this._replies.GetConsumingEnumerable())
            {
                var wait = reply.Due - DateTime.UtcNow;
                if (wait > TimeSpan.Zero)
                {
                    Thread.Sleep(wait);
                }

                if (reply.Generation != Volatile.Read(ref this._generation))
                {
                    continue;
                }

                try
                {
                    reply.Deliver();
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Debug.WriteLine("BACnet answer callback failed: " + ex);
                }
            }
        }

        private static Dictionary<uint, SimulatedDevice> Load(string path)
        {
            var devices = new Dictionary<uint, SimulatedDevice>();
            foreach (var entry in JsonConvert.DeserializeObject<DevicesFile>(File.ReadAllText(path)).Devices)
            {
                var device = new SimulatedDevice(entry.Instance, entry.Online, entry.Port);
                device.Add(new SimulatedObject(BacnetObjectType.Device, entry.Instance, entry.Properties));
                foreach (var objectEntry in entry.Objects)
                {
                    device.Add(new SimulatedObject(objectEntry.Type, objectEntry.Instance, objectEntry.Properties));
                }

                devices[entry.Instance] = device;
            }

            return devices;
        }

        private class Reply
        {
            public DateTime Due;

            public int Generation;

            public Action Deliver;
        }

        /// <summary>
        /// The devices file: the controllers, each with its Device-object properties and its objects.
        /// Properties are keyed by BACnet property id; an array property is a JSON array.
        /// </summary>
        private class DevicesFile
        {
            public List<DeviceEntry> Devices = new List<DeviceEntry>();
        }

        private class DeviceEntry
        {
            public uint Instance;

            public bool Online = true;

            public ushort Port = SimulatedDevice.DefaultPort;

            public Dictionary<string, JToken> Properties = new Dictionary<string, JToken>();

            public List<ObjectEntry> Objects = new List<ObjectEntry>();
        }

        private class ObjectEntry
        {
            public BacnetObjectType Type;

            public uint Instance;

            public Dictionary<string, JToken> Properties = new Dictionary<string, JToken>();
        }
    }
}
