/*
 * Numbers the checkout reasons by their CheckoutReasons row Id, from 0 to 30 with no gaps.
 * Undefined and None share 0.
 */
namespace Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums
{
    /// <summary>
    /// Reason recorded with a checkout result; the value is the Id of the CheckoutReasons row.
    /// </summary>
    public enum CheckoutReason
    {
        // No reason given.
        Undefined = 0,
        /// <summary>
        /// Because None is an alias, Enum.GetName or ToString on 0 may return either name.
        /// </summary>
        None = Undefined,

        Nominal = 1,
        Manual = 2,
        Fail = 3,
        Other = 4,
        ActivateAlarms = 5,
        AlarmDisableRestrictions = 6,
        AlarmLogicTestingStopped = 7,
        ChangeDuringSystemAlterations = 8,
        CommandOverride = 9,
        DDCEmulationModeEnabled = 10,
        DisableAlarms = 11,
        DisableLogic = 12,
        EmergencyOverride = 13,
        EquipmentFailure = 14,
        ForceOverride = 15,
        FreezeProtection = 16,
        Offnormal = 17,
        PointOutOfService = 18,
        ReportFault = 19,
        SensorFailure = 20,
        AbnormalValue = 21,
        WrongDevice = 22,
        WrongLocation = 23,
        WrongDeviceType = 24,
        PPNotInstalled = 25,
        PPNotPowered = 26,
        NotResponding = 27,
        FieldWiringShortCircuit = 28,
        UnsafeLocation = 29,
        MOCInADifferentPlatform = 30
    }
}
