/*
 * Position record for a data point or parameter point within a plant, controller and project; it
 * reuses the base Id but does not support Guid.
 */
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using System;

namespace Honeywell.CPOpen.Tool.ICS.Core.Model
{
    public class DataPointFCPositionCoreModel : BaseCoreModel
    {
        /// <summary>
        /// Both accessors throw NotImplementedException, so any code that reads or writes Guid
        /// through the base type fails for this model.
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

        public int PlantId { get; set; }

        public int ControllerId { get; set; }

        public int ProjectId { get; set; }

        public int? DataPointId { get; set; }

        public int? ParameterPointId { get; set; }
             
        public int PositionType { get; set; }

        public int IsPinned { get; set; }
    }
}
