/*
 * Records one checkout test of a data point: who ran it and when, the status and type ids, the
 * present and recorded values, sensor offset, unit, state text and comment, all tied to one
 * project.
 */
namespace Honeywell.CPOpen.Tool.ICS.Core.Model
{
    public class CheckoutTestHistoryCoreModel : BaseCoreModel
    {
        #region Properties

        public string TestedBy { get; set; }

        public string TestedOn { get; set; }

        public int CheckoutStatusId { get; set; }

        public int CheckoutType { get; set; }

        public float PresentValue { get; set; }

        public float RecordTestValue { get; set; }

        public float SensorOffset { get; set; }

        public string EngineeringUnit { get; set; }

        public string StateText { get; set; }

        public string Comment { get; set; }

        public int DataPointId { get; set; }

        public int ProjectId { get; set; }

        #endregion
    }
}
