/*
 * History entry recording a SOO's checkout status, comment, tester and test time within a project
 * and plant.
 */
namespace Honeywell.CPOpen.Tool.ICS.Core.Model
{
    public class FunctionalCheckoutHistoryCoreModel : BaseCoreModel
    {
        public int ProjectId { get; set; }

        public int CheckoutStatus { get; set; }

        public int SOOId { get; set; }

        public string Comment { get; set; }

        public string TestedOn { get; set; }

        public string TestedBy { get; set; }

        public int PlantId { get; set; }
        /// <summary>
        /// Nullable, so an entry may have no segment.
        /// </summary>
        public int? SegmentId { get; set; }
    }
}
