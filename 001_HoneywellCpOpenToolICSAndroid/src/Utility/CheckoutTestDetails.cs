namespace Honeywell.CpOpen.Tool.ICS.Android.Utility
{
    /// <summary>
    /// What a checkout result dialog saved: which dialog and button, the comment and, for the
    /// failed and unable-to-test dialogs, the id of the chosen checkout reason.
    /// </summary>
    public class CheckoutTestDetails
    {
        public DialogInterfaceClick DialogInterfaceClick { get; set; }

        public string Comment { get; set; }

        public int CheckoutReason { get; set; }
    }
}
