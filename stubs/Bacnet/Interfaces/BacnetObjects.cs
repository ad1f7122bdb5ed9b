// Stands in for the BACnet communication framework's object model: property values, property
// identifiers and object types, numbered as in the BACnet standard.
namespace Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Interfaces.BacnetObjects
{
    /// <summary>
    /// One property of one object: what to read or write, and what came back.
    /// </summary>
    public class BacnetProperty
    {
        public uint PropertyId { get; set; }

        public BacnetObjectType ParentBacnetObjectType { get; set; }

        public uint ParentObjectInstanceId { get; set; }

        /// <summary>
        /// Element of an array property; zero or less means the whole property.
        /// </summary>
        public int ArrayIndex { get; set; }

        public string Value { get; set; }

        public string Name { get; set; }

        public bool IsReadOnly { get; set; }

        public uint ErrorClass { get; set; }

        public uint ErrorCode { get; set; }

        /// <summary>
        /// True when the answer carries an error class or code.
        /// </summary>
        public bool IsError
        {
            get { return this.ErrorClass != 0 || this.ErrorCode != 0; }
        }
    }

    public enum BacnetPropertyType
    {
        ApplicationSoftwareVersion = 12,
        Description = 28,
        EventState = 36,
        FirmwareRevision = 44,
        ModelName = 70,
        ObjectIdentifier = 75,
        ObjectName = 77,
        ObjectType = 79,
        OutOfService = 81,
        PresentValue = 85,
        PriorityArray = 87,
        RelinquishDefault = 104,
        StatusFlags = 111,
        SystemStatus = 112,
        SerialNumber = 372,

        /// <summary>
        /// The controller's unique id is its serial number.
        /// </summary>
        UniqueIdentifierProperty = 372
    }

    public enum BacnetObjectType
    {
        ObjectAnalogInput = 0,
        ObjectAnalogOutput = 1,
        ObjectAnalogValue = 2,
        ObjectBinaryInput = 3,
        ObjectBinaryOutput = 4,
        ObjectBinaryValue = 5,
        Device = 8,
        TypeDevice = 8,
        OBJECT_EVENT_ENROLLMENT = 9,
        ObjectMultiStateInput = 13,
        ObjectMultiStateOutput = 14,
        ObjectMultiStateValue = 19,
        ObjectAccumulator = 23,

        // Proprietary object types (BACnet reserves 128 and above for them).
        ObjectInputParameter = 128,
        ObjectAnalogFlag = 129,
        ObjectBinaryFlag = 130
    }
}
