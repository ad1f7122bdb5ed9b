/*
 * Holds the values an analog output point shows while it is checked out, on top of the commanding
 * support of CommandablePointCheckoutBase. Every property only stores and returns its value
 * through the inherited Get/Set store. Unlike the analog input view, nothing here derives one
 * property from another, so the screen shows each value exactly as it was set.
 */
namespace Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels
{
    /// <summary>
    /// Checkout view of an analog output point.
    /// </summary>
    public class AoPointCheckoutViewModel : CommandablePointCheckoutBase
    {
        public AoPointCheckoutViewModel()
        {
            // LimitEnable starts from a value built from 0, as in the other analog checkout views,
            // before point data is loaded.
            LimitEnable = new LimitEnable(0);
        }

        public string EngineeringUnit { get => Get<string>(); set => Set(value); }

        public string DeviceType { get => Get<string>(); set => Set(value); }

        public string TerminalAddress { get => Get<string>(); set => Set(value); }

        /// <summary>
        /// Safety position by number, as AoSafetyPosition counts it.
        /// </summary>
        public string SafetyPosition { get => Get<string>(); set => Set(value); }

        public LimitEnable LimitEnable { get => Get<LimitEnable>(); set => Set(value); }

        public string Characteristics { get => Get<string>(); set => Set(value); }

        /// <summary>
        /// OpenRunTime and CloseRunTime are whole numbers, while the limit and deadband values are
        /// floats.
        /// </summary>
        public int OpenRunTime { get => Get<int>(); set => Set(value); }

        public int CloseRunTime { get => Get<int>(); set => Set(value); }

        public float Cov { get => Get<float>(); set => Set(value); }

        public float Deadband { get => Get<float>(); set => Set(value); }

        public float HighLimit { get => Get<float>(); set => Set(value); }

        public float LowLimit { get => Get<float>(); set => Set(value); }

        public float Hysterisis { get => Get<float>(); set => Set(value); }

        public float MaxPresentValue { get => Get<float>(); set => Set(value); }

        public float MinPresentValue { get => Get<float>(); set => Set(value); }

        public int PowerupSynchronization { get => Get<int>(); set => Set(value); }

        public float PwmPeriod { get => Get<float>(); set => Set(value); }

        public int Synchronization { get => Get<int>(); set => Set(value); }

        public int UnderdriveRepeatCount { get => Get<int>(); set => Set(value); }

        public int UnderdriveRepeatTime { get => Get<int>(); set => Set(value); }
    }
}
