using System;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;

namespace Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels
{
    /// <summary>
    /// Checkout view of a binary input point.
    /// </summary>
    public class BiPointCheckoutViewModel : PointCheckoutBase
    {
        public BiPointCheckoutViewModel()
        {
            StateText = string.Empty;
        }

        /// <summary>
        /// State number, "0" or "1".
        /// </summary>
        public string PresentValue { get => Get<string>(); set => Set(value); }

        public string Polarity { get => Get<string>(); set => Set(value); }

        public string TerminalAddress { get => Get<string>(); set => Set(value); }

        /// <summary>
        /// State names separated by ';'.
        /// </summary>
        public string StateText { get => Get<string>(); set => Set(value); }

        public string AlarmValue { get => Get<string>(); set => Set(value); }

        public string ActiveText { get => Get<string>(); set => Set(value); }

        public string InActiveText { get => Get<string>(); set => Set(value); }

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

        /// <summary>
        /// Called on the UI thread with the present value whenever it is received.
        /// </summary>
        public EventHandler<EventArgs<string>> PresentValueReceived { get; set; }

        protected override void OnPropertyUpdated(string propertyName)
        {
            base.OnPropertyUpdated(propertyName);
            if (propertyName == nameof(PresentValue))
            {
                RaiseOnUIThread(() => PresentValueReceived, PresentValue);
            }
        }
    }
}
