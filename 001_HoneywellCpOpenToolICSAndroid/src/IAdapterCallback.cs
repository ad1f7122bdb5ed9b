namespace Honeywell.CpOpen.Tool.ICS.Android
{
    /// <summary>
    /// The list screen behind a list adapter; Notify reloads its data.
    /// </summary>
    public interface IAdapterCallback
    {
        void Notify();
    }
}
