namespace Honeywell.CPOpen.Tool.ICS.Presentation.Enums
{
    /// <summary>
    /// Kind of a row in the functional checkout point lists: a BACnet point type or a parameter.
    /// </summary>
    public enum FunctionalCheckOutPointTypeAnalogOrBinary
    {
        NetworkInputObject,
        NetworkOutputObject,
        NetworkValueObject,
        BinaryAnalogObject,
        BinaryOutputObject,
        BinaryValueObject,
        MultiStateValueObject,
        AccumulatorObject,
        NetworkIntegerValue,
        NetworkPositiveInteger,
        NetworkMultiStateOutput,
        NetworkMultiStateInput,
        ParameterObject
    }
}
