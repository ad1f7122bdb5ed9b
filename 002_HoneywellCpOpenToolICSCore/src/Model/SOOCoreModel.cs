/*
 * Holds one SOO entry of a plant: its text, display position, optional segment, library option id,
 * and checkout status, which starts as not tested.
 */
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;

namespace Honeywell.CPOpen.Tool.ICS.Core.Model
{
    public class SOOCoreModel : BaseCoreModel
    {
        #region Ctor

        public SOOCoreModel()
        {
            // CheckoutStatus is stored as an int, so the enum is cast here and callers must cast
            // back to PointCheckoutStatus before comparing.
            this.CheckoutStatus = (int) PointCheckoutStatus.NotTested;
        }

        #endregion

        #region Properties

        public int ProjectId { get; set; }

        public int? SegmentId { get; set; }

        public int PlantId { get; set; }

        public string Text { get; set; }

        public int CheckoutStatus { get; set; }

        public int DisplayPosition { get; set; }

        public string LibOptionId { get; set; }

        #endregion
    }
}
