/*
 * Links one test history entry to one checkout reason by their ids, within a project.
 */
namespace Honeywell.CPOpen.Tool.ICS.Core.Model
{
    public class HistoryReasonMapperCoreModel : BaseCoreModel
    {
        #region Properties

        public int TestHistoryId { get; set; }

        public int ReasonId { get; set; }

        public int ProjectId { get; set; }

        #endregion
    }
}
