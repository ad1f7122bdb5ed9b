/*
 * Links a functional checkout history entry to one reason id within a project.
 */
namespace Honeywell.CPOpen.Tool.ICS.Core.Model
{
    public class FunctionalCheckoutReasonMapperCoreModel : BaseCoreModel
    {
        public int ProjectId { get; set; }

        public int FunctionalCheckoutHistoryId { get; set; }

        public int ReasonId { get; set; }
    }
}
