/*
 * Filters for controller searches; every field is nullable or a reference type, so any can be left
 * unset, and each list stays null until assigned. The subnet and channel id lists hold nullable
 * ints, while the controller and plant controller id lists hold plain ints.
 */
using System;
using System.Collections.Generic;
using Honeywell.CpOpen.Tool.ICS.Core.Model;

namespace Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services
{
    
    public class ControllerSearchParameters
    {
        public int? ProjectId;
        public int? ExcludeControllerType;
        public List<int?> SubnetIds;
        public List<int?> ChannelIds;
        public List<int> ControllerIds;
        public string UniqueId;
        public int? MappedDeviceInstance;
        public Guid? Guid;
        public List<int> PlantControllerIds;
    }
}
