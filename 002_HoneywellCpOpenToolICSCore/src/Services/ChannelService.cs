/*
 * Reads Channel records through the injected repository and maps them to ChannelCoreModel,
 * selecting by one controller, by a list of controllers or by project. Each query method calls
 * Repository.NewQuery before its Where filter, then maps the result with the shared ObjectMapper
 * instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Honeywell.CpOpen.Tool.ICS.Core;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CpOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.DAL.Interfaces;
using Honeywell.CpOpen.Tool.ICS.DAL.Models;

namespace Honeywell.CPOpen.Tool.ICS.Core.Services
{
    public class ChannelService : BaseService<ChannelCoreModel, Channel>, IChannelService
    {
        public ChannelService(IRepository<Channel> channelRepository)
            : base(channelRepository)
        {
            OrderByExpression = c => c.ChannelName;
        }

        public IEnumerable<ChannelCoreModel> GetChannelsByControllerId(int controllerId)
        {
            Repository.NewQuery();
            var channels = Repository.Where(x => x.ControllerId == controllerId);

            return ObjectMapper.GetInstance().Map<ChannelCoreModel, Channel>(channels);
        }

        public IEnumerable<ChannelCoreModel> GetChannelsByControllerIds(List<int> controllerIds)
        {
            // An empty list returns a new empty list without touching the repository; a null list
            // throws at Count.
            if (controllerIds.Count == 0)
            {
                return new List<ChannelCoreModel>();
            }

            // Ids are queried in batches from SplitList bounded by MAX_PARAMS_COUNT, and each
            // batch's channels are appended to the running list in batch order.
            var rangeSeparatedLists = SplitList(controllerIds, MAX_PARAMS_COUNT);
            var allReturnedChannels = new List<ChannelCoreModel>();
           
            
            foreach (var range in rangeSeparatedLists)
            {
                Repository.NewQuery();
                // Sorting by ChannelNumber applies within a batch only, so channel 9 of batch one
                // can precede channel 2 of batch two; channels named "Default" are dropped here
                // but not in GetChannelsByControllerId.
                allReturnedChannels = allReturnedChannels.Concat(ObjectMapper.GetInstance().Map<ChannelCoreModel, Channel>(Repository.Where(channel => range.Contains(channel.ControllerId) 
                    && channel.ChannelName != "Default")
                    .OrderBy(x=>x.ChannelNumber))).ToList();
            }
            return allReturnedChannels;
        }

        public IEnumerable<ChannelCoreModel> GetFiltered(ChannelSearchParameters filter)
        {
            Repository.NewQuery();
            Repository.Where(c => c.ProjectId == filter.ProjectId);

            return ObjectMapper.GetInstance().Map<ChannelCoreModel, Channel>(Repository);
        }
    }
}
