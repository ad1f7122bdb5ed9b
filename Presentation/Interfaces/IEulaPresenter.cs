namespace Honeywell.CPOpen.Tool.ICS.Presentation.Interfaces
{
    /// <summary>
    /// Whether the user has accepted the licence agreement; the answer is kept across runs.
    /// </summary>
    public interface IEulaPresenter
    {
        bool IsEulaAccepted();

        void AcceptEula();

        void RejectEula();
    }
}
