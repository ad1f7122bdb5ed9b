/*
 * Holds one checkout reason text for a project, tagged with a checkout type number.
 */
namespace Honeywell.CPOpen.Tool.ICS.Core.Model
{
    public class CheckoutReasonCoreModel : BaseCoreModel
    {
        #region Properties

        public string ReasonDescription { get; set; }

        public int ProjectId { get; set; }

        public int CheckoutType { get; set; }
        #endregion
    }
}
