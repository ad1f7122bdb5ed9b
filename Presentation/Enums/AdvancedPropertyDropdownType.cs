namespace Honeywell.CPOpen.Tool.ICS.Presentation.Enums
{
    /// <summary>
    /// The value list of an advanced-property dropdown. The dropdown row knows the five list
    /// kinds; the names the property factories use are the same values under the property's name.
    /// </summary>
    public enum AdvancedPropertyDropdownType
    {
        AlarmList = 1,
        NotificationClass = 2,
        OutOfServiceList = 3,
        RelinqushList = 4,
        SafetyPositionList = 5,

        AlarmValue = AlarmList,
        NotifyType = NotificationClass,
        OutOfService = OutOfServiceList,
        RelinquishDefault = RelinqushList,
        ResetValue = RelinqushList,
        SafePosition = SafetyPositionList,
        SafetyPosition = SafetyPositionList
    }
}
