using System.Linq;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.IoC;
using Honeywell.CPOpen.Tool.ICS.Presentation.Enums;
using Honeywell.CPOpen.Tool.ICS.Presentation.Interfaces;

namespace Honeywell.CPOpen.Tool.ICS.Presentation.Presenters.Filters
{
    /// <summary>
    /// Filters of the network lists, by group position (FilterLevel): no values at Level0, the
    /// subnets of the open project at SubnetLevel and its plant controllers at PlantLevel.
    /// </summary>
    public class ControllerFiltersPresenter : FiltersPresenterBase
    {
        public ControllerFiltersPresenter()
        {
            var container = InversionOfControlWrapper.GetInstance();
            int projectId = container.Create<IOpenProjectManager>().GetOpenProjectId();
            var subnets = container.Create<ISubnetService>().GetSubnetsByProjectIdPaged(projectId, 0, int.MaxValue);
            var plantControllers = container.Create<IControllerService>()
                .GetFiltered(new ControllerSearchParameters { ProjectId = projectId, ExcludeControllerType = ControllerTypeMapperHelper.CP_HMI })
                .Where(controller => controller.PlantControllerId <= 0);

            AddGroup((int)FilterLevel.Level0, string.Empty, Enumerable.Empty<FilterData>());
            AddGroup((int)FilterLevel.SubnetLevel, "Subnets", subnets.OrderBy(s => s.SubnetName).Select(s => new FilterData(s.Id, s.SubnetName)));
            AddGroup((int)FilterLevel.PlantLevel, "Plants", plantControllers.Select(c => new FilterData(c.Id, c.ControllerName)));
        }

        /// <summary>
        /// A new filter with the selected subnets and plant controllers; empty lists while the
        /// filter is not activated.
        /// </summary>
        public MultiselectNetworkFilter GetNetworkFilter()
        {
            return new MultiselectNetworkFilter
            {
                SubnetIds = GetActiveSelection((int)FilterLevel.SubnetLevel).Select(id => (int?)id).ToList(),
                PlantControllerIds = GetActiveSelection((int)FilterLevel.PlantLevel)
            };
        }
    }
}
