using System.Collections.Generic;

namespace Honeywell.CPOpen.Tool.ICS.Presentation.Presenters.Filters
{
    /// <summary>
    /// What a network list shows: the controllers of the chosen subnets or plant controllers
    /// (all when a list is empty) that match the search text.
    /// </summary>
    public class MultiselectNetworkFilter
    {
        public MultiselectNetworkFilter()
        {
            SubnetIds = new List<int?>();
            PlantControllerIds = new List<int>();
        }

        public string SearchString { get; set; }

        public List<int?> SubnetIds { get; set; }

        public List<int> PlantControllerIds { get; set; }
    }
}
