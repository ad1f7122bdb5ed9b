using System.Collections.Generic;
using System.Linq;
using Honeywell.CpOpen.Tool.ICS.Core;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.DAL.Models;

namespace Honeywell.CPOpen.Tool.ICS.Core.Services
{
    public partial class SOOService
    {
        /// <summary>
        /// Loads the SOOs with the given ids, querying at most MAX_PARAMS_COUNT ids at a time;
        /// ids without a stored SOO are skipped.
        /// </summary>
        public IEnumerable<SOOCoreModel> GetByIds(IEnumerable<int> ids)
        {
            var result = new List<SOO>();
            foreach (var chunk in SplitList(ids.Distinct().ToList()))
            {
                Repository.NewQuery();
                result.AddRange(Repository.Where(s => chunk.Contains(s.Id)).ToList());
            }
            return ObjectMapper.GetInstance().Map<SOOCoreModel, SOO>(result).ToList();
        }
    }
}
