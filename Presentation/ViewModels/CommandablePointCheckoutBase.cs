using System;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;

namespace Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels
{
    /// <summary>
    /// What the checkout views of the points commanded through a priority array (outputs and
    /// values) share: the present value, the priority array and the handlers told of them.
    /// </summary>
    public abstract class CommandablePointCheckoutBase : PointCheckoutBase
    {
        /// <summary>
        /// The value of an analog point; the state number of a binary point ("0" or "1") and of a
        /// multi-state point (counted from 1).
        /// </summary>
        public string PresentValue { get => Get<string>(); set => Set(value); }

        public string PriorityArray { get => Get<string>(); set => Set(value); }

        public string RelinquishDefault { get => Get<string>(); set => Set(value); }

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
