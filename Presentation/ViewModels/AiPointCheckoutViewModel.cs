/*
 * Holds the values an analog input point shows while it is checked out, each read and written
 * through the inherited Get/Set store. The only derived data is the present value text: whenever
 * PresentValue is reported updated, OnPropertyUpdated converts it with TypeCast.ToString and
 * splits it at '.' into the whole part and the fraction digits, which the screen shows separately.
 */
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;

namespace Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels
{
    /// <summary>
    /// Checkout view of an analog input point.
    /// </summary>
    public class AiPointCheckoutViewModel : PointCheckoutBase
    {
        public AiPointCheckoutViewModel()
        {
            // LimitEnable starts from a value built from 0, rather than the store's default,
            // before any point data arrives.
            LimitEnable = new LimitEnable(0);
        }

        public float PresentValue { get => Get<float>(); set => Set(value); }

        /// <summary>
        /// Whole part of the present value text, as the screen shows it large.
        /// </summary>
        public string PresentValueMantissa { get => Get<string>(); set => Set(value); }

        /// <summary>
        /// Fraction digits of the present value text.
        /// </summary>
        public string PresentValueCharacteristic { get => Get<string>(); set => Set(value); }

        public float Offset { get => Get<float>(); set => Set(value); }

        public float RecordedValue { get => Get<float>(); set => Set(value); }

        public string EngineeringUnit { get => Get<string>(); set => Set(value); }

        public string DeviceType { get => Get<string>(); set => Set(value); }

        public string TerminalAddress { get => Get<string>(); set => Set(value); }

        public LimitEnable LimitEnable { get => Get<LimitEnable>(); set => Set(value); }

        public string Characteristics { get => Get<string>(); set => Set(value); }

        public float Cov { get => Get<float>(); set => Set(value); }

        public float Deadband { get => Get<float>(); set => Set(value); }

        public float HighLimit { get => Get<float>(); set => Set(value); }

        public float LowLimit { get => Get<float>(); set => Set(value); }

        public float MaxPresentValue { get => Get<float>(); set => Set(value); }

        public float MinPresentValue { get => Get<float>(); set => Set(value); }

        protected override void OnPropertyUpdated(string propertyName)
        {
            base.OnPropertyUpdated(propertyName);
            if (propertyName == nameof(PresentValue))
            {
                string[] parts = TypeCast.ToString(PresentValue).Split('.');
                PresentValueMantissa = parts[0];
                // Text without a '.' yields one part, so the fraction is cleared rather than left
                // over from an earlier value: '21.5' gives '21' and '5', while '20' gives '20' and
                // empty.
                PresentValueCharacteristic = parts.Length > 1 ? parts[1] : string.Empty;
            }
        }
    }
}
