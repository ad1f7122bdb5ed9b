namespace Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels
{
    /// <summary>
    /// Checkout view of a multi-state output point.
    /// </summary>
    public class MoPointCheckoutViewModel : CommandablePointCheckoutBase
    {
        public string NumberOfStates { get => Get<string>(); set => Set(value); }

        /// <summary>
        /// State names separated by ';'.
        /// </summary>
        public string StateText { get => Get<string>(); set => Set(value); }
    }
}
