/*
 * Describes one segment of a plant and its controller, with a typical segment guid, a stored
 * functional checkout percentage and a flag showing whether it has SOOs.
 */
namespace Honeywell.CPOpen.Tool.ICS.Core.Model
{
    public class SegmentCoreModel : BaseCoreModel
    {
        #region Properties

        public int ProjectId { get; set; }

        public int PlantId { get; set; }

        public string Name { get; set; }

        public int ControllerId { get; set; }

        public string TypicalSegmentGuid { get; set; }

        /// <summary>
        /// This value is stored as set; nothing in this class computes it.
        /// </summary>
        public int FunctionalCheckoutPercentage { get; set; }

        public bool HasSOOs { get; set; }

        #endregion
    }
}
