namespace Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels
{
    /// <summary>
    /// Checkout view of a binary value point.
    /// </summary>
    public class BvPointCheckoutViewModel : CommandablePointCheckoutBase
    {
        public BvPointCheckoutViewModel()
        {
            StateText = string.Empty;
        }

        /// <summary>
        /// State names separated by ';'.
        /// </summary>
        public string StateText { get => Get<string>(); set => Set(value); }

        public string AlarmValue { get => Get<string>(); set => Set(value); }

        /// <summary>
        /// Packed object identifier of the elapsed-time event enrollment.
        /// </summary>
        public int ElapsedTimeEEObjectId { get => Get<int>(); set { Set(value); ElapsedTimeEE = value != 0 ? 1 : 0; } }

        /// <summary>
        /// 1 while the point has an elapsed-time event enrollment: its advanced-properties row then opens it.
        /// </summary>
        public int ElapsedTimeEE { get => Get<int>(); private set => Set(value); }

        /// <summary>
        /// Packed object identifier of the change-of-state-count event enrollment.
        /// </summary>
        public int ChangeOfStateCountEEObjectId { get => Get<int>(); set { Set(value); ChangeOfStateCountEE = value != 0 ? 1 : 0; } }

        /// <summary>
        /// 1 while the point has a change-of-state-count event enrollment: its advanced-properties row then opens it.
        /// </summary>
        public int ChangeOfStateCountEE { get => Get<int>(); private set => Set(value); }

        public string ActiveText { get => Get<string>(); set => Set(value); }

        public string InActiveText { get => Get<string>(); set => Set(value); }

        public int MappedToModbus { get => Get<int>(); set => Set(value); }

        public string MinOffTime { get => Get<string>(); set => Set(value); }

        public string MinOnTime { get => Get<string>(); set => Set(value); }
    }
}
