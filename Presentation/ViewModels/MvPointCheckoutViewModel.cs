using System;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;

namespace Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels
{
    /// <summary>
    /// Checkout view of a multi-state value point.
    /// </summary>
    public class MvPointCheckoutViewModel : PointCheckoutBase
    {
        /// <summary>
        /// State number, counted from 1.
        /// </summary>
        public string PresentValue { get => Get<string>(); set => Set(value); }

        public string NumberOfStates { get => Get<string>(); set => Set(value); }

        /// <summary>
        /// State names separated by ';'.
        /// </summary>
        public string StateText { get => Get<string>(); set => Set(value); }

        public string RelinquishDefault { get => Get<string>(); set => Set(value); }

        public string PriorityArray { get => Get<string>(); set => Set(value); }

        public string AlarmValues { get => Get<string>(); set => Set(value); }

        public string FaultValues { get => Get<string>(); set => Set(value); }

        /// <summary>
        /// Called on the UI thread with the priority array whenever it is received.
        /// </summary>
        public EventHandler<EventArgs<string>> PriorityArrayChanged { get; set; }

        /// <summary>
        /// Called on the UI thread with the present value whenever it is received.
        /// </summary>
        public EventHandler<EventArgs<string>> PresentValueReceived { get; set; }

        protected override void OnPropertyUpdated(string propertyName)
        {
            base.OnPropertyUpdated(propertyName);
            if (propertyName == nameof(PriorityArray))
            {
                RaiseOnUIThread(() => PriorityArrayChanged, PriorityArray);
            }

            if (propertyName == nameof(PresentValue))
            {
                RaiseOnUIThread(() => PresentValueReceived, PresentValue);
            }
        }
    }
}
