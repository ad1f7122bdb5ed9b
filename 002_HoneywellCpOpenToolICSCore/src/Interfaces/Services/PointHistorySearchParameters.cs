using System;

namespace Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services
{
    /// <summary>
    /// Class to hold search parameters for Datapoint history.
    /// </summary>
    public class PointHistorySearchParameters
    {
        /// <summary>
        /// Gets or sets id of the datapoint.
        /// </summary>
        public int? DataPointId;

        /// <summary>
        /// Gets or sets TestHistory GUID associated with datapoint history entity.
        /// </summary>
        public Guid? TestHistoryGuid;

        /// <summary>
        /// Gets or sets id of the project.
        /// </summary>
        public int? ProjectId;

        /// <summary>
        /// Gets or sets checkout type associated with datapoint history entity.
        /// </summary>
        public int? CheckoutType;
    }
}
