using Honeywell.CpOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.ICS.Presentation.Extensions;

namespace Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels
{
    /// <summary>
    /// The controller properties dialog: what the project knows of the controller, then what the
    /// controller itself reports.
    /// </summary>
    public class ControllerPropertiesViewModel : ObservableViewModel
    {
        /// <summary>
        /// Names of BACnet Device_Status values, by number.
        /// </summary>
        private static readonly string[] SystemStatusNames =
        {
            "Operational", "Operational read only", "Download required", "Download in progress", "Non operational", "Backup in progress"
        };

        public string ControllerName { get => Get<string>(); set => Set(value); }

        public string UniqueId { get => Get<string>(); set => Set(value); }

        public string InstanceId { get => Get<string>(); set => Set(value); }

        public string SystemStatus { get => Get<string>(); set => Set(value); }

        public string ModelName { get => Get<string>(); set => Set(value); }

        public string FirmwareRevision { get => Get<string>(); set => Set(value); }

        public string MacAddress { get => Get<string>(); set => Set(value); }

        public string ApplicationSoftwareVersion { get => Get<string>(); set => Set(value); }

        public string IpAddress { get => Get<string>(); set => Set(value); }

        public string LastApplicationDownload { get => Get<string>(); set => Set(value); }

        /// <summary>
        /// Shows the project's record of the controller and clears what the controller reported
        /// earlier.
        /// </summary>
        public void Update(ControllerCoreModel controller)
        {
            ControllerName = controller.ControllerName;
            UniqueId = controller.UniqueId;
            InstanceId = TypeCast.ToString(controller.InstanceNumber);
            IpAddress = controller.IpAddress;
            LastApplicationDownload = controller.LastBinaryGenerated;
            SystemStatus = null;
            ModelName = null;
            FirmwareRevision = null;
            MacAddress = null;
            ApplicationSoftwareVersion = null;
        }

        /// <summary>
        /// Shows the properties read from the controller (the BaseControllerPropertiesCoreModel
        /// names); properties read with an error are left as they are.
        /// </summary>
        public void Update(ControllerEntityModel controllerEntityModel)
        {
            foreach (EntityPropertyModel property in controllerEntityModel.ListOfPropertyDetailsModel)
            {
                if (property.IsError)
                {
                    continue;
                }

                string value = property.Value.ToDisplayString();
                switch (property.Name)
                {
                    case "FirmwareVersion":
                        FirmwareRevision = value;
                        break;
                    case "SystemStatus":
                        int status;
                        SystemStatus = int.TryParse(value, out status) && status >= 0 && status < SystemStatusNames.Length ? SystemStatusNames[status] : value;
                        break;
                    default:
                        this.SetConverted(property.Name, value);
                        break;
                }
            }
        }
    }
}
