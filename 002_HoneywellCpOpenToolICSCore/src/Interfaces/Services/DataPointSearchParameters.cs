using System.Collections.Generic;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;

namespace Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services
{
    /// <summary>
    /// Class to hold search parameters for datapoints
    /// </summary>
    public abstract class DataPointSearchParameters
    {
        /// <summary>
        /// Gets or sets id of the controller.
        /// </summary>
        public List<int> ControllerIds;

        /// <summary>
        /// Gets or sets name associated with datapoint, Name could be parameter name or object name
        /// </summary>
        public string DataPointName;

        /// <summary>
        /// Gets or sets id of the project.
        /// </summary>
        public int? ProjectId;

        /// <summary>
        /// Gets or sets include ids associated with datapoint entity.
        /// </summary>
        public List<int> IncludeIds;

        /// <summary>
        /// Gets or sets exclude ids associated with datapoint entity.
        /// </summary>
        public List<int> ExcludeIds;

        /// <summary>
        /// Gets or sets plant ids associated with datapoint entity.
        /// </summary>
        public List<int> PlantIds;

        /// <summary>
        /// Gets or sets a flag indicating whether to exclude invisible or not.
        /// </summary>
        public bool ExcludeInvisible = true;
    }

    /// <summary>
    /// Adds status and type filters; each array or list may be null to skip that filter.
    /// </summary>
    public class DataPointSingleSearchParameters : DataPointSearchParameters
    {
        /// <summary>
        /// Gets or sets PointCheckoutStatus associated with datapoint, Can be null if no object state param specified.
        /// </summary>
        public PointCheckoutStatus[] PointStatusIds;

        /// <summary>
        /// Gets or sets WiringCheckoutStatus associated with datapoint, Can be null if no wiring check param specified.
        /// </summary>
        public PointCheckoutStatus[] WiringStatusIds;

        /// <summary>
        /// Gets or sets DbPointType associated with datapoint, Can be null if no object type param specified.
        /// </summary>
        public List<DbPointType> PointTypes;
    }
}
