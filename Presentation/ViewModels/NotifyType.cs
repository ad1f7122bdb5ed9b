namespace Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels
{
    /// <summary>
    /// BACnet Notify_Type: whether a point's notifications are alarms or events.
    /// </summary>
    public enum NotifyType
    {
        Alarm = 0,
        Event = 1
    }
}
