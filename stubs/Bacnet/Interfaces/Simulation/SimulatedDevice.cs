// Stands in for a BACnet controller on the network: its objects and their properties, answering
// reads and applying writes the way a controller does, through the priority array where there is one.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Interfaces.BacnetObjects;
using Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Interfaces.DataTypes;
using Newtonsoft.Json.Linq;

namespace Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Simulation
{
    /// <summary>
    /// A controller: its instance, whether it is powered and on which UDP port it listens, and its
    /// objects (the Device object included) keyed by type and instance.
    /// </summary>
    internal class SimulatedDevice
    {
        public const ushort DefaultPort = 47808;

        private readonly Dictionary<KeyValuePair<BacnetObjectType, uint>, SimulatedObject> _objects =
            new Dictionary<KeyValuePair<BacnetObjectType, uint>, SimulatedObject>();

        public SimulatedDevice(uint instance, bool online, ushort port)
        {
            this.Instance = instance;
            this.Online = online;
            this.Port = port;
        }

        public uint Instance { get; }

        public bool Online { get; }

        public ushort Port { get; }

        public void Add(SimulatedObject simulatedObject)
        {
            this._objects[new KeyValuePair<BacnetObjectType, uint>(simulatedObject.Type, simulatedObject.Instance)] = simulatedObject;
        }

        /// <summary>
        /// The object the property belongs to, or null when the device has no such object.
        /// </summary>
        public SimulatedObject Find(BacnetObjectType type, uint instance)
        {
            SimulatedObject simulatedObject;
            this._objects.TryGetValue(new KeyValuePair<BacnetObjectType, uint>(type, instance), out simulatedObject);
            return simulatedObject;
        }

        /// <summary>
        /// The value of a property of the Device object, or null when it has none.
        /// </summary>
        public string GetDeviceProperty(BacnetPropertyType property)
        {
            return this.Find(BacnetObjectType.Device, this.Instance)?.GetValue((uint)property);
        }

        public void SetDeviceProperty(BacnetPropertyType property, string value)
        {
            this.Find(BacnetObjectType.Device, this.Instance)?.SetValue((uint)property, value);
        }

        /// <summary>
        /// Answers a read of one property into the given copy of the requested entry.
        /// </summary>
        public void Read(BacnetProperty answer)
        {
            var simulatedObject = this.Find(answer.ParentBacnetObjectType, answer.ParentObjectInstanceId);
            if (simulatedObject == null)
            {
                BacnetErrors.Set(answer, BacnetErrors.ClassObject, BacnetErrors.UnknownObject);
                return;
            }

            simulatedObject.Read(answer);
        }

        /// <summary>
        /// Applies a write of one property and answers into the given copy of the requested entry.
        /// </summary>
        public void Write(BacnetProperty answer, string value)
        {
            var simulatedObject = this.Find(answer.ParentBacnetObjectType, answer.ParentObjectInstanceId);
            if (simulatedObject == null)
            {
                BacnetErrors.Set(answer, BacnetErrors.ClassObject, BacnetErrors.UnknownObject);
                return;
            }

            simulatedObject.Write(answer, value);
        }
    }

    /// <summary>
    /// One object of a controller. Scalar properties hold a string, array properties a list of
    /// strings (array index 1 is the first element). An object with a relinquish default is
    /// commandable: its present value is the highest priority written, else the relinquish default.
    /// </summary>
    internal class SimulatedObject
    {
        /// <summary>
        /// Priority used for present-value writes.
        /// </summary>
        public const int WritePriority = 8;

        private const uint AckedTransitions = 0, ApplicationSoftwareVersion = 12, EventState = 36, FirmwareRevision = 44,
                           ModelName = 70, NumberOfStates = 74, ObjectIdentifier = 75, ObjectType = 79, OutOfService = 81,
                           PresentValue = 85, PriorityArray = 87, RelinquishDefault = 104, StateText = 110, StatusFlags = 111,
                           SystemStatus = 112, EventTimeStamps = 130, SerialNumber = 372;

        private static readonly HashSet<uint> ReadOnlyProperties = new HashSet<uint>
        {
            AckedTransitions, ApplicationSoftwareVersion, EventState, FirmwareRevision, ModelName, ObjectIdentifier,
            ObjectType, PriorityArray, StatusFlags, SystemStatus, EventTimeStamps, SerialNumber
        };

        private readonly Dictionary<uint, string> _values = new Dictionary<uint, string>();

        private readonly Dictionary<uint, List<string>> _arrays = new Dictionary<uint, List<string>>();

        private readonly BacnetPriorityArray _priorityArray;

        /// <summary>
        /// Builds the object from its entry in the devices file: property id to a value, or to a
        /// list of values for an array. A commandable object may list its priority array (16 slots,
        /// "Null" for empty) to start with priorities in force; its present value is then derived.
        /// </summary>
        public SimulatedObject(BacnetObjectType type, uint instance, IDictionary<string, JToken> properties)
        {
            this.Type = type;
            this.Instance = instance;
            foreach (var property in properties)
            {
                var id = uint.Parse(property.Key, CultureInfo.InvariantCulture);
                var array = property.Value as JArray;
                if (array != null)
                {
                    this._arrays[id] = array.Select(x => (string)x).ToList();
                }
                else
                {
                    this._values[id] = (string)property.Value;
                }
            }

            if (!this._values.ContainsKey(RelinquishDefault))
            {
                return;
            }

            this._priorityArray = new BacnetPriorityArray();
            List<string> slots;
            if (this._arrays.TryGetValue(PriorityArray, out slots))
            {
                for (var i = 0; i < slots.Count; i++)
                {
                    this._priorityArray.Write(i + 1, slots[i]);
                }
            }

            this._arrays.Remove(PriorityArray);
            this._values.Remove(PresentValue);
        }

        public BacnetObjectType Type { get; }

        public uint Instance { get; }

        private bool IsCommandable
        {
            get { return this._priorityArray != null; }
        }

        private bool IsInput
        {
            get
            {
                return this.Type == BacnetObjectType.ObjectAnalogInput || this.Type == BacnetObjectType.ObjectBinaryInput
                       || this.Type == BacnetObjectType.ObjectMultiStateInput || this.Type == BacnetObjectType.ObjectAccumulator;
            }
        }

        /// <summary>
        /// The whole value of a property as it is read, or null when the object has no such property.
        /// </summary>
        public string GetValue(uint propertyId)
        {
            if (this.IsCommandable && propertyId == PresentValue)
            {
                return this._priorityArray.GetEffectiveValue(this._values[RelinquishDefault]);
            }

            if (this.IsCommandable && propertyId == PriorityArray)
            {
                return this._priorityArray.ToString();
            }

            string value;
            if (this._values.TryGetValue(propertyId, out value))
            {
                return value;
            }

            // A whole array reads as its elements joined by commas; state texts by semicolons, as the app splits them.
            List<string> elements;
            return this._arrays.TryGetValue(propertyId, out elements) ? string.Join(propertyId == StateText ? ";" : ",", elements) : null;
        }

        public void SetValue(uint propertyId, string value)
        {
            this._values[propertyId] = value;
        }

        public void Read(BacnetProperty answer)
        {
            answer.IsReadOnly = this.IsReadOnly(answer.PropertyId);
            List<string> elements;
            if (answer.ArrayIndex > 0 && this._arrays.TryGetValue(answer.PropertyId, out elements))
            {
                if (answer.ArrayIndex > elements.Count)
                {
                    BacnetErrors.Set(answer, BacnetErrors.ClassProperty, BacnetErrors.InvalidArrayIndex);
                    return;
                }

                answer.Value = elements[answer.ArrayIndex - 1];
                return;
            }

            var value = this.GetValue(answer.PropertyId);
            if (value == null)
            {
                BacnetErrors.Set(answer, BacnetErrors.ClassProperty, BacnetErrors.UnknownProperty);
                return;
            }

            if (answer.ArrayIndex > 0)
            {
                BacnetErrors.Set(answer, BacnetErrors.ClassProperty, BacnetErrors.PropertyIsNotAnArray);
                return;
            }

            answer.Value = value;
        }

        /// <summary>
        /// A present-value write on a commandable object goes to <see cref="WritePriority"/>, and
        /// "Null" relinquishes it. An input's present value can be written only while it is out of
        /// service. The answer carries the value now in force.
        /// </summary>
        public void Write(BacnetProperty answer, string value)
        {
            var propertyId = answer.PropertyId;
            var current = this.GetValue(propertyId);
            if (current == null)
            {
                BacnetErrors.Set(answer, BacnetErrors.ClassProperty, BacnetErrors.UnknownProperty);
                return;
            }

            answer.IsReadOnly = this.IsReadOnly(propertyId);
            if (answer.IsReadOnly)
            {
                answer.Value = current;
                BacnetErrors.Set(answer, BacnetErrors.ClassProperty, BacnetErrors.WriteAccessDenied);
                return;
            }

            if (!this.TryWrite(propertyId, answer.ArrayIndex, value))
            {
                BacnetErrors.Set(answer, BacnetErrors.ClassProperty, BacnetErrors.ValueOutOfRange);
                return;
            }

            this.Read(answer);
        }

        private bool IsReadOnly(uint propertyId)
        {
            if (propertyId == PresentValue)
            {
                return this.IsInput && this.GetValue(OutOfService) != bool.TrueString;
            }

            return ReadOnlyProperties.Contains(propertyId);
        }

        private bool TryWrite(uint propertyId, int arrayIndex, string value)
        {
            if (propertyId == PresentValue)
            {
                var isRelinquish = string.Equals(value, BacnetPriorityArray.NullValue, System.StringComparison.OrdinalIgnoreCase);
                if (isRelinquish ? !this.IsCommandable : !this.IsValidPresentValue(value))
                {
                    return false;
                }

                if (this.IsCommandable)
                {
                    this._priorityArray.Write(WritePriority, value);
                }
                else
                {
                    this._values[PresentValue] = value;
                }

                return true;
            }

            if (propertyId == OutOfService)
            {
                bool outOfService;
                if (!bool.TryParse(value, out outOfService))
                {
                    return false;
                }

                this._values[OutOfService] = outOfService.ToString();
                return true;
            }

            List<string> elements;
            if (!this._arrays.TryGetValue(propertyId, out elements))
            {
                this._values[propertyId] = value;
                return true;
            }

            if (arrayIndex <= 0)
            {
                this._arrays[propertyId] = value.Split(',').ToList();
                return true;
            }

            if (arrayIndex > elements.Count)
            {
                return false;
            }

            elements[arrayIndex - 1] = value;
            return true;
        }

        /// <summary>
        /// Analog values are numbers, binary values 0 or 1, multi-state values 1 to the number of states.
        /// </summary>
        private bool IsValidPresentValue(string value)
        {
            switch (this.Type)
            {
                case BacnetObjectType.ObjectBinaryInput:
                case BacnetObjectType.ObjectBinaryOutput:
                case BacnetObjectType.ObjectBinaryValue:
                case BacnetObjectType.ObjectBinaryFlag:
                    return value == "0" || value == "1";
                case BacnetObjectType.ObjectMultiStateInput:
                case BacnetObjectType.ObjectMultiStateOutput:
                case BacnetObjectType.ObjectMultiStateValue:
                    int state;
                    string numberOfStates;
                    return int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out state) && state >= 1
                           && (!this._values.TryGetValue(NumberOfStates, out numberOfStates) || state <= int.Parse(numberOfStates, CultureInfo.InvariantCulture));
                default:
                    double number;
                    return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number);
            }
        }
    }

    /// <summary>
    /// The BACnet error classes and codes the simulated controllers answer with.
    /// </summary>
    internal static class BacnetErrors
    {
        public const uint ClassObject = 1, ClassProperty = 2;

        public const uint DeviceBusy = 3, UnknownObject = 31, UnknownProperty = 32, ValueOutOfRange = 37,
                          WriteAccessDenied = 40, InvalidArrayIndex = 42, PropertyIsNotAnArray = 50;

        public static void Set(BacnetProperty property, uint errorClass, uint errorCode)
        {
            property.ErrorClass = errorClass;
            property.ErrorCode = errorCode;
        }
    }
}
