namespace Honeywell.CPOpen.Tool.ICS.Presentation.Enums
{
    /// <summary>
    /// The row kind of an advanced property. The first group are the rows the point and
    /// event-enrollment lists can show; the other names, which the property factories use, are
    /// the same values under the name of what the row holds.
    /// </summary>
    public enum AdvancedPropertyType
    {
        AdvancedPropertyPickList = 1,
        EventState = 2,
        AcknowledgedTransitions = 3,
        AlarmEvent = 4,
        AlarmSummary = 5,
        RelinquishDefault = 6,
        ApTextField = 7,
        StatusFlags = 8,
        LimitDisplay = 9,
        AdvancedPropertiesSectionHeader = 10,
        AdvancedPopertiesSeparator = 11,
        BasicInfo = 12,
        CheckboxDisplay = 13,
        CheckboxEditable = 14,
        OutOfService = 15,

        // Names of the event-enrollment list.
        Dropdown = AdvancedPropertyPickList,
        Acked = AcknowledgedTransitions,
        Unit = AlarmEvent,
        StaticText = AlarmSummary,
        TextField = ApTextField,
        Limit = LimitDisplay,
        SectionHeader = AdvancedPropertiesSectionHeader,
        Separator = AdvancedPopertiesSeparator,
        Coselection = CheckboxDisplay,
        EnableAlarm = CheckboxEditable,

        // A display checkbox whose set value opens the event enrollment.
        CB_TYPE3 = CheckboxDisplay,

        // Names the property factories use. The present value of a field-controller checkout
        // (Separation in some factories) is the row whose tap relinquishes the point.
        Header = BasicInfo,
        Section = AdvancedPropertiesSectionHeader,
        Separation = RelinquishDefault,
        Text = ApTextField,
        String = ApTextField,
        Number = ApTextField,
        NumberEdit = ApTextField,
        Double = ApTextField,
        PresentValue = RelinquishDefault,
        PriorityArray = ApTextField,
        Mode = ApTextField,
        Edit = StaticText,
        TransitionEvents = AcknowledgedTransitions,
        Checkboxes = AcknowledgedTransitions,
        EventList = AcknowledgedTransitions,
        CheckBox = AcknowledgedTransitions,
        Events = StatusFlags,
        EventFlags = StatusFlags,
        Checkbox = LimitDisplay,
        LimitEnable = LimitDisplay,
        EventEnable = EventState,
        DoubleCheckbox = EventState,
        Switch = EventState,
        Boolean = CheckboxEditable,
        Radio = CheckboxEditable,
        EventInhibitSwitch = CheckboxEditable
    }
}
