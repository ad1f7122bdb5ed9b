/*
 * Declares the channel service. It adds queries by a single controller id, by a list of controller
 * ids, and by search parameters to the base IService operations.
 */
using System.Collections.Generic;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common;
using Honeywell.CpOpen.Tool.ICS.Core.Model;

namespace Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services
{
    public interface IChannelService : IService<ChannelCoreModel>
    {
        IEnumerable<ChannelCoreModel> GetChannelsByControllerId(int controllerId);
        IEnumerable<ChannelCoreModel> GetChannelsByControllerIds(List<int> controllerIds);
        IEnumerable<ChannelCoreModel> GetFiltered(ChannelSearchParameters filter);
    }
}
