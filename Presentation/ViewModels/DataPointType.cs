namespace Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels
{
    /// <summary>
    /// Point type of a point summary row; the numbers are those of DbPointType, so either converts
    /// to the other by a cast.
    /// </summary>
    public enum DataPointType
    {
        AnalogInput = 1,
        AnalogOutput = 2,
        AnalogValue = 3,
        BinaryInput = 4,
        BinaryOutput = 5,
        BinaryValue = 6,
        MutiStateValue = 7,
        MultiStateInput = 9,
        AnalogPID = 11,
        BinaryPID = 12,
        ACC = 17,
        MultiStateOuput = 18
    }
}
