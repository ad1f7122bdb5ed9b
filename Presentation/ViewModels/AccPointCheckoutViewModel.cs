using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;

namespace Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels
{
    /// <summary>
    /// Checkout view of an accumulator point.
    /// </summary>
    public class AccPointCheckoutViewModel : PointCheckoutBase
    {
        public AccPointCheckoutViewModel()
        {
            LimitEnable = new LimitEnable(0);
        }

        public float PresentValue { get => Get<float>(); set => Set(value); }

        /// <summary>
        /// Whole part of the present value followed by the decimal point, which the screen drops.
        /// </summary>
        public string PresentValueMantissa { get => Get<string>(); set => Set(value); }

        public string EngineeringUnit { get => Get<string>(); set => Set(value); }

        public string TerminalAddress { get => Get<string>(); set => Set(value); }

        /// <summary>
        /// Packed object identifier of the point's event enrollment.
        /// </summary>
        public int EventEnrollmentObjectId { get => Get<int>(); set { Set(value); EventEnrollment = value != 0 ? 1 : 0; } }

        /// <summary>
        /// 1 while the point has an event enrollment: its advanced-properties row then opens it.
        /// </summary>
        public int EventEnrollment { get => Get<int>(); private set => Set(value); }

        public LimitEnable LimitEnable { get => Get<LimitEnable>(); set => Set(value); }

        public float HighLimit { get => Get<float>(); set => Set(value); }

        public float LowLimit { get => Get<float>(); set => Set(value); }

        public int LimitMonitoringInterval { get => Get<int>(); set => Set(value); }

        public float MaxPresentValue { get => Get<float>(); set => Set(value); }

        public string PreScale { get => Get<string>(); set => Set(value); }

        public float PulseRate { get => Get<float>(); set => Set(value); }

        public float Scale { get => Get<float>(); set => Set(value); }

        public float ValueSet { get => Get<float>(); set => Set(value); }

        protected override void OnPropertyUpdated(string propertyName)
        {
            base.OnPropertyUpdated(propertyName);
            if (propertyName == nameof(PresentValue))
            {
                PresentValueMantissa = TypeCast.ToString(PresentValue).Split('.')[0] + ".";
            }
        }
    }
}
