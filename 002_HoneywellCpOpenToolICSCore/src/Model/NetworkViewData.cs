/*
 * Bundles a project's controllers, plant controllers, channels and subnets into four lists. None
 * is created here, so each is null until assigned.
 */
using System.Collections.Generic;

namespace Honeywell.CpOpen.Tool.ICS.Core.Model
{
    public class NetworkViewData
    {
        public IList<ControllerCoreModel> ControllerOfProject { get; set; }
        public IList<ControllerCoreModel> PlantControllerOfProject { get; set; }
        public IList<ChannelCoreModel> ChannelOfProject { get; set; }
        public IList<SubnetCoreModel> SubnetOfProject { get; set; }
    }
}
