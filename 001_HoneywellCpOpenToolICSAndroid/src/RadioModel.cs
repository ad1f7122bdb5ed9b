namespace Honeywell.CpOpen.Tool.ICS.Android
{
    /// <summary>
    /// One checkout reason as a radio row: the chosen row is enabled and carries its comment.
    /// </summary>
    public class RadioModel
    {
        public RadioModel(int reasonId, string reasonDescription)
        {
            ReasonId = reasonId;
            ReasonDescription = reasonDescription;
        }

        public int ReasonId { get; }

        public string ReasonDescription { get; }

        public string Comment { get; set; }

        public bool IsEnabled { get; set; }
    }
}
