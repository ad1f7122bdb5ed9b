using System.Collections.Generic;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;

namespace Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Model
{
    /// <summary>
    /// One entry of a point's checkout history as the screens show and record it.
    /// </summary>
    public class PointTestRecord
    {
        public int PointId { get; set; }

        public int HistoryId { get; set; }

        /// <summary>
        /// Name of the tester.
        /// </summary>
        public string Name { get; set; }

        public string DateTime { get; set; }

        public string PresentValue { get; set; }

        public PointCheckoutStatus CheckoutStatusValue { get; set; }

        public CheckoutType CheckoutType { get; set; }

        public List<CheckoutReason> CheckoutReasons { get; set; }

        public string Comment { get; set; }

        public string SensorOffset { get; set; }

        public string RecordTestValue { get; set; }

        public string EngineeringUnit { get; set; }

        public string StateText { get; set; }

        public DbPointType DataPointType { get; set; }
    }
}
