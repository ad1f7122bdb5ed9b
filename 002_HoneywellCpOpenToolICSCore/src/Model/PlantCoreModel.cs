namespace Honeywell.CPOpen.Tool.ICS.Core.Model
{
    /// <summary>
    /// Plant Core Model
    /// </summary>
    public class PlantCoreModel : BaseCoreModel
    {
        #region Properties
        /// <summary>
        /// Gets or sets Plant Name
        /// </summary>
        public string PlantName { get; set; }

        /// <summary>
        /// Gets or sets Controller Id
        /// </summary>
        public int ControllerId { get; set; }


        /// <summary>
        /// Gets or sets ProjectId
        /// </summary>
        public int ProjectId { get; set; }

        /// <summary>
        /// Gets or sets Functional Checkout Percentage
        /// </summary>
        public int FunctionalCheckoutPercentage { get; set; }
        #endregion
    }
}
