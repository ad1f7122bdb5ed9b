/*
 * Holds one controller model and its normalised firmware version, with the configuration and
 * firmware file lists the provider returns for it.
 */
using Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Interfaces.ObjectCreate;

namespace TestBacnetStack
{
    public class ControllerJsonData
    {
        public string ModelName { get; set; }
        public string FirmwareVersion { get; set; }
        public ConfigurationFilesDetails[] ConfigurationFiles { get; set; }
        public FirmwareFileDetails[] firmwareFiles { get; set; }
    }
}
