/*
 * Describes one parameter point of a controller and plant: its name, description, unit, default
 * value and value range. Most properties carry PropertyDetails, which records where each value
 * comes from and whether it can be edited.
 */
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;

namespace Honeywell.CPOpen.Tool.ICS.Core.Model
{
    public class ParameterPointCoreModel : BaseCoreModel
    {
        #region Properties

        [PropertyDetails(Source.Database, IsEditable.Editable)]
        public int PointId { get; set; }

        public int ProjectId { get; set; }

        [PropertyDetails(Source.Database, IsEditable.Editable)]
        public int ControllerId { get; set; }

        [PropertyDetails(Source.Database, IsEditable.Editable)]
        public int PlantId { get; set; }

        [PropertyDetails(Source.Database, IsEditable.Editable)]
        public string Name { get; set; }

        [PropertyDetails(Source.Database, IsEditable.Editable)]
        public string Description { get; set; }

        [PropertyDetails(Source.Database, IsEditable.Editable)]
        public string Unit { get; set; }

        /// <summary>
        /// DefaultValue is the only property here whose source is ParameterDB instead of Database.
        /// </summary>
        [PropertyDetails(Source.ParameterDB, IsEditable.Editable, 85)]
        public float DefaultValue { get; set; }

        /// <summary>
        /// MinValue and MaxValue have no PropertyDetails. Nothing in this class checks that
        /// DefaultValue falls between them.
        /// </summary>
        public float MinValue { get; set; }

        public float MaxValue { get; set; }

        [PropertyDetails(Source.Database, IsEditable.Editable)]
        public int InstanceId { get; set; }

        #endregion
    }
}
