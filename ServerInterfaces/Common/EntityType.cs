namespace Honeywell.CPOpen.Tool.Server.Interfaces.Common
{
    /// <summary>
    /// Kind of entity a changeset item carries. Every name is its own value, so ToString() of a
    /// value is always the name written here.
    /// </summary>
    public enum EntityType
    {
        Project = 0,
        Subnet = 1,
        Channel = 2,
        Controller = 3,
        Plant = 4,
        Datapoint = 5,
        BacnetDatapoint = 6,
        CheckoutReason = 7,
        CheckoutReasons = 8,
        CheckoutTestHistory = 9,
        PointHistory = 10,
        Segment = 11,
        SOO = 12,
        FunctionalCheckoutHistory = 13,
        FunctionalCheckoutReasonMapper = 14,
        HistoryReasonMapper = 15,
        ParameterPoint = 16,
        ParameterPoint_V2 = 17,
        ControlLoop = 18,
        DataPointGroup = 19,
        InstallChecklist = 20,
        IcsInstallChecklist_V1 = 21,
        AnalogInput = 22,
        AnalogOutput = 23,
        AnalogValue = 24,
        Accumulator = 25,
        AnalogFlag = 26,
        BF = 27,
        BI = 28,
        BO = 29,
        BV = 30,
        MultistateValue = 31
    }
}
