using Honeywell.CpOpen.Tool.ICS.Core.Model;

namespace Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels
{
    /// <summary>
    /// A plant or unitary controller as the network screens list it.
    /// </summary>
    public class ControllerViewModel
    {
        public int ControllerId { get; set; }

        public string ControllerGuid { get; set; }

        public string ControllerName { get; set; }

        public string UniqueId { get; set; }

        public int InstanceNumber { get; set; }

        public bool IsOnline { get; set; }

        public int MappedDeviceInstance { get; set; }

        public int ProjectId { get; set; }

        public int? SubnetId { get; set; }

        public int PointCheckoutPercentage { get; set; }

        public int WiringCheckoutPercentage { get; set; }

        public int FunctionalChekoutPercentage { get; set; }

        /// <summary>
        /// 1 once the controller's installation checklist is complete.
        /// </summary>
        public int InstallationStatus { get; set; }

        /// <summary>
        /// Whether the controller is ticked in a selection list; the screens keep it, Core does not.
        /// </summary>
        public bool ControllerIsChecked { get; set; }

        public static ControllerViewModel From(ControllerCoreModel controller)
        {
            return new ControllerViewModel
            {
                ControllerId = controller.Id,
                ControllerGuid = controller.Guid,
                ControllerName = controller.ControllerName,
                UniqueId = controller.UniqueId,
                InstanceNumber = controller.InstanceNumber,
                IsOnline = controller.IsOnline,
                MappedDeviceInstance = controller.MappedDeviceInstance,
                ProjectId = controller.ProjectId,
                SubnetId = controller.SubnetId,
                PointCheckoutPercentage = controller.PointCheckoutPercentage,
                WiringCheckoutPercentage = controller.WiringCheckoutPercentage,
                FunctionalChekoutPercentage = controller.FunctionalCheckoutPercentage,
                InstallationStatus = controller.InstallationStatus
            };
        }
    }
}
