namespace Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels
{
    /// <summary>
    /// Checkout view of a multi-state value point.
    /// </summary>
    public class MvPointCheckoutViewModel : CommandablePointCheckoutBase
    {
        public string NumberOfStates { get => Get<string>(); set => Set(value); }

        /// <summary>
        /// State names separated by ';'.
        /// </summary>
        public string StateText { get => Get<string>(); set => Set(value); }

        public string AlarmValues { get => Get<string>(); set => Set(value); }

        public string FaultValues { get => Get<string>(); set => Set(value); }
    }
}
