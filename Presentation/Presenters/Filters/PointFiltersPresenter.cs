/*
 * Builds the four groups of a controller's point-list filter at construction. The controller's
 * plants are read from the point summary coordinator once, at that time. GetPointSummaryContext
 * turns the active selection into a PointSummaryMultipleContext for the list query, and the fixed
 * group positions keep each context field tied to its own group.
 */
using System.Linq;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.IoC;
using Honeywell.CPOpen.Tool.ICS.Presentation.Interfaces;

namespace Honeywell.CPOpen.Tool.ICS.Presentation.Presenters.Filters
{
    /// <summary>
    /// Filters of a controller's point list: checkout status, wiring checkout status, point type
    /// and plant.
    /// </summary>
    public class PointFiltersPresenter : FiltersPresenterBase
    {
        /// <summary>
        /// Each list is read back through the same constant. Position 0 is the group that
        /// TotalFiltersExceptFirstSelectedNumber leaves out.
        /// </summary>
        private const int CheckoutStatusGroup = 0;
        private const int WiringStatusGroup = 1;
        private const int PointTypeGroup = 2;
        private const int PlantGroup = 3;

        /// <summary>
        /// Both status groups offer these five values. The enum's integer value is the filter id
        /// and its name is the label.
        /// </summary>
        private static readonly PointCheckoutStatus[] Statuses =
        {
            PointCheckoutStatus.Passed, PointCheckoutStatus.Failed, PointCheckoutStatus.UnableToTest,
            PointCheckoutStatus.NotTested, PointCheckoutStatus.NotRequired
        };

        public PointFiltersPresenter(int controllerId)
        {
            var plants = InversionOfControlWrapper.GetInstance().Create<IPointSummaryCoordinator>().GetPlantData(controllerId);

            AddGroup(CheckoutStatusGroup, "Checkout status", Statuses.Select(s => new FilterData((int)s, s.ToString())));
            AddGroup(WiringStatusGroup, "Wiring status", Statuses.Select(s => new FilterData((int)s, s.ToString())));
            AddGroup(PointTypeGroup, "Point type", UtilitySets.VisiblePointTypes.Select(t => new FilterData((int)t, t.ToString())));
            // Plants are sorted by name. Each plant's key becomes the filter id, and that key is
            // what is sent back as PlantId.
            AddGroup(PlantGroup, "Plant", plants.OrderBy(p => p.Value).Select(p => new FilterData(p.Key, p.Value)));
        }

        /// <summary>
        /// The points of the controller that pass the selected filters and contain the text in
        /// their name.
        /// </summary>
        public PointSummaryMultipleContext GetPointSummaryContext(int controllerId, string filterText)
        {
            // While the filter is not activated, every list here is empty, whatever was selected.
            return new PointSummaryMultipleContext
            {
                ControllerId = controllerId,
                FilterText = filterText,
                CheckoutStatusId = GetActiveSelection(CheckoutStatusGroup),
                WiringCheckoutStatusId = GetActiveSelection(WiringStatusGroup),
                PointTypeId = GetActiveSelection(PointTypeGroup),
                PlantId = GetActiveSelection(PlantGroup)
            };
        }
    }
}
