namespace Honeywell.CPOpen.Tool.ICS.Presentation.Interfaces
{
    public class PrepareDownloadResult
    {
        public PrepareDownloadResultStatus Status { get; set; }

        /// <summary>
        /// Why a Failed download cannot go ahead.
        /// </summary>
        public string FailureReason { get; set; }
    }

    public enum PrepareDownloadResultStatus
    {
        Successful,
        Failed,
        CommunicationFailed
    }
}
