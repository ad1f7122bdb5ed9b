/*
 * Control loop model adding project and plant identifiers to the inherited Id and Guid.
 */
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;

namespace Honeywell.CPOpen.Tool.ICS.Core.Model
{
    public class ControlLoopCoreModel : BaseCoreModel
    {
        public int ProjectId { get; set; }

        public int PlantId { get; set; }
    }
}
