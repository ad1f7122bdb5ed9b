using System.Collections.Generic;
using System.Linq;
using Honeywell.CpOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces;

namespace Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels
{
    /// <summary>
    /// One row group of the network screen: a channel of a plant controller with the unitary
    /// controllers on it.
    /// </summary>
    public class ChannelDataWithListOfUnitaryControllersViewModel
    {
        public ChannelCoreModel ChannelCoreModel { get; set; }

        public ControllerViewModel PlantControllerViewModel { get; set; }

        public List<ControllerViewModel> UnitaryControllerList { get; set; }

        public bool ChannelIsChecked { get; set; }

        public bool ChannelTopIsChecked { get; set; }

        /// <summary>
        /// Groups the network data per channel, plant controller by plant controller (channels by
        /// number), so the channels of one plant controller follow each other. A plant controller
        /// without channels gets one unnamed, empty channel, so it is still listed.
        /// </summary>
        public static List<ChannelDataWithListOfUnitaryControllersViewModel> From(NetworkCoreModel network)
        {
            var result = new List<ChannelDataWithListOfUnitaryControllersViewModel>();
            foreach (ControllerCoreModel plantController in network.ListOfPlantControllerCoreModels)
            {
                ControllerViewModel plantControllerViewModel = ControllerViewModel.From(plantController);
                List<ChannelCoreModel> channels = network.ListOfChannelCoreModels
                    .Where(c => c.ControllerId == plantController.Id)
                    .OrderBy(c => c.ChannelNumber)
                    .ToList();
                if (channels.Count == 0)
                {
                    channels.Add(new ChannelCoreModel { ControllerId = plantController.Id, ProjectId = plantController.ProjectId, ChannelName = string.Empty });
                }

                foreach (ChannelCoreModel channel in channels)
                {
                    result.Add(new ChannelDataWithListOfUnitaryControllersViewModel
                    {
                        ChannelCoreModel = channel,
                        PlantControllerViewModel = plantControllerViewModel,
                        UnitaryControllerList = network.ListOfUnitaryControllers
                            .Where(u => u.PlantControllerId == plantController.Id && (u.ChannelId ?? 0) == channel.Id)
                            .Select(ControllerViewModel.From)
                            .ToList()
                    });
                }
            }

            return result;
        }
    }
}
