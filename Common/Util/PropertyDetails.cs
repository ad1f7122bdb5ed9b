using System;

namespace Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util
{
    /// <summary>
    /// Where a model property's value comes from; the models use several names for each kind.
    /// Controller: read from the controller and stored with the point (the point summary reads
    /// these too). Instance: read from the controller but not stored from it; the models use it
    /// for values that live in the database. The point checkout reads both kinds.
    /// </summary>
    public enum Source
    {
        Controller = 0,
        CP_OPEN = Controller,
        HPM = Controller,
        Point = Controller,
        PointServices = Controller,
        BACNet = Controller,
        BacNetRead = Controller,
        ParameterDB = Controller,
        User = Controller,
        PointSetting = Controller,
        ModbusServer = Controller,
        Device = Controller,

        Instance = 1,
        Database = Instance,
        Other = Instance,
        EntityIdentity = Instance,
        UserEntry = Instance,

        // Flags a coordinator adds to a model; never read from or written to a controller.
        LocalCoordiantorFlag = 2,

        // A value that is not a BACnet property.
        None = 3
    }

    /// <summary>
    /// Whether the user may change a property.
    /// </summary>
    public enum IsEditable
    {
        ReadOnly = 0,
        NonEditable = ReadOnly,
        False = ReadOnly,
        No = ReadOnly,

        ReadWrite = 1,
        Editable = ReadWrite,
        True = ReadWrite,
        Yes = ReadWrite,

        // Written while testing the point, such as the present value.
        Write = 2,
        WriteOnly = Write,
        TestReadyOnly = Write
    }

    /// <summary>
    /// Marks a model property that maps to a BACnet property of the object. A property id of -1
    /// means the value is not a BACnet property.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class PropertyDetailsAttribute : Attribute
    {
        public PropertyDetailsAttribute(Source source, IsEditable isEditable)
            : this(source, isEditable, -1)
        {
        }

        public PropertyDetailsAttribute(Source source, IsEditable isEditable, int bacnetPropertyId)
            : this(source, isEditable, bacnetPropertyId, 0)
        {
        }

        public PropertyDetailsAttribute(Source source, IsEditable isEditable, int bacnetPropertyId, int arrayIndex)
        {
            Source = source;
            IsEditable = isEditable;
            BacnetPropertyId = bacnetPropertyId;
            ArrayIndex = arrayIndex;
        }

        public Source Source { get; }

        public IsEditable IsEditable { get; }

        public int BacnetPropertyId { get; }

        /// <summary>
        /// Element of an array property; 0 means the whole property.
        /// </summary>
        public int ArrayIndex { get; }
    }

    /// <summary>
    /// Standard BACnet property identifiers.
    /// </summary>
    public static class Constants
    {
        public const int P_AckedTransitions = 0;
        public const int P_ActiveText = 4;
        public const int P_NotificationClass = 17;
        public const int P_EventEnable = 35;
        public const int P_EventState = 36;
        public const int P_InactiveText = 46;
        public const int P_NumberOfStates = 74;
        public const int P_OutOfService = 81;
        public const int P_Polarity = 84;
        public const int P_PresentValue = 85;
        public const int P_PriorityArray = 87;
        public const int P_Reliability = 103;
        public const int P_RelinquishDefault = 104;
        public const int P_StatusFlags = 111;
        public const int P_TimeDelay = 113;
        public const int P_EventTimeStamps = 130;
    }

    /// <summary>
    /// One property of a point or controller with its value and BACnet address.
    /// </summary>
    public class EntityPropertyModel
    {
        public string Name { get; set; }

        public object Value { get; set; }

        public Source Source { get; set; }

        public IsEditable IsEditable { get; set; }

        public int BacnetPropertyId { get; set; }

        public int ArrayIndex { get; set; }

        public bool IsError { get; set; }

        public EntityPropertyModel Copy()
        {
            return (EntityPropertyModel)MemberwiseClone();
        }
    }
}
