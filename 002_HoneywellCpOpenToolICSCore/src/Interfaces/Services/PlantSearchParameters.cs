namespace Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services
{
    /// <summary>
    /// Either id may be null to leave that criterion out.
    /// </summary>
    public class PlantSearchParameters
    {
        /// <summary>
        /// Gets or sets id of the project.
        /// </summary>
        public int? ProjectId;

        /// <summary>
        /// Gets or sets id of the controller.
        /// </summary>
        public int? ControllerId;
    }
}
