using System.Collections.Generic;

namespace Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services
{
    /// <summary>
    /// A controller id with the data points it owns; the points are loaded when enumerated.
    /// </summary>
    public class ControllerDataPoints
    {
        public int Id { get; set; }
        public IEnumerable<DataPointReference> DataPoints { get; set; }
    }

    /// <summary>
    /// The id of one data point.
    /// </summary>
    public class DataPointReference
    {
        public int? Id { get; set; }
    }
}
