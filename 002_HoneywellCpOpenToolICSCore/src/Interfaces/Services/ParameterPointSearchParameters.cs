namespace Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services
{
    /// <summary>
    /// A null ProjectId is meant to leave the project criterion out.
    /// </summary>
    public class ParameterPointSearchParameters
    {
        /// <summary>
        /// Gets or sets id of the project.
        /// </summary>
        public int? ProjectId;
    }
}
