using Honeywell.CPOpen.Tool.ICS.Core.Model;

namespace Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services
{
    /// <summary>
    /// Class to hold search parameters for DataPoint FC Position history database operations
    /// </summary>
    public class DataPointFCPositionSearchParameters
    {
        /// <summary>
        /// Gets or sets ControllerId associated with DataPoint FC Position details
        /// </summary>
        public int? ControllerId;

        /// <summary> 
        /// Gets or sets PositionType associated with DataPoint FC Position details
        /// <seealso cref="PositionType"/>
        /// </summary>
        public PositionType PositionType = PositionType.Input | PositionType.Output;

        /// <summary>
        /// Gets or sets PlantId associated with DataPoint FC Position details
        /// </summary>
        public int? PlantId;

        /// <summary>
        /// Gets or sets ProjectId associated with DataPoint FC Position details
        /// </summary>
        public int? ProjectId;

        /// <summary>
        /// Gets or sets isPinned associated with DataPoint FC Position details
        /// </summary>
        public bool? isPinned;
    }
}
