/*
 * Fills one view model for a controller in two steps: first from the stored record through the
 * controller service, then, if the controller is online, through a request to the properties
 * coordinator. The live properties arrive later through the coordinator's event and overwrite the
 * view model. Only the controller last passed to FillControllerProperties is followed, and answers
 * for any other controller are ignored.
 */
using Honeywell.CpOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.ICS.Presentation.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels;

namespace Honeywell.CPOpen.Tool.ICS.Presentation.Presenters
{
    /// <summary>
    /// Shows the stored record of a controller at once and, when it is online, what the device
    /// reports as its answer arrives.
    /// </summary>
    public class ControllerPropertiesPresenter : IControllerPropertiesPresenter
    {
        private readonly IControllerPropertiesCoordinator _controllerPropertiesCoordinator;
        private readonly IControllerService _controllerService;
        /// <summary>
        /// This id is set before the record lookup. Answers for an earlier controller are therefore
        /// dropped even when the new lookup finds nothing.
        /// </summary>
        private int _controllerId;

        public ControllerPropertiesPresenter(IControllerPropertiesCoordinator controllerPropertiesCoordinator, IControllerService controllerService)
        {
            _controllerPropertiesCoordinator = controllerPropertiesCoordinator;
            _controllerService = controllerService;
            ControllerPropertiesViewModelData = new ControllerPropertiesViewModel();
            // The handler is added for the life of the presenter and never removed.
            _controllerPropertiesCoordinator.controllerPropertiesRecieved += OnControllerPropertiesReceived;
        }

        public ControllerPropertiesViewModel ControllerPropertiesViewModelData { get; }

        public void FillControllerProperties(ControllerViewModel controllerViewModel)
        {
            _controllerId = controllerViewModel.ControllerId;
            ControllerCoreModel controller = _controllerService.GetById(controllerViewModel.ControllerId);
            if (controller == null)
            {
                return;
            }

            ControllerPropertiesViewModelData.Update(controller);
            if (!controllerViewModel.IsOnline)
            {
                return;
            }

            // A positive PlantControllerId marks a controller that sits under a plant, and it gets
            // the unitary request. For example, PlantControllerId 5 gives a unitary request, while
            // 0 gives a plant request.
            BaseControllerPropertiesCoreModel request = controller.PlantControllerId > 0
                ? (BaseControllerPropertiesCoreModel)new UnitaryControllerPropertiesCoreModel()
                : new PlantControllerPropertiesCoreModel();
            request.ControllerId = controller.Id;
            // The mapped device instance is used when it is set; otherwise the controller's own
            // instance number is used.
            request.InstanceId = controllerViewModel.MappedDeviceInstance != 0 ? controllerViewModel.MappedDeviceInstance : controllerViewModel.InstanceNumber;
            _controllerPropertiesCoordinator.ReadControllerOnlineProperties(request);
        }

        private void OnControllerPropertiesReceived(object sender, EventArgs<ControllerEntityModel> e)
        {
            // An answer for a different controller, including one that arrives after the user
            // switched, leaves the view model unchanged.
            if (e.Value.ControllertEntityCommonData.ControllerId == _controllerId)
            {
                ControllerPropertiesViewModelData.Update(e.Value);
            }
        }
    }
}
