using System.Collections.Generic;

namespace Honeywell.CPOpen.Tool.ICS.Core.Interfaces
{
    /// <summary>
    /// Selects the points of one controller for a point summary, optionally by name text.
    /// </summary>
    public class PointSummaryContext
    {
        public int ControllerId { get; set; }
        public string FilterText { get; set; }
    }

    /// <summary>
    /// One value per filter; -1 means no filter.
    /// </summary>
    public class PointSummarySingleContext : PointSummaryContext
    {
        public int PlantId { get; set; } = -1;
        public int PointTypeId { get; set; } = -1;
        public int CheckoutStatusId { get; set; } = -1;
        public int WiringCheckoutStatusId { get; set; } = -1;
    }

    /// <summary>
    /// A list of values per filter; an empty list means no filter.
    /// </summary>
    public class PointSummaryMultipleContext : PointSummaryContext
    {
        public List<int> PlantId { get; set; } = new List<int>();
        public List<int> PointTypeId { get; set; } = new List<int>();
        public List<int> CheckoutStatusId { get; set; } = new List<int>();
        public List<int> WiringCheckoutStatusId { get; set; } = new List<int>();
    }
}
