namespace Honeywell.CPOpen.Tool.ICS.DAL.Interfaces
{
    /// <summary>
    /// Switches on the writing of change-tracking rows for tracked repository writes.
    /// </summary>
    public interface IChangeTrackerSubscriber
    {
        void SubscribeChangeTracking();
    }
}
