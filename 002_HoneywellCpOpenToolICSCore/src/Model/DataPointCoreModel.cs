/*
 * Holds the descriptive record of one data point: its name, description, several ids and some text
 * fields. Unlike the checkout models, none of its properties carry PropertyDetails attributes.
 */
using Honeywell.CPOpen.Tool.ICS.Core.Model;

namespace Honeywell.CpOpen.Tool.ICS.Core.Model
{
    public class DataPointCoreModel : BaseCoreModel
    {
    /// <summary>
    /// A new instance starts visible; callers must set this to false explicitly.
    /// </summary>
    public bool IsVisible { get; set;} = true;

        /// <summary>
        /// Both status ids start at 4 instead of 0 and StateText starts empty. The other ids stay 0
        /// and the other strings stay null until set.
        /// </summary>
        public DataPointCoreModel()
        {
            this.PointStatusId = 4;
            this.WiringStatusId = 4;
            this.StateText = string.Empty;
        }

        public string DataPointName { get; set; }

        public string PointDescription { get; set; }

        public int InstanceId { get; set; }

        public int PointTypeId { get; set; }

        public int PlantId { get; set; }

        public int ControllerId { get; set; }

        public int PointStatusId { get; set; }

        public int WiringStatusId { get; set; }

        public int ProjectId { get; set; }

        public string EngineeringUnit { get; set; }

        public string DeviceType { get; set; }

        public string Characteristics { get; set; }
        
        public string StateText { get; set; }
    }
}
