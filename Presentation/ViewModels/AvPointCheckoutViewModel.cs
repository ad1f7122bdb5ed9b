namespace Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels
{
    /// <summary>
    /// Checkout view of an analog value point.
    /// </summary>
    public class AvPointCheckoutViewModel : CommandablePointCheckoutBase
    {
        public AvPointCheckoutViewModel()
        {
            LimitEnable = new LimitEnable(0);
        }

        public string EngineeringUnit { get => Get<string>(); set => Set(value); }

        /// <summary>
        /// Reading recorded in the field; the point itself has none.
        /// </summary>
        public float RecordedValue { get => Get<float>(); set => Set(value); }

        /// <summary>
        /// Sensor offset worked out in the field; the point itself has none.
        /// </summary>
        public float Offset { get => Get<float>(); set => Set(value); }

        public LimitEnable LimitEnable { get => Get<LimitEnable>(); set => Set(value); }

        public int MappedToModbus { get => Get<int>(); set => Set(value); }

        public float Cov { get => Get<float>(); set => Set(value); }

        public float Deadband { get => Get<float>(); set => Set(value); }

        public float HighLimit { get => Get<float>(); set => Set(value); }

        public float LowLimit { get => Get<float>(); set => Set(value); }

        public float MaxPresentValue { get => Get<float>(); set => Set(value); }

        public float MinPresentValue { get => Get<float>(); set => Set(value); }
    }
}
