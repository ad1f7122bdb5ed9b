/*
 * Group model linking one output data point to arrays of input data point and parameter point ids
 * within a project, plant and controller.
 */
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using System;

namespace Honeywell.CPOpen.Tool.ICS.Core.Model
{
    public class DataPointGroupCoreModel : BaseCoreModel
    {
        /// <summary>
        /// Guid is unsupported here: reading or setting it throws NotImplementedException.
        /// </summary>
        public override string Guid
        {
            get
            {
                throw new NotImplementedException("Guid property does not appliable for this model");

            }
            set
            {
                throw new NotImplementedException("Guid property does not appliable for this model");
            }
        }

        public int ProjectId { get; set; }
        public int OutputDataPointId { get; set; }
        /// <summary>
        /// Both id arrays carry JsonConvertAttribute; the single-valued ids do not.
        /// </summary>
        [JsonConvertAttribute]
        public int[] InputDataPointIds { get; set; }
        [JsonConvertAttribute]
        public int[] InputParameterPointIds { get; set; }
        public string ControlLoopId { get; set; }
        public int PlantId { get; set; }
        public int ControllerId { get; set; }
    }
}
