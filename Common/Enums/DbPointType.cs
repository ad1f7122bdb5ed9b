/*
 * Maps stored PointTypeId numbers to names. The numbers do not follow declaration order:
 * MultiStateValue is 7, MultiStateInput 9, Accumulator 17 and MultiStateOutput 18. No names are
 * declared for 8, 10, 15 or 16, so such a stored value casts to an unnamed DbPointType.
 */
namespace Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums
{
    /// <summary>
    /// Point type as stored in DataPoint.PointTypeId. Names that callers use for the same type
    /// share one value.
    /// </summary>
    public enum DbPointType
    {
        AnalogInput = 1,
        Ai = AnalogInput,
        AI = AnalogInput,

        AnalogOutput = 2,
        Ao = AnalogOutput,
        AO = AnalogOutput,
        ANALOG_OUTPUT = AnalogOutput,

        AnalogValue = 3,
        Av = AnalogValue,
        AV = AnalogValue,
        ANALOG_VALUE = AnalogValue,

        BinaryInput = 4,
        Bi = BinaryInput,
        BI = BinaryInput,

        BinaryOutput = 5,
        Bo = BinaryOutput,
        BO = BinaryOutput,

        BinaryValue = 6,
        Bv = BinaryValue,
        BV = BinaryValue,

        MultiStateInput = 9,
        MI = MultiStateInput,
        MultiState = MultiStateInput,

        MultiStateOutput = 18,
        Mo = MultiStateOutput,
        MO = MultiStateOutput,

        MultiStateValue = 7,
        Mv = MultiStateValue,
        MV = MultiStateValue,

        Accumulator = 17,
        ACC = Accumulator,

        // Field controller variables and parameters.
        AnalogVariable = 11,
        /// <summary>
        /// Analog and Binary name the field variables 11 and 12, not AnalogInput (1) or BinaryInput
        /// (4).
        /// </summary>
        Analog = AnalogVariable,

        BinaryVariable = 12,
        Binary = BinaryVariable,

        InputParameter = 13,

        BacnetEventEnrollment = 14
    }
}
