namespace Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services
{
    /// <summary>
    /// Class to hold search parameters for FC reason mapping method
    /// </summary>
    public class FunctionalCheckoutReasonMapperSearchParameters
    {
        /// <summary>
        /// Gets or sets Project Id 
        /// </summary>
        public int? ProjectId;
    }
}
