using Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels;

namespace Honeywell.CPOpen.Tool.ICS.Presentation.Interfaces
{
    /// <summary>
    /// The properties of one controller: what the project holds at once, then what the controller
    /// reports, into the same view model.
    /// </summary>
    public interface IControllerPropertiesPresenter
    {
        ControllerPropertiesViewModel ControllerPropertiesViewModelData { get; }

        void FillControllerProperties(ControllerViewModel controllerViewModel);
    }
}
