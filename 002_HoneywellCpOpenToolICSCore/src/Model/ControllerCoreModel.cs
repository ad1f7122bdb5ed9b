/*
 * Carries one controller's project link, identity, network address, online flag, binary details
 * and checkout progress as plain settable properties.
 */
using Honeywell.CPOpen.Tool.ICS.Core.Model;

namespace Honeywell.CpOpen.Tool.ICS.Core.Model
{
    public class ControllerCoreModel : BaseCoreModel
    {
        public int ProjectId { get; set; }
        public string ControllerName { get; set; }
        public string ControllerDescription { get; set; }
        /// <summary>
        /// SubnetId and ChannelId are nullable, so a controller can have no subnet or channel. The
        /// other ids are plain ints that default to zero when unset.
        /// </summary>
        public int? SubnetId { get; set; }
        public int? ChannelId { get; set; }
        public int ControllerTypeId { get; set; }
        public int InstanceNumber { get; set; }
        public string UniqueId { get; set; }
        public string IpAddress { get; set; }
        public int PlantControllerId { get; set; }
        public bool IsOnline { get; set; }
        public int PointCheckoutPercentage { get; set; }
        public int WiringCheckoutPercentage { get; set; }
        public int MappedDeviceInstance { get; set; }
        public string LastBinaryGenerated { get; set; }
        public string LastBinaryGeneratedSize { get; set; }
        public int InstallationStatus { get; set; }
        public int FunctionalCheckoutPercentage { get; set; }
    }
}
