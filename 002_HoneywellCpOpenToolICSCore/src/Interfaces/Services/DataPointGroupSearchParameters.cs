namespace Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services
{
    /// <summary>
    /// Class to hold search parameters for DataPoint Group database operations
    /// </summary>
    public class DataPointGroupSearchParameters
    {
        /// <summary>
        /// Gets or sets id of the project.
        /// </summary>
        public int? ProjectId { get; set; }
    }
}
