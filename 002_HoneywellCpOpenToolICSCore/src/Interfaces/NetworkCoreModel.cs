/*
 * Groups a network's controllers and channels into three lists, plant controllers, channels and
 * unitary controllers, each null until assigned.
 */
using System.Collections.Generic;
using Honeywell.CpOpen.Tool.ICS.Core.Model;

namespace Honeywell.CPOpen.Tool.ICS.Core.Interfaces
{
    
    public class NetworkCoreModel
    {
        public IList<ControllerCoreModel> ListOfPlantControllerCoreModels { get; set; }
        public IList<ChannelCoreModel> ListOfChannelCoreModels { get; set; }
        public IList<ControllerCoreModel> ListOfUnitaryControllers { get; set; }
    }
}
