using System;
using System.Collections.Generic;
using System.Linq;
using Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Interfaces.BacnetObjects;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;

namespace Honeywell.CPOpen.Tool.ICS.Core.Common
{
    /// <summary>
    /// Converts between stored point data and BACnet values: point type ids and object types,
    /// and the mode a point is in.
    /// </summary>
    public static class PointDataConverter
    {
        /// <summary>
        /// Separates the slots of a priority array value, for example
        /// "Null,Null,Null,Null,Null,Null,Null,21.5,Null,Null,Null,Null,Null,Null,Null,Null".
        /// </summary>
        public const char PriorityArraySeparator = ',';

        /// <summary>
        /// The text of an empty priority array slot.
        /// </summary>
        public const string PriorityArrayNullValue = "Null";

        private static readonly Dictionary<DbPointType, BacnetObjectType> BacnetObjectTypes = new Dictionary<DbPointType, BacnetObjectType>
        {
            { DbPointType.AnalogInput, BacnetObjectType.ObjectAnalogInput },
            { DbPointType.AnalogOutput, BacnetObjectType.ObjectAnalogOutput },
            { DbPointType.AnalogValue, BacnetObjectType.ObjectAnalogValue },
            { DbPointType.BinaryInput, BacnetObjectType.ObjectBinaryInput },
            { DbPointType.BinaryOutput, BacnetObjectType.ObjectBinaryOutput },
            { DbPointType.BinaryValue, BacnetObjectType.ObjectBinaryValue },
            { DbPointType.MultiStateInput, BacnetObjectType.ObjectMultiStateInput },
            { DbPointType.MultiStateOutput, BacnetObjectType.ObjectMultiStateOutput },
            { DbPointType.MultiStateValue, BacnetObjectType.ObjectMultiStateValue },
            { DbPointType.Accumulator, BacnetObjectType.ObjectAccumulator },
            { DbPointType.AnalogVariable, BacnetObjectType.ObjectAnalogFlag },
            { DbPointType.BinaryVariable, BacnetObjectType.ObjectBinaryFlag },
            { DbPointType.InputParameter, BacnetObjectType.ObjectInputParameter },
            { DbPointType.BacnetEventEnrollment, BacnetObjectType.OBJECT_EVENT_ENROLLMENT }
        };

        /// <summary>
        /// A priority array with any commanded slot means the point is held manually; an array
        /// with only empty slots, or no value at all, means it follows its logic.
        /// </summary>
        public static Mode GetMode(string priorityArray)
        {
            if (string.IsNullOrWhiteSpace(priorityArray))
            {
                return Mode.Auto;
            }

            bool isCommanded = priorityArray.Split(PriorityArraySeparator)
                .Select(slot => slot.Trim())
                .Any(slot => slot.Length > 0 && !string.Equals(slot, PriorityArrayNullValue, StringComparison.OrdinalIgnoreCase));
            return isCommanded ? Mode.Manual : Mode.Auto;
        }

        /// <summary>
        /// An out-of-service point is held manually.
        /// </summary>
        public static Mode GetMode(bool outOfService)
        {
            return outOfService ? Mode.OutOfService : Mode.Auto;
        }

        /// <summary>
        /// The stored point type of a BACnet object type, or -1 for an object type that no point
        /// type maps to.
        /// </summary>
        public static int GetDbPointTypeId(int bacnetObjectType)
        {
            foreach (var pair in BacnetObjectTypes)
            {
                if ((int)pair.Value == bacnetObjectType)
                {
                    return (int)pair.Key;
                }
            }
            return -1;
        }

        public static BacnetObjectType GetBacnetPointTypeBy(DbPointType pointType)
        {
            BacnetObjectType objectType;
            if (BacnetObjectTypes.TryGetValue(pointType, out objectType))
            {
                return objectType;
            }
            throw new ArgumentOutOfRangeException("pointType", pointType, "No BACnet object type for this point type");
        }

        /// <summary>
        /// The name shown for an application file, from its file type ("sch" gives "SCH").
        /// </summary>
        public static string GetApplicationFileName(string fileType)
        {
            return string.IsNullOrEmpty(fileType) ? string.Empty : fileType.ToUpperInvariant();
        }
    }
}
